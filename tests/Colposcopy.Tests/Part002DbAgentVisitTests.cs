/*
 * Checks CDbAgent for visits, their images, assessments and clips, reminders, look-up tables,
 * report views, per-visit DICOM identifiers and the schema upgrade steps. Data goes through
 * NewPatient, which registers a patient under physician 1, and then AddVisit, whose returned visit
 * id keys the image, assessment and clip rows. Most tests share the fixture's default database and
 * stay apart through U() suffixes. Fresh makes a whole new database for tests that rewrite data
 * across a table or that depend on a pool of one connection. The upgrade database shared with
 * Part002DbAgentTests serves the version-probe tests.
 */
using System;
using System.Data;
using System.Linq;
using DbAgent;
using Xunit;

namespace Colposcopy.Tests
{
	// 002 DbAgent on the SQL Server stand-in: JOBS.md D4 visits, D5 assessment/images/clips,
	// D6 reminders, D7 look-up lists, D9 report data, D10 DICOM identity, D11 upgrade steps.
	[Collection("sql")]
	public class Part002DbAgentVisitTests
	{
		readonly SqlServerFixture f;
		public Part002DbAgentVisitTests(SqlServerFixture fixture) { f = fixture; }

		CDbAgent Db() { return f.Agent(); }
		/// <summary>
		/// Each call builds and attaches a new database, so it is the slow path; the out file path
		/// is not needed here.
		/// </summary>
		CDbAgent Fresh() { string file; return f.Agent(Part002DbAgentTests.NewDatabase(f, out file)); }
		static string U() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

		// a physician (the seeded admin) with one new patient: returns Patient_id and PatientLog_id
		static int[] NewPatient(CDbAgent db, string hn)
		{
			// The patient's first name is "P" plus the HN, and the HN is the key used to find the
			// row again in physician 1's list.
			Assert.Equal("OK", db.Add_NewPatientInAccount(1, "P" + hn, "Visit", "Mrs.", "Female", new DateTime(1979, 2, 3), hn, ""));
			DataSet ds = new DataSet();
			db.Get_PatientLog(1, ref ds);
			DataRow r = ds.Tables[0].Rows.Cast<DataRow>().Single(x => x["HN"].ToString().Trim() == hn);
			// Index 0 is the patient id and index 1 the id of the account link, which visits and
			// reminders hang off.
			return new[] { (int)r["Patient_id"], (int)r["PatientLog_id"] };
		}

		static int AddVisit(CDbAgent db, int patient, int patientLog, DateTime when, string reason)
		{
			// The patient's visit table gives the schema of the new row.
			DataSet ds = db.Get_PatientLogDetail(patient);
			DataRow r = ds.Tables["PatientLogDetail"].NewRow();
			r["PatientLog_id"] = patientLog; r["InstallUnit_id"] = 1; r["VisitDateTime"] = when;
			r["ReasonForVisit"] = reason; r["Cytology"] = "LSIL"; r["bHpvDna"] = true; r["PartnerSmoker"] = (byte)1;
			r["CesareanSection"] = (short)2; r["PhysicianAssistID"] = 1;
			ds.Tables[0].Rows.Add(r);
			// Update_PatientLogDetail returns the new visit's id, which the tests use as the visit
			// key.
			return db.Update_PatientLogDetail(ds);
		}

		static byte[] Bytes(int n, int seed)
		{
			var b = new byte[n];
			// A fixed seed gives the same bytes on every call, so a later Bytes(n, seed) call
			// rebuilds the expected content.
			new Random(seed).NextBytes(b);
			return b;
		}

