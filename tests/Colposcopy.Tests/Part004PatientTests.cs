/*
 * Drives the colposcopy program's main window through patient and worklist work, against a SQL
 * Server database and DICOM peers from shared fixtures. Each test seeds rows with the Sql helpers
 * under a unique tag. It then builds a Mainform with Start, which writes a settings file, reads it
 * and passes the login dialog. After that it calls event handlers by name and reads fields to
 * check the outcome. Modal dialogs are answered by WithDialog's timer while the handler that
 * opened them blocks. Worklist queries and the DICOM tag window finish asynchronously, and Pump
 * waits for them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using LibConfigureFile;
using Xunit;
using static Colposcopy.Tests.WinFormsDriver;

namespace Colposcopy.Tests
{
	// 004 add and edit patients, the worklist pane and "Test DCM File" (JOBS.md C7, C10, C13), behind the
	// licence: the method that follows a passed licence, on this class's own SQL Server stand-in and dcmtk peers
	// (one more worklist entry, a Thai name "initial^name^surname"). Dialogs are answered from a timer.
	[Collection("WinForms")]
	public class Part004PatientTests : IClassFixture<SqlServerFixture>, IClassFixture<DicomPeersFixture>, IDisposable
	{
		readonly SqlServerFixture db;
		readonly DicomPeersFixture peers;
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own folder for the
		/// settings file and DICOM test files; Dispose removes it.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "colpo9" + Guid.NewGuid().ToString("N"));

		public Part004PatientTests(SqlServerFixture db, DicomPeersFixture peers)
		{
			this.db = db;
			this.peers = peers;
			Directory.CreateDirectory(dir);
			// The third worklist entry is built only once per peers root: later instances find the
			// .wl file and skip this step.
			string wl = Path.Combine(peers.Root, "worklist", DicomPeersFixture.WorklistAe, "wl3");
			if (!File.Exists(wl + ".wl"))
			{
				// ISO_IR 192 declares UTF-8, so the text is written as UTF-8 without a byte order
				// mark to match. The entry is scheduled for 2026-01-03 at station NVSTATION with
				// modality US, the values the worklist tests filter on.
				File.WriteAllText(wl + ".txt", string.Join("\n", "(0008,0005) CS [ISO_IR 192]", "(0008,0050) SH [ACC0003]",
					"(0008,0090) PN [Dr^Ref]", "(0010,0010) PN [นาง^มาลี^สุขใจ]", "(0010,0020) LO [HN000789]", "(0010,0030) DA [19900720]",
					"(0010,0040) CS [F]", "(0020,000d) UI [2.25.3]", "(0032,1032) PN [Dr^Req]", "(0032,1060) LO [Colposcopy exam]",
					"(0040,0100) SQ", "  (fffe,e000) na", "    (0008,0060) CS [US]", "    (0040,0001) AE [NVSTATION]",
					"    (0040,0002) DA [20260103]", "    (0040,0003) TM [090000]", "    (0040,0006) PN [Dr^Perf]",
					"    (0040,0007) LO [ตรวจ]", "    (0040,0009) SH [SPS0003]", "  (fffe,e00d) na", "(fffe,e0dd) na",
					"(0040,1001) SH [RP0003]") + "\n", new UTF8Encoding(false));
				DicomPeersFixture.Run("dump2dcm", $"\"{wl}.txt\" \"{wl}.wl\"");
			}
		}

		public void Dispose()
		{
			// A file still held open leaves the folder behind rather than failing the test.
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		object Sql(string sql, params object[] args)
		{
			using (var c = new SqlConnection("data source=" + db.Server + ";initial catalog=Colposcopy;user id=" + db.Login + ";password=" + db.Password))
			using (var cmd = new SqlCommand(sql, c))
			{
				for (int i = 0; i < args.Length; i++)
				{
					cmd.Parameters.AddWithValue("@p" + i, args[i]);
				}
				c.Open();
				return cmd.ExecuteScalar();
			}
		}

		int Physician(string tag)
		{
			// The tag is both first name and login, and the id is read back by first name, so each
			// tag must be unique for the right row to come back.
			Sql("INSERT INTO Physician (Initial, FirstName, LastName, bAdmin, Login, Password, bHideList) VALUES ('Dr.', @p0, 'Test', 0, @p0, 'pw', 0)", tag);
			return Convert.ToInt32(Sql("SELECT Physician_id FROM Physician WHERE FirstName = @p0", tag));
		}

		void Patient(int physician, string first, string hn, string idCard)
		{
			Sql("INSERT INTO Patient (FirstName, LastName, Initial, BirthDate, Sex, HN, IdCard) VALUES (@p0, 'Kaew', 'Mrs.', '1980-01-02', 'Female', @p1, @p2)",
				first, hn, idCard);
			// The PatientLog row puts the patient in that physician's account; the first test
			// shows the main list holds only these for the logged-in physician.
			Sql("INSERT INTO PatientLog (Physician_id, Patient_id) SELECT @p0, Patient_id FROM Patient WHERE HN = @p1", physician, hn);
		}

		/// <summary>Runs action while a timer answers the first visible dialog of type T.</summary>
		static void WithDialog<T>(Action action, Action<T> answer) where T : Form
		{
			// answered lets the handler run once even while the dialog stays visible on later
			// ticks; failed carries an exception from the handler back out of action.
			bool answered = false;
			Exception failed = null;
			// A WinForms timer ticks on this thread, so it fires inside the modal loop that action
			// enters when it shows the dialog.
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (form == null || answered) return;
				answered = true;
				// If the answer throws, the dialog is cancelled so that action can return, and the
				// exception is rethrown once the timer is gone.
				try { answer(form); }
				catch (Exception ex) { failed = ex; form.DialogResult = DialogResult.Cancel; }
			};
			timer.Start();
			try { action(); }
			finally { timer.Dispose(); }
			if (failed != null) throw failed;
			// Fails when no visible dialog of type T appeared while action ran.
			Assert.True(answered);
		}

		/// <summary>Keeps what is posted until the test's own thread runs it.</summary>
		sealed class PostedHere : SynchronizationContext
		{
			/// <summary>
			/// Continuations posted by awaits are queued here from any thread; Send is not
			/// overridden, so it still runs at once.
			/// </summary>
			readonly System.Collections.Concurrent.ConcurrentQueue<Action> m_posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();

			public override void Post(SendOrPostCallback d, object state) { m_posted.Enqueue(() => d(state)); }

			/// <summary>
			/// Drains the queue on the calling thread, including callbacks that the running ones
			/// post.
			/// </summary>
			public void Run()
			{
				Action posted;
				while (m_posted.TryDequeue(out posted)) posted();
			}
		}

		/// <summary>
		/// Runs the message loop every 20 ms until done returns true and fails after 30 seconds.
		/// done is checked before the deadline, so a condition that is already met never times out.
		/// </summary>
		static void Pump(Func<bool> done)
		{
			for (DateTime end = DateTime.Now.AddSeconds(30); !done(); Thread.Sleep(20))
			{
				Assert.True(DateTime.Now < end, "timed out");
				Application.DoEvents();
			}
		}

		/// <summary>
		/// A Mainform on settings that point at the stand-in and the worklist peer (read as Mainform_Load reads them),
		/// run past the licence with the physician logged in.
		/// </summary>
		Mainform Start(int physician)
		{
			string conf = Path.Combine(dir, "colposcopy.conf");
			// The settings match the third worklist entry: th-TH culture, names split by ^ in
			// initial, name, surname order, and dates as yyyy-MM-dd. AddPatSize and AddPatV open
			// the add patient dialog at 700 by 500 with its splitter at 300.
			File.WriteAllText(conf, "<?xml version=\"1.0\" encoding=\"utf-8\"?><colposcopy><config><server>" + db.Server
				+ "</server><login>" + db.Login + "</login><password>" + db.Password + "</password><unitid>1</unitid>"
				+ "<sqlServiceName>MSSQL$NORNEVAN</sqlServiceName><autoSqlService>False</autoSqlService>"
				+ "<MwlLocalAe>NORNEVAN_SCU</MwlLocalAe><MwlTargetAe>" + DicomPeersFixture.WorklistAe + "</MwlTargetAe><MwlHost>"
				+ DicomPeersFixture.Host + "</MwlHost><MwlPort>" + peers.WorklistPort + "</MwlPort><MwlModality>US</MwlModality>"
				+ "<MwlDateFormat>yyyy-MM-dd</MwlDateFormat><MwlNameSeperator>^</MwlNameSeperator><MwlNameFormat>I^N^S</MwlNameFormat>"
				+ "<MwlCulture>th-TH</MwlCulture><DicomEngine>FODICOM</DicomEngine><AddPatSize>{Width=700, Height=500}</AddPatSize>"
				+ "<AddPatV>300</AddPatV></config></colposcopy>");
			var main = new Mainform();
			// ConfigureFile is static, so each Start points it at this test's file before
			// readConfigFile reads it.
			Mainform.ConfigureFile = new ClassConfigureFile(conf);
			Call(main, "readConfigFile");
			// the window's handle, as a shown window has it, so the worklist thread calls back through Invoke
			Assert.NotEqual(IntPtr.Zero, main.Handle);
			// The login dialog opens modally inside AfterLicenseChecked; the timer picks the
			// physician, types the pw that Physician stored and clicks OK.
			WithDialog<FormLogin>(() => Call(main, "AfterLicenseChecked"), f =>
			{
				Find<ComboBox>(f, "cbPhysician").SelectedValue = physician;
				Find<TextBox>(f, "tPassword").Text = "pw";
				Find<Button>(f, "bOK").PerformClick();
			});
			Assert.Equal(physician, Field<int>(main, "physician_id"));
			return main;
		}

		static void Query(Mainform main)
		{
			// The button stays disabled while the query runs and is enabled again when the results
			// are in, so its state serves as the finish signal.
			Call(main, "QueryBtn_Click", null, EventArgs.Empty);
			Assert.False(Field<Button>(main, "QueryBtn").Enabled);
			Pump(() => Field<Button>(main, "QueryBtn").Enabled);
		}

		[Fact]
		public void Add_patient_refuses_an_empty_field_and_a_taken_HN_then_saves_in_the_account_and_keeps_the_size()
		{
			string tag = Tag("Add");
			int doc = Physician(tag);
			// The H1 patient belongs to a second physician, so doc's list starts empty while H1 is
			// already taken.
			Patient(Physician(tag + "o"), "Other" + tag, tag + "H1", tag + "I1");
			using (Mainform main = Start(doc))
			{
				Assert.Equal(0, Field<DataView>(main, "dvPatient").Count);
				WithDialog<FormAddPatient>(() => Call(main, "bPatientAdd_Click", null, EventArgs.Empty), f =>
				{
					Assert.Equal("Add Patient", f.Text);
					Assert.Equal(new System.Drawing.Size(700, 500), f.Size);
					Assert.Equal(300, Find<SplitContainer>(f, "splitContainer1").SplitterDistance);
					Assert.Equal("Dr. " + tag + " Test", Find<TextBox>(f, "tPhysician").Text);
					var save = Find<Button>(f, "bSave");
					var message = Find<Label>(f, "lMessage");
					// Index 3 of the initial list and index 1 of the sex list are expected to be
					// Mrs. and Female, as the check after saving shows.
					Find<ComboBox>(f, "cbInitial").SelectedIndex = 3;
					Find<ComboBox>(f, "cbSex").SelectedIndex = 1;
					Find<TextBox>(f, "tLastName").Text = "Kaew";
					Find<TextBox>(f, "tHN").Text = tag + "H1";
					// the registered patients list follows the HN typed
					Assert.Equal(1, ((DataView)Find<DataGridView>(f, "dgRegister").DataSource).Count);
					// The first name is still empty, so the save is refused and the form stays
					// open.
					save.PerformClick();
					Assert.Contains("Please fill in", message.Text);
					Find<TextBox>(f, "tFirstName").Text = "Anong" + tag;
					save.PerformClick();
					Assert.Contains("belongs to another patient", message.Text);
					Assert.True(f.Visible);
					// With a free HN the next save goes through and closes the dialog, ending the
					// modal loop; the new size is written back in Size.ToString form.
					Find<TextBox>(f, "tHN").Text = tag + "H2";
					Find<DateTimePicker>(f, "dtBirthDate").Value = new DateTime(1979, 5, 6);
					f.Size = new System.Drawing.Size(800, 600);
					save.PerformClick();
				});
				Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM PatientLog l JOIN Patient p ON p.Patient_id = l.Patient_id "
					+ "WHERE l.Physician_id = @p0 AND p.HN = @p1", doc, tag + "H2")));
				Assert.Equal("Mrs. Female 1979-05-06", Sql("SELECT Initial FROM Patient WHERE HN = @p0", tag + "H2").ToString().Trim() + " "
					+ Sql("SELECT Sex FROM Patient WHERE HN = @p0", tag + "H2").ToString().Trim() + " "
					+ Convert.ToDateTime(Sql("SELECT BirthDate FROM Patient WHERE HN = @p0", tag + "H2")).ToString("yyyy-MM-dd"));
				DataView view = Field<DataView>(main, "dvPatient");
				Assert.Equal("Anong" + tag, view.Cast<DataRowView>().Single()["FirstName"].ToString().Trim());
				Assert.Equal("{Width=800, Height=600}", Mainform.ConfigureFile.read("/colposcopy/config/AddPatSize"));
			}
		}

		[Fact]
		public void Edit_patient_keeps_its_own_HN_refuses_a_taken_ID_card_and_saves()
		{
			string tag = Tag("Edit");
			int doc = Physician(tag);
			// Two patients of one physician, so the other patient's ID card is already taken.
			Patient(doc, "Busaba" + tag, tag + "H1", tag + "I1");
			Patient(doc, "Chanya" + tag, tag + "H2", tag + "I2");
			using (Mainform main = Start(doc))
			{
				var grid = Field<DataGridView>(main, "dgPatientList");
				grid.ClearSelection();
				// The edit acts on the selected row of the patient grid, here the H1 patient.
				grid.Rows.Cast<DataGridViewRow>().First(r => ((DataRowView)r.DataBoundItem)["HN"].ToString().Trim() == tag + "H1").Selected = true;
				WithDialog<FormAddPatient>(() => Call(main, "bPatientEdit_Click", null, EventArgs.Empty), f =>
				{
					Assert.Equal("Edit Patient", f.Text);
					Assert.Equal("Busaba" + tag, Find<TextBox>(f, "tFirstName").Text);
					Assert.Equal("Female", Find<ComboBox>(f, "cbSex").Text);
					Assert.Equal(new DateTime(1980, 1, 2), Find<DateTimePicker>(f, "dtBirthDate").Value.Date);
					Find<TextBox>(f, "tLastName").Text = "Changed";
					Find<TextBox>(f, "tIdCard").Text = tag + "I2";
					// The unchanged HN H1 is not reported as taken, but I2 belongs to the other
					// patient.
					Find<Button>(f, "bSave").PerformClick();
					Assert.Contains("ID card " + tag + "I2 belongs to another patient", Find<Label>(f, "lMessage").Text);
					Find<TextBox>(f, "tIdCard").Text = tag + "I3";
					Find<Button>(f, "bSave").PerformClick();
				});
				Assert.Equal(tag + "I3", Sql("SELECT IdCard FROM Patient WHERE HN = @p0", tag + "H1").ToString().Trim());
				DataView view = Field<DataView>(main, "dvPatient");
				Assert.Equal(2, view.Count);
				Assert.Contains(view.Cast<DataRowView>(), r => r["LastName"].ToString().Trim() == "Changed");
			}
		}

		[Fact]
		public void Worklist_query_by_date_and_modality_filter_by_patient_ID_and_hide_the_pane()
		{
			using (Mainform main = Start(Physician(Tag("Mwl"))))
			{
				var hn = Field<TextBox>(main, "tMwlSearchHn");
				var grid = Field<DataGridView>(main, "dgvWorklist");
				var total = Field<TextBox>(main, "tTotalMwl");
				// Set and cleared before any query has filled the grid.
				hn.Text = "HN000";
				hn.Text = "";

				// th-TH settings: the date still goes out as a Gregorian DICOM date
				Field<CheckBox>(main, "checkBox1").Checked = true;
				// Only entries dated 2026-01-01 with modality US; one such entry, HN000123, is in
				// the fixture.
				Field<DateTimePicker>(main, "dateExact").Value = new DateTime(2026, 1, 1);
				Query(main);
				Assert.Equal("1", total.Text);
				Assert.Equal("HN000123", Field<DataTable>(main, "rq").Rows[0]["Patient ID"]);

				Field<CheckBox>(main, "checkBox1").Checked = false;
				Field<CheckBox>(main, "checkBox2").Checked = true;
				// From 2026-01-02 on with no end date, only the third entry, dated 2026-01-03, is
				// found.
				Field<DateTimePicker>(main, "dateStartDate").Value = new DateTime(2026, 1, 2);
				Query(main);
				Assert.Equal("1", total.Text);
				Assert.Equal("HN000789", Field<DataTable>(main, "rq").Rows[0]["Patient ID"]);
				Field<CheckBox>(main, "checkBox3").Checked = true;
				// An end date of 2026-01-02 shuts out 2026-01-03, so nothing is found.
				Field<DateTimePicker>(main, "dateEndDate").Value = new DateTime(2026, 1, 2);
				Query(main);
				Assert.Equal("0", total.Text);

				Field<CheckBox>(main, "checkBox2").Checked = false;
				Field<CheckBox>(main, "checkBox3").Checked = false;
				// No date and any modality give all three entries. The HN box filters only the
				// grid, so tTotalMwl stays at 3 while one row, HN000456, is shown.
				Field<CheckBox>(main, "cbAnyModality").Checked = true;
				hn.Text = "HN0004";
				Query(main);
				Assert.Equal("3", total.Text);
				Assert.Equal("HN000456", Assert.Single(grid.Rows.Cast<DataGridViewRow>()).Cells["Patient ID"].Value);
				// The station name narrows the query to two entries; the HN0004 filter still holds
				// and neither entry matches it, so the grid is empty.
				Field<TextBox>(main, "StationNameEdit").Text = "NVSTATION";
				Query(main);
				Assert.Equal("2", total.Text);
				Assert.Empty(grid.Rows);

				var split = Field<SplitContainer>(main, "splitContainer3");
				// (the setup menu holding it is an administrator's)
				Call(main, "mnuHideMwl_Click", null, EventArgs.Empty);
				// The menu toggles the pane, and a second click opens it again.
				Assert.True(split.Panel2Collapsed);
				Call(main, "mnuHideMwl_Click", null, EventArgs.Empty);
				Assert.False(split.Panel2Collapsed);
			}
		}

		[Fact]
		public void Patient_from_a_worklist_row_splits_the_Thai_name_by_the_format()
		{
			string tag = Tag("Row");
			int doc = Physician(tag);
			using (Mainform main = Start(doc))
			{
				Field<CheckBox>(main, "cbAnyModality").Checked = true;
				Query(main);
				var grid = Field<DataGridView>(main, "dgvWorklist");
				grid.ClearSelection();
				// Selecting the row fills the fields that a new patient is built from, with the
				// name split by I^N^S into initial, name and surname.
				grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Patient ID"].Value == "HN000789").Selected = true;
				Assert.Equal("นาง", Field<string>(main, "pInitial"));
				Assert.Equal("มาลี", Field<string>(main, "pName"));
				Assert.Equal("สุขใจ", Field<string>(main, "pSurName"));
				// The date is given in the Thai calendar of th-TH: 1990 + 543 = 2533, in the
				// yyyy-MM-dd format.
				Assert.Equal("2533-07-20", Field<string>(main, "pBd"));
				Assert.Equal("ACC0003", Field<string>(main, "mwlSelectedAccNum"));
				Assert.Equal("2.25.3", Field<string>(main, "mwlSelectedStudyUid"));

				WithDialog<FormAddPatient>(() => Call(main, "bNewPatientFromMwl_Click", null, EventArgs.Empty), f =>
				{
					Assert.Equal("นาง", Find<ComboBox>(f, "cbInitial").Text);
					Assert.Equal("มาลี", Find<TextBox>(f, "tFirstName").Text);
					Assert.Equal("สุขใจ", Find<TextBox>(f, "tLastName").Text);
					Assert.Equal("HN000789", Find<TextBox>(f, "tHN").Text);
					// The date picker holds the Gregorian date again.
					Assert.Equal(new DateTime(1990, 7, 20), Find<DateTimePicker>(f, "dtBirthDate").Value.Date);
					Find<ComboBox>(f, "cbSex").SelectedIndex = 0;
					Find<Button>(f, "bSave").PerformClick();
				});
				Assert.Equal("มาลี", Field<DataView>(main, "dvPatient").Cast<DataRowView>().Single()["FirstName"].ToString().Trim());
				// Stored as a Gregorian date, not in the Buddhist year shown for the row.
				Assert.Equal("1990-07-20", Convert.ToDateTime(Sql("SELECT BirthDate FROM Patient WHERE HN = 'HN000789'")).ToString("yyyy-MM-dd"));
			}
		}

		[Fact]
		public void Test_DCM_file_shows_the_tag_summary_or_why_it_cannot()
		{
			// A valid DICOM file and a text file that is not one; both go through the same window.
			string txt = Path.Combine(dir, "t.txt"), dcm = Path.Combine(dir, "t.dcm");
			File.WriteAllText(txt, "(0008,0005) CS [ISO_IR 192]\n(0008,0016) UI [1.2.840.10008.5.1.4.1.1.7]\n(0008,0018) UI [2.25.99]\n"
				+ "(0008,0060) CS [OT]\n(0010,0010) PN [สมศรี^ทดสอบ]\n(0010,0020) LO [HN555]\n", new UTF8Encoding(false));
			// +F writes a DICOM file with a meta header from the text dump.
			DicomPeersFixture.Run("dump2dcm", $"+F \"{txt}\" \"{dcm}\"");
			// Restored in finally, so later tests don't post into a PostedHere that nothing
			// drains.
			SynchronizationContext previous = SynchronizationContext.Current;
			using (Mainform main = Start(Physician(Tag("Dcm"))))
			try
			{
				foreach (string file in new[] { dcm, txt })
				{
					// as on the program's UI thread, the awaits come back to this thread (Mono's
					// WinForms context posts to the thread that first made one, maybe another test's)
					var posted = new PostedHere();
					SynchronizationContext.SetSynchronizationContext(posted);
					// showDicomTags returns a Task whose continuations go to posted; Pump runs
					// them on this thread until the task ends.
					var shown = (Task)Call(main, "showDicomTags", file);
					Pump(() => { posted.Run(); return shown.IsCompleted; });
					// The last window named FormDicomTags is the one this pass opened; disposing
					// it at the end lets the next pass find its own.
					Form f = Application.OpenForms.Cast<Form>().Last(o => o.Name == "FormDicomTags");
					string text = f.Controls.OfType<TextBox>().Single().Text;
					if (file == dcm)
					{
						Assert.Equal("DICOM: t.dcm", f.Text);
						Assert.Contains("(0010,0010) PatientName : สมศรี^ทดสอบ", text);
						Assert.Contains("(0010,0020) PatientID : HN555", text);
					}
					else
					{
						// The text file still opens the window, with the reason given in its text
						// box.
						Assert.Contains("The DICOM file could not be read", text);
					}
					f.Dispose();
				}
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}
	}
}
