/*
 * Runs the main window past the licence against the SQL Server database of a shared fixture, and
 * checks login, the administrator's menus, patient searches, reminders and logout. Start writes a
 * settings file, builds a Mainform and calls AfterLicenseChecked. Meanwhile WithLogins answers
 * each login dialog from a timer with the next handler, usually one built by Answer. Tests seed
 * physicians, patients and reminders with the Sql helpers under a unique tag. They then set
 * controls or call handlers by name and check both fields and database rows.
 * Part004FreshDatabaseTests reuses Start through a Part004SessionTests built on its own fixture.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LibConfigureFile;
using Xunit;
using static Colposcopy.Tests.WinFormsDriver;

namespace Colposcopy.Tests
{
	// 004 behind the licence (JOBS.md C4-C6, C9): the method that follows a passed licence, run on the
	// SQL Server stand-in; the login dialog is driven from a timer while it is shown. Windows need a
	// display (xvfb-run).
	[Collection("WinForms")]
	public class Part004SessionTests : IClassFixture<SqlServerFixture>
	{
		readonly SqlServerFixture db;

		public Part004SessionTests(SqlServerFixture db)
		{
			this.db = db;
		}

		object Sql(string sql, params object[] args)
		{
			using (var c = new SqlConnection("data source=" + db.Server + ";initial catalog=Colposcopy;user id=" + db.Login + ";password=" + db.Password))
			using (var cmd = new SqlCommand(sql, c))
			{
				for (int i = 0; i < args.Length; i++)
				{
					// A null value would leave the parameter unsent, so a null arg goes as DBNull.
					cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
				}
				c.Open();
				return cmd.ExecuteScalar();
			}
		}

		/// <summary>A physician with a unique name and login; returns its id.</summary>
		int Physician(string tag, string password, bool hidden = false)
		{
			// FirstName is the tag, LastName is Test, and Login is the tag in lower case; hidden
			// goes into bHideList.
			Sql("INSERT INTO Physician (Initial, FirstName, LastName, bAdmin, Login, Password, bHideList) VALUES ('Dr.', @p0, @p1, 0, @p2, @p3, @p4)",
				tag, "Test", tag.ToLower(), password, hidden);
			return Convert.ToInt32(Sql("SELECT Physician_id FROM Physician WHERE FirstName = @p0", tag));
		}

		/// <summary>A patient in the physician's account; returns its PatientLog_id.</summary>
		int Patient(int physician, string first, string last, string hn, string idCard)
		{
			Sql("INSERT INTO Patient (FirstName, LastName, Initial, BirthDate, Sex, HN, IdCard) VALUES (@p0, @p1, 'Mrs.', '1980-01-02', 'Female', @p2, @p3)",
				first, last, hn, idCard);
			Sql("INSERT INTO PatientLog (Physician_id, Patient_id) SELECT @p0, Patient_id FROM Patient WHERE HN = @p1", physician, hn);
			return Convert.ToInt32(Sql("SELECT l.PatientLog_id FROM PatientLog l JOIN Patient p ON p.Patient_id = l.Patient_id WHERE p.HN = @p0", hn));
		}

		/// <summary>
		/// Runs action while a timer answers each FormLogin that opens with the next of logins; the
		/// login form must be answered before action returns.
		/// </summary>
		static void WithLogins(Action action, params Action<FormLogin>[] logins)
		{
			// Each login dialog shown takes the next handler, and once the queue is empty further
			// dialogs are left alone.
			var queue = new Queue<Action<FormLogin>>(logins);
			var timer = new Timer { Interval = 100 };
			Exception failed = null;
			timer.Tick += (s, e) =>
			{
				// A refused login leaves the same dialog visible, so a later tick gives it the
				// next handler.
				FormLogin form = Application.OpenForms.OfType<FormLogin>().FirstOrDefault(f => f.Visible);
				if (form == null || queue.Count == 0) return;
				// A failing handler cancels the dialog so that action can return; the exception is
				// rethrown afterwards.
				try { queue.Dequeue()(form); }
				catch (Exception ex) { failed = ex; form.DialogResult = DialogResult.Cancel; }
			};
			timer.Start();
			try { action(); }
			finally { timer.Dispose(); }
			if (failed != null) throw failed;
			// Every handler must have been used, so fewer dialogs than handlers fails here.
			Assert.Empty(queue);
		}

		internal static Action<FormLogin> Answer(int physician, string password, int assist = -1, string typed = null)
		{
			return f =>
			{
				var combo = Find<ComboBox>(f, "cbPhysician");
				// Typed text serves a login that is not in the list, such as the hidden
				// administrator; clearing the selection first leaves only the text.
				if (typed != null) { combo.SelectedIndex = -1; combo.Text = typed; }
				else combo.SelectedValue = physician;
				// The default of -1 picks no assistant.
				Find<ComboBox>(f, "cbAssist").SelectedValue = assist;
				Find<TextBox>(f, "tPassword").Text = password;
				Find<Button>(f, "bOK").PerformClick();
			};
		}

		/// <summary>A Mainform on a settings file that points at the stand-in, run past the licence.</summary>
		internal Mainform Start(params Action<FormLogin>[] logins)
		{
			// Each Start gets a new folder for its settings file.
			string dir = Path.Combine(Path.GetTempPath(), "colpo" + Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			string conf = Path.Combine(dir, "colposcopy.conf");
			File.WriteAllText(conf, "<?xml version=\"1.0\" encoding=\"utf-8\"?><colposcopy><config><server>" + db.Server
				+ "</server><login>" + db.Login + "</login><password>" + db.Password + "</password><unitid>1</unitid>"
				+ "<sqlServiceName>MSSQL$NORNEVAN</sqlServiceName><autoSqlService>False</autoSqlService></config></colposcopy>");
			var main = new Mainform();
			// ConfigureFile is static, so it must be set before AfterLicenseChecked reads it.
			Mainform.ConfigureFile = new ClassConfigureFile(conf);
			WithLogins(() => Call(main, "AfterLicenseChecked"), logins);
			return main;
		}

		[Fact]
		public void Login_refuses_a_wrong_password_then_logs_the_physician_in_with_an_assistant()
		{
			string tag = Tag("Log");
			int doc = Physician(tag, "pw1");
			int assist = Physician(tag + "a", "x");
			string message = null;
			// The first handler gives a wrong password and records the message while the dialog is
			// still open; the second logs in with the assistant.
			using (Mainform main = Start(
				f => { Answer(doc, "wrong")(f); message = Find<Label>(f, "lMessage").Text; Assert.True(f.Visible); },
				Answer(doc, "pw1", assist)))
			{
				Assert.Contains("Wrong login or password", message);
				Assert.Equal(doc, Field<int>(main, "physician_id"));
				Assert.Equal(assist, Field<int>(main, "assistPhysician_id"));
				Assert.Equal("Dr. " + tag + " Test", Field<TextBox>(main, "tPhyName").Text);
				Assert.Equal("Dr. " + tag + "a Test", Field<TextBox>(main, "tAssist").Text);
				Assert.False(Field<bool>(main, "bAdmin"));
				Assert.False(Field<ToolStripMenuItem>(main, "menuSQL").Enabled);
				int log = Field<int>(main, "physicianLog_id");
				// The login opened a PhysicianLog row for this physician with no logout time yet.
				Assert.Equal(doc, Convert.ToInt32(Sql("SELECT Physician_id FROM PhysicianLog WHERE PhysicianLog_id = @p0 AND LogOutDate IS NULL", log)));
			}
		}

		[Fact]
		public void Admin_hidden_from_the_list_logs_in_by_typed_login_and_gets_the_menus()
		{
			// The administrator is hidden from the list, so the login is typed: in capitals here
			// and in lower case in the fresh-database test, and both are accepted.
			using (Mainform main = Start(Answer(0, "admin", typed: "ADMIN")))
			{
				Assert.True(Field<bool>(main, "bAdmin"));
				Assert.True(Field<ToolStripMenuItem>(main, "menuSQL").Enabled);
				// the licence said nothing of DICOM: the admin's PACS menu stays as the licence left it
				Assert.Equal(Field<bool>(main, "enDcm"), Field<ToolStripMenuItem>(main, "menuPacs").Enabled);

				// the SQL menu opens FormEditSql on the settings and saves what it changes
				string shownServer = null;
				// The timer answers FormEditSql with a new service name and closes any message
				// box, while PerformClick waits on the modal dialog.
				var timer = new Timer { Interval = 100 };
				timer.Tick += (s, e) =>
				{
					foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
					{
						if (f is FormEditSql)
						{
							shownServer = Find<TextBox>(f, "tServer").Text;
							Find<TextBox>(f, "tSqlServiceName").Text = "MSSQL$TEST";
							Find<Button>(f, "bOK").PerformClick();
						}
						else if (f.GetType().Name.Contains("MessageBox"))
						{
							f.Close();
						}
					}
				};
				timer.Start();
				Field<ToolStripMenuItem>(main, "menuSQL").PerformClick();
				// Disposed only after PerformClick has returned, that is, after the dialog has
				// closed.
				timer.Dispose();
				Assert.Equal(db.Server, shownServer);
				Assert.Equal("MSSQL$TEST", Mainform.ConfigureFile.read("/colposcopy/config/sqlServiceName"));
			}
		}

		[Fact]
		public void Patient_list_each_search_box_and_the_list_scope()
		{
			string tag = Tag("Pat");
			int doc = Physician(tag, "pw");
			Patient(doc, "Anna" + tag, "Smith", tag + "H1", tag + "I1");
			Patient(doc, "Anita" + tag, "Jones", tag + "H2", tag + "I2");
			Patient(doc, "Betty" + tag, "Smithers", tag + "H3", tag + "I3");
			// A fourth patient in another physician's account, left out of doc's list of three.
			Patient(Physician(tag + "o", "pw"), "Other" + tag, "Person", tag + "H4", tag + "I4");
			using (Mainform main = Start(Answer(doc, "pw")))
			{
				var view = Field<DataView>(main, "dvPatient");
				Assert.Equal(3, view.Count);
				Assert.Equal("3", Field<TextBox>(main, "tTotalAcc").Text);
				// the row limit setting: no more rows than reclimit go to the grid
				typeof(Mainform).GetField("recLimit", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, 2);
				Call(main, "filterPatientList");
				Assert.Equal(2, ((DataTable)Field<DataGridView>(main, "dgPatientList").DataSource).Rows.Count);
				Assert.Equal("2", Field<TextBox>(main, "tVisibleRow").Text);
				typeof(Mainform).GetField("recLimit", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, 600);

				// Each search box filters dvPatient as its text changes: An matches Anna and
				// Anita, and Smith matches Smith and Smithers.
				Field<TextBox>(main, "tSearchPatient").Text = "An";
				Assert.Equal(2, view.Count);
				Assert.Equal("2", Field<TextBox>(main, "tVisibleRow").Text);
				Field<TextBox>(main, "tSearchPatient").Text = "";
				Field<TextBox>(main, "tSearchSurName").Text = "Smith";
				Assert.Equal(2, view.Count);
				// H3 on top of Smith leaves only Betty.
				Field<TextBox>(main, "tSearchHn").Text = tag + "H3";
				Assert.Equal("Betty" + tag, view[0]["FirstName"].ToString().Trim());
				Assert.Single(view);
				Field<TextBox>(main, "tSearchSurName").Text = "";
				Field<TextBox>(main, "tSearchHn").Text = "";
				Field<TextBox>(main, "tSearchId").Text = tag + "I2";
				Assert.Single(view);
				Assert.Equal("Jones", view[0]["LastName"].ToString().Trim());

				// all registered patients: the other physician's patient is found too
				Field<TextBox>(main, "tSearchId").Text = tag + "I4";
				Assert.Empty(view);
				// The box replaces dvPatient with a view over all registered patients, so the view
				// is read again.
				Field<CheckBox>(main, "cbSearchPatList").Checked = true;
				view = Field<DataView>(main, "dvPatient");
				Assert.Single(view);
				Assert.Equal("Other" + tag, view[0]["FirstName"].ToString().Trim());
				// the grid shows the columns of the table it now holds, and paints them
				var grid = Field<DataGridView>(main, "dgPatientList");
				Assert.Equal(view.Table.Columns.Count, grid.Columns.Count);
				// The total now counts every patient in the database.
				Assert.Equal(Sql("SELECT COUNT(*) FROM Patient").ToString(), Field<TextBox>(main, "tTotalAcc").Text);
				// Painting the grid must not throw with the new column set.
				grid.DrawToBitmap(new System.Drawing.Bitmap(grid.Width, grid.Height), grid.ClientRectangle);
				Field<CheckBox>(main, "cbSearchPatList").Checked = false;
				Field<TextBox>(main, "tSearchId").Text = "";
				Assert.Equal(3, Field<DataView>(main, "dvPatient").Count);
				Assert.Equal("3", Field<TextBox>(main, "tTotalAcc").Text);
				Assert.Equal(Field<DataView>(main, "dvPatient").Table.Columns.Count, grid.Columns.Count);
			}
		}

		[Fact]
		public void Reminders_filter_and_status_update_from_the_button_and_the_context_menu()
		{
			string tag = Tag("Rem");
			int doc = Physician(tag, "pw");
			int log = Patient(doc, "Carol" + tag, "White", tag + "H", tag + "I");
			for (int i = 0; i < 2; i++)
			{
				Sql("INSERT INTO ReminderLog (PatientLog_id, NoteDateTime, DueDateTime, Note, Status_id) VALUES (@p0, @p1, @p2, @p3, 1)",
					log, DateTime.Today, DateTime.Today.AddDays(7 + i), "note " + i + " pap smear");
			}
			using (Mainform main = Start(Answer(doc, "pw")))
			{
				var view = Field<DataView>(main, "dvReminder");
				Assert.Equal(2, view.Count);
				Field<TextBox>(main, "tSearchReminder").Text = "note 1";
				Assert.Single(view);
				Field<TextBox>(main, "tSearchReminder").Text = "";
				// Both reminders have status 1, so filtering on status 2 hides both.
				Field<ComboBox>(main, "cbSearchStatus").SelectedValue = 2;
				Field<CheckBox>(main, "cbEnableStatus").Checked = true;
				Assert.Empty(view);

				// the status changed in the list is saved by the button
				int first = Convert.ToInt32(view.Table.Rows[0]["ReminderLog_id"]);
				view.Table.Rows[0]["Status_id"] = 2;
				Call(main, "bReminderUpdate_Click", null, EventArgs.Empty);
				Assert.Equal(2, Convert.ToInt32(Sql("SELECT Status_id FROM ReminderLog WHERE ReminderLog_id = @p0", first)));
				view = Field<DataView>(main, "dvReminder");
				Assert.Single(view);

				// the context menu saves the status picked for the selected row at once
				Field<ComboBox>(main, "cbSearchStatus").SelectedValue = 1;
				var grid = Field<DataGridView>(main, "dgReminderList");
				grid.ClearSelection();
				grid.Rows[0].Selected = true;
				int second = Convert.ToInt32(((DataRowView)grid.Rows[0].DataBoundItem)["ReminderLog_id"]);
				var menu = Field<ContextMenu>(main, "contextMenuRemind");
				// The menu item whose Tag is 3 sets status 3 on the selected reminder at once.
				menu.MenuItems.Cast<MenuItem>().First(m => Convert.ToInt32(m.Tag) == 3).PerformClick();
				Assert.Equal(3, Convert.ToInt32(Sql("SELECT Status_id FROM ReminderLog WHERE ReminderLog_id = @p0", second)));
			}
		}

		[Fact]
		public void Logout_writes_the_log_out_time_clears_the_lists_and_offers_the_login_again_and_exit_logs_out()
		{
			string tag = Tag("Out");
			int doc = Physician(tag, "pw");
			Patient(doc, "Dora" + tag, "Black", tag + "H", tag + "I");
			Mainform main = Start(Answer(doc, "pw"));
			int firstLog = Field<int>(main, "physicianLog_id");
			string nameAtLogin = null;
			DataTable listAtLogin = null;
			bool logoAtLogin = false;
			// Logout shows the login dialog again; the handler records the cleared window before
			// answering.
			WithLogins(() => Call(main, "bLogOut_Click", null, EventArgs.Empty), f =>
			{
				nameAtLogin = Field<TextBox>(main, "tPhyName").Text;
				listAtLogin = Field<DataView>(main, "dvPatient").Table;
				logoAtLogin = !Field<Button>(main, "bPatientAdd").Enabled;
				Answer(doc, "pw")(f);
			});
			Assert.Equal("", nameAtLogin);
			Assert.Null(listAtLogin);
			Assert.True(logoAtLogin);
			// The first session's log row now has a logout time, and the new login opened a row of
			// its own.
			Assert.NotNull(Sql("SELECT LogOutDate FROM PhysicianLog WHERE PhysicianLog_id = @p0", firstLog) as DateTime?);
			int secondLog = Field<int>(main, "physicianLog_id");
			Assert.NotEqual(firstLog, secondLog);
			Assert.Single(Field<DataView>(main, "dvPatient"));

			// Closing the window writes the logout time of the second session.
			Call(main, "Mainform_Closing", main, new System.ComponentModel.CancelEventArgs());
			Assert.NotNull(Sql("SELECT LogOutDate FROM PhysicianLog WHERE PhysicianLog_id = @p0", secondLog) as DateTime?);
			// Not in a using block, so disposed by hand once the closing checks are done.
			main.Dispose();
		}
	}

	/// <summary>On a fresh database the only physician is the hidden administrator.</summary>
	[Collection("WinForms")]
	public class Part004FreshDatabaseTests : IClassFixture<SqlServerFixture>
	{
		readonly Part004SessionTests session;

		public Part004FreshDatabaseTests(SqlServerFixture db)
		{
			// Built on this class's own fixture, so Start logs in to that database.
			session = new Part004SessionTests(db);
		}

		[Fact]
		public void Admin_logs_in_on_a_fresh_database_with_no_assistant_to_choose()
		{
			// No assistant is chosen: Answer's default of -1 is set.
			using (Mainform main = session.Start(Part004SessionTests.Answer(0, "admin", typed: "admin")))
			{
				Assert.True(Field<bool>(main, "bAdmin"));
			}
		}
	}
}
