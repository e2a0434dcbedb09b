namespace Colposcopy
{
    using System;
    using System.Data;
    using System.IO;
    using System.Windows.Forms;

    public partial class Mainform : System.Windows.Forms.Form
    {
        /// <summary>
        /// Export to Excel: asks for the file, then writes the visits to it.
        /// </summary>
        private void mnExcel_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlgExcel = new SaveFileDialog();
            dlgExcel.Title = "Export to Excel";
            dlgExcel.Filter = "Excel Workbook (*.xlsx)|*.xlsx|Excel 97-2003 Workbook (*.xls)|*.xls";
            dlgExcel.FileName = "Colposcopy_" + DateTime.Now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            if (dlgExcel.ShowDialog(this) == DialogResult.OK)
            {
                exportVisitsToExcel(dlgExcel.FileName);
            }
            dlgExcel.Dispose();
        }

        /// <summary>
        /// One sheet of visits (View_ExcelPatientLogDetail) and one of their colposcopy
        /// assessments (View_ExcelColpoAssessment), each in visit order. An .xls file is written
        /// as Excel 97-2003 (ExportToExcel); any other name as an Excel workbook with its date
        /// columns formatted (ExportToExcelWithFormatDate).
        /// </summary>
        private void exportVisitsToExcel(string fileName)
        {
            string[,] views = { { "View_ExcelPatientLogDetail", "PatientLogDetail" }, { "View_ExcelColpoAssessment", "ColpoAssessment" } };
            this.Cursor = Cursors.WaitCursor;
            try
            {
                DataSet dsExcel = new DataSet();
                for (int i = 0; i < views.GetLength(0); i++)
                {
                    DataTable dt = m_dbAgent.QueryString("SELECT * FROM " + views[i, 0] + " ORDER BY VisitDateTime").Tables[0];
                    dt.DataSet.Tables.Remove(dt);
                    dt.TableName = views[i, 1];
                    dsExcel.Tables.Add(dt);
                }
                if (Path.GetExtension(fileName).ToLower() == ".xls")
                {
                    ClassExportExcel.ExportToExcel(dsExcel, fileName);
                }
                else
                {
                    ClassExportExcel.ExportToExcelWithFormatDate(dsExcel, fileName);
                }
                this.Cursor = Cursors.Default;
                MessageBox.Show("Export to Excel DONE!\r\n" + fileName);
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Default;
                MessageBox.Show("ไม่สามารถ Export to Excel ได้\r\nCannot export to Excel: " + ex.Message);
            }
        }
    }
}
