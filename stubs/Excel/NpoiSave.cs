// Stand-in for Excel's file saving (Microsoft.Office.Interop.Excel SaveAs): writes the in-memory workbook as .xls or .xlsx with NPOI.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    internal static class NpoiSave
    {
        public static void Save(Workbook book, string path, XlFileFormat format)
        {
            IWorkbook wb = format == XlFileFormat.xlExcel8 ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();
            Dictionary<int, short> palette = new Dictionary<int, short>();
            int active = 0;
            foreach (Worksheet ws in book.Worksheets)
            {
                ISheet sheet = wb.CreateSheet(ws.Name);
                if (ws == book.ActiveSheet)
                    active = wb.GetSheetIndex(sheet);
                foreach (KeyValuePair<int, CellFormat> kv in ws.ColumnFormats)
                    sheet.SetDefaultColumnStyle(kv.Key - 1, Style(wb, styles, palette, kv.Value, null));
                foreach (KeyValuePair<int, CellFormat> kv in ws.RowFormats)
                    Row(sheet, kv.Key).RowStyle = Style(wb, styles, palette, kv.Value, null);
                foreach (KeyValuePair<long, Cell> kv in ws.CellMap)
                {
                    int r = (int)(kv.Key / Worksheet.Key(1, 0)), c = (int)(kv.Key % Worksheet.Key(1, 0));
                    ICell cell = Row(sheet, r).CreateCell(c - 1);
                    Value(cell, kv.Value.Value);
                    cell.CellStyle = Style(wb, styles, palette, kv.Value.Format, kv.Value.Value);
                }
                foreach (KeyValuePair<int, int> kv in ws.ColumnWidths)
                    sheet.SetColumnWidth(kv.Key - 1, kv.Value * 256);
                if (ws.Frozen)
                    sheet.CreateFreezePane(ws.SplitColumn, ws.SplitRow);
            }
            wb.SetActiveSheet(active);
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                wb.Write(fs);
        }

        private static IRow Row(ISheet sheet, int r)
        {
            return sheet.GetRow(r - 1) ?? sheet.CreateRow(r - 1);
        }

        private static void Value(ICell cell, object v)
        {
            if (v == null || v is DBNull)
                return;
            if (v is string)
                cell.SetCellValue((string)v);
            else if (v is bool)
                cell.SetCellValue((bool)v);
            else if (v is DateTime)
                cell.SetCellValue((DateTime)v);
            else if (v is byte || v is sbyte || v is short || v is ushort || v is int || v is uint || v is long || v is ulong
                || v is float || v is double || v is decimal)
                cell.SetCellValue(Convert.ToDouble(v));
            else
                cell.SetCellValue(Convert.ToString(v));
        }

        /// <summary>
        /// One style per distinct format. A date with no number format set shows as a short date,
        /// as Excel shows a date put into a cell.
        /// </summary>
        private static ICellStyle Style(IWorkbook wb, Dictionary<string, ICellStyle> styles, Dictionary<int, short> palette, CellFormat f, object value)
        {
            string numberFormat = f.NumberFormat;
            if (numberFormat == null && value is DateTime)
                numberFormat = ((DateTime)value).TimeOfDay == TimeSpan.Zero ? "m/d/yy" : "m/d/yy h:mm";
            // Only bold, fill colour, wrap and number format reach the saved file, whereas Excel's
            // own SaveAs keeps all the formatting a workbook holds.
            string key = f.Bold + "|" + f.Color + "|" + f.Wrap + "|" + numberFormat;
            ICellStyle style;
            if (styles.TryGetValue(key, out style))
                return style;
            style = wb.CreateCellStyle();
            if (f.Bold == true)
            {
                IFont font = wb.CreateFont();
                font.IsBold = true;
                style.SetFont(font);
            }
            if (f.Color.HasValue)
            {
                int bgr = f.Color.Value;
                byte red = (byte)(bgr & 0xff), green = (byte)((bgr >> 8) & 0xff), blue = (byte)((bgr >> 16) & 0xff);
                XSSFCellStyle xs = style as XSSFCellStyle;
                if (xs != null)
                    xs.SetFillForegroundColor(new XSSFColor(new byte[] { red, green, blue }));
                else
                {
                    // .xls colours come from a palette of 56: the fill colour takes a slot of its own.
                    short index;
                    if (!palette.TryGetValue(bgr, out index))
                    {
                        index = (short)(0x3f - palette.Count);
                        ((HSSFWorkbook)wb).GetCustomPalette().SetColorAtIndex(index, red, green, blue);
                        palette[bgr] = index;
                    }
                    style.FillForegroundColor = index;
                }
                style.FillPattern = FillPattern.SolidForeground;
            }
            if (f.Wrap == true)
                style.WrapText = true;
            if (numberFormat != null)
                style.DataFormat = wb.CreateDataFormat().GetFormat(numberFormat);
            styles.Add(key, style);
            return style;
        }
    }
}
