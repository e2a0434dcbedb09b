/*
 * Exports visits to Excel through Mainform's mnExcel menu and reads the workbook back with NPOI.
 * Visits seeds a patient of account 1 with two visits and one assessment through CDbAgent. Export
 * runs the whole UI on a new STA thread set to th-TH. There a 50 ms WinForms timer answers the
 * login, the file dialog and the message boxes, and any exception is captured and rethrown on the
 * test thread after Join. The tests check the sheets, the header style, the date formats, the
 * freeze panes, the failure message and that the thread keeps th-TH.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DbAgent;
using LibConfigureFile;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Colposcopy.Tests
{
	// 004 export visits to Excel (JOBS.md C12) behind the licence on the SQL Server stand-in: logged
	// in as the admin, the Export to Excel menu with its file dialog answered from a timer, the
	// workbook read back with NPOI. Windows need a display (xvfb-run).
	[Collection("WinForms")]
	public class Part004ExcelTests : IClassFixture<SqlServerFixture>, IDisposable
	{
		/// <summary>
		/// Lets reflection reach private instance members such as AfterLicenseChecked, mnExcel and
		/// fields of the dialogs.
		/// </summary>
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		readonly SqlServerFixture db;
		/// <summary>
		/// A new random folder per test instance, removed in Dispose.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "colpoxl" + Path.GetRandomFileName());

		public Part004ExcelTests(SqlServerFixture fixture)
		{
			db = fixture;
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		// A patient of the seeded admin with two visits, the first with an assessment; returns the HN.
		string Visits()
		{
			CDbAgent agent = db.Agent();
			// Eight random hex characters make the HN unique, so Rows can pick this test's rows
			// out of a shared database.
			string hn = "XL" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Assert.Equal("OK", agent.Add_NewPatientInAccount(1, "Malee" + hn, "Excel", "Mrs.", "Female", new DateTime(1981, 7, 9), hn, ""));
			DataSet log = new DataSet();
			agent.Get_PatientLog(1, ref log);
			// Finds the new patient's log row by trimmed HN. Single fails if there is not exactly
			// one.
			DataRow p = log.Tables[0].Rows.Cast<DataRow>().Single(x => x["HN"].ToString().Trim() == hn);
			int visit = 0;
			foreach (DateTime when in new[] { new DateTime(2024, 3, 5, 9, 30, 0), new DateTime(2024, 11, 20, 14, 0, 0) })
			{
				// The fetched dataset supplies the table schema. Update_PatientLogDetail returns
				// the new id, and only the first visit's id is kept for the assessment.
				DataSet ds = agent.Get_PatientLogDetail((int)p["Patient_id"]);
				DataRow r = ds.Tables["PatientLogDetail"].NewRow();
				r["PatientLog_id"] = p["PatientLog_id"]; r["InstallUnit_id"] = 1; r["VisitDateTime"] = when; r["Cytology"] = "LSIL " + hn;
				ds.Tables[0].Rows.Add(r);
				int id = agent.Update_PatientLogDetail(ds);
				if (visit == 0) visit = id;
			}
			DataSet ca = agent.Get_ColpoAssessment(visit);
			DataRow a = ca.Tables["ColpoAssessment"].NewRow();
			a["PatientLogDetail_id"] = visit; a["Anatomy_id"] = 1; a["Margin_id"] = 2; a["Impression"] = "CIN1 " + hn;
			ca.Tables[0].Rows.Add(a);
			// Anatomy_id 1 and Margin_id 2 must already exist in the database.
			// Update_ColpoAssessment is expected to report one row written.
			Assert.Equal(1, agent.Update_ColpoAssessment(ca));
			return hn;
		}

		// Logs in past the licence and clicks mnExcel on a Thai UI thread; the file dialog answers
		// file (null: Cancel), message boxes are recorded and answered OK. Returns the messages and
		// the culture the thread is left with.
		List<string> Export(string file, out string culture)
		{
			// A physician shown in the login list, as a clinic has one.
			using (var c = new SqlConnection("data source=" + db.Server + ";initial catalog=Colposcopy;user id=" + db.Login + ";password=" + db.Password))
			using (var cmd = new SqlCommand("INSERT INTO Physician (Initial, FirstName, LastName, bAdmin, Login, Password, bHideList) VALUES ('Dr.', @p0, 'Excel', 0, @p0, 'pw', 0)", c))
			{
				// A random login so that repeated exports never insert a duplicate physician.
				cmd.Parameters.AddWithValue("@p0", "Dr" + Guid.NewGuid().ToString("N").Substring(0, 8));
				c.Open();
				cmd.ExecuteNonQuery();
			}
			string conf = Path.Combine(dir, "colposcopy.conf");
			File.WriteAllText(conf, "<?xml version=\"1.0\" encoding=\"utf-8\"?><colposcopy><config><server>" + db.Server
				+ "</server><login>" + db.Login + "</login><password>" + db.Password + "</password><unitid>1</unitid>"
				+ "<autoSqlService>False</autoSqlService></config></colposcopy>");
			var messages = new List<string>();
			string left = null;
			Exception error = null;
			var thread = new Thread(() => {
				// The thread starts in th-TH so the tests can check that dates are still written
				// as Gregorian and that the culture is the same afterwards.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("th-TH");
				// Created on the UI thread, the timer ticks while modal dialogs pump messages.
				// Each tick handles at most one window and then returns.
				var timer = new System.Windows.Forms.Timer { Interval = 50 };
				timer.Tick += (s, e) => {
					foreach (Form f in Application.OpenForms) {
						if (f is FormLogin && f.Visible) {
							// The selection is cleared and "ADMIN" typed as text, logging in as
							// the admin by name and password.
							var user = (ComboBox)f.Controls.Find("cbPhysician", true)[0];
							user.SelectedIndex = -1;
							user.Text = "ADMIN";
							f.Controls.Find("tPassword", true)[0].Text = "admin";
							((Button)f.Controls.Find("bOK", true)[0]).PerformClick();
							return;
						}
						if (f.GetType().Name == "DialogForm" && f.Visible) {
							var dialog = (FileDialog)f.GetType().GetField("owner", Any).GetValue(f);
							// The flag is set on the FileDialog before the form is closed by
							// setting its DialogResult.
							typeof(FileDialog).GetField("disable_form_closed_event", Any).SetValue(dialog, true);
							if (file != null) dialog.FileName = file;
							// A null file cancels the dialog.
							f.DialogResult = file != null ? DialogResult.OK : DialogResult.Cancel;
							return;
						}
						if (f.GetType().Name == "MessageBoxForm") {
							// The message text is read from a private field, and every box is
							// answered with OK whatever its buttons are.
							messages.Add((string)f.GetType().GetField("msgbox_text", Any).GetValue(f));
							f.DialogResult = DialogResult.OK;
							return;
						}
					}
				};
				timer.Start();
				try {
					using (var main = new Mainform()) {
						Mainform.ConfigureFile = new ClassConfigureFile(conf);
						main.GetType().GetMethod("AfterLicenseChecked", Any).Invoke(main, null);
						((ToolStripMenuItem)main.GetType().GetField("mnExcel", Any).GetValue(main)).PerformClick();
					}
				}
				catch (Exception e) { error = e; }
				timer.Dispose();
				// Read after the export and disposal, so it is the culture the thread was left
				// with.
				left = Thread.CurrentThread.CurrentCulture.Name;
			});
			// WinForms dialogs need a single-threaded apartment.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null) throw new Exception("UI thread: " + error, error);
			culture = left;
			return messages;
		}

		static IWorkbook Read(string file)
		{
			using (var s = File.OpenRead(file)) return WorkbookFactory.Create(s);
		}

		static int Column(ISheet sheet, string name)
		{
			IRow header = sheet.GetRow(0);
			// Finds the header cell with exactly this text. Single fails if it is missing or
			// appears twice.
			return Enumerable.Range(0, header.LastCellNum).Single(c => header.GetCell(c).StringCellValue == name);
		}

		// the data rows whose column holds text containing tag
		static List<IRow> Rows(ISheet sheet, string column, string tag)
		{
			int c = Column(sheet, column);
			// Range(1, LastRowNum) yields rows 1 through LastRowNum, skipping the header. Only
			// string cells that contain tag are kept.
			return Enumerable.Range(1, sheet.LastRowNum).Select(sheet.GetRow)
				.Where(r => r.GetCell(c) != null && r.GetCell(c).CellType == CellType.String && r.GetCell(c).StringCellValue.Contains(tag)).ToList();
		}

		[Fact]
		public void Menu_writes_the_visits_to_xlsx_with_bold_coloured_header_date_format_and_frozen_panes()
		{
			string hn = Visits();
			string file = Path.Combine(dir, "visits.xlsx");
			string culture;
			List<string> messages = Export(file, out culture);
			// The one message is the success text followed by \r\n and the full path.
			Assert.Equal(new[] { "Export to Excel DONE!\r\n" + file }, messages);
			Assert.Equal("th-TH", culture);

			IWorkbook wb = Read(file);
			Assert.IsType<XSSFWorkbook>(wb);
			Assert.Equal(new[] { "PatientLogDetail", "ColpoAssessment", "Sheet1" }, Enumerable.Range(0, wb.NumberOfSheets).Select(wb.GetSheetName));
			ISheet visits = wb.GetSheetAt(0);
			ICell first = visits.GetRow(0).GetCell(0);
			Assert.Equal("FirstName", first.StringCellValue);
			Assert.True(first.CellStyle.GetFont(wb).IsBold);
			// The header fill is RGB 205, 238, 217, and the header font is bold and wrapped.
			Assert.Equal(new byte[] { 205, 238, 217 }, ((XSSFCellStyle)first.CellStyle).FillForegroundXSSFColor.RGB);
			Assert.True(first.CellStyle.WrapText);

			List<IRow> mine = Rows(visits, "HN", hn);
			Assert.Equal(2, mine.Count);
			Assert.Equal("Malee" + hn, mine[0].GetCell(Column(visits, "FirstName")).StringCellValue);
			ICell when = mine[0].GetCell(Column(visits, "VisitDateTime"));
			Assert.Equal(new DateTime(2024, 3, 5, 9, 30, 0), when.DateCellValue);
			Assert.Equal("d/m/yyyy", when.CellStyle.GetDataFormatString());
			// 2024-03-05 with the format d/m/yyyy shows as 5/3/2024.
			Assert.Equal("5/3/2024", new DataFormatter(CultureInfo.InvariantCulture).FormatCellValue(when));
			Assert.Equal(new DateTime(2024, 11, 20, 14, 0, 0), mine[1].GetCell(Column(visits, "VisitDateTime")).DateCellValue);
			Assert.Equal(new DateTime(1981, 7, 9), mine[0].GetCell(Column(visits, "BirthDate")).DateCellValue);
			var pane = visits.PaneInformation;
			Assert.True(pane.IsFreezePane());
			Assert.Equal(1, pane.HorizontalSplitPosition);
			// Freeze panes are set with split positions 1 and 2.
			Assert.Equal(2, pane.VerticalSplitPosition);

			ISheet assessments = wb.GetSheetAt(1);
			IRow a = Rows(assessments, "HN", hn).Single();
			Assert.Equal("CIN1 " + hn, a.GetCell(Column(assessments, "Impression")).StringCellValue);
		}

		[Fact]
		public void Menu_writes_xls_with_bold_header_and_dates_and_the_thai_culture_comes_back()
		{
			string hn = Visits();
			string file = Path.Combine(dir, "visits.xls");
			string culture;
			List<string> messages = Export(file, out culture);
			Assert.Equal(new[] { "Export to Excel DONE!\r\n" + file }, messages);
			Assert.Equal("th-TH", culture);

			IWorkbook wb = Read(file);
			Assert.IsType<NPOI.HSSF.UserModel.HSSFWorkbook>(wb);
			ISheet visits = wb.GetSheet("PatientLogDetail");
			Assert.True(visits.GetRow(0).GetCell(Column(visits, "HN")).CellStyle.GetFont(wb).IsBold);
			IRow row = Rows(visits, "HN", hn).First();
			Assert.False(row.GetCell(0).CellStyle.GetFont(wb).IsBold);
			Assert.Equal("LSIL " + hn, row.GetCell(Column(visits, "Cytology")).StringCellValue);
			ICell when = row.GetCell(Column(visits, "VisitDateTime"));
			Assert.True(DateUtil.IsCellDateFormatted(when));
			Assert.Equal(new DateTime(2024, 3, 5, 9, 30, 0), when.DateCellValue);
			// The .xls workbook has no freeze panes.
			Assert.Null(visits.PaneInformation);
		}

		[Fact]
		public void Cancel_writes_nothing_and_a_failed_write_is_reported()
		{
			string culture;
			// Cancelling shows no message and writes no file.
			Assert.Empty(Export(null, out culture));
			Assert.Empty(Directory.GetFiles(dir, "*.xls*"));

			// The folder "missing" does not exist, so the write fails.
			string file = Path.Combine(dir, "missing", "visits.xlsx");
			List<string> messages = Export(file, out culture);
			// The message starts with a Thai line, then "Cannot export to Excel: " and the error.
			Assert.StartsWith("ไม่สามารถ Export to Excel ได้\r\nCannot export to Excel: ", messages.Single());
			Assert.False(File.Exists(file));
		}
	}
}
