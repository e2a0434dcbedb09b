// Stand-in for Excel's Office interop workbook and worksheets (Microsoft.Office.Interop.Excel): sheets and cells in memory, saved as .xls or .xlsx through NPOI.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbook
    {
        private readonly ApplicationClass m_app;
        private readonly Sheets m_sheets;
        private string m_path;
        private XlFileFormat m_format;

        internal Workbook(ApplicationClass app)
        {
            m_app = app;
            m_sheets = new Sheets(this);
            ActiveSheet = m_sheets.Insert(0);
        }

        internal ApplicationClass Application
        {
            get { return m_app; }
        }

        internal Worksheet ActiveSheet { get; set; }

        public Sheets Worksheets
        {
            get { return m_sheets; }
        }

        /// <summary>Writes the workbook in the given format; an existing file is replaced.</summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
            object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            m_format = ApplicationClass.IsMissing(FileFormat) ? XlFileFormat.xlOpenXMLWorkbook : (XlFileFormat)FileFormat;
            m_path = ((string)Filename).Replace('\\', Path.DirectorySeparatorChar);
            // Only Filename and FileFormat are read. Password, WriteResPassword,
            // ReadOnlyRecommended, CreateBackup, AccessMode and the other arguments are ignored,
            // whereas Excel would, for one, require Password to open the saved file.
            NpoiSave.Save(this, m_path, m_format);
        }

        /// <summary>Closes the workbook; with SaveChanges true it is written again to where it was saved.</summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            // A missing SaveChanges closes without saving, whereas Excel, with alerts on and
            // changes unsaved, asks the user.
            if (!ApplicationClass.IsMissing(SaveChanges) && (bool)SaveChanges)
            {
                if (!ApplicationClass.IsMissing(Filename))
                    m_path = ((string)Filename).Replace('\\', Path.DirectorySeparatorChar);
                // A workbook never saved and closed with no Filename is not written at all,
                // whereas Excel would ask for a file name.
                if (m_path != null)
                    NpoiSave.Save(this, m_path, m_format);
            }
            m_app.Workbooks.List.Remove(this);
            if (m_app.ActiveWorkbook == this)
                m_app.ActiveWorkbook = m_app.Workbooks.List.Count > 0 ? m_app.Workbooks.List[0] : null;
        }
    }

    /// <summary>The workbook's sheets, numbered from 1.</summary>
    public class Sheets : IEnumerable<Worksheet>
    {
        private readonly Workbook m_book;
        private readonly List<Worksheet> m_list = new List<Worksheet>();
        private int m_lastNumber;

        internal Sheets(Workbook book)
        {
            m_book = book;
        }

        public int Count
        {
            get { return m_list.Count; }
        }

        /// <summary>A sheet by number (from 1) or by name.</summary>
        public object this[object Index]
        {
            get
            {
                string name = Index as string;
                if (name == null)
                    return m_list[Convert.ToInt32(Index) - 1];
                foreach (Worksheet s in m_list)
                    if (string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
                        return s;
                // An unknown name throws ArgumentException here and a number out of range throws
                // the list's ArgumentOutOfRangeException, whereas Excel interop raises a
                // COMException for both.
                throw new ArgumentException("No sheet named " + name);
            }
        }

        /// <summary>
        /// Adds Count new sheets before Before, or after After, or else before the active sheet;
        /// the last one added becomes the active sheet and is returned.
        /// </summary>
        public object Add(object Before, object After, object Count, object Type)
        {
            int at;
            if (!ApplicationClass.IsMissing(Before))
                at = m_list.IndexOf((Worksheet)Before);
            else if (!ApplicationClass.IsMissing(After))
                at = m_list.IndexOf((Worksheet)After) + 1;
            else
                at = m_list.IndexOf(m_book.ActiveSheet);
            if (at < 0)
                throw new ArgumentException("The sheet to add beside is not in this workbook");
            // Type is ignored, so only worksheets are added, whereas Excel can also add chart
            // sheets through it.
            int n = ApplicationClass.IsMissing(Count) ? 1 : Convert.ToInt32(Count);
            Worksheet added = null;
            for (int i = 0; i < n; i++)
                added = Insert(at + i);
            m_book.ActiveSheet = added;
            return added;
        }

        internal Worksheet Insert(int at)
        {
            string name;
            do
                name = "Sheet" + (++m_lastNumber);
            while (Find(name) != null);
            Worksheet s = new Worksheet(m_book, name);
            m_list.Insert(at, s);
            return s;
        }

        internal Worksheet Find(string name)
        {
            foreach (Worksheet s in m_list)
                if (string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
                    return s;
            return null;
        }

        public IEnumerator<Worksheet> GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
    }

    /// <summary>
    /// A sheet: its cells with values and formats, the formats given to whole rows and columns,
    /// column widths and frozen panes.
    /// </summary>
    public class Worksheet
    {
        internal const int MaxRow = 1048576, MaxColumn = 16384;

        private readonly Workbook m_book;
        private string m_name;
        internal readonly SortedDictionary<long, Cell> CellMap = new SortedDictionary<long, Cell>();
        internal readonly Dictionary<int, CellFormat> RowFormats = new Dictionary<int, CellFormat>();
        internal readonly Dictionary<int, CellFormat> ColumnFormats = new Dictionary<int, CellFormat>();
        internal readonly Dictionary<int, int> ColumnWidths = new Dictionary<int, int>();
        internal int SplitRow, SplitColumn;
        internal bool Frozen;

        internal Worksheet(Workbook book, string name)
        {
            m_book = book;
            m_name = name;
        }

        /// <summary>The tab name; Excel's rules apply (1-31 characters, none of : \ / ? * [ ], unique).</summary>
        public string Name
        {
            get { return m_name; }
            set
            {
                NPOI.SS.Util.WorkbookUtil.ValidateSheetName(value);
                Worksheet other = m_book.Worksheets.Find(value);
                if (other != null && other != this)
                    throw new ArgumentException("That name is already taken: " + value);
                m_name = value;
            }
        }

        public ApplicationClass Application
        {
            get { return m_book.Application; }
        }

        public Range Cells
        {
            get { return new Range(this, 1, 1, MaxRow, MaxColumn, Range.Kind.Cells); }
        }

        public Range Rows
        {
            get { return new Range(this, 1, 1, MaxRow, MaxColumn, Range.Kind.Rows); }
        }

        public Range Columns
        {
            get { return new Range(this, 1, 1, MaxRow, MaxColumn, Range.Kind.Columns); }
        }

        /// <summary>From the first to the last row and column holding a value or a format.</summary>
        public Range UsedRange
        {
            get
            {
                int r1 = MaxRow, c1 = MaxColumn, r2 = 1, c2 = 1;
                foreach (KeyValuePair<long, Cell> kv in CellMap)
                {
                    int r = (int)(kv.Key / Key(1, 0)), c = (int)(kv.Key % Key(1, 0));
                    r1 = Math.Min(r1, r); r2 = Math.Max(r2, r);
                    c1 = Math.Min(c1, c); c2 = Math.Max(c2, c);
                }
                if (CellMap.Count == 0)
                    r1 = c1 = 1;
                return new Range(this, r1, c1, r2, c2, Range.Kind.Cells);
            }
        }

        /// <summary>A range by address ("A1", "A1:C5"); with a second address, the block spanning both.</summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            int r1, c1, r2, c2;
            // Only A1-style cell addresses are read, and Cell2 must be a string. Excel also takes
            // whole columns or rows such as "A:A", defined names, and a Range as Cell2, all of
            // which fail here.
            Address((string)Cell1, out r1, out c1, out r2, out c2);
            if (!ApplicationClass.IsMissing(Cell2))
            {
                int r3, c3, r4, c4;
                Address((string)Cell2, out r3, out c3, out r4, out c4);
                r1 = Math.Min(r1, r3); c1 = Math.Min(c1, c3);
                r2 = Math.Max(r2, r4); c2 = Math.Max(c2, c4);
            }
            return new Range(this, Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2), Range.Kind.Cells);
        }

        private static void Address(string a, out int r1, out int c1, out int r2, out int c2)
        {
            string[] parts = a.Replace("$", "").Split(':');
            Cell(parts[0], out r1, out c1);
            Cell(parts[parts.Length - 1], out r2, out c2);
        }

        private static void Cell(string a, out int r, out int c)
        {
            int i = 0;
            c = 0;
            while (i < a.Length && char.IsLetter(a[i]))
                c = c * 26 + (char.ToUpperInvariant(a[i++]) - 'A' + 1);
            if (c == 0 || i == a.Length || !int.TryParse(a.Substring(i), out r) || r < 1)
                throw new ArgumentException("Not a cell address: " + a);
        }

        internal static long Key(int row, int col)
        {
            return (long)row * (MaxColumn + 1) + col;
        }

        /// <summary>The cell, made when first needed with the formats of its row, else its column.</summary>
        internal Cell GetCell(int row, int col, bool create)
        {
            Cell cell;
            if (CellMap.TryGetValue(Key(row, col), out cell) || !create)
                return cell;
            cell = new Cell();
            CellFormat f;
            if (ColumnFormats.TryGetValue(col, out f))
                cell.Format.Merge(f);
            if (RowFormats.TryGetValue(row, out f))
                cell.Format.Merge(f);
            CellMap.Add(Key(row, col), cell);
            return cell;
        }
    }

    internal class Cell
    {
        public object Value;
        public readonly CellFormat Format = new CellFormat();
    }

    /// <summary>Formats set on a cell, row or column; null where none was set.</summary>
    internal class CellFormat
    {
        public bool? Bold;
        public int? Color;
        public bool? Wrap;
        public string NumberFormat;

        public void Merge(CellFormat f)
        {
            Bold = f.Bold ?? Bold;
            Color = f.Color ?? Color;
            Wrap = f.Wrap ?? Wrap;
            NumberFormat = f.NumberFormat ?? NumberFormat;
        }
    }
}
