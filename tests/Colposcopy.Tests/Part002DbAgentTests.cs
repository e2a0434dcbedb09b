/*
 * Exercises CDbAgent against SQL Server databases built from the Colposcopy.sql schema, sharing
 * the fixture of the "sql" collection. Most tests work in the fixture's default database and keep
 * out of each other's way by adding the U() suffix to names, logins and HNs. Tests that change
 * rows for the whole database use a database of their own. NewDatabase builds one through an
 * external process and attaches it through the agent, and UpgradeDb caches one such database per
 * server for this class and for the visit test class. AddPhysician, AddPatient and PatientId read
 * ids back by the unique values they were given.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DbAgent;
using Xunit;

namespace Colposcopy.Tests
{
	// 002 DbAgent on the SQL Server stand-in with the Colposcopy.sql schema:
	// JOBS.md D1 physicians, D2 physician log, D3 patients, D8 installation, D12 attach/detach.
	[Collection("sql")]
	public class Part002DbAgentTests
	{
		readonly SqlServerFixture f;
		public Part002DbAgentTests(SqlServerFixture fixture) { f = fixture; }

		/// <summary>
		/// Each call gets a new agent from the fixture for its default database.
		/// </summary>
		CDbAgent Db() { return f.Agent(); }
		/// <summary>
		/// Eight hex characters from a new GUID, enough to keep names distinct between tests that
		/// share a database.
		/// </summary>
		static string U() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

		/// <summary>
		/// Cache for UpgradeDb: the database name and the server it was made on.
		/// </summary>
		static string s_upgradeDb, s_upgradeServer;
		// One database of its own for the installation and upgrade-step tests, made once.
		internal static CDbAgent UpgradeDb(SqlServerFixture f)
		{
			// The lock makes check-and-create one step when tests of both classes run in parallel.
			// A changed f.Server makes a new database rather than reusing a name made on another
			// server.
			lock (typeof(Part002DbAgentTests))
			{
				string file;
				if (s_upgradeServer != f.Server) { s_upgradeDb = NewDatabase(f, out file); s_upgradeServer = f.Server; }
				return f.Agent(s_upgradeDb);
			}
		}

		// A database of its own, made from the schema script as a DBA would, then attached by the program's own call.
		internal static string NewDatabase(SqlServerFixture f, out string file)
		{
			string name = "Colpo" + U();
			string dir = Path.Combine(f.DataDir, name);
			Directory.CreateDirectory(dir);
			file = Path.Combine(dir, name + "_Data.MDF");
			string dll = Path.Combine(f.Root, "stubs", "SqlServer", "bin", "Debug", "SqlServerStandIn.dll");
			string script = Path.Combine(f.Root, "004_Colposcopy", "data", "Colposcopy.sql");
			// DOTNET_HOST_PATH is used when it names an existing file; otherwise "dotnet" is
			// looked up on the path. The tool gets the data folder, the database name, the file
			// path and the schema script.
			string host = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH");
			var psi = new ProcessStartInfo(!string.IsNullOrEmpty(host) && File.Exists(host) ? host : "dotnet",
				"\"" + dll + "\" --data \"" + dir + "\" --create " + name + " --file \"" + file + "\" --script \"" + script + "\"")
				{ UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			using (Process p = Process.Start(psi))
			{
				string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
				p.WaitForExit();
				// A non-zero exit fails the test, with the tool's combined output as the message.
				Assert.True(p.ExitCode == 0, output);
			}
			// The attach goes through an agent on master, and "Successful" is the expected reply
			// before the name is handed out.
			Assert.Equal("Successful", f.Agent("master").AttachedDB(name, file));
			return name;
		}

		int AddPhysician(CDbAgent db, string first, string last, string login)
		{
			// The current Physician table supplies the schema of the new row; every column is
			// filled, empty strings included.
			DataSet ds = db.Get_Physician();
			DataRow r = ds.Tables["Physician"].NewRow();
			r["Initial"] = "Dr."; r["FirstName"] = first; r["LastName"] = last; r["PositionDes"] = "Gynecologist";
			r["bAdmin"] = false; r["bHideProcess"] = false; r["bHideList"] = false;
			r["Login"] = login; r["Password"] = "pw"; r["AuthorizeCode"] = "";
			r["HomeAddr"] = ""; r["HomeTel"] = ""; r["MobileTel"] = ""; r["OfficeTel"] = ""; r["Email"] = "";
			ds.Tables["Physician"].Rows.Add(r);
			Assert.Equal(1, db.Update_Physician(ds));
			// The new id is read back by login, which the tests keep unique; Single fails if the
			// login matches no row or several.
			return (int)db.Get_Physician().Tables[0].Rows.Cast<DataRow>().Single(x => (string)x["Login"] == login)["Physician_id"];
		}

		int AddPatient(CDbAgent db, int physician, string first, string hn)
		{
			Assert.Equal("OK", db.Add_NewPatientInAccount(physician, first, "Test", "Mrs.", "Female", new DateTime(1980, 5, 17), hn, "ID" + hn));
			return PatientId(db, first);
		}

		static int PatientId(CDbAgent db, string first)
		{
			DataSet ds = new DataSet();
			// Get_RegisterPatient fills the DataSet passed by reference. The lookup uses its
			// Patient table and trims the stored name so that padding does not break the match.
			db.Get_RegisterPatient(ref ds);
			return (int)ds.Tables["Patient"].Rows.Cast<DataRow>().Single(x => x["FirstName"].ToString().Trim() == first)["Patient_id"];
		}

		[Fact]
		public void D1_physician_add_list_name_update_delete()
		{
			CDbAgent db = Db();
			string u = U();
			int id = AddPhysician(db, "Somchai" + u, "Jaidee", "l" + u);
			// Get_PhysicianName joins title, first name and last name with spaces; an unknown id
			// such as -5 gives an empty string.
			Assert.Equal("Dr. Somchai" + u + " Jaidee", db.Get_PhysicianName(id));
			Assert.Equal("", db.Get_PhysicianName(-5));

			// the seeded admin is hidden from the login lists; a new physician is listed
			DataTable unhidden = db.Get_PhysicianUnHideList().Tables["Physician"];
			Assert.Contains(unhidden.Rows.Cast<DataRow>(), x => Convert.ToInt32(x["Physician_id"]) == id && (string)x["Login"] == "l" + u);
			Assert.DoesNotContain(unhidden.Rows.Cast<DataRow>(), x => (string)x["Login"] == "admin");
			Assert.Equal("PhysicianAssistant", db.Get_PhysicianAssistantUnHideList().Tables[0].TableName);
			// the login lists carry no passwords
			Assert.False(unhidden.Columns.Contains("Password"));
			Assert.False(db.Get_PhysicianAssistantUnHideList().Tables[0].Columns.Contains("Password"));
			// The admin is left out of the login list but stays in the full table, flagged as
			// admin.
			Assert.True((bool)db.Get_Physician().Tables[0].Rows.Cast<DataRow>().Single(x => (string)x["Login"] == "admin")["bAdmin"]);

			DataSet ds = db.Get_Physician();
			DataRow row = ds.Tables[0].Rows.Cast<DataRow>().Single(x => Convert.ToInt32(x["Physician_id"]) == id);
			// Both edits go in one Update_Physician call, which reports one changed row. Hiding
			// takes the physician off the unhidden list, and the new last name shows in the name.
			row["bHideList"] = true; row["LastName"] = "Changed";
			Assert.Equal(1, db.Update_Physician(ds));
			Assert.DoesNotContain(db.Get_PhysicianUnHideList().Tables[0].Rows.Cast<DataRow>(), x => Convert.ToInt32(x["Physician_id"]) == id);
			Assert.EndsWith(" Changed", db.Get_PhysicianName(id));

			ds = db.Get_Physician();
			// Delete only marks the row; the update removes it, after which the name lookup
			// returns "" as it does for an unknown id.
			ds.Tables[0].Rows.Cast<DataRow>().Single(x => Convert.ToInt32(x["Physician_id"]) == id).Delete();
			Assert.Equal(1, db.Update_Physician(ds));
			Assert.Equal("", db.Get_PhysicianName(id));
		}

		[Fact]
		public void D1_same_full_name_twice_is_refused()
		{
			CDbAgent db = Db();
			string u = U();
			AddPhysician(db, "Twin" + u, "Same", "a" + u);
			// Only the full name repeats and the login differs, so the refusal comes from the
			// name.
			Assert.ThrowsAny<Exception>(() => AddPhysician(db, "Twin" + u, "Same", "b" + u));
		}

		[Fact]
		public void D2_physician_log_in_detail_out_history_and_delete()
		{
			CDbAgent db = Db();
			string u = U();
			int doc = AddPhysician(db, "Log" + u, "Doc", "g" + u);
			int pat = AddPatient(db, doc, "LogPat" + u, "H" + u);

			int log = db.Add_PhysicianLog(doc, new DateTime(2024, 3, 1, 8, 30, 0));
			Assert.True(log > 0);
			// Actions 0 and 1 are logged against the same login; ids rise with each insert, so d2
			// > d1.
			int d1 = db.Add_PhysicianLogDetail(log, pat, 0, "01/03/2024", "08:31");
			int d2 = db.Add_PhysicianLogDetail(log, pat, 1, "01/03/2024", "08:40");
			Assert.True(d1 > 0 && d2 > d1);
			Assert.Equal(1, db.Update_PhysicianLogOut(log, new DateTime(2024, 3, 1, 9, 0, 0)));

			DataRow sum = db.Get_PhysicianLog().Tables["Physicianlog"].Rows.Cast<DataRow>().Single(x => Convert.ToInt32(x["physician_id"]) == doc);
			// ActionTimes counts the two detail rows under this physician's login.
			Assert.Equal(2, Convert.ToInt32(sum["ActionTimes"]));
			Assert.Equal("Log" + u, sum["FirstName"]);

			DataTable detail = db.Get_PhysicianLogDetail(doc).Tables["PhysicianlogDetail"];
			Assert.Equal(2, detail.Rows.Count);
			DataRow first = detail.Rows.Cast<DataRow>().Single(x => Convert.ToInt32(x["PhysicianLogDetail_id"]) == d1);
			Assert.Equal("Read Patient Record", first["Description"].ToString().Trim());
			Assert.Equal("H" + u, first["HN"]);
			Assert.Equal("08:31", first["ActionTime"]);
			// Each detail row carries the log-out time set on its parent login.
			Assert.Equal(new DateTime(2024, 3, 1, 9, 0, 0), first["LogOutDate"]);

			// the id list is checked before it is put into the statement
			Assert.Equal(0, db.Delete_PhysicianLogDetail("(" + d1 + ") or 1=1"));
			// Only detail d1 goes and d2 stays, so one row is left.
			Assert.Equal(1, db.Delete_PhysicianLogDetail("(" + d1 + ")"));
			Assert.Equal(1, db.Get_PhysicianLogDetail(doc).Tables[0].Rows.Count);

			// a login with no detail row stays in the history with the fixed description
			int log2 = db.Add_PhysicianLog(doc, new DateTime(2024, 3, 2, 8, 0, 0));
			DataTable hist = db.Get_PhysicianLogDetail(doc).Tables[0];
			// Rows[0] is the newer login, so the history lists it ahead of the older one.
			Assert.Equal("No ActionTime,Not Read Visit", hist.Rows[0]["Description"]);
			Assert.Equal(log2, hist.Rows[0]["PhysicianLog_id"]);

			// At least the two logins and the remaining detail row are removed, hence 3 or more.
			Assert.True(db.Delete_PhysicianLog(doc) >= 3);
			Assert.Equal(0, db.Get_PhysicianLogDetail(doc).Tables[0].Rows.Count);
		}

		[Fact]
		public void D3_patient_register_list_update_check_delete()
		{
			CDbAgent db = Db();
			string u = U();
			int doc = AddPhysician(db, "Pat" + u, "Owner", "p" + u);
			int pat = AddPatient(db, doc, "Malee" + u, "HN" + u);

			DataSet mine = new DataSet();
			db.Get_PatientLog(doc, ref mine);
			DataRow listed = mine.Tables["Patient_log"].Rows.Cast<DataRow>().Single();
			Assert.Equal(pat, listed["Patient_id"]);
			Assert.Equal("HN" + u, listed["HN"].ToString().Trim());
			Assert.Equal("IDHN" + u, listed["IdCard"].ToString().Trim());

			Assert.Equal("OK", db.Update_Patient(pat, "Malee" + u, "Renamed", "Miss.", "Female", new DateTime(1981, 1, 2), "HN" + u, "CARD" + u));
			DataTable one = db.Get_Patient(pat);
			Assert.Equal("Renamed", one.Rows[0]["LastName"].ToString().Trim());
			Assert.Equal(new DateTime(1981, 1, 2), one.Rows[0]["BirthDate"]);

			// HN and ID card checks count other patients only
			Assert.Equal(0, db.Check_Hn("HN" + u, pat.ToString()));
			Assert.Equal(1, db.Check_Hn("HN" + u, "0"));
			Assert.Equal(1, db.Check_IdCard("CARD" + u, "0"));
			Assert.Equal(0, db.Check_IdCard("CARD" + u, pat.ToString()));

			// a patient registered without an account, then linked to a second physician
			Assert.Equal(1, db.Add_NewPatient("Free" + u, "Walker", "Mrs.", "Female", "25/12/1975", "F" + u, ""));
			int free = PatientId(db, "Free" + u);
			Assert.Equal(new DateTime(1975, 12, 25), db.Get_Patient(free).Rows[0]["BirthDate"]);
			Assert.Equal(1, db.Add_PatientInAccount(doc, free));
			DataSet all = new DataSet();
			db.Get_RegisterPatient(ref all);
			// AllPatientLog pairs each patient with the physician of its account link; DfirstName
			// holds that physician's first name.
			Assert.Contains(all.Tables["AllPatientLog"].Rows.Cast<DataRow>(), x => x["Patient_id"].Equals(free) && x["DfirstName"].ToString().Trim() == "Pat" + u);

			// At least the patient row and its account link are removed, hence 2 or more.
			Assert.True(db.Delete_Patient(pat) >= 2);
			Assert.Equal(0, db.Get_Patient(pat).Rows.Count);
			mine = new DataSet();
			db.Get_PatientLog(doc, ref mine);
			// Only the patient linked through Add_PatientInAccount remains in this physician's
			// list.
			Assert.Equal(free, mine.Tables[0].Rows.Cast<DataRow>().Single()["Patient_id"]);
		}

		[Fact]
		public void D3_duplicate_hn_is_found_and_duplicate_name_is_refused()
		{
			CDbAgent db = Db();
			string u = U();
			int doc = AddPhysician(db, "Dup" + u, "Doc", "d" + u);
			AddPatient(db, doc, "One" + u, "DUP" + u);
			AddPatient(db, doc, "Two" + u, "X" + u);
			int two = PatientId(db, "Two" + u);
			// the form asks Check_Hn before saving another patient with the same HN
			Assert.Equal(1, db.Check_Hn("DUP" + u, two.ToString()));
			// the same first and last name again: the procedure's error comes back as the message
			string msg = db.Add_NewPatientInAccount(doc, "One" + u, "Test", "Mrs.", "Female", DateTime.Today, "Z" + u, "");
			Assert.NotEqual("OK", msg);
			// the account link refused (no physician): the patient is not kept without it
			Assert.ThrowsAny<Exception>(() => db.ExecuteNonQuery("DECLARE @id int EXEC Add_NewPatientInAccount NULL, 'Lone" + u + "', 'Test', 'Mrs.', 'Female', '1980-01-01', 'L" + u + "', '', @id OUTPUT"));
			// The count by HN shows that no Patient row survived the failed call.
			Assert.Equal(0, Convert.ToInt32(db.ExecuteScalar("SELECT COUNT(*) FROM Patient WHERE HN = 'L" + u + "'")));
		}

		[Fact]
		public void D8_installation_unit_and_version()
		{
			// This test changes the version and the unit rows, so it runs on the separate upgrade
			// database rather than the shared one.
			CDbAgent db = UpgradeDb(f);
			Assert.Equal("Organization - Site - Unit 1", db.Get_InstallUnitName(1));
			Assert.Equal("12.1.0", db.Get_version().Trim());
			Assert.Equal(1, db.Get_InstallUnit(1).Rows.Count);

			DataSet ds = db.Get_InstallUnit();
			DataRow r = ds.Tables["InstallUnit"].NewRow();
			r["InstallSite_id"] = 1; r["UnitName"] = "Unit 2"; r["Location"] = "Room 2";
			ds.Tables["InstallUnit"].Rows.Add(r);
			// Update_InstallUnit is expected to write the new identity value back into r, which is
			// read on the next line.
			Assert.Equal(1, db.Update_InstallUnit(ds));
			int unit2 = (int)r["InstallUnit_id"];
			Assert.True(unit2 > 1);
			Assert.Equal("Organization - Site - Unit 2", db.Get_InstallUnitName(unit2));

			// one unit row carries its site and organisation: an edit of the names reaches all three
			ds = db.Get_InstallUnit();
			DataRow u2 = ds.Tables[0].Rows.Cast<DataRow>().Single(x => Convert.ToInt32(x["InstallUnit_id"]) == unit2);
			u2["UnitName"] = "Colpo Room"; u2["SiteName"] = "Site";
			db.Update_InstallUnit(ds);
			Assert.Equal("Organization - Site - Colpo Room", db.Get_InstallUnitName(unit2));
			ds = db.Get_InstallUnit();
			ds.Tables[0].Rows.Cast<DataRow>().Single(x => Convert.ToInt32(x["InstallUnit_id"]) == unit2).Delete();
			Assert.Equal(1, db.Update_InstallUnit(ds));
			// A deleted unit yields this fixed message rather than an empty string.
			Assert.Equal("No InstallUnit ID was founded", db.Get_InstallUnitName(unit2));

			Assert.Equal(1, db.Update_version("12.1.1"));
			Assert.Equal("12.1.1", db.Get_version().Trim());
		}

		[Fact]
		public void D12_detach_and_attach_the_database_file_missing_database_refused()
		{
			string file;
			string name = NewDatabase(f, out file);
			var master = f.Agent("master");
			// After the detach, opening the database by name fails with SQL Server error 4060,
			// which means the requested database cannot be opened.
			Assert.Equal("Successful", master.DetachedDB(name));
			var gone = f.Agent(name);
			Assert.Equal(4060, Assert.ThrowsAny<SqlException>(() => gone.Get_version()).Number);
			// Pooled connections to the detached database would fail on reuse; clearing every pool
			// makes the next call open a new connection.
			SqlConnection.ClearAllPools();

			Assert.Equal("Successful", master.AttachedDB(name, file));
			Assert.Equal("12.1.0", gone.Get_version().Trim());
			master.DetachedDB(name);
			// The three-argument form also names the log file, here the data file path plus
			// ".ldf".
			Assert.Equal("Successful", master.AttachedDB(name, file, file + ".ldf"));
			Assert.Equal("Organization - Site - Unit 1", gone.Get_InstallUnitName(1));
		}

		[Fact]
		public void D12_wrong_password_and_missing_file_are_refused()
		{
			// Same server and login as the fixture, with one extra character added to the
			// password.
			var wrong = new CDbAgent(f.Server, f.Login, f.Password + "x", "Colposcopy");
			var e = Assert.ThrowsAny<SqlException>(() => wrong.Get_version());
			// 18456 is SQL Server's login-failed error number.
			Assert.Equal(18456, e.Number);
			var master = f.Agent("master");
			// An attach of a file that does not exist throws rather than returning a message.
			Assert.ThrowsAny<SqlException>(() => master.AttachedDB("Lost" + U(), "/nonexistent/Lost_data.mdf"));
		}
	}
}
