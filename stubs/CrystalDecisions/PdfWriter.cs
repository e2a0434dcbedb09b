// Stand-in for Crystal Reports' PDF export: writes a plain PDF (Helvetica text) listing a report's name, parameters and table rows.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;

namespace CrystalDecisions.CrystalReports.Engine
{
    internal static class PdfWriter
    {
        private const int LinesPerPage = 62;
        private const int Wrap = 95;

        private struct Line
        {
            public string Text;
            public bool Bold;
        }

        /// <summary>
        /// Unlike Crystal Reports, whose PDF export draws the report as its layout designs it, this
        /// stub ignores the layout and its sections: it writes the report name, each parameter's
        /// name and value, and each bound table's column names and rows that are not deleted as
        /// plain text, 62 lines per A4 page. Field values are formatted with the current culture
        /// rather than any format a layout would set.
        /// </summary>
        public static byte[] Write(ReportDocument doc)
        {
            List<Line> lines = new List<Line>();
            Add(lines, doc.ReportName, true);
            Add(lines, "", false);
            if (doc.DataDefinition.ParameterFields.Count > 0)
            {
                Add(lines, "Parameters", true);
                foreach (ParameterFieldDefinition p in doc.DataDefinition.ParameterFields)
                    Add(lines, "  " + p.Name + ": " + Text(p.CurrentValue), false);
                Add(lines, "", false);
            }
            foreach (Table t in doc.Database.Tables)
            {
                DataTable dt = t.Data;
                int rows = dt == null ? 0 : dt.Rows.Count;
                Add(lines, "Table " + t.Name + " (" + rows + " rows)", true);
                if (dt != null)
                {
                    List<string> cells = new List<string>();
                    foreach (DataColumn c in dt.Columns)
                        cells.Add(c.ColumnName);
                    Add(lines, "  " + string.Join(" | ", cells.ToArray()), true);
                    foreach (DataRow r in dt.Rows)
                    {
                        if (r.RowState == DataRowState.Deleted)
                            continue;
                        cells.Clear();
                        foreach (object v in r.ItemArray)
                            cells.Add(Text(v));
                        Add(lines, "  " + string.Join(" | ", cells.ToArray()), false);
                    }
                }
                Add(lines, "", false);
            }

            int pages = Math.Max(1, (lines.Count + LinesPerPage - 1) / LinesPerPage);
            MemoryStream ms = new MemoryStream();
            List<long> offsets = new List<long>();
            Put(ms, "%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
            // 1 catalog, 2 pages, 3 and 4 fonts, 5 info, then a page and its content per page.
            StringBuilder kids = new StringBuilder();
            for (int p = 0; p < pages; p++)
                kids.Append(6 + 2 * p).Append(" 0 R ");
            Obj(ms, offsets, "<< /Type /Catalog /Pages 2 0 R >>");
            Obj(ms, offsets, "<< /Type /Pages /Kids [ " + kids + "] /Count " + pages + " >>");
            Obj(ms, offsets, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            Obj(ms, offsets, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >>");
            Obj(ms, offsets, "<< /Title (" + Escape(doc.ReportName) + ") /Producer (CrystalDecisions stand-in) /CreationDate (D:"
                + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ") >>");
            for (int p = 0; p < pages; p++)
            {
                Obj(ms, offsets, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R /F2 4 0 R >> >> /Contents "
                    + (7 + 2 * p) + " 0 R >>");
                StringBuilder s = new StringBuilder("BT\n12 TL\n40 800 Td\n");
                bool bold = false;
                s.Append("/F1 10 Tf\n");
                for (int i = p * LinesPerPage; i < Math.Min(lines.Count, (p + 1) * LinesPerPage); i++)
                {
                    if (lines[i].Bold != bold)
                    {
                        bold = lines[i].Bold;
                        s.Append(bold ? "/F2 10 Tf\n" : "/F1 10 Tf\n");
                    }
                    s.Append('(').Append(Escape(lines[i].Text)).Append(") Tj T*\n");
                }
                s.Append("ET\nBT\n/F1 8 Tf\n500 30 Td\n(Page ").Append(p + 1).Append(" / ").Append(pages).Append(") Tj\nET\n");
                string content = s.ToString();
                Obj(ms, offsets, "<< /Length " + Latin1.GetByteCount(content) + " >>\nstream\n" + content + "endstream");
            }
            long xref = ms.Position;
            StringBuilder x = new StringBuilder();
            x.Append("xref\n0 ").Append(offsets.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (long o in offsets)
                x.Append(o.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            x.Append("trailer\n<< /Size ").Append(offsets.Count + 1).Append(" /Root 1 0 R /Info 5 0 R >>\nstartxref\n")
                .Append(xref).Append("\n%%EOF\n");
            Put(ms, x.ToString());
            return ms.ToArray();
        }

        private static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

        private static void Put(Stream s, string text)
        {
            byte[] b = Latin1.GetBytes(text);
            s.Write(b, 0, b.Length);
        }

        private static void Obj(Stream s, List<long> offsets, string body)
        {
            offsets.Add(s.Position);
            Put(s, offsets.Count + " 0 obj\n" + body + "\nendobj\n");
        }

        /// <summary>Adds a line, broken into pieces that fit the page width.</summary>
        private static void Add(List<Line> lines, string text, bool bold)
        {
            do
            {
                int n = Math.Min(Wrap, text.Length);
                lines.Add(new Line { Text = text.Substring(0, n), Bold = bold });
                text = text.Length > n ? "    " + text.Substring(n) : "";
            } while (text.Length > 0);
        }

        private static string Text(object v)
        {
            if (v == null || v is DBNull)
                return "";
            // Byte arrays, such as image columns, are printed only as their length in this stub,
            // where Crystal Reports would draw a picture field bound to them.
            byte[] b = v as byte[];
            if (b != null)
                return "[" + b.Length + " bytes]";
            return Convert.ToString(v, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// A PDF string in the fonts' WinAnsi encoding: Latin-1 as is, line breaks as spaces,
        /// other characters (Thai among them) as '?', since Helvetica has no glyphs for them.
        /// </summary>
        private static string Escape(string text)
        {
            StringBuilder s = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '(' || c == ')' || c == '\\')
                    s.Append('\\').Append(c);
                else if (c == '\r' || c == '\n' || c == '\t')
                    s.Append(' ');
                else if (c >= 0x20 && c < 0x7f)
                    s.Append(c);
                else if (c >= 0xa0 && c <= 0xff)
                    s.Append('\\').Append(Convert.ToString(c, 8));
                else
                    s.Append('?');
            }
            return s.ToString();
        }
    }
}
