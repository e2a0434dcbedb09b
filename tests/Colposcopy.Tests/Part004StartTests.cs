/*
 * Hosts the main window on its own STA thread and checks start-up behaviour: default settings are
 * written when no config file exists, a .bak file is restored, unlicensed starts are rejected,
 * window layout survives a restart through the config file, and the patient and reminder searches
 * filter their views. Get and Call use reflection to reach private controls and handlers. Run
 * executes each test body while a timer answers message boxes and records their text. Each test
 * instance uses a private temp folder for colposcopy.conf and removes license.xml before and after
 * it runs, so tests don't see each other's settings or licence.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LibConfigureFile;
using Xunit;

namespace Colposcopy.Tests
{
	// 004 start: JOBS.md C1 (settings), C2 (licence), C3 (layout), and the list filters that
	// the constructor wires. Windows need a display (xvfb-run); message boxes are answered by
	// Run, which finds Mono's message box form.
	[Collection("WinForms")]
	public class Part004StartTests : IDisposable
	{
		/// <summary>
		/// Matches public and non-public instance members, which lets Get and Call reach the form's
		/// private fields and event handlers.
		/// </summary>
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		/// <summary>
		/// A misspelt field name gives a null FieldInfo and a NullReferenceException; a wrong T
		/// fails the cast.
		/// </summary>
		static T Get<T>(object o, string field) { return (T)o.GetType().GetField(field, Any).GetValue(o); }
		/// <summary>
		/// Exceptions thrown inside the invoked method arrive wrapped in TargetInvocationException.
		/// </summary>
		static object Call(object o, string method, params object[] args) { return o.GetType().GetMethod(method, Any).Invoke(o, args); }

		// Runs body on an STA thread; each message box is recorded and answered with answer.
		static List<string> Run(Action body, DialogResult answer = DialogResult.OK)
		{
			// Filled on the UI thread and read only after Join, which orders the writes before the
			// read.
			var messages = new List<string>();
			Exception error = null;
			var thread = new Thread(() => {
				// A Forms timer ticks only while its thread pumps messages, which includes the
				// modal loop inside MessageBox.Show, so ticks arrive while body is blocked on a
				// box.
				var timer = new System.Windows.Forms.Timer { Interval = 50 };
				timer.Tick += (s, e) => {
					foreach (Form f in Application.OpenForms) {
						// The message box form is an internal WinForms type, so it is matched by
						// type name and its text is read from the private msgbox_text field.
						if (f.GetType().Name == "MessageBoxForm") {
							messages.Add((string)f.GetType().GetField("msgbox_text", Any).GetValue(f));
							// Setting DialogResult closes the modal box and makes Show return
							// answer; returning here answers at most one box per 50 ms tick.
							f.DialogResult = answer;
							return;
						}
					}
				};
				timer.Start();
				// An exception escaping a thread would end the process, so it is caught here and
				// rethrown on the test thread below with the original as inner exception.
				try { body(); }
				catch (Exception e) { error = e; }
				timer.Dispose();
			});
			// WinForms windows and dialogs need a single-threaded apartment.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null) throw new Exception("UI thread: " + error, error);
			return messages;
		}

		// license.xml sits beside the executable (here the test host, see StartupPathLock). The
		// constructor points ConfigureFile at colposcopy.conf there; other tests' runs write that
		// file too, so each test moves it to a folder of its own (NewMainform).
		static string License { get { return Application.StartupPath + "\\license.xml"; } }
		/// <summary>
		/// xUnit builds a new instance per test, so each test gets its own folder; "N" formats the
		/// GUID as 32 hex digits without dashes.
		/// </summary>
		readonly string Conf = Path.Combine(Path.GetTempPath(), "start" + Guid.NewGuid().ToString("N"), "colposcopy.conf");

		public Part004StartTests()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Conf));
			File.Delete(License);
		}

		public void Dispose()
		{
			// The recursive delete also removes anything written beside the conf, such as a .bak.
			Directory.Delete(Path.GetDirectoryName(Conf), true);
			File.Delete(License);
		}

		Mainform NewMainform()
		{
			// The static ConfigureFile is replaced after the constructor has set it and before
			// Show or Mainform_Load runs, so settings are read from and written to this test's own
			// file.
			var form = new Mainform();
			Mainform.ConfigureFile = new ClassConfigureFile(Conf);
			return form;
		}

		[Fact]
		public void Start_without_conf_writes_defaults_then_stays_locked_behind_licence()
		{
			// Show raises Load, which yields exactly two boxes: creating the missing conf, then
			// rejecting the licence.
			var messages = Run(() => {
				using (var form = NewMainform()) {
					form.Show();
					Assert.Equal("Colposcopy V.12.1.0(x64)DCM", form.Text);
					Assert.Equal("104", Get<string>(form, "pacsPort"));
					Assert.Equal("th-TH", Get<string>(form, "mwlCulture"));
					Assert.Equal(180, Get<int>(form, "recLimit"));
					Assert.True(Get<PictureBox>(form, "pictureBox1").Visible);
					Assert.False(Get<Button>(form, "bPatientAdd").Enabled);
					Assert.False(Get<ToolStripMenuItem>(form, "menuSQL").Enabled);
					Assert.True(Get<ToolStripMenuItem>(form, "mnuReport").Enabled);
					// Any box these report clicks raised would be counted in messages, so the
					// count of two below also shows that they raise none while the form is locked.
					foreach (string item in new[] { "mColpoStatRpt", "mnPatVisitRpt", "mnRemindRpt" }) Get<ToolStripMenuItem>(form, item).PerformClick();
					form.Close();
				}
			});
			// A fresh reader after the UI thread ends sees what the form wrote to disk.
			Assert.Equal("(local)\\NORNEVAN", new ClassConfigureFile(Conf).read("/colposcopy/config/server"));
			Assert.Equal(2, messages.Count);
			Assert.StartsWith("Create file ", messages[0]);
			// The missing public key is the first rejection; its text is formatted (no "{0}").
			Assert.StartsWith("Error: could not import public key: ", messages[1]);
			Assert.DoesNotContain("{0}", messages[1]);
		}

		[Fact]
		public void Start_with_bak_restores_it_and_missing_keys_keep_defaults()
		{
			// The backup holds only four keys, and autoSqlService holds non-boolean text, which
			// loads as false. Keys absent from the backup, such as recLimit, keep their defaults.
			File.WriteAllText(Conf + ".bak", "<?xml version=\"1.0\"?><colposcopy><config><pacsPort>11112</pacsPort>"
				+ "<autoSqlService>any text</autoSqlService><ComboLogin>1</ComboLogin><DicomEngine>rzdcx</DicomEngine></config></colposcopy>");
			var messages = Run(() => {
				using (var form = NewMainform()) {
					// Only the load handler runs, without showing the window. Its boxes are
					// answered Yes, which accepts the restore offered by the first box.
					Call(form, "Mainform_Load", form, EventArgs.Empty);
					Assert.Equal("11112", Get<string>(form, "pacsPort"));
					Assert.False(Get<bool>(form, "b_autoSqlService"));
					Assert.True(Get<bool>(form, "bComboLogin"));
					Assert.Equal("Rzdcx", Get<object>(form, "engine").ToString());
					Assert.Equal(600, Get<int>(form, "recLimit"));
				}
			}, DialogResult.Yes);
			Assert.StartsWith("Found Backup Configure File: ", messages[0]);
			Assert.StartsWith("Create file ", messages[1]);
			Assert.Equal("11112", new ClassConfigureFile(Conf).read("/colposcopy/config/pacsPort"));
		}

		[Theory]
		[InlineData(null, null, "ไม่พบไฟล์ License.xml")]
		[InlineData("IMG", "31/12/2600", "License.xml เป็นของ NorneVanImage")]
		[InlineData("DCM", "1/1/2500", "Your license had been expired.")]
		[InlineData("DCM", "31/12/2600", "ComputerID.UUID() or BaseBoardSN error: ")]
		public void Licence_without_signature_or_key_is_rejected(string version, string expires, string message)
		{
			// With a null version no file is written, and the constructor has already deleted any
			// licence, so the first message is the missing-file one.
			if (version != null) {
				// Unsigned; the sid (a board serial by its length) cannot match: Mono has no WMI.
				File.WriteAllText(License, "<license><version>" + version + "</version><expires>" + expires
					+ "</expires><sid>BOARD-0001</sid></license>");
			}
			// Both start true so the asserts fail if the body never assigns them.
			bool licence = true, signature = true;
			var messages = Run(() => {
				using (var form = NewMainform()) {
					licence = (bool)Call(form, "checkLicense");
					signature = (bool)Call(form, "checkSignature");
				}
			});
			Assert.False(licence);
			Assert.False(signature);
			Assert.StartsWith(message, messages[0]);
			// checkSignature runs last, so the public-key rejection is always the final message.
			Assert.StartsWith("Error: could not import public key: ", messages[messages.Count - 1]);
		}

		[Fact]
		public void Layout_is_saved_on_close_and_restored_on_next_start()
		{
			Run(() => {
				using (var form = NewMainform()) {
					form.Show();
					// Close writes these splitter distances, the MWL pane flag and the location
					// into Conf.
					Get<SplitContainer>(form, "splitContainer4").SplitterDistance = 100;
					Get<SplitContainer>(form, "splitContainer6").SplitterDistance = 200;
					Get<ToolStripMenuItem>(form, "mnuHideMwl").Checked = false;
					form.Location = new System.Drawing.Point(30, 40);
					form.Close();
				}
			});
			var conf = new ClassConfigureFile(Conf);
			Assert.Equal("100", conf.read("/colposcopy/config/MainSplit4"));
			Assert.Equal("False", conf.read("/colposcopy/config/HideMwlPane"));
			Assert.Equal("30,40", conf.read("/colposcopy/config/MainLocation"));
			// A second form on the same Conf has to restore each value. HideMwlPane False leaves
			// Panel2 of splitContainer3 visible.
			Run(() => {
				using (var form = NewMainform()) {
					form.Show();
					Assert.Equal(100, Get<SplitContainer>(form, "splitContainer4").SplitterDistance);
					Assert.Equal(200, Get<SplitContainer>(form, "splitContainer6").SplitterDistance);
					Assert.False(Get<SplitContainer>(form, "splitContainer3").Panel2Collapsed);
					Assert.True(Get<SplitContainer>(form, "splitContainer4").IsSplitterFixed);
					Assert.Equal(new System.Drawing.Point(30, 40), form.Location);
				}
			});
		}

		[Fact]
		public void Patient_and_reminder_filters_narrow_the_lists()
		{
			Run(() => {
				using (var form = NewMainform()) {
					var patients = new DataTable("Patient_log");
					foreach (string c in new[] { "FirstName", "LastName", "HN", "IdCard" }) patients.Columns.Add(c);
					patients.Rows.Add("Somsri", "O'Neil", "HN001", "3100");
					patients.Rows.Add("Somchai", "Dee", "HN002", "3200");
					patients.Rows.Add("Malee", "Dee", "XN003", "3100");
					DataView dvPatient = Get<DataView>(form, "dvPatient");
					dvPatient.Table = patients;
					// Typing rebuilds the view's filter. "Som" matches the first names Somsri and
					// Somchai, giving 2.
					Get<TextBox>(form, "tSearchPatient").Text = "Som";
					Assert.Equal(2, dvPatient.Count);
					// The first-name and surname filters combine. The apostrophe in "O'N" has to
					// survive the filter expression, leaving only O'Neil.
					Get<TextBox>(form, "tSearchSurName").Text = "O'N";
					Assert.Equal(1, dvPatient.Count);
					Get<TextBox>(form, "tSearchPatient").Text = "";
					Get<TextBox>(form, "tSearchSurName").Text = "";
					// "HN" matches HN001 and HN002 but not XN003, and "31" matches the IdCard 3100
					// of Somsri and Malee; only Somsri passes both.
					Get<TextBox>(form, "tSearchHn").Text = "HN";
					Get<TextBox>(form, "tSearchId").Text = "31";
					Assert.Equal(1, dvPatient.Count);
					Assert.Equal("Somsri", dvPatient[0]["FirstName"]);

					var reminders = new DataTable("Reminder_log");
					reminders.Columns.Add("ReminderLog_id", typeof(int));
					reminders.Columns.Add("PatientName");
					reminders.Columns.Add("Note");
					reminders.Columns.Add("Status_id", typeof(int));
					reminders.Rows.Add(1, "Somsri", "repeat pap smear", 1);
					reminders.Rows.Add(2, "Malee", "biopsy result", 2);
					reminders.Rows.Add(3, "Somchai", "pap result", 2);
					var status = new DataTable("Status");
					status.Columns.Add("Status_id", typeof(int));
					status.Columns.Add("StatusDes");
					status.Rows.Add(1, "Waiting");
					status.Rows.Add(2, "Done");
					DataView dvReminder = Get<DataView>(form, "dvReminder");
					dvReminder.Table = reminders;
					var cbSearchStatus = Get<ComboBox>(form, "cbSearchStatus");
					// Binding the status table lets SelectedValue carry Status_id.
					cbSearchStatus.DataSource = status;
					cbSearchStatus.DisplayMember = "StatusDes";
					cbSearchStatus.ValueMember = "Status_id";
					// "pap" matches inside "repeat pap smear" as well as at the start of "pap
					// result", so the note search is a substring match: 2 rows.
					Get<TextBox>(form, "tSearchReminder").Text = "pap";
					Assert.Equal(2, dvReminder.Count);
					// The checkbox enables the status combo. Choosing status 2 (Done) then narrows
					// the two "pap" rows to Somchai.
					Get<CheckBox>(form, "cbEnableStatus").Checked = true;
					Assert.True(cbSearchStatus.Enabled);
					cbSearchStatus.SelectedValue = 2;
					Assert.Equal(1, dvReminder.Count);
					Assert.Equal("Somchai", dvReminder[0]["PatientName"]);
					// Clearing the text keeps the status filter: Malee and Somchai are both Done.
					Get<TextBox>(form, "tSearchReminder").Text = "";
					Assert.Equal(2, dvReminder.Count);
					// Unchecking drops the status filter, so all 3 reminders show.
					Get<CheckBox>(form, "cbEnableStatus").Checked = false;
					Assert.Equal(3, dvReminder.Count);
				}
			});
		}
	}
}