		[Fact]
		public void D4_visit_add_with_output_id_list_update_delete()
		{
			CDbAgent db = Db();
			string u = U();
			int[] p = NewPatient(db, "V" + u);
			int v1 = AddVisit(db, p[0], p[1], new DateTime(2023, 4, 5, 9, 30, 0), "Abnormal pap " + u);
			int v2 = AddVisit(db, p[0], p[1], new DateTime(2023, 6, 7, 10, 0, 0), "Follow up " + u);
			Assert.True(v1 > 0 && v2 > v1);

			DataTable visits = db.Get_PatientLogDetail(p[0]).Tables["PatientLogDetail"];
			// The two visits come back in the order they were added.
			Assert.Equal(new[] { v1, v2 }, visits.Rows.Cast<DataRow>().Select(x => (int)x["PatientLogDetail_id"]).ToArray());
			DataRow first = visits.Rows[0];
			Assert.Equal("Abnormal pap " + u, first["ReasonForVisit"].ToString().Trim());
			Assert.Equal(true, first["bHpvDna"]);
			Assert.Equal(1, Convert.ToInt32(first["PhysicianAssistID"]));
			// Joined fields bring the admin's first name and the unit's name into the visit row.
			Assert.Equal("Admin", first["FirstName"].ToString().Trim());
			Assert.Equal("Unit 1", first["UnitName"].ToString().Trim());

			// The reason list is read from stored visits, so the new reason appears in
			// comboReason.
			Assert.Contains(db.Get_PatientLogDetailCombo().Tables["comboReason"].Rows.Cast<DataRow>(), x => x[0].ToString().Trim() == "Follow up " + u);
			// The minimum and maximum visit dates come back as strings. Visits from every test
			// count toward them, hence the inequalities.
			Assert.True(DateTime.Parse(db.Get_minDateVisit()) <= new DateTime(2023, 4, 5, 9, 30, 0));
			Assert.True(DateTime.Parse(db.Get_maxDateVisit()) >= new DateTime(2023, 6, 7, 10, 0, 0));

			DataSet ds = db.Get_PatientLogDetail(p[0]);
			// One update carries both an edit to the second row and the deletion of the first;
			// afterwards only v2 remains, with the new histology.
			ds.Tables[0].Rows[1]["Histology"] = "CIN2";
			ds.Tables[0].Rows[0].Delete();
			db.Update_PatientLogDetail(ds);
			visits = db.Get_PatientLogDetail(p[0]).Tables[0];
			Assert.Equal(v2, visits.Rows.Cast<DataRow>().Single()["PatientLogDetail_id"]);
			Assert.Equal("CIN2", visits.Rows[0]["Histology"].ToString().Trim());
		}

		[Fact]
		public void D4_visits_by_month_range()
		{
			CDbAgent db = Db();
			string u = U();
			int[] p = NewPatient(db, "M" + u);
			int v = AddVisit(db, p[0], p[1], new DateTime(2019, 2, 14), "Range " + u);
			// Months and years go in as strings. February to March 2019 includes the 14 February
			// visit, while March to April does not.
			DataTable inFeb = db.Get_PatientLogDetail("2", "2019", "3", "2019").Tables["PatientLogDetail"];
			Assert.Contains(inFeb.Rows.Cast<DataRow>(), x => Convert.ToInt32(x["PatientLogDetail_id"]) == v);
			DataTable inMar = db.Get_PatientLogDetail("3", "2019", "4", "2019").Tables[0];
			Assert.DoesNotContain(inMar.Rows.Cast<DataRow>(), x => Convert.ToInt32(x["PatientLogDetail_id"]) == v);
			// The overload with no arguments applies no date filter.
			Assert.Contains(db.Get_PatientLogDetail().Tables[0].Rows.Cast<DataRow>(), x => Convert.ToInt32(x["PatientLogDetail_id"]) == v);
		}

		[Fact]
		public void D4_month_range_on_the_pooled_connection_after_add_new_patient_sets_dmy()
		{
			// a database of its own, so its connection string has a pool of one connection
			CDbAgent db = Fresh();
			string u = U();
			int[] p = NewPatient(db, "N" + u);
			int v = AddVisit(db, p[0], p[1], new DateTime(2026, 11, 20), "Pool " + u);
			// Add_NewPatient takes its date as a day-first string. The range query after it reuses
			// the single pooled connection and must still find the 20 November 2026 visit.
			Assert.Equal(1, db.Add_NewPatient("Q" + u, "Pool", "Mrs.", "Female", "25/12/1980", "Q" + u, ""));
			DataTable range = db.Get_PatientLogDetail("11", "2026", "12", "2026").Tables[0];
			Assert.Contains(range.Rows.Cast<DataRow>(), x => Convert.ToInt32(x["PatientLogDetail_id"]) == v);
		}

