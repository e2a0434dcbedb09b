/*
 * Drives the admin menus of Mainform in process against a SQL Server fixture. The constructor
 * writes a config file pointing at the fixture and adds the 'hist' physician unless that login
 * already exists. It then creates Mainform and logs in as ADMIN by answering the login dialog that
 * AfterLicenseChecked raises. Private fields and methods of Mainform are reached by reflection
 * through Get, Set and Call, and Sql runs statements on the Colposcopy database to set up or check
 * state. Click runs an action while a WinForms timer answers and closes each modal form or message
 * box, so dialogs do not block the test; Menu and Sampling are built on it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LibConfigureFile;
using Xunit;
using static Colposcopy.Tests.WinFormsDriver;

namespace Colposcopy.Tests
{
	// 004 admin menus (JOBS.md C13, issue 13) behind the licence, on their own SQL Server stand-in:
	// the admin logs in, each menu item is clicked, and the window it opens (log, images, history,
	// message) is read and closed from a timer.
	[Collection("WinForms")]
	public class Part004AdminTests : IClassFixture<SqlServerFixture>, IDisposable
	{
		readonly SqlServerFixture db;
		/// <summary>
		/// A random file name gives each test instance its own folder for the config, logs and
		/// backups.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "colpoadmin" + Path.GetRandomFileName());
		readonly Mainform main;

		public Part004AdminTests(SqlServerFixture db)
		{
			this.db = db;
			Directory.CreateDirectory(dir);
			string conf = Path.Combine(dir, "colposcopy.conf");
			// The config carries the fixture's server and credentials and unit 1, with the
			// automatic SQL service off and both Fix flags True; the log viewer test expects a
			// click to turn them to False.
			File.WriteAllText(conf, "<?xml version=\"1.0\" encoding=\"utf-8\"?><colposcopy><config><server>" + db.Server
				+ "</server><login>" + db.Login + "</login><password>" + db.Password + "</password><unitid>1</unitid>"
				+ "<sqlServiceName>MSSQL$NORNEVAN</sqlServiceName><autoSqlService>False</autoSqlService>"
				+ "<FixSplitPanel>True</FixSplitPanel><FixCaptureFrame>True</FixCaptureFrame></config></colposcopy>");
			// one physician in the lists (the stand-in types an empty assistant list's name column as int)
			Sql("IF NOT EXISTS (SELECT 1 FROM Physician WHERE Login = 'hist') INSERT INTO Physician (Initial, FirstName, LastName, bAdmin, Login, Password, bHideList) VALUES ('Dr.', 'Hist', 'Test', 0, 'hist', 'pw', 0)");
			main = new Mainform();
			// ConfigureFile is static, so each test instance replaces it with its own file.
			Mainform.ConfigureFile = new ClassConfigureFile(conf);
			// The upgrade log is redirected into the temp folder so tests can read it back.
			Set("migrationLogFile", Path.Combine(dir, "migrationLog.txt"));
			Call("restoreLayout");
			// the admin logs in by the typed login
			Click(() => Call("AfterLicenseChecked"), f =>
			{
				var combo = (ComboBox)f.Controls.Find("cbPhysician", true)[0];
				// Clearing the selection makes the typed "ADMIN" the login the dialog uses.
				combo.SelectedIndex = -1;
				combo.Text = "ADMIN";
				((TextBox)f.Controls.Find("tPassword", true)[0]).Text = "admin";
				((Button)f.Controls.Find("bOK", true)[0]).PerformClick();
			});
		}

		public void Dispose()
		{
			main.Dispose();
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		object Sql(string sql, params object[] args)
		{
			// The connection string is built from the fixture values, always against the
			// Colposcopy catalog.
			using (var c = new SqlConnection("data source=" + db.Server + ";initial catalog=Colposcopy;user id=" + db.Login + ";password=" + db.Password))
			using (var cmd = new SqlCommand(sql, c))
			{
				// Arguments are bound by position as @p0, @p1 and so on; AddWithValue takes the
				// SQL type from the .NET value, such as byte[] for pictures.
				for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
				c.Open();
				// ExecuteScalar returns the first column of the first row, or null when there are
				// no rows, which DDL callers ignore.
				return cmd.ExecuteScalar();
			}
		}

		/// <summary>
		/// An unknown name makes GetField or GetMethod return null, so the call then throws
		/// NullReferenceException.
		/// </summary>
		T Get<T>(string name) => (T)typeof(Mainform).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
		void Set(string name, object value) => typeof(Mainform).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, value);
		void Call(string name) => typeof(Mainform).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, null);

		/// <summary>Runs action while a timer hands each window it opens to answer (when given) and closes it.</summary>
		static void Click(Action action, Action<Form> answer = null)
		{
			// A WinForms timer ticks on the UI thread, so it still fires inside the modal loop of
			// a dialog that action opens.
			var timer = new Timer { Interval = 100 };
			Exception failed = null;
			timer.Tick += (s, e) =>
			{
				// ToList takes a snapshot because closing a form changes OpenForms; message boxes
				// are also matched by their type name.
				foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && (f.Modal || f.GetType().Name.Contains("MessageBox"))).ToList())
				{
					try { answer?.Invoke(f); }
					catch (Exception ex) { failed = failed ?? ex; }
					if (f.Visible) f.Close();
				}
			};
			timer.Start();
			try { action(); }
			finally { timer.Dispose(); }
			// Failures inside answer are rethrown after action returns, so an assert inside a
			// dialog fails the test.
			if (failed != null) throw failed;
		}

		/// <summary>Clicks the menu item and returns the text of the log window it shows.</summary>
		string Menu(string item)
		{
			string shown = null;
			// Only a FormLogView sets shown; any other form, such as a message box that follows,
			// keeps the captured text.
			Click(() => Get<ToolStripMenuItem>(item).PerformClick(), f => shown = f is FormLogView ? f.Controls.Find("tLog", true)[0].Text : shown);
			Assert.NotNull(shown);
			return shown;
		}

		[Fact]
		public void Upgrade_runs_the_blocks_an_older_database_lacks_logs_each_step_and_the_new_version()
		{
			// a database at 11.0.3: before InitialPatient, SexPatient and the physician log detail
			foreach (string t in new[] { "PhysicianLogDetail", "InitialPatient", "SexPatient" }) Sql("DROP TABLE " + t);
			// Dropping three tables and storing 11.0.3 makes the database look older, so the
			// upgrade has blocks to run.
			Sql("UPDATE InstallOrganize SET version = '11.0.3'");
			string log = Menu("upgradeSQLManuallyToolStripMenuItem");

			Assert.Contains("database version 11.0.3", log);
			Assert.Contains("RevisedV1104_CreatInitialPatientTable: ", log);
			Assert.Contains("RevisedV1104_CreatePhysicianLogAndLogDetailTable: ", log);
			Assert.Contains("Add_DicomColumns_PatientLogDetail: Add StudyInstanceUID", log);
			// Version steps are logged in order, with 11.0.4 before 12.1.0 and after the block
			// that creates the initial patient table.
			Assert.True(log.IndexOf("Update_version 11.0.4: 1 row(s)") < log.IndexOf("Update_version 12.1.0: 1 row(s)"));
			Assert.True(log.IndexOf("Update_version 11.0.4") > log.IndexOf("RevisedV1104_CreatInitialPatientTable"));
			// blocks the probes find in place, or older than the stored version, do not run
			Assert.DoesNotContain("Add_tableCytology", log);
			Assert.DoesNotContain("RevisedV73_CreatView_ImageList", log);
			Assert.Equal("12.1.0", Get<string>("dbVersion"));
			Assert.Equal("12.1.0", Sql("SELECT version FROM InstallOrganize").ToString().Trim());
			// The dropped initial patient table is back exactly once.
			Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM sys.tables WHERE name = 'initialPatient'")));
			// The same steps are also written to migrationLogFile.
			Assert.Contains("Update_version 12.1.0", File.ReadAllText(Get<string>("migrationLogFile")));

			// run again: nothing is missing, nothing runs
			log = Menu("upgradeSQLManuallyToolStripMenuItem");
			// A second run finds nothing missing, so no version step is logged.
			Assert.DoesNotContain("Update_version", log);
			Assert.Contains("completed: database version 12.1.0", log);
		}

		/// <summary>Opens the sampling viewer: each image id with its comparison line and both pictures shown.</summary>
		List<string> Sampling()
		{
			var seen = new List<string>();
			Click(() => Get<ToolStripMenuItem>("samplingViewOriginalVSCopyImageToolStripMenuItem").PerformClick(), f =>
			{
				// Selecting each index loads both pictures for that image, and the comparison
				// label text is collected.
				var list = (ListBox)f.Controls.Find("lbImages", true)[0];
				for (int i = 0; i < list.Items.Count; i++)
				{
					list.SelectedIndex = i;
					Assert.NotNull(((PictureBox)f.Controls.Find("picOriginal", true)[0]).Image);
					Assert.NotNull(((PictureBox)f.Controls.Find("picCopy", true)[0]).Image);
					seen.Add(f.Controls.Find("lCompare", true)[0].Text);
				}
			});
			return seen;
		}

		[Fact]
		public void Image_migration_adds_copies_rechecks_switches_samples_rolls_back_and_drops()
		{
			// pictures in the old image columns
			Sql("ALTER TABLE ImageList ALTER COLUMN Picture image NULL");
			Sql("ALTER TABLE ColpoAssessment ALTER COLUMN Pic1 image NULL");
			Sql("ALTER TABLE ColpoAssessment ALTER COLUMN Pic2 image NULL");
			// Two PNG byte arrays, red and blue, go into the old Picture column.
			var pics = new[] { Png(Color.Red), Png(Color.Blue) };
			foreach (byte[] p in pics)
				Sql("INSERT INTO ImageList (PatientLogDetail_id, SetDefault, Caption, Comment, Picture) VALUES (1, 0, 'cap', '', @p0)", p);

			Assert.Contains("Add new columns PicBin into ImageList table successfully.", Menu("addVariableBinaryMaxToImageTableToolStripMenuItem"));
			// Before the copy, the recheck counts both ImageList rows as missing and none in
			// ColpoAssessment.
			Assert.Contains("MissingImageList=2, MissingPic1=0, MissingPic2=0: copy not complete", Menu("recheckCompletionOfCopyImageProcessToolStripMenuItem"));
			Assert.Contains("Copy Picture into new columns PicBin", Menu("copyImageToVariableBinaryToolStripMenuItem"));
			Assert.Contains("copy complete", Menu("recheckCompletionOfCopyImageProcessToolStripMenuItem"));
			List<string> before = Sampling();
			Assert.Equal(2, before.Count);
			// Each comparison line ends in "same" when the copy matches the original.
			Assert.All(before, s => Assert.EndsWith("same", s));

			Assert.Contains("RenameColumnsToVarBin: done, IsUsingVarBinary=True", Menu("startUsingImageFromVariableBinaryToolStripMenuItem"));
			// After the switch, both original pictures remain in Picture_Old.
			Assert.Equal(2, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ImageList WHERE Picture_Old IS NOT NULL")));
			Assert.All(Sampling(), s => Assert.EndsWith("same", s));

			Assert.Contains("RenameColumnsToImage: done, IsUsingVarBinary=False", Menu("rollbackUsingPictureFromImageOldTypeToolStripMenuItem"));
			// The rollback leaves PicBin filled for both rows.
			Assert.Equal(2, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ImageList WHERE PicBin IS NOT NULL")));

			// Switching again comes first because dropping removes the _Old columns.
			Menu("startUsingImageFromVariableBinaryToolStripMenuItem");
			Assert.Contains("ลบคอลัมน์ Picture_Old / Pic1_Old / Pic2_Old เรียบร้อยแล้ว", Menu("dropImageColumnToolStripMenuItem"));
			// After the drop, Picture holds the copied bytes; the newest row equals the blue PNG.
			Assert.True(pics[1].SequenceEqual((byte[])Sql("SELECT Picture FROM ImageList WHERE Picture IS NOT NULL ORDER BY ImageList_id DESC")));
			// With the old columns gone, both rollback and a new start report that there is
			// nothing to do.
			Assert.Contains("nothing to roll back to", Menu("rollbackUsingPictureFromImageOldTypeToolStripMenuItem"));
			Assert.Contains("not started", Menu("startUsingImageFromVariableBinaryToolStripMenuItem"));
		}

		[Fact]
		public void Tuners_and_char_to_nvarchar_log_the_errors_the_server_answers()
		{
			// MasterDbTuner throws on the refused catalog view master.sys.database_files: the menu logs it
			string log = Menu("masterDbAutoTuneToolStripMenuItem");
			Assert.Contains("=== MasterDB Auto-Tune Started ===", log);
			// The tuner's error is logged instead of thrown.
			Assert.Contains("ERROR in Master DB Auto Tune: ", log);
			// the configurator logs each step's own error and goes on
			log = Menu("sqlServerConfiguratorToolStripMenuItem");
			// The configurator logs the SetupMaxDop error and still reaches its completion line.
			Assert.Contains("ERROR in SetupMaxDop: ", log);
			Assert.Contains("sp_configure", log);
			Assert.Contains("=== SQL Server Auto-Setup Completed ===", log);
			// the cursor of AlterCharToNvarchar is refused: the log shows the error
			log = Menu("alterCharToVarcharInSQLTableToolStripMenuItem");
			Assert.Contains("AlterCharToNvarchar:", log);
			Assert.Contains("CURSOR", log);
		}

		[Fact]
		public void Log_viewers_show_the_lines_written_and_the_settings_backup_and_fix_items_are_saved()
		{
			// The line is appended to the migration log, and the log viewer must show it.
			ClassLogManager.Write(Get<string>("migrationLogFile"), "line the test wrote");
			Assert.Contains("line the test wrote", Menu("viewLogFileToolStripMenuItem"));
			string pacs = Path.Combine(dir, "pacsLog.txt");
			File.WriteAllText(pacs, "sent to PACS\r\n");
			// logFilePath is pointed at the file written above for the DICOM log viewer.
			Set("logFilePath", pacs);
			Assert.Contains("sent to PACS", Menu("mnuViewDcmLog"));
			// No performance log exists, so the viewer reports "No log file".
			Assert.Contains("No log file", Menu("imagePerformaceLogToolStripMenuItem"));

			string conf = Mainform.ConfigureFile.XmlFileNamePath;
			// Click dismisses any dialog the save shows; the .bak copy must contain the server
			// name.
			Click(() => Get<ToolStripMenuItem>("menuSaveConfigFile").PerformClick());
			Assert.Contains(db.Server, File.ReadAllText(conf + ".bak"));

			// Both flags start True in the config, and one click turns each to False in the UI and
			// in the file.
			Get<ToolStripMenuItem>("menuFixSplitPanel").PerformClick();
			Assert.False(Get<SplitContainer>("splitContainer1").IsSplitterFixed);
			Assert.Equal("False", Mainform.ConfigureFile.read("/colposcopy/config/FixSplitPanel"));
			Get<ToolStripMenuItem>("menuFixCaptureFrame").PerformClick();
			Assert.False(Get<ToolStripMenuItem>("menuFixCaptureFrame").Checked);
			Assert.Equal("False", Mainform.ConfigureFile.read("/colposcopy/config/FixCaptureFrame"));
		}

		[Fact]
		public void Log_in_history_lists_the_physicians_logins()
		{
			int doc = Convert.ToInt32(Sql("SELECT Physician_id FROM Physician WHERE Login = 'hist'"));
			var agent = db.Agent();
			// Two logins one and two hours ago are recorded for the 'hist' physician.
			agent.Add_PhysicianLog(doc, DateTime.Now.AddHours(-2));
			agent.Add_PhysicianLog(doc, DateTime.Now.AddHours(-1));
			int shown = -1;
			Click(() => Get<ToolStripMenuItem>("physicianLogInHistoryToolStripMenuItem").PerformClick(), f =>
			{
				var physicians = (DataGridView)f.Controls.Find("dgPhysician", true)[0];
				// The row is found by FirstName through its DataRowView, and setting CurrentCell
				// loads that physician's details.
				DataGridViewRow row = physicians.Rows.Cast<DataGridViewRow>().First(r => ((DataRowView)r.DataBoundItem)["FirstName"].ToString() == "Hist");
				physicians.CurrentCell = row.Cells[0];
				shown = ((DataGridView)f.Controls.Find("dgDetail", true)[0]).Rows.Count;
			});
			// Both recorded logins are listed.
			Assert.Equal(2, shown);
		}
	}
}
