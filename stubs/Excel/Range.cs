// Stand-in for Excel's Office interop Range, Font and Interior (Microsoft.Office.Interop.Excel): values and formats put into the sheet's cells.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// A block of cells (rows r1..r2, columns c1..c2, from 1). What is set on it goes to its
    /// cells; set on whole rows or columns it also goes to the rows' or columns' format, which
    /// cells made later take.
    /// </summary>
    public class Range
    {
        internal enum Kind { Cells, Rows, Columns }

        private readonly Worksheet m_sheet;
        private readonly int m_r1, m_c1, m_r2, m_c2;
        private readonly Kind m_kind;

        internal Range(Worksheet sheet, int r1, int c1, int r2, int c2, Kind kind)
        {
            m_sheet = sheet;
            m_r1 = r1; m_c1 = c1; m_r2 = r2; m_c2 = c2;
            m_kind = kind;
        }

        private bool WholeRows
        {
            get { return m_c1 == 1 && m_c2 == Worksheet.MaxColumn; }
        }

        private bool WholeColumns
        {
            get { return m_r1 == 1 && m_r2 == Worksheet.MaxRow; }
        }

        /// <summary>
        /// Of the rows of a Rows range, the columns of a Columns range, or the cell at
        /// (row, column) of a Cells range; a Cells range with one index counts row by row.
        /// Setting it sets that part's value.
        /// </summary>
        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get { return Part(RowIndex, ColumnIndex); }
            set { Part(RowIndex, ColumnIndex).Value2 = value; }
        }

        private Range Part(object rowIndex, object columnIndex)
        {
            int i = Convert.ToInt32(rowIndex) - 1;
            switch (m_kind)
            {
                case Kind.Rows:
                    return new Range(m_sheet, m_r1 + i, m_c1, m_r1 + i, m_c2, Kind.Cells);
                case Kind.Columns:
                    return new Range(m_sheet, m_r1, m_c1 + i, m_r2, m_c1 + i, Kind.Cells);
            }
            int j;
            if (ApplicationClass.IsMissing(columnIndex))
            {
                int width = m_c2 - m_c1 + 1;
                j = i % width;
                i = i / width;
            }
            else
                j = Convert.ToInt32(columnIndex) - 1;
            return new Range(m_sheet, m_r1 + i, m_c1 + j, m_r1 + i, m_c1 + j, Kind.Cells);
        }

        public Range Rows
        {
            get { return new Range(m_sheet, m_r1, m_c1, m_r2, m_c2, Kind.Rows); }
        }

        public Range Columns
        {
            get { return new Range(m_sheet, m_r1, m_c1, m_r2, m_c2, Kind.Columns); }
        }

        /// <summary>
        /// A value for every cell, or a two-dimensional array laid from the top left cell (cells
        /// past the array's end get #N/A, as in Excel).
        /// </summary>
        public object Value2
        {
            set
            {
                Array arr = value as Array;
                if (arr != null && arr.Rank == 2)
                {
                    int lr = arr.GetLowerBound(0), lc = arr.GetLowerBound(1);
                    for (int r = m_r1; r <= m_r2; r++)
                        for (int c = m_c1; c <= m_c2; c++)
                        {
                            int ar = lr + r - m_r1, ac = lc + c - m_c1;
                            m_sheet.GetCell(r, c, true).Value = ar < lr + arr.GetLength(0) && ac < lc + arr.GetLength(1)
                                ? arr.GetValue(ar, ac) : (object)"#N/A";
                        }
                }
                else
                    for (int r = m_r1; r <= m_r2; r++)
                        for (int c = m_c1; c <= m_c2; c++)
                            m_sheet.GetCell(r, c, true).Value = value;
            }
        }

        public Font Font
        {
            get { return new Font(this); }
        }

        public Interior Interior
        {
            get { return new Interior(this); }
        }

        public object WrapText
        {
            set { Apply(new CellFormat { Wrap = Convert.ToBoolean(value) }); }
        }

        /// <summary>An Excel number format code such as "d/m/yyyy" or "@" (text).</summary>
        public object NumberFormat
        {
            set { Apply(new CellFormat { NumberFormat = (string)value }); }
        }

        internal void Apply(CellFormat f)
        {
            if (WholeRows)
                for (int r = m_r1; r <= m_r2; r++)
                    Merge(m_sheet.RowFormats, r, f);
            if (WholeColumns)
                for (int c = m_c1; c <= m_c2; c++)
                    Merge(m_sheet.ColumnFormats, c, f);
            if (WholeRows || WholeColumns)
            {
                foreach (KeyValuePair<long, Cell> kv in m_sheet.CellMap)
                    if (Holds(kv.Key))
                        kv.Value.Format.Merge(f);
            }
            else
                for (int r = m_r1; r <= m_r2; r++)
                    for (int c = m_c1; c <= m_c2; c++)
                        m_sheet.GetCell(r, c, true).Format.Merge(f);
        }

        private static void Merge(Dictionary<int, CellFormat> formats, int at, CellFormat f)
        {
            CellFormat had;
            if (!formats.TryGetValue(at, out had))
                formats[at] = had = new CellFormat();
            had.Merge(f);
        }

        private bool Holds(long key)
        {
            int r = (int)(key / Worksheet.Key(1, 0)), c = (int)(key % Worksheet.Key(1, 0));
            return r >= m_r1 && r <= m_r2 && c >= m_c1 && c <= m_c2;
        }

        /// <summary>Sets each column's width to its longest text among this range's cells.</summary>
        public object AutoFit()
        {
            Dictionary<int, int> longest = new Dictionary<int, int>();
            foreach (KeyValuePair<long, Cell> kv in m_sheet.CellMap)
            {
                if (!Holds(kv.Key))
                    continue;
                int c = (int)(kv.Key % Worksheet.Key(1, 0)), n;
                longest.TryGetValue(c, out n);
                longest[c] = Math.Max(n, TextLength(kv.Value));
            }
            foreach (KeyValuePair<int, int> kv in longest)
                m_sheet.ColumnWidths[kv.Key] = Math.Min(255, kv.Value + 2);
            return true;
        }

        private static int TextLength(Cell cell)
        {
            object v = cell.Value;
            if (v == null || v is DBNull)
                return 0;
            if (v is DateTime)
                return ((DateTime)v).TimeOfDay == TimeSpan.Zero ? 10 : 16;
            if (v is bool)
                return 5;
            int n = 0;
            foreach (string line in Convert.ToString(v, CultureInfo.InvariantCulture).Split('\n'))
                n = Math.Max(n, line.Length);
            return n;
        }
    }

    public class Font
    {
        private readonly Range m_range;

        internal Font(Range range)
        {
            m_range = range;
        }

        public object Bold
        {
            set { m_range.Apply(new CellFormat { Bold = Convert.ToBoolean(value) }); }
        }
    }

    public class Interior
    {
        private readonly Range m_range;

        internal Interior(Range range)
        {
            m_range = range;
        }

        /// <summary>Fill colour, numbered red + green * 256 + blue * 65536.</summary>
        public object Color
        {
            set { m_range.Apply(new CellFormat { Color = Convert.ToInt32(value) }); }
        }
    }
}