		[Fact]
		public void D5_assessment_images_and_clips_of_a_visit()
		{
			CDbAgent db = Db();
			string u = U();
			int[] p = NewPatient(db, "I" + u);
			int v = AddVisit(db, p[0], p[1], new DateTime(2022, 1, 10), "Images " + u);

			// 70,000 random bytes check that a large binary value comes back byte for byte.
			byte[] pic = Bytes(70000, 1);
			DataSet img = db.Get_Image(v);
			DataRow r = img.Tables["ImageList"].NewRow();
			r["PatientLogDetail_id"] = v; r["SetDefault"] = true; r["Caption"] = "Cervix"; r["Comment"] = "after acetic acid"; r["Picture"] = pic;
			img.Tables[0].Rows.Add(r);
			// For a one-row save, Update_Image returns the new image id.
			int imageId = db.Update_Image(img);
			Assert.True(imageId > 0);
			DataRow back = db.Get_Image(v).Tables[0].Rows.Cast<DataRow>().Single();
			Assert.Equal(imageId, back["ImageList_id"]);
			Assert.Equal(pic, (byte[])back["Picture"]);
			Assert.Equal("Cervix", back["Caption"].ToString().Trim());
			Assert.Equal(1, db.Get_ImageAllRowCount(p[0]));
			Assert.Equal(pic, (byte[])db.Get_ImageAll(p[0]).Tables[0].Rows[0]["Picture"]);
			// Get_ImageAll(patient, start, count) pages the rows: start 0 returns the only image,
			// and start 1 skips it.
			Assert.Equal(1, db.Get_ImageAll(p[0], 0, 10).Tables[0].Rows.Count);
			Assert.Equal(0, db.Get_ImageAll(p[0], 1, 10).Tables[0].Rows.Count);
			// a save whose second row is refused (no visit) reports 0, not the first row's id
			img = db.Get_Image(v);
			foreach (object visit in new object[] { v, DBNull.Value })
			{
				DataRow n = img.Tables[0].NewRow();
				n["PatientLogDetail_id"] = visit; n["SetDefault"] = false; n["Caption"] = "x"; n["Comment"] = ""; n["Picture"] = pic;
				img.Tables[0].Rows.Add(n);
			}
			Assert.Equal(0, db.Update_Image(img));

			DataSet ca = db.Get_ColpoAssessment(v);
			DataRow a = ca.Tables["ColpoAssessment"].NewRow();
			a["PatientLogDetail_id"] = v; a["Anatomy_id"] = 1; a["Adequaty"] = "Adequate"; a["Impression"] = "LSIL";
			a["Margin_id"] = 2; a["Colour_id"] = 2; a["Vessels_id"] = 1; a["Iodine_id"] = 3; a["tZoneType_id"] = 2;
			// Pic1 and Pic2 differ in size; Pic1 is compared later with a fresh Bytes(5000, 2).
			a["Pic1"] = Bytes(5000, 2); a["Pic2"] = Bytes(10, 3); a["MarginSeen"] = "12 o'clock"; a["bEntireSquamo"] = true;
			ca.Tables[0].Rows.Add(a);
			Assert.Equal(1, db.Update_ColpoAssessment(ca));
			DataRow aBack = db.Get_ColpoAssessment(v).Tables[0].Rows.Cast<DataRow>().Single();
			Assert.True((int)aBack["ColpoAssessment_id"] > 0);
			Assert.Equal(Bytes(5000, 2), (byte[])aBack["Pic1"]);
			Assert.Equal(2, aBack["tZoneType_id"]);

			DataSet clips = db.Get_Clip(v);
			DataRow c = clips.Tables["ClipList"].NewRow();
			c["PatientLogDetail_id"] = v; c["ClipFileName"] = "ClipLog12_2022-1-10-9-5-0.avi"; c["Comment"] = "";
			clips.Tables[0].Rows.Add(c);
			Assert.Equal(1, db.Update_Clip(clips));
			// The clip list is kept per patient and carries the visit date with each clip.
			DataRow listed = db.Get_PatientClipList(p[0]).Tables["PatientClipList"].Rows.Cast<DataRow>().Single();
			Assert.Equal("ClipLog12_2022-1-10-9-5-0.avi", listed["ClipFileName"]);
			Assert.Equal(new DateTime(2022, 1, 10), listed["VisitDateTime"]);

			// deleting the visit takes its image, assessment and clip with it
			DataSet ds = db.Get_PatientLogDetail(p[0]);
			ds.Tables[0].Rows[0].Delete();
			db.Update_PatientLogDetail(ds);
			Assert.Equal(0, db.Get_ImageAllRowCount(p[0]));
			Assert.Equal(0, db.Get_Clip(v).Tables[0].Rows.Count);
			Assert.Equal(0, db.Get_ColpoAssessment(v).Tables[0].Rows.Count);
		}

