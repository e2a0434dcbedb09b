using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using Microsoft.Office.Interop.Excel;
namespace Colposcopy
{
    /// <summary>
    /// Automates Excel through COM, so Excel must be installed on the machine running the export.
    /// </summary>
    internal static class ClassExportExcel
    {
        public static void ExportToExcel(DataSet dataSet, string outputPath)
        {
            // Create the Excel Application object
            //Thai Dates fix begin
            CultureInfo culInfoCurrent = Thread.CurrentThread.CurrentCulture;
            // The culture is switched to en-US for the whole export. Under a Thai culture, dates
            // would follow the Buddhist calendar when passed to Excel. The original culture is
            // restored at the end, and on the early return below.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            //Thai Dates fix end
            ApplicationClass excelApp = new ApplicationClass();
            if (Convert.ToDouble(excelApp.Version) < 11)
            {
                MessageBox.Show("You must use Excel 2003 or higher");
                excelApp.Quit();
                Thread.CurrentThread.CurrentCulture = culInfoCurrent;
                return;
            }
            // Create new Excel workbook
            Workbook oWB;
            oWB = excelApp.Workbooks.Add(Type.Missing);
            int k = 0;
            foreach (DataTable dataTable in dataSet.Tables)
            {
                // Copy the datatable's contents into the worksheet
                object[,] arr = new object[dataTable.Rows.Count + 1, dataTable.Columns.Count];
                for (var c = 0; c < dataTable.Columns.Count; c++)
                    arr[0, c] = dataTable.Columns[c].ColumnName;

                for (var c = 0; c < dataTable.Columns.Count; c++)
                {
                    for (var r = 0; r < dataTable.Rows.Count; r++)
                    {
                        arr[r + 1, c] = dataTable.Rows[r].ItemArray[c];
                    }
                }


                /* Excel limits a maximum of 702 columns. Column 28 = 'AB', Column 702 = 'ZZ' */
                var excelCols = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                var colCount = excelCols.Length;
                var workSheetColLetter = String.Empty;
                if (dataTable.Columns.Count > colCount)
                {
                    // Column letters for 1 to 702 columns. For 28 columns: (27/26)-1=0 gives "A"
                    // and 27%26=1 gives "B", so "AB". For 702 it gives "ZZ". Beyond 702 the
                    // Substring index is out of range.
                    workSheetColLetter = excelCols.Substring(((dataTable.Columns.Count - 1) / colCount) - 1, 1);
                }
                workSheetColLetter += excelCols.Substring((dataTable.Columns.Count - 1) % colCount, 1);

                // Each new sheet is inserted before the k-th sheet. The sheet names come from
                // TableName, which must be unique and valid for Excel.
                Worksheet oSheet = (Worksheet)oWB.Worksheets.Add(oWB.Worksheets[++k], Type.Missing, 1, XlSheetType.xlWorksheet);
                oSheet.Name = dataTable.TableName;
                var workSheetRange = string.Format("A1:{0}{1}", workSheetColLetter, dataTable.Rows.Count + 1);

                oSheet.get_Range(workSheetRange, Type.Missing).Value2 = arr;
                (oSheet.Rows[1, Type.Missing] as Microsoft.Office.Interop.Excel.Range).Font.Bold = true;
            }
            // Save the Excel file under the given location
            oWB.SaveAs(outputPath, XlFileFormat.xlExcel8, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            oWB.Close(true, Type.Missing, Type.Missing);
            oWB = null;
            excelApp.Quit();
            excelApp = null;
            //Restore Culture Info default
            Thread.CurrentThread.CurrentCulture = culInfoCurrent;
            // When garbage collection occurs next time, Open Excel process can be killed.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public static void ExportToExcelWithFormatDate(DataSet dataSet, string outputPath)
        {
            // Create the Excel Application object
            ApplicationClass excelApp = new ApplicationClass();
            // Create new Excel workbook
            Workbook oWB;
            oWB = excelApp.Workbooks.Add(Type.Missing);
            int k = 0;
            // Holds the date column letters of the current table only. It is cleared after each
            // sheet.
            ArrayList arrColLetter = new ArrayList();
            Worksheet oSheet;
            foreach (DataTable dataTable in dataSet.Tables)
            {
                object[,] arr = new object[dataTable.Rows.Count + 1, dataTable.Columns.Count];
                for (var c = 0; c < dataTable.Columns.Count; c++)
                {
                    arr[0, c] = dataTable.Columns[c].ColumnName;
                    if (dataTable.Columns[c].DataType == typeof(DateTime))
                        arrColLetter.Add(exelColLetter(c + 1));

                }

                for (var c = 0; c < dataTable.Columns.Count; c++)
                {
                    for (var r = 0; r < dataTable.Rows.Count; r++)
                    {
                        arr[r + 1, c] = dataTable.Rows[r].ItemArray[c];
                    }
                }


                /* Excel limits a maximum of 702 columns. Column 28 = 'AB', Column 702 = 'ZZ' */
                var workSheetColLetter = exelColLetter(dataTable.Columns.Count);

                oSheet = (Worksheet)oWB.Worksheets.Add(oWB.Worksheets[++k], Type.Missing, 1, XlSheetType.xlWorksheet);
                oSheet.Name = dataTable.TableName;
                var workSheetRange = string.Format("A1:{0}{1}", workSheetColLetter, dataTable.Rows.Count + 1);
                // Values are written before formatting. The date number format then applies to
                // rows 2..n+1 of each DateTime column.
                oSheet.get_Range(workSheetRange, Type.Missing).Value2 = arr;
                (oSheet.Rows[1, Type.Missing] as Microsoft.Office.Interop.Excel.Range).Font.Bold = true;
                (oSheet.Rows[1, Type.Missing] as Microsoft.Office.Interop.Excel.Range).Interior.Color = (Microsoft.Office.Interop.Excel.XlRgbColor)14282445;
                (oSheet.Rows[1, Type.Missing] as Microsoft.Office.Interop.Excel.Range).WrapText = true;
                foreach (string dColName in arrColLetter)
                {
                    // With 0 rows this range is "X2:X1". Excel normalises it to X1:X2, so the
                    // header cell also gets the date format.
                    oSheet.get_Range(dColName + 2, dColName + string.Format("{0}", dataTable.Rows.Count + 1)).NumberFormat = "d/m/yyyy";
                }
                arrColLetter.Clear();
                //auto fit column coulmns width
                oSheet.UsedRange.Columns.AutoFit();
                Range rowHeader = (Microsoft.Office.Interop.Excel.Range)oSheet.Rows[2, Type.Missing];
                Range colHN = (Microsoft.Office.Interop.Excel.Range)oSheet.Columns[3, Type.Missing];
                // Freezes the header row and the first two columns. ActiveWindow shows the most
                // recently added sheet, which is the one being built.
                oSheet.Application.ActiveWindow.SplitRow = 1;
                oSheet.Application.ActiveWindow.SplitColumn = 2;
                oSheet.Application.ActiveWindow.FreezePanes = true;
            }
            // Save the Excel file under the given location
            oWB.SaveAs(outputPath, XlFileFormat.xlOpenXMLWorkbook, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            oWB.Close(true, Type.Missing, Type.Missing);
            oWB = null;
            excelApp.Quit();
            excelApp = null;
            // When garbage collection occurs next time, Open Excel process can be killed.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
        /// <summary>
        /// Converts a 1-based column number to letters. For example 1 gives "A", 26 gives "Z", 27
        /// gives "AA" and 702 gives "ZZ".
        /// </summary>
        private static string exelColLetter(int colCount)
        {
            /* Excel limits a maximum of 702 columns. Column 28 = 'AB', Column 702 = 'ZZ' */
            var excelCols = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            var colCountTemp = excelCols.Length;
            var workSheetColLetter = string.Empty;
            if (colCount > colCountTemp)
            {
                workSheetColLetter = excelCols.Substring(((colCount - 1) / colCountTemp) - 1, 1);
            }
            workSheetColLetter += excelCols.Substring((colCount - 1) % colCountTemp, 1);
            return workSheetColLetter;
        }

        public static void CreateWorkSheet(DataGridView dataGridView, ref Worksheet worksheet, string sheetName, ToolStripStatusLabel label)
        {
            worksheet.Name = sheetName;

            for (int i = 0; i < dataGridView.Columns.Count; i++)
            {
                string HeaderText = dataGridView.Columns[i].HeaderText;

                worksheet.Cells[1, i + 1] = HeaderText;
                Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)worksheet.Cells[1, i + 1];
                range.Font.Bold = true;
                range.Interior.Color = (Microsoft.Office.Interop.Excel.XlRgbColor)15128749;
                range.WrapText = true;
            }
            // The last grid row is left out. In an editable grid that row is the blank new-row
            // placeholder.
            for (int i = 0; i < dataGridView.Rows.Count - 1; i++)
            {
                for (int j = 0; j < dataGridView.Columns.Count; j++)
                {


                    // The number format is chosen by header text: any header containing "Date"
                    // gets a date format and all others are forced to text "@" so leading zeros
                    // survive. It is set on the whole column before each cell is written, so the
                    // first row is already text when its value goes in.
                    if (dataGridView.Columns[j].HeaderText.Contains("Date"))
                    {
                        worksheet.Columns[j + 1, Type.Missing].NumberFormat = "dd/MM/yyyy";
                    }
                    else
                    {
                        worksheet.Columns[j + 1, Type.Missing].NumberFormat = "@";//Text
                    }
                    // Values are written as strings, an empty cell (null) as the empty string.
                    // Dates therefore reach Excel as text, and the "dd/MM/yyyy" format only
                    // applies where Excel converts them.
                    worksheet.Cells[i + 2, j + 1] = Convert.ToString(dataGridView.Rows[i].Cells[j].Value);
                    worksheet.Columns[j + 1, Type.Missing].Columns.AutoFit();

                }
                // The progress count is 0-based, so the last update reads one less than the rows
                // written.
                label.Text = "Create Excel Sheet(" + sheetName + ") Rows: " + i.ToString() + "/" + dataGridView.Rows.Count.ToString();
            }
            worksheet.Application.ActiveWindow.SplitRow = 1;
            // Freezes the header row and the first seven columns.
            worksheet.Application.ActiveWindow.SplitColumn = 7;
            worksheet.Application.ActiveWindow.FreezePanes = true;
        }
    }
}
