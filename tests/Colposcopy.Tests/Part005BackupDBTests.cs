using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BackupDB;
using Xunit;

namespace Colposcopy.Tests
{
	/// <summary>A stand-in of its own whose Colposcopy file is where BackupDB looks: data\Colposcopy_Data.MDF
	/// beside the executable (here the test host; the "WinForms" collection holds StartupPathLock), so backing
	/// up copies the very file the server has attached.</summary>
	public sealed class BackupServerFixture : SqlServerFixture
	{
		public BackupServerFixture() : base(Path.Combine(Application.StartupPath, "data", "Colposcopy_Data.MDF"))
		{
		}

		public override void Dispose()
		{
			base.Dispose();
			File.Delete(DataFile);
		}
	}

	// 005 BackupDB: JOBS.md B1 (back up), B2 (restore), B3 (Alter View_ExcelColpoAssessment), each run
	// from its button or menu in the window. Windows need a display (xvfb-run); the file dialogs and
	// message boxes are answered by Run. colposcopy.conf beside the test host points at the stand-in.
	[Collection("WinForms")]
	public class Part005BackupDBTests : IClassFixture<BackupServerFixture>, IDisposable
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		readonly BackupServerFixture m_sql;
		readonly string m_backup;

		public Part005BackupDBTests(BackupServerFixture sql)
		{
			m_sql = sql;
			m_backup = Path.Combine(sql.DataDir, "backup-" + Guid.NewGuid().ToString("N") + ".MDF");
		}

		static string Conf { get { return Path.Combine(Application.StartupPath, "colposcopy.conf"); } }

		public void Dispose()
		{
			File.Delete(Conf);
		}

		// Opens the window, runs one handler on an STA thread and returns the status text; file dialogs
		// answer OK with file, message boxes are recorded in messages and answered OK.
		string Run(string handler, string file, List<string> messages)
		{
			File.WriteAllText(Conf, "<colposcopy><config><server>" + m_sql.Server + "</server><login>" + m_sql.Login +
				"</login><password>" + m_sql.Password + "</password></config></colposcopy>");
			string status = null;
			Exception error = null;
			var thread = new Thread(() => {
				var timer = new System.Windows.Forms.Timer { Interval = 50 };
				try
				{
					using (var form = new FormBackDB())
					{
						timer.Tick += (s, e) => Answer(form, file, messages);
						timer.Start();
						form.Show();
						form.GetType().GetMethod(handler, Any).Invoke(form, new object[] { form, EventArgs.Empty });
						status = ((TextBox)form.GetType().GetField("tStatus", Any).GetValue(form)).Text;
					}
				}
				catch (Exception e) { error = e; }
				timer.Dispose();
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null) throw new Exception("UI thread: " + error, error);
			return status;
		}

		static void Answer(FormBackDB form, string file, List<string> messages)
		{
			foreach (string name in new[] { "saveFileDialog1", "openFileDialog1" })
			{
				var dialog = (FileDialog)form.GetType().GetField(name, Any).GetValue(form);
				var dialogForm = (Form)typeof(CommonDialog).GetField("form", Any).GetValue(dialog);
				if (dialogForm != null && dialogForm.Visible)
				{
					dialog.FileName = file;
					// Mono's dialog turns a close it did not start itself into Cancel unless told otherwise.
					typeof(FileDialog).GetField("disable_form_closed_event", Any).SetValue(dialog, true);
					dialogForm.DialogResult = DialogResult.OK;
					return;
				}
			}
			foreach (Form f in Application.OpenForms)
			{
				if (f.GetType().Name == "MessageBoxForm")
				{
					messages.Add((string)f.GetType().GetField("msgbox_text", Any).GetValue(f));
					f.DialogResult = DialogResult.OK;
					return;
				}
			}
		}

		string FirstName()
		{
			return m_sql.Agent().Get_Physician().Tables[0].Rows[0]["FirstName"].ToString();
		}

		[Fact]
		public void Backup_then_restore_brings_back_the_rows_of_the_backup()
		{
			string before = FirstName();
			var messages = new List<string>();
			string status = Run("bBackup_Click", m_backup, messages);
			Assert.True(status.Contains(" - Copy backup file succesfully."), status);
			Assert.Empty(messages);
			Assert.Equal(File.ReadAllBytes(m_sql.DataFile), File.ReadAllBytes(m_backup));

			DbAgent.CDbAgent agent = m_sql.Agent();
			DataSet ds = agent.Get_Physician();
			ds.Tables[0].Rows[0]["FirstName"] = "Changed";
			Assert.Equal(1, agent.Update_Physician(ds));
			Assert.Equal("Changed", FirstName());

			status = Run("bRestore_Click", m_backup, messages);
			Assert.True(status.Contains(" - Copy restored file succesfully."), status);
			Assert.Empty(messages);
			Assert.Equal(before, FirstName());
		}

		[Fact]
		public void Restore_without_the_data_file_reports_that_nothing_was_restored()
		{
			// The server keeps the database in a file elsewhere, so data\Colposcopy_Data.MDF is missing.
			DbAgent.CDbAgent master = m_sql.Agent("master");
			string elsewhere = Path.Combine(m_sql.DataDir, "elsewhere.MDF");
			Assert.Equal("Successful", master.DetachedDB("Colposcopy"));
			File.Move(m_sql.DataFile, elsewhere);
			File.Copy(elsewhere, m_backup);
			Assert.Equal("Successful", master.AttachedDB("Colposcopy", elsewhere));
			try
			{
				var messages = new List<string>();
				string status = Run("bRestore_Click", m_backup, messages);
				Assert.True(status.Contains(" - Data file not found, nothing restored: "), status);
				Assert.DoesNotContain("succesfully", status);
				// The attach from the missing file then fails and says so.
				Assert.Single(messages);
				Assert.Contains("-Fail!- Please check Colposcopy_Data.MDF file", messages[0]);
			}
			finally
			{
				try { master.DetachedDB("Colposcopy"); } catch (System.Data.SqlClient.SqlException) { }
				File.Move(elsewhere, m_sql.DataFile);
				Assert.Equal("Successful", master.AttachedDB("Colposcopy", m_sql.DataFile));
			}
		}

		[Fact]
		public void Alter_View_ExcelColpoAssessment_from_the_administrator_menu()
		{
			var messages = new List<string>();
			Run("menuItem4_Click", null, messages);
			Assert.Equal(new[] { "Alter View_ExcelColpoAssessment successfully." }, messages);
			DataTable view = m_sql.Agent().GetDataTable("SELECT * FROM View_ExcelColpoAssessment");
			Assert.Contains("tZoneDescribe", view.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
		}
	}
}