		[Fact]
		public void D6_reminders_list_status_and_report_filters()
		{
			CDbAgent db = Db();
			string u = U();
			int[] p = NewPatient(db, "R" + u);
			DataSet ds = db.Get_RemiderLogDetail(p[1]);
			// Even for a patient with no reminders, the DataSet comes with the Status table of
			// three seeded rows.
			Assert.Equal(3, ds.Tables["Status"].Rows.Count);
			DataRow r = ds.Tables["ReminderLog"].NewRow();
			r["PatientLog_id"] = p[1]; r["NoteDateTime"] = new DateTime(2024, 1, 1); r["DueDateTime"] = new DateTime(2024, 7, 1);
			r["Note"] = "Repeat pap " + u; r["Status_id"] = 1;
			ds.Tables["ReminderLog"].Rows.Add(r);
			Assert.Equal(1, db.Update_RemiderLog(ds));

			DataSet mine = new DataSet();
			db.Get_ReminderLog(1, ref mine);
			DataRow listed = mine.Tables["Reminder_log"].Rows.Cast<DataRow>().Single(x => x["Note"].ToString().Trim() == "Repeat pap " + u);
			int reminder = (int)listed["ReminderLog_id"];
			// The list comes from physician 1's reminders, and status 1 is shown as "Waiting".
			Assert.Equal("Waiting", listed["StatusDes"].ToString().Trim());
			Assert.Equal(3, mine.Tables["Status"].Rows.Count);

			// Status 2 is set directly, then checked through the detail table.
			Assert.Equal(1, db.Update_RemiderStatus(reminder, 2));
			Assert.Equal(2, db.Get_RemiderLogDetail(p[1]).Tables["ReminderLog"].Rows[0]["Status_id"]);

			// a filter of 0 is left off, so the procedure's defaults match every row
			DataTable all = db.Get_ReminderReport(0, 0, 0).Tables["View_ReminderReport"];
			Assert.Contains(all.Rows.Cast<DataRow>(), x => (int)Convert.ToInt32(x["ReminderLog_id"]) == reminder);
			// With only the patient filter, this patient's one reminder is found. After the change
			// to status 2 it matches the (1, 2) filter and not (0, 1).
			Assert.Single(db.Get_ReminderReport(p[0], 0, 0).Tables[0].Rows.Cast<DataRow>());
			Assert.Single(db.Get_ReminderReport(p[0], 1, 2).Tables[0].Rows.Cast<DataRow>());
			Assert.Empty(db.Get_ReminderReport(p[0], 0, 1).Tables[0].Rows.Cast<DataRow>());

			ds = db.Get_RemiderLogDetail(p[1]);
			ds.Tables["ReminderLog"].Rows[0]["Note"] = "Called";
			Assert.Equal(1, db.Update_RemiderLog(ds));
			ds = db.Get_RemiderLogDetail(p[1]);
			Assert.Equal("Called", ds.Tables["ReminderLog"].Rows[0]["Note"].ToString().Trim());
			// The delete goes through the same DataSet; afterwards the report for this patient is
			// empty.
			ds.Tables["ReminderLog"].Rows[0].Delete();
			Assert.Equal(1, db.Update_RemiderLog(ds));
			Assert.Empty(db.Get_ReminderReport(p[0], 0, 0).Tables[0].Rows.Cast<DataRow>());
		}

