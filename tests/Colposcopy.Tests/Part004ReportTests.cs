/*
 * Checks the report windows of the main program: which rows each report shows, sending its PDF as
 * DICOM to a storescp peer, and saving it to the history folder. Each test seeds a physician,
 * patients, visits or reminders with the Sql helpers. Start then builds a logged-in Mainform and
 * sets its fields to this test's folders and PACS. Drive is handed the windows expected, in order:
 * Report handlers act on the report window, and Box handlers answer message boxes and put their
 * text in seen, which the assertions read by position. Arrived takes the DICOM file that reached
 * the peer and turns it back into PDF text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using LibConfigureFile;
using Xunit;
using static Colposcopy.Tests.WinFormsDriver;

namespace Colposcopy.Tests
{
	// 004 reports (JOBS.md C9, C11) behind the licence on the SQL Server stand-in: the report windows opened
	// from their button or menu, the PDF sent to storescp, the PDF saved to the history folder. The modal
	// windows and message boxes are answered from a timer.
	[Collection("WinForms")]
	public class Part004ReportTests : IClassFixture<SqlServerFixture>, IClassFixture<DicomPeersFixture>, IDisposable
	{
		readonly SqlServerFixture db;
		readonly DicomPeersFixture peers;
		/// <summary>
		/// One folder per test for the settings, history, DICOM output and log; Dispose removes it.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "colporpt" + Path.GetRandomFileName());

		public Part004ReportTests(SqlServerFixture db, DicomPeersFixture peers)
		{
			this.db = db;
			this.peers = peers;
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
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

		/// <summary>A physician (login = tag, password pw) and a patient of theirs; returns the PatientLog_id.</summary>
		int Patient(string tag, string hn, out int physician)
		{
			// The physician is made only on the first call for a tag, so a second patient with the
			// same tag lands in the same account.
			if (Sql("SELECT Physician_id FROM Physician WHERE Login = @p0", tag) == null)
				Sql("INSERT INTO Physician (Initial, FirstName, LastName, bAdmin, Login, Password, bHideList) VALUES ('Dr.', @p0, 'Test', 0, @p0, 'pw', 0)", tag);
			physician = Convert.ToInt32(Sql("SELECT Physician_id FROM Physician WHERE Login = @p0", tag));
			// The HN doubles as first name and ID card, so each patient is told apart by its HN
			// alone.
			Sql("INSERT INTO Patient (FirstName, LastName, Initial, BirthDate, Sex, HN, IdCard) VALUES (@p0, 'Report', 'Mrs.', '1980-01-02', 'Female', @p0, @p0)", hn);
			Sql("INSERT INTO PatientLog (Physician_id, Patient_id) SELECT @p0, Patient_id FROM Patient WHERE HN = @p1", physician, hn);
			return Convert.ToInt32(Sql("SELECT l.PatientLog_id FROM PatientLog l JOIN Patient p ON p.Patient_id = l.Patient_id WHERE p.HN = @p0", hn));
		}

		int Visit(int log, DateTime when, string impression)
		{
			Sql("INSERT INTO PatientLogDetail (PatientLog_id, InstallUnit_id, VisitDateTime, Impression) VALUES (@p0, 1, @p1, @p2)", log, when, impression);
			// The largest detail id of the log is the visit just inserted; the visit test expects
			// accession number CP plus this id.
			return Convert.ToInt32(Sql("SELECT MAX(PatientLogDetail_id) FROM PatientLogDetail WHERE PatientLog_id = @p0", log));
		}

		void Send(Form f)
		{
			// The report window has its own DICOM folder, pointed at the test's folder before each
			// send.
			Set(f, "dicomFolder", Path.Combine(dir, "dicom"));
			Menu(f, "sendPDFtoPACSToolStripMenuItem");
		}

		static void Menu(Form f, string name)
		{
			Click(f.MainMenuStrip.Items[name]);
		}

		/// <summary>The rows of the first table the report window's viewer shows.</summary>
		static DataTable Shown(Form f)
		{
			// The viewer holds a tab control named tables, and the grid on its first tab carries
			// the report's first table.
			var tabs = (TabControl)f.Controls.Find("tables", true)[0];
			return (DataTable)((DataGridView)tabs.TabPages[0].Controls[0]).DataSource;
		}

		static (string, Action<Form>) Report(Action<Form> act)
		{
			// Pairs the window name ReportForm with its handler, in the form Drive takes.
			return ("ReportForm", act);
		}

		/// <summary>A Mainform past the licence, logged in as the physician, with the PACS and folders of this test.</summary>
		Mainform Start(int physician)
		{
			string conf = Path.Combine(dir, "colposcopy.conf");
			File.WriteAllText(conf, "<?xml version=\"1.0\" encoding=\"utf-8\"?><colposcopy><config><server>" + db.Server
				+ "</server><login>" + db.Login + "</login><password>" + db.Password + "</password><unitid>1</unitid>"
				+ "<sqlServiceName>MSSQL$NORNEVAN</sqlServiceName><autoSqlService>False</autoSqlService></config></colposcopy>");
			var main = new Mainform();
			Mainform.ConfigureFile = new ClassConfigureFile(conf);
			Drive(() => main.GetType().GetMethod("AfterLicenseChecked", Any).Invoke(main, null), ("FormLogin", f =>
			{
				((ComboBox)f.Controls.Find("cbPhysician", true)[0]).SelectedValue = physician;
				f.Controls.Find("tPassword", true)[0].Text = "pw";
				Click(f.Controls.Find("bOK", true)[0]);
			}));
			// Set after login, over the values set at start-up, so every report and send uses this
			// test's folders, log and PACS.
			Set(main, "hisReportPath", Path.Combine(dir, "history"));
			Set(main, "logFilePath", Path.Combine(dir, "pacs.log"));
			Set(main, "enDcm", true);
			Set(main, "localAe", "COLPO");
			Set(main, "targetAe", DicomPeersFixture.PacsAe);
			Set(main, "pacsHost", DicomPeersFixture.Host);
			Set(main, "pacsPort", peers.PacsPort.ToString());
			Set(main, "modality", "OT");
			// the program's folder (report layouts) and its dicom folder: the test's
			Set(main, "path", Path.GetDirectoryName(new Uri(typeof(Part004ReportTests).Assembly.CodeBase).LocalPath));
			Set(main, "dicomFolder", Path.Combine(dir, "dicom"));
			return main;
		}

		/// <summary>The text of the PDF in the DICOM file storescp stored last since before, with its dcmdump.</summary>
		string Arrived(string[] before, out string dump)
		{
			// Exactly one new file must have arrived since before was taken.
			string dcm = Directory.GetFiles(peers.StoreDir).Except(before).Single();
			dump = DicomPeersFixture.Run("dcmdump", "\"" + dcm + "\"");
			string pdf = Path.Combine(dir, "arrived.pdf");
			// dcm2pdf takes the encapsulated PDF back out so its text can be searched.
			DicomPeersFixture.Run("dcm2pdf", "\"" + dcm + "\" \"" + pdf + "\"");
			return PdfText(pdf);
		}

		/// <summary>
		/// Latin-1 maps each byte to one char, so the PDF's bytes read as text without decoding
		/// errors.
		/// </summary>
		static string PdfText(string pdf)
		{
			// lines the stand-in wrapped are joined again
			return File.ReadAllText(pdf, System.Text.Encoding.GetEncoding("iso-8859-1")).Replace(") Tj T*\n(    ", "");
		}

		[Fact]
		public void Visit_report_lists_the_selected_patients_visits_goes_to_the_PACS_and_is_not_kept_in_the_history()
		{
			string tag = Tag("Vis");
			int doc;
			int log = Patient(tag, tag + "H", out doc);
			Visit(log, new DateTime(2025, 3, 1, 9, 0, 0), "first" + tag);
			int last = Visit(log, new DateTime(2025, 6, 1, 9, 0, 0), "second" + tag);
			// A second patient of the same physician, whose visit the report must leave out.
			Visit(Patient(tag, tag + "X", out doc), new DateTime(2025, 6, 2), "other" + tag);
			string[] before = Directory.GetFiles(peers.StoreDir);
			var seen = new List<string>();
			using (Mainform main = Start(doc))
			{
				var grid = Field<DataGridView>(main, "dgPatientList");
				grid.ClearSelection();
				grid.Rows.Cast<DataGridViewRow>().First(r => ((DataRowView)r.DataBoundItem)["HN"].ToString().Trim() == tag + "H").Selected = true;
				// The handlers follow the windows in order: the send question (Yes), its result
				// (OK), the refused history save (OK), then closing the report.
				Drive(() => Click(Field<Button>(main, "bVisitReport")),
					Report(f =>
					{
						Assert.Equal(new[] { "first" + tag, "second" + tag }, Shown(f).Rows.Cast<DataRow>().Select(r => r["Impression"].ToString().Trim()));
						Send(f);
					}),
					Box(DialogResult.Yes, seen), Box(DialogResult.OK, seen),
					Report(f => Menu(f, "savePDFtoHistoryLogToolStripMenuItem")), Box(DialogResult.OK, seen),
					Report(f => f.Close()));
			}
			Assert.StartsWith("Send ended.", seen[1]);
			Assert.True(File.Exists(Path.Combine(dir, "dicom", "file2pacs.pdf.dcm")));
			Assert.Contains("not allowed to be recorded", seen[2]);
			// The refused save leaves no history folder behind.
			Assert.False(Directory.Exists(Path.Combine(dir, "history")));
			string text = Arrived(before, out string dump);
			Assert.Contains("=EncapsulatedPDFStorage", dump);
			Assert.Contains("(0010,0020) LO [" + tag + "H]", dump);
			// The accession number is CP plus the id of the latest visit, last, and it is also
			// written back to that visit's row.
			Assert.Contains("(0008,0050) SH [CP" + last + "]", dump);
			// filed in the study of the visit's images
			Assert.Contains("(0020,000d) UI [" + Sql("SELECT StudyInstanceUID FROM PatientLogDetail WHERE PatientLogDetail_id = @p0", last).ToString().Trim() + "]", dump);
			// 19800102 is the 1980-01-02 birth date that Patient stores, in DICOM date form.
			Assert.Contains("(0010,0030) DA [19800102]", dump);
			Assert.Contains("(0008,0080) LO [Organization]", dump);
			Assert.Equal("CP" + last, Sql("SELECT AccessionNumber FROM PatientLogDetail WHERE PatientLogDetail_id = @p0", last));
			Assert.Contains("(rptVisitStatistic.rpt)", text);
			Assert.Contains("first" + tag, text);
			Assert.Contains("second" + tag, text);
			Assert.DoesNotContain("other" + tag, text);
			string[] lines = File.ReadAllLines(Path.Combine(dir, "pacs.log"));
			// Each log line carries the HN in brackets, then the step.
			Assert.Contains(lines, l => l.Contains("[" + tag + "H] [Create PDF encapsolate DICOM File"));
			Assert.Contains(lines, l => l.Contains("[" + tag + "H] [Send PDF encapsolate DICOM File"));
		}

		[Fact]
		public void Reminder_report_of_the_chosen_status_a_refused_send_is_reported_and_can_be_tried_again()
		{
			string tag = Tag("Rem");
			int doc;
			int log = Patient(tag, tag + "H", out doc);
			// Three reminders due 7, 8 and 9 days from today; the third has status 2 and the
			// others status 1.
			for (int i = 0; i < 3; i++)
				Sql("INSERT INTO ReminderLog (PatientLog_id, NoteDateTime, DueDateTime, Note, Status_id) VALUES (@p0, @p1, @p2, @p3, @p4)",
					log, DateTime.Today, DateTime.Today.AddDays(7 + i), "note" + i + tag, i == 2 ? 2 : 1);
			var seen = new List<string>();
			string[] before;
			using (Mainform main = Start(doc))
			{
				// With the status filter 1 on, the report must hold only note0 and note1.
				Field<ComboBox>(main, "cbSearchStatus").SelectedValue = 1;
				Field<CheckBox>(main, "cbEnableStatus").Checked = true;
				// A closed port makes the first send fail; the report window keeps that port until
				// its PacsPort is changed.
				Set(main, "pacsPort", peers.ClosedPort.ToString());
				before = Directory.GetFiles(peers.StoreDir);
				Drive(() => Click(Field<ToolStripMenuItem>(main, "mnRemindRpt")),
					Report(f =>
					{
						Assert.Equal(new[] { "note0" + tag, "note1" + tag }, Shown(f).Rows.Cast<DataRow>().Select(r => r["Note"].ToString().Trim()));
						Send(f);
					}),
					Box(DialogResult.Yes, seen), Box(DialogResult.OK, seen),
					Report(f =>
					{
						Assert.Empty(Directory.GetFiles(peers.StoreDir).Except(before));
						((ReportForm)f).PacsPort = peers.PacsPort.ToString();
						Send(f);
					}),
					Box(DialogResult.Yes, seen), Box(DialogResult.OK, seen),
					Report(f => f.Close()));
			}
			// seen holds, in order, the first question, the failure, the second question and the
			// success.
			Assert.StartsWith("Send file to PACS fail", seen[1]);
			Assert.StartsWith("Send ended.", seen[3]);
			string text = Arrived(before, out string dump);
			Assert.Contains("(rptReminderInAcc.rpt)", text);
			Assert.Contains("note1" + tag, text);
			Assert.DoesNotContain("note2" + tag, text);
			string[] lines = File.ReadAllLines(Path.Combine(dir, "pacs.log"));
			Assert.Contains(lines, l => l.Contains("[Send file to PACS fail"));
			// Only the successful send writes the send line; the failure logs its own line.
			Assert.Single(lines, l => l.Contains("[Send PDF encapsolate DICOM File"));
		}

		[Fact]
		public void Colposcopy_statistics_lists_every_visit_from_the_first_visit_date_to_the_last()
		{
			string tag = Tag("Sta");
			int doc;
			int log = Patient(tag, tag + "H", out doc);
			// Visits at 23:00 on 2001-01-31 and three years from today stretch the range over
			// every visit in the database.
			Visit(log, new DateTime(2001, 1, 31, 23, 0, 0), "early" + tag);
			Visit(log, DateTime.Today.AddYears(3), "late" + tag);
			// Counted over the whole database, other tests' visits included, as the report's range
			// reaches all of them.
			int all = Convert.ToInt32(Sql("SELECT COUNT(*) FROM PatientLogDetail WHERE VisitDateTime IS NOT NULL"));
			var seen = new List<string>();
			using (Mainform main = Start(doc))
			{
				Drive(() => Click(Field<ToolStripMenuItem>(main, "mColpoStatRpt")),
					Report(f =>
					{
						DataTable rows = Shown(f);
						Assert.Equal(all, rows.Rows.Count);
						Assert.Contains(rows.Rows.Cast<DataRow>(), r => r["Impression"].ToString().Trim() == "early" + tag);
						Assert.Contains(rows.Rows.Cast<DataRow>(), r => r["Impression"].ToString().Trim() == "late" + tag);
						// The heading names the layout the report was built from.
						Assert.StartsWith("rptColpoStatistic.rpt", f.Controls.Find("heading", true)[0].Text);
						Menu(f, "savePDFtoHistoryLogToolStripMenuItem");
					}),
					Box(DialogResult.OK, seen),
					Report(f => f.Close()));
			}
			// The statistics report may not be saved to the history folder either.
			Assert.Contains("not allowed to be recorded", seen[0]);
		}

		[Fact]
		public void History_save_takes_the_procedure_notes_edit_layout_once_under_its_type_number()
		{
			string rpt = Path.Combine(dir, "rptProcedureNotes-Edit.rpt");
			// An empty layout file named rptProcedureNotes-Edit.rpt, the layout whose report this
			// save accepts.
			File.WriteAllText(rpt, "");
			var ds = new DataSet();
			DataTable t = ds.Tables.Add("ManualEntry");
			t.Columns.Add("Note");
			t.Rows.Add("biopsy at 12 o'clock");
			var seen = new List<string>();
			string history = Path.Combine(dir, "history");
			// A ReportForm made directly on the history folder, with no Mainform.
			using (var form = new ReportForm(history, false))
			{
				// 42 goes into the saved file name. The first save is confirmed (Yes) and reported
				// done; the second is refused, since the report was saved already.
				Drive(() => form.showReport(new ReportDocument(), rpt, ds, 42, null),
					Report(f => Menu(f, "savePDFtoHistoryLogToolStripMenuItem")), Box(DialogResult.Yes, seen), Box(DialogResult.OK, seen),
					Report(f => Menu(f, "savePDFtoHistoryLogToolStripMenuItem")), Box(DialogResult.OK, seen),
					Report(f => f.Close()));
			}
			Assert.Equal("Save PDF report to History log DONE!", seen[1]);
			Assert.Contains("This PDF Report had been saved!", seen[2]);
			string pdf = Directory.GetFiles(history).Single();
			// ReportLog, the id 42, a date-time stamp, and -9 before the extension.
			Assert.Matches(@"ReportLog42_\d+-\d+-\d+-\d\d-\d\d-\d\d-9\.pdf$", pdf);
			// The ManualEntry note reaches the PDF text.
			Assert.Contains("(  biopsy at 12 o'clock)", PdfText(pdf));
		}
	}
}
