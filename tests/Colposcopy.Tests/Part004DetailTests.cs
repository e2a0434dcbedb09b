/*
 * Drives the patient detail window end to end against a real SQL Server database and the DICOM
 * peers. Each test seeds a physician, a patient and sometimes visits and images with parameterised
 * SQL, writes a config file that points at that database, logs in through FormLogin and opens the
 * detail from the patient list. Open takes (window type name, action) pairs listed in the order
 * the windows are expected to appear, so the list must follow the exact sequence of forms and
 * message boxes the app shows. Message texts collected in seen are checked after the windows
 * close, together with rows read back, the config file, the PACS log and files received by
 * storescp.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LibConfigureFile;
using Xunit;
using static Colposcopy.Tests.WinFormsDriver;

namespace Colposcopy.Tests
{
	// 004 patient detail (JOBS.md C8) behind the licence on the SQL Server stand-in: opened from the patient
	// list, a visit added and saved, an image added, clips browsed, images to storescp, visit reports. The
	// modal windows and message boxes are answered from a timer.
	[Collection("sql")]
	public class Part004DetailTests : IClassFixture<DicomPeersFixture>, IDisposable
	{
		/// <summary>
		/// Shared through the "sql" collection; the class itself only declares the DICOM peers
		/// fixture.
		/// </summary>
		readonly SqlServerFixture db;
		readonly DicomPeersFixture peers;
		/// <summary>
		/// xUnit builds a new instance per test, so each test gets its own folder for config,
		/// capture, history and logs.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "colpodet" + Path.GetRandomFileName());

		public Part004DetailTests(SqlServerFixture db, DicomPeersFixture peers)
		{
			this.db = db;
			this.peers = peers;
			// The capture folder has to exist before Start points m_capture at it, because the
			// clip test writes its files there.
			Directory.CreateDirectory(Path.Combine(dir, "capture"));
		}

		public void Dispose()
		{
			// An IOException during cleanup is ignored so that it cannot fail a test that already
			// passed.
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		object Sql(string sql, params object[] args)
		{
			using (var c = new SqlConnection("data source=" + db.Server + ";initial catalog=Colposcopy;user id=" + db.Login + ";password=" + db.Password))
			using (var cmd = new SqlCommand(sql, c))
			{
				for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
				c.Open();
				return cmd.ExecuteScalar();
			}
		}

		/// <summary>A physician (login = tag, password pw) with one patient (HN = tag); returns the PatientLog_id.</summary>
		int Patient(string tag, out int physician, out int patient)
		{
			// Login, FirstName and HN all equal tag, so tests that share the database find their
			// own rows by it.
			Sql("INSERT INTO Physician (Initial, FirstName, LastName, bAdmin, Login, Password, bHideList) VALUES ('Dr.', @p0, 'Test', 0, @p0, 'pw', 0)", tag);
			physician = Convert.ToInt32(Sql("SELECT Physician_id FROM Physician WHERE Login = @p0", tag));
			Sql("INSERT INTO Patient (FirstName, LastName, Initial, BirthDate, Sex, HN, IdCard) VALUES (@p0, 'Detail', 'Mrs.', '1980-01-02', 'Female', @p0, @p0)", tag);
			patient = Convert.ToInt32(Sql("SELECT Patient_id FROM Patient WHERE HN = @p0", tag));
			Sql("INSERT INTO PatientLog (Physician_id, Patient_id) VALUES (@p0, @p1)", physician, patient);
			// The patient is new, so exactly one PatientLog row matches it.
			return Convert.ToInt32(Sql("SELECT PatientLog_id FROM PatientLog WHERE Patient_id = @p0", patient));
		}

		int Visit(int log, DateTime when)
		{
			// InstallUnit_id 1 matches the <unitid> in the config. Impression 'imp' is what the
			// report test reads back.
			Sql("INSERT INTO PatientLogDetail (PatientLog_id, InstallUnit_id, VisitDateTime, Impression) VALUES (@p0, 1, @p1, 'imp')", log, when);
			// MAX picks the row just inserted, provided the ids increase.
			return Convert.ToInt32(Sql("SELECT MAX(PatientLogDetail_id) FROM PatientLogDetail WHERE PatientLog_id = @p0", log));
		}

		static (string, Action<Form>) Step(string kind, Action<Form> act)
		{
			return (kind, act);
		}

		string Conf
		{
			get { return Path.Combine(dir, "colposcopy.conf"); }
		}

		/// <summary>A Mainform past the licence, logged in as the physician, with the PACS and folders of this test.</summary>
		Mainform Start(int physician)
		{
			// The layout keys give the detail window a location of 40,7, a size of 1100x750 and a
			// first splitter at 170, which the first test asserts. FormPatientDatailLocation is
			// spelled as the app reads and writes it.
			File.WriteAllText(Conf, "<?xml version=\"1.0\" encoding=\"utf-8\"?><colposcopy><config><server>" + db.Server
				+ "</server><login>" + db.Login + "</login><password>" + db.Password + "</password><unitid>1</unitid>"
				+ "<sqlServiceName>MSSQL$NORNEVAN</sqlServiceName><autoSqlService>False</autoSqlService>"
				+ "<DetailSplit1>170</DetailSplit1><DetailSplit2>600</DetailSplit2><DetailWidth>1100</DetailWidth><DetailHeight>750</DetailHeight>"
				+ "<FormPatientDatailLocation>40,7</FormPatientDatailLocation></config></colposcopy>");
			var main = new Mainform();
			// ConfigureFile is static and is set before AfterLicenseChecked runs, so the login and
			// any later layout saves use this test's file.
			Mainform.ConfigureFile = new ClassConfigureFile(Conf);
			// AfterLicenseChecked is invoked by reflection, which starts past the licence. The
			// login dialog is answered by selecting the physician's id and typing "pw".
			Drive(() => main.GetType().GetMethod("AfterLicenseChecked", Any).Invoke(main, null), ("FormLogin", f =>
			{
				((ComboBox)f.Controls.Find("cbPhysician", true)[0]).SelectedValue = physician;
				f.Controls.Find("tPassword", true)[0].Text = "pw";
				Click(f.Controls.Find("bOK", true)[0]);
			}));
			// These private fields are written after login, replacing whatever the form holds.
			// PACS traffic then goes to the peers fixture and all paths point into dir.
			Set(main, "hisReportPath", Path.Combine(dir, "history"));
			Set(main, "logFilePath", Path.Combine(dir, "pacs.log"));
			Set(main, "enDcm", true);
			Set(main, "localAe", "COLPO");
			Set(main, "targetAe", DicomPeersFixture.PacsAe);
			Set(main, "pacsHost", DicomPeersFixture.Host);
			Set(main, "pacsPort", peers.PacsPort.ToString());
			Set(main, "modality", "OT");
			Set(main, "accNumPrefix", "CP");
			Set(main, "m_capture", Path.Combine(dir, "capture"));
			// Only .avi clips are listed, so the clip test's .mp4 file is left out.
			Set(main, "m_videoFilter", ".avi");
			Set(main, "dicomFolder", Path.Combine(dir, "dicom"));
			Set(main, "migrationLogFile", Path.Combine(dir, "migrationLog.txt"));
			return main;
		}

		/// <summary>Opens the detail of the only patient in the list, as a double-click on its row does.</summary>
		static void Open(Mainform main, params (string kind, Action<Form> act)[] steps)
		{
			// The physician has one patient, so row 0 is that patient.
			var grid = Field<DataGridView>(main, "dgPatientList");
			grid.Rows[0].Selected = true;
			// OnMouseDoubleClick is protected, so it is reached through reflection with a
			// two-click left-button event.
			Drive(() => typeof(Control).GetMethod("OnMouseDoubleClick", Any).Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 5, 30, 0) }), steps);
		}

		[Fact]
		public void Detail_opens_from_the_list_a_visit_is_saved_with_its_assessment_an_image_is_added_and_the_layout_kept()
		{
			string tag = Tag("Det");
			int doc, pat;
			int log = Patient(tag, out doc, out pat);
			string picture = Path.Combine(dir, "cervix" + tag + ".png");
			// A red PNG for the file dialog to pick. Its bytes are later compared with the stored
			// Picture.
			File.WriteAllBytes(picture, Png(Color.Red));
			var seen = new List<string>();
			using (Mainform main = Start(doc))
			{
				Open(main,
					Step("FormPatientDetail", f =>
					{
						// These first checks show that the location, size and first splitter came
						// from the config written in Start.
						Assert.Contains(tag, Find<TextBox>(f, "tPatient").Text);
						Assert.Equal(0, Find<ListBox>(f, "listVisit").Items.Count);
						Assert.Equal(new Rectangle(40, 7, 1100, 750), f.Bounds);
						Assert.Equal(170, Find<SplitContainer>(f, "splitContainer1").SplitterDistance);
						// No visit exists yet, so Add Image only shows "Please save the visit
						// first."; the Box that follows answers it.
						Click(Find<Button>(f, "bAddImage"));
					}),
					Box(DialogResult.OK, seen),
					Step("FormPatientDetail", f =>
					{
						// Creates a visit, fills in the reason, the recommendation and an
						// assessment, and saves. The list then holds one visit.
						Click(Find<Button>(f, "bNewVisit"));
						Find<ComboBox>(f, "tReasonForVisit").Text = "Abnormal pap " + tag;
						Find<TextBox>(f, "tRecommend").Text = "repeat in 6 months";
						ComboBox anatomy = Find<ComboBox>(f, "cbAnatomy");
						anatomy.SelectedIndex = 1;
						Find<TextBox>(f, "tAssessNote").Text = "lesion at 12";
						Click(Find<Button>(f, "bSaveVisit"));
						Assert.Equal(1, Find<ListBox>(f, "listVisit").Items.Count);
						Assert.Equal("Abnormal pap " + tag, Find<ComboBox>(f, "tReasonForVisit").Text);
						// The anatomy choice survives the save when the list has a second item;
						// otherwise it stays at -1.
						Assert.Equal(anatomy.Items.Count > 1 ? 1 : -1, anatomy.SelectedIndex);
						// A second save of the same visit adds "Edit Previous Visit Date" to the
						// physician's history.
						Click(Find<Button>(f, "bSaveVisit"));
						// The splitter and location are changed here so that closing the window
						// writes 560 and "20,30" to the config.
						Find<SplitContainer>(f, "splitContainer2").SplitterDistance = 560;
						f.Location = new Point(20, 30);
						Click(Find<Button>(f, "bAddImage"));
					}),
					Step("DialogForm", f =>
					{
						// Mono's file dialog: the file name box and the Open button
						Func<Control, IEnumerable<Control>> all = null;
						all = c => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x)));
						// Walks all nested controls. The file name box is the only editable combo
						// of exactly the ComboBox type, and Single fails if there is not exactly
						// one.
						all(f).OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle != ComboBoxStyle.DropDownList).Text = picture;
						Click(all(f).OfType<Button>().Single(b => b.Text == "Open"));
					}),
					Step("FormPatientDetail", f =>
					{
						ListView images = Find<ListView>(f, "listViewImage");
						// The image item is captioned with the file name without its extension.
						Assert.Equal("cervix" + tag, images.Items.Cast<ListViewItem>().Single().Text);
						Click(Find<Button>(f, "bExit"));
					}));
			}
			// seen[0] is the message answered by the first Box.
			Assert.Contains("Please save the visit first.", seen[0]);
			// The one visit saved above. ExecuteScalar returns its id.
			int visit = Convert.ToInt32(Sql("SELECT PatientLogDetail_id FROM PatientLogDetail WHERE PatientLog_id = @p0", log));
			Assert.Equal("Abnormal pap " + tag, Sql("SELECT ReasonForVisit FROM PatientLogDetail WHERE PatientLogDetail_id = @p0", visit).ToString().Trim());
			Assert.Equal("lesion at 12", Sql("SELECT Note FROM ColpoAssessment WHERE PatientLogDetail_id = @p0", visit).ToString().Trim());
			// The image is stored byte for byte as the file.
			Assert.Equal(File.ReadAllBytes(picture), (byte[])Sql("SELECT Picture FROM ImageList WHERE PatientLogDetail_id = @p0", visit));
			// the physician's log-in history: the record read, the visit added, then edited
			var history = db.Agent().Get_PhysicianLogDetail(doc).Tables[0].Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["PhysicianLogDetail_id"]));
			// Ordering by id gives the order in which the entries were written.
			Assert.Equal(new[] { "Read Patient Record", "Add New Visit Date", "Edit Previous Visit Date" }, history.Select(r => r["Description"].ToString().Trim()));
			Assert.All(history, r => Assert.Equal(tag, r["HN"].ToString()));
			// the Image Performance Log times each load of the visit's images
			Assert.Matches(@"DBVersion=[\d.]+, Operation=Load 1 image\(s\) of visit " + visit + @", TimeLap=\d+ms", File.ReadAllText(Path.Combine(dir, "imagePerformanceLog.txt")));
			// Read again from disk, so these values are the ones written when the window closed.
			var conf = new ClassConfigureFile(Conf);
			Assert.Equal("560", conf.read("/colposcopy/config/DetailSplit2"));
			Assert.Equal("20,30", conf.read("/colposcopy/config/FormPatientDatailLocation"));
		}

		[Fact]
		public void Clips_of_the_patient_are_filtered_played_added_to_the_visit_and_an_unreferenced_one_deleted()
		{
			string tag = Tag("Clp");
			int doc, pat;
			int visit = Visit(Patient(tag, out doc, out pat), new DateTime(2025, 1, 2, 9, 0, 0));
			string capture = Path.Combine(dir, "capture");
			// Clip names are ClipLog<Patient_id>_<y-M-d-H-m-s>.avi. keep is 3000 bytes and drop is
			// 100 bytes.
			string keep = "ClipLog" + pat + "_2025-1-2-9-5-1.avi", drop = "ClipLog" + pat + "_2025-1-2-9-7-0.avi";
			File.WriteAllBytes(Path.Combine(capture, keep), new byte[3000]);
			File.WriteAllBytes(Path.Combine(capture, drop), new byte[100]);
			// The .mp4 file and ClipLogBlank.avi are created as well, but the browser lists only
			// keep and drop.
			File.WriteAllBytes(Path.Combine(capture, "ClipLog" + pat + "_2025-1-2-9-8-0.mp4"), new byte[10]);
			File.WriteAllBytes(Path.Combine(capture, "ClipLogBlank.avi"), new byte[0]);
			var seen = new List<string>();
			using (Mainform main = Start(doc))
			{
				Open(main,
					Step("FormPatientDetail", f => Click(Find<Button>(f, "bClip"))),
					Step("FormClipBrowser", f =>
					{
						ListView list = Find<ListView>(f, "listViewClip");
						Assert.Equal(new[] { keep, drop }, list.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(s => s));
						ListViewItem first = list.Items.Cast<ListViewItem>().Single(i => i.Text == keep);
						// The date and time are taken from the name: 2025-1-2-9-5-1 is shown as
						// "2/1/2025 9:5:1", day first and without padding.
						Assert.Equal("2/1/2025 9:5:1", first.SubItems[1].Text);
						// Focusing and selecting the item opens the media player on that clip, as
						// the asserts on FormMediaPlay show.
						first.Focused = true;
						first.Selected = true;
						var player = Application.OpenForms.OfType<MediaPlayer.FormMediaPlay>().Single();
						Assert.True(player.Visible);
						Assert.EndsWith(keep, player.PlayFileName);
						Assert.Contains(keep, player.Controls.Find("clip", true)[0].Text);
						// Nothing is checked yet, so Add gives "There is no video clip to be
						// added".
						Click(Find<Button>(f, "bBrowserAddList"));
					}),
					Box(DialogResult.OK, seen),
					Step("FormClipBrowser", f =>
					{
						ListView list = Find<ListView>(f, "listViewClip");
						list.Items.Cast<ListViewItem>().Single(i => i.Text == keep).Checked = true;
						// Checking keep and adding it gives the "1 Video Clip to be refered"
						// message, and keep is linked to the visit.
						Click(Find<Button>(f, "bBrowserAddList"));
					}),
					Box(DialogResult.OK, seen),
					Step("FormClipBrowser", f =>
					{
						ListView list = Find<ListView>(f, "listViewClip");
						// After everything is unchecked, Select No Ref checks only drop, because
						// keep is now referenced. Delete then reports one clip to be permanently
						// deleted.
						foreach (ListViewItem i in list.Items) i.Checked = false;
						Click(Find<Button>(f, "bSelectNoRef"));
						Click(Find<Button>(f, "bBrowserDelete"));
					}),
					Box(DialogResult.OK, seen),
					Step("FormClipBrowser", f =>
					{
						ListViewItem left = Find<ListView>(f, "listViewClip").Items.Cast<ListViewItem>().Single();
						Assert.Equal(keep, left.Text);
						// SubItems[2] holds the visit time, 2025-01-02 09:00, of the visit that
						// references keep.
						Assert.Equal("02/01/2025 09:00:00", DateTime.Parse(left.SubItems[2].Text).ToString("dd/MM/yyyy HH:mm:ss"));
						Assert.EndsWith("ClipLogBlank.avi", Application.OpenForms.OfType<MediaPlayer.FormMediaPlay>().Single().PlayFileName);
						Click(Find<Button>(f, "bBrowserExit"));
					}),
					Step("FormPatientDetail", f =>
					{
						// The detail window's clip list now holds only the referenced clip.
						Assert.Equal(new object[] { keep }, Find<ListBox>(f, "listClip").Items.Cast<object>());
						Click(Find<Button>(f, "bExit"));
					}));
			}
			Assert.Equal("There is no video clip to be added", seen[0]);
			Assert.StartsWith("There are 1 Video Clip to be refered", seen[1]);
			Assert.StartsWith("There are 1 Video Clip to be permanently deleted", seen[2]);
			Assert.Equal(keep, Sql("SELECT ClipFileName FROM ClipList WHERE PatientLogDetail_id = @p0", visit).ToString().Trim());
			// The deleted clip is also gone from the capture folder.
			Assert.False(File.Exists(Path.Combine(capture, drop)));
		}

		/// <summary>The rows of the named table the report window's viewer shows.</summary>
		static DataTable Shown(Form f, string table)
		{
			// Each tab of the report viewer holds one grid whose DataSource is a DataTable. Single
			// fails unless exactly one table has the name.
			var tabs = (TabControl)f.Controls.Find("tables", true)[0];
			return tabs.TabPages.Cast<TabPage>().Select(p => (DataTable)((DataGridView)p.Controls[0]).DataSource).Single(t => t.TableName == table);
		}

		[Fact]
		public void Images_of_the_visit_go_to_the_PACS_under_the_visits_study_and_its_reports_open_with_manual_entry()
		{
			string tag = Tag("Pac");
			int doc, pat;
			int visit = Visit(Patient(tag, out doc, out pat), new DateTime(2025, 2, 3, 10, 0, 0));
			// Two images on the visit; only the first is marked SetDefault.
			Sql("INSERT INTO ImageList (PatientLogDetail_id, SetDefault, Caption, Comment, Picture) VALUES (@p0, 1, 'one', '', @p1)", visit, Png(Color.Green));
			Sql("INSERT INTO ImageList (PatientLogDetail_id, SetDefault, Caption, Comment, Picture) VALUES (@p0, 0, 'two', '', @p1)", visit, Png(Color.Blue));
			// A snapshot of the store folder, so that only files from this test are counted.
			string[] before = Directory.GetFiles(peers.StoreDir);
			var seen = new List<string>();
			using (Mainform main = Start(doc))
			{
				Open(main,
					// a PACS port left empty is reported and logged, and the send can be tried again
					Step("FormPatientDetail", f => { ((FormPatientDetail)f).PacsPort = ""; Click(Find<Button>(f, "bImageToPacs")); }),
					Box(DialogResult.Yes, seen), Box(DialogResult.OK, seen),
					Step("FormPatientDetail", f => { ((FormPatientDetail)f).PacsPort = peers.PacsPort.ToString(); Click(Find<Button>(f, "bImageToPacs")); }),
					Box(DialogResult.Yes, seen), Box(DialogResult.OK, seen),
					Step("FormPatientDetail", f => Click(Find<Button>(f, "bRptPatientDetail"))),
					Step("ReportForm", f =>
					{
						// The report's detail table shows the visit seeded by Visit, with
						// Impression 'imp'.
						Assert.Equal("imp", Shown(f, "PatientLogDetail").Rows.Cast<DataRow>().Single()["Impression"].ToString().Trim());
						Assert.Equal(2, Shown(f, "ImageList").Rows.Count);
						Assert.Equal(tag, Shown(f, "Patient").Rows.Cast<DataRow>().Single()["HN"].ToString().Trim());
						f.Close();
					}),
					Step("FormPatientDetail", f => Click(Find<Button>(f, "bRptProcedureNotesEdit"))),
					Step("ReportFormInteractive", f =>
					{
						Find<TextBox>(f, "tIndication").Text = "abnormal pap " + tag;
						// nothing chosen in the lists yet: saved as blank
						Click(Find<Button>(f, "bSave"));
						// With nothing chosen in the lists, Acetowhite is stored as an empty
						// string.
						Assert.Equal("", Shown(f, "ManualEntry").Rows.Cast<DataRow>().Single()["Acetowhite"]);
						foreach (string c in new[] { "cbAcetiwhite", "cbEndocer", "cbComplication" }) Find<ComboBox>(f, c).SelectedIndex = 1;
						Click(Find<Button>(f, "bSave"));
						// The tIndication text is stored in the Indicator column.
						Assert.Equal("abnormal pap " + tag, Shown(f, "ManualEntry").Rows.Cast<DataRow>().Single()["Indicator"]);
						// Saving the PDF asks Yes and then confirms with OK, which matches the two
						// Boxes that follow.
						Click(f.MainMenuStrip.Items["savePDFtoHistoryLogToolStripMenuItem"]);
					}),
					Box(DialogResult.Yes, seen), Box(DialogResult.OK, seen),
					Step("ReportFormInteractive", f => f.Close()),
					Step("FormPatientDetail", f => Click(Find<Button>(f, "bExit"))));
			}
			// seen runs in pairs of confirmation then result: [1] the send with the empty port,
			// [3] the retried send, [5] the PDF save.
			Assert.StartsWith("Send file to PACS fail", seen[1]);
			Assert.Contains(File.ReadAllLines(Path.Combine(dir, "pacs.log")), l => l.Contains("[" + tag + "] [Send file to PACS fail"));
			Assert.StartsWith("Send ended.", seen[3]);
			// Read after the send, so the study UID the visit carries is the one the sent images
			// use.
			string study = Sql("SELECT StudyInstanceUID FROM PatientLogDetail WHERE PatientLogDetail_id = @p0", visit).ToString().Trim();
			string[] arrived = Directory.GetFiles(peers.StoreDir).Except(before).ToArray();
			// One DICOM file arrived for each image of the visit.
			Assert.Equal(2, arrived.Length);
			foreach (string dcm in arrived)
			{
				// Checks the study UID, the accession number (accNumPrefix "CP" plus the visit
				// id), the patient ID (the HN) and the age. Born 1980-01-02 and seen 2025-02-03
				// gives 045Y.
				string dump = DicomPeersFixture.Run("dcmdump", "\"" + dcm + "\"");
				Assert.Contains("(0020,000d) UI [" + study + "]", dump);
				Assert.Contains("(0008,0050) SH [CP" + visit + "]", dump);
				Assert.Contains("(0010,0020) LO [" + tag + "]", dump);
				Assert.Contains("(0010,1010) AS [045Y]", dump);
			}
			Assert.Equal("Save PDF report to History log DONE!", seen[5]);
			string pdf = Directory.GetFiles(Path.Combine(dir, "history")).Single();
			// The PDF is named ReportLog<Patient_id>_ followed by a dash-separated timestamp and
			// the suffix -9.
			Assert.Matches(@"ReportLog" + pat + @"_\d+-\d+-\d+-\d\d-\d\d-\d\d-9\.pdf$", pdf);
			// The PACS log records the second send as 2 images under accession CP<visit>.
			Assert.Contains(File.ReadAllLines(Path.Combine(dir, "pacs.log")), l => l.Contains("[Send 2 image(s) of visit CP" + visit + " to PACS]"));
		}
	}
}