		[Fact]
		public void D7_lookup_lists_read_and_edit()
		{
			CDbAgent db = Db();
			string u = U();
			DataSet combo = db.Get_ComboAssessment();
			foreach (string t in new[] { "Anatomy", "Margin", "Colour", "Vessels", "Iodine", "tZoneType" })
				Assert.True(combo.Tables[t].Rows.Count >= 3, t);
			// Rows[2] of Iodine is the third seeded row, whose score is 2.
			Assert.Equal(2, Convert.ToInt32(combo.Tables["Iodine"].Rows[2]["Score"]));
			Assert.True(db.Get_Cytology().Tables[0].Rows.Count >= 10);
			Assert.Equal("None", db.Get_Contraception().Tables["Contraception"].Rows[0]["ContraceptionItems"].ToString().Trim());
			Assert.Equal("Hysterectomy", db.Get_Gynecologic().Tables[0].Rows[0]["GynecologicItems"].ToString().Trim());
			Assert.True(db.Get_Histology().Tables[0].Rows.Count >= 14);
			// The first three physician titles come back in seeded order; the first patient title
			// and the first sex row are checked the same way.
			Assert.Equal(new[] { "นพ.", "พญ.", "Dr." }, db.Get_Initial().Tables[0].Rows.Cast<DataRow>().Select(x => (string)x["Initial"]).Take(3).ToArray());
			Assert.Equal("นาง", db.Get_InitialPatient().Tables[0].Rows[0]["Initial"]);
			Assert.Equal("หญิง", db.Get_SexPatient().Tables[0].Rows[0]["Sex"]);

			DataSet m = db.Get_Margin();
			DataRow r = m.Tables["Margin"].NewRow();
			r["Des"] = "Margin " + u; r["Score"] = 1;
			m.Tables[0].Rows.Add(r);
			Assert.Equal(1, db.Update_Margin(m));
			// The new id is written back into r and comes after the three seeded margins.
			Assert.True((int)r["Margin_id"] > 3);

			DataSet cy = db.Get_Cytology();
			DataRow cr = cy.Tables[0].NewRow();
			cr["CytologyItems"] = "C" + u;
			cy.Tables[0].Rows.Add(cr);
			Assert.Equal(1, db.Update_Cytology(cy));
			cr["CytologyItems"] = "D" + u;
			// The same DataSet is saved again after the added row is edited; the second call is
			// expected to store the edit, not add another row.
			Assert.Equal(1, db.Update_Cytology(cy));
			Assert.Contains(db.Get_Cytology().Tables[0].Rows.Cast<DataRow>(), x => x["CytologyItems"].ToString().Trim() == "D" + u);

			DataSet tz = db.Get_tZoneType();
			DataRow tr = tz.Tables[0].NewRow();
			tr["Des"] = "T" + u;
			tz.Tables[0].Rows.Add(tr);
			Assert.Equal(1, db.Update_tZoneType(tz));
			// Deleting the added row and saving again removes it.
			tr.Delete();
			Assert.Equal(1, db.Update_tZoneType(tz));

			DataSet st = db.Get_Status();
			DataRow sr = st.Tables["Status"].NewRow();
			sr["StatusDes"] = "S" + u;
			st.Tables[0].Rows.Add(sr);
			Assert.Equal(1, db.Update_status(st));
			Assert.True((int)sr["Status_id"] > 3);
			// a status that a reminder uses cannot go, and the refusal reaches the caller
			db.ExecuteNonQuery("INSERT INTO ReminderLog (PatientLog_id, NoteDateTime, DueDateTime, Note, Status_id) VALUES (" + NewPatient(db, "L" + u)[1] + ", '2024-01-01', '2024-02-01', 'n', " + sr["Status_id"] + ")");
			sr.Delete();
			Assert.ThrowsAny<Exception>(() => db.Update_status(st));

			// titles are keyed by their text: the same title twice is refused (0)
			DataSet ini = db.Get_Initial();
			DataRow ir = ini.Tables["Initial"].NewRow();
			ir["Initial"] = "Dr.";
			ini.Tables[0].Rows.Add(ir);
			Assert.Equal(0, db.Update_Initial(ini));
			DataSet sex = db.Get_SexPatient();
			DataRow xr = sex.Tables["SexPatient"].NewRow();
			xr["Sex"] = "X" + u;
			sex.Tables[0].Rows.Add(xr);
			Assert.Equal(1, db.Update_SexPatient(sex));
		}

		[Fact]
		public void D9_visit_statistics_and_excel_views()
		{
			CDbAgent db = Db();
			string u = U();
			int[] p = NewPatient(db, "S" + u);
			AddVisit(db, p[0], p[1], new DateTime(2021, 5, 1), "Stat " + u);
			AddVisit(db, p[0], p[1], new DateTime(2021, 8, 1), "Stat " + u);
			DataTable byPatient = db.Get_VisitStatisticReportByPatient(p[0]).Tables["VIEW_VisitStatisticReport"];
			Assert.Equal(2, byPatient.Rows.Count);
			// Two visits give two rows, with the earliest first.
			Assert.Equal(new DateTime(2021, 5, 1), byPatient.Rows[0]["VisitDateTime"]);
			Assert.Contains(db.Get_VisitStatisticReportByPhysician(1).Tables[0].Rows.Cast<DataRow>(), x => (int)Convert.ToInt32(x["Patient_id"]) == p[0]);

			// QueryString returns its rows in a table named BackResultSet.
			DataSet excel = db.QueryString("SELECT HN, Cytology, bHpvDna FROM View_ExcelPatientLogDetail WHERE HN = 'S" + u + "'");
			Assert.Equal(2, excel.Tables["BackResultSet"].Rows.Count);
			Assert.Equal("LSIL", excel.Tables[0].Rows[0]["Cytology"].ToString().Trim());
			// No assessment was saved for these visits, so the assessment view has no row for the
			// HN.
			Assert.Equal(0, db.QueryString("SELECT * FROM View_ExcelColpoAssessment WHERE HN = 'S" + u + "'").Tables[0].Rows.Count);
		}

		[Fact]
		public void D10_visit_dicom_identity_is_made_once_and_kept()
		{
			CDbAgent db = Db();
			string u = U();
			// The DICOM columns are created if they are missing, before any visit uses them.
			Assert.StartsWith("Add StudyInstanceUID", db.Add_DicomColumns_PatientLogDetail());
			int[] p = NewPatient(db, "D" + u);
			int v = AddVisit(db, p[0], p[1], new DateTime(2020, 2, 2), "Dicom " + u);

			// The generator's value is stored trimmed. Without an accession number, the default is
			// "CP" plus the visit id.
			var first = db.GetOrCreateVisitDicomInfo(v, () => " 1.2.826.0.1." + v + " ");
			Assert.Equal("1.2.826.0.1." + v, first.StudyInstanceUid);
			Assert.Equal("CP" + v, first.AccessionNumber);
			// A second call keeps what the first one stored and ignores the new generator and
			// accession.
			var again = db.GetOrCreateVisitDicomInfo(v, () => "9.9.9", "OTHER");
			Assert.Equal(first.StudyInstanceUid, again.StudyInstanceUid);
			Assert.Equal(first.AccessionNumber, again.AccessionNumber);

			int v2 = AddVisit(db, p[0], p[1], new DateTime(2020, 3, 3), "Dicom " + u);
			// With no generator, a UID of 32 characters is made. The accession is cut to 16
			// characters, the DICOM limit for the SH value representation: "ACC-" and twelve
			// digits.
			var cut = db.GetOrCreateVisitDicomInfo(v2, null, "ACC-12345678901234567890");
			Assert.Equal("ACC-123456789012", cut.AccessionNumber);
			Assert.Equal(32, cut.StudyInstanceUid.Length);
		}

		[Fact]
		public void D11_fresh_database_passes_every_version_probe()
		{
			CDbAgent db = Part002DbAgentTests.UpgradeDb(f);
			Assert.True(db.CheckVersion7schema());
			Assert.True(db.CheckVersion720schema());
			Assert.True(db.CheckVersion9014schema());
			Assert.True(db.CheckVersion1006schema());
			Assert.True(db.CheckVersion101schema());
			Assert.True(db.CheckVersion1104schema());
			Assert.True(db.IsUsingVarBinary);
			// The fresh schema already uses varbinary, so none of the pre-migration columns are
			// there.
			Assert.False(db.HasVarBinColumns());
			Assert.False(db.HasOldImageColumns());
			Assert.True(db.ColumnExists("PatientLogDetail", "StudyInstanceUID"));
			Assert.False(db.ColumnExists("PatientLogDetail", "NoSuchColumn"));
		}

		[Fact]
		public void D11_upgrade_steps_run_twice()
		{
			CDbAgent db = Part002DbAgentTests.UpgradeDb(f);
			// guarded by IF NOT EXISTS: a second run still succeeds
			Assert.StartsWith("Add StudyInstanceUID", db.Add_DicomColumns_PatientLogDetail());
			Assert.StartsWith("Add StudyInstanceUID", db.Add_DicomColumns_PatientLogDetail());
			// unguarded: on the newest schema the column is there, the step says so and changes nothing
			Assert.StartsWith("Error: ", db.Add_PartnerSmokerCollumnToPatientLogDetail());
			string again = db.RevisedV1104_CreatInitialPatientTable();
			Assert.DoesNotContain("succeeded", again);
			// The step reports no success, and the InitialPatient table still holds four rows.
			Assert.Equal(4, db.Get_InitialPatient().Tables[0].Rows.Count);
			// the physician titles are seeded only while the Initial table is empty
			Assert.Equal("Add Default Initial Successfull.", db.AddDefaultInitial());
			Assert.Equal(3, db.Get_Initial().Tables[0].Rows.Count);
			db.ExecuteNonQuery("DELETE FROM Initial");
			Assert.Equal("Add Default Initial Successfull.", db.AddDefaultInitial());
			Assert.Equal(3, db.Get_Initial().Tables[0].Rows.Count);
		}

		[Fact]
		public void D11_entire_lesion_flags_go_to_the_assessments_of_their_own_visit()
		{
			// A database of its own, because the step rewrites every assessment row in the
			// database.
			CDbAgent db = Fresh();
			int[] p = NewPatient(db, "E" + U());
			int seen = AddVisit(db, p[0], p[1], new DateTime(2021, 1, 1), "Seen");
			int unseen = AddVisit(db, p[0], p[1], new DateTime(2021, 2, 1), "Unseen");
			// The two visits get opposite flags, set with raw statements.
			db.ExecuteNonQuery("UPDATE PatientLogDetail SET bEntireLesionSeen = 1, bEntireSquamo = 0 WHERE PatientLogDetail_id = " + seen);
			db.ExecuteNonQuery("UPDATE PatientLogDetail SET bEntireLesionSeen = 0, bEntireSquamo = 1 WHERE PatientLogDetail_id = " + unseen);
			// One assessment row for each visit, with its flags left unset.
			db.ExecuteNonQuery("INSERT INTO ColpoAssessment (PatientLogDetail_id) VALUES (" + seen + "), (" + unseen + ")");
			Assert.StartsWith("Update bEntireLesionSeen", db.Update_NewRemove2FieldFromPatientLogDetail());
			DataTable t = db.GetDataTable("SELECT bEntireLesionSeen, bEntireSquamo FROM ColpoAssessment ORDER BY PatientLogDetail_id");
			// Read in visit order, the seen visit gives (true, false) and the unseen one (false,
			// true), so each row took its own visit's flags.
			Assert.Equal(new[] { true, false, false, true }, new[] { t.Rows[0][0], t.Rows[0][1], t.Rows[1][0], t.Rows[1][1] }.Select(Convert.ToBoolean));
		}

		[Fact]
		public void D11_old_thai_title_spellings_are_renamed()
		{
			CDbAgent db = Part002DbAgentTests.UpgradeDb(f);
			// Titles in the old spellings go in with raw inserts; the step is expected to rewrite
			// them as it resizes the column.
			db.ExecuteNonQuery("INSERT INTO Physician (Initial, FirstName, LastName, Login) VALUES (N'น.พ.', 'A', 'A', 'a'), (N'พ.ญ.', 'B', 'B', 'b')");
			Assert.StartsWith("Alter Initial Length", db.RevisedV101_AlterInitialSize());
			// TRIM removes any padding the column type may add.
			DataTable t = db.GetDataTable("SELECT TRIM(Initial) AS Initial FROM Physician WHERE Login IN ('a', 'b') ORDER BY Login");
			Assert.Equal(new[] { "นพ.", "พญ." }, t.Rows.Cast<DataRow>().Select(x => (string)x["Initial"]).ToArray());
		}

		[Fact]
		public void D11_image_columns_copied_to_varbinary_and_rechecked()
		{
			// A database of its own, since the migration adds, copies, renames and drops image
			// columns across the whole database.
			CDbAgent db = Fresh();
			int[] p = NewPatient(db, "B" + U());
			int v = AddVisit(db, p[0], p[1], new DateTime(2018, 1, 1), "Bin");
			byte[] pic = Bytes(3000, 7);
			DataSet img = db.Get_Image(v);
			DataRow r = img.Tables[0].NewRow();
			r["PatientLogDetail_id"] = v; r["SetDefault"] = false; r["Caption"] = "c"; r["Comment"] = ""; r["Picture"] = pic;
			img.Tables[0].Rows.Add(r);
			db.Update_Image(img);

			// Adding the varbinary columns a second time must not report an error.
			Assert.DoesNotContain("Error", db.Add_VarBinIntoImage());
			Assert.True(db.VarBinMigrationCompleted());
			Assert.True(db.CheckPicBinExists());
			Assert.DoesNotContain("Error", db.Add_VarBinIntoImage());
			DataTable before = db.Recheck_ImageVsVarBinForImagelistAndColoAsses();
			// Before the copy, the one image row has no varbinary copy.
			Assert.Equal(1, Convert.ToInt32(before.Rows[0]["MissingImageList"]));
			Assert.DoesNotContain("Error", db.Copy_ImageIntoVariableBinary());
			DataTable after = db.Recheck_ImageVsVarBinForImagelistAndColoAsses();
			Assert.Equal(0, Convert.ToInt32(after.Rows[0]["MissingImageList"]));
			Assert.Equal(0, Convert.ToInt32(after.Rows[0]["MissingPic1"]));
			// The copied bytes equal the original picture.
			Assert.Equal(pic, (byte[])db.ExecuteScalar("SELECT PicBin FROM ImageList WHERE ImageList_id = " + (int)r["ImageList_id"]));

			db.RenameColumnsToVarBin();
			// After the rename the old columns still exist, so HasOldImageColumns stays true until
			// they are dropped.
			Assert.True(db.HasOldImageColumns());
			var sample = db.GetSamplingImages(5).Single();
			// The sample pairs each original with its copy; the single image matches on both
			// sides.
			Assert.Equal(sample.Original, sample.Copy);
			Assert.Equal(pic, sample.Copy);
			db.DeleteOldImageColumns();
			Assert.False(db.HasOldImageColumns());
			// With the old columns gone there is nothing left to sample, and Get_Image still
			// returns the same picture.
			Assert.Empty(db.GetSamplingImages(5));
			Assert.Equal(pic, (byte[])db.Get_Image(v).Tables[0].Rows[0]["Picture"]);
		}
	}
}
