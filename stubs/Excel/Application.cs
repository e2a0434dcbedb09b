// Stand-in for Excel's Office interop application, workbooks and windows (Microsoft.Office.Interop.Excel): workbooks kept in memory and saved through NPOI.
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// The "Excel" the export talks to: it holds the open workbooks and the window that shows the
    /// active sheet. No Excel runs; saving writes the file with NPOI.
    /// </summary>
    public class ApplicationClass
    {
        private readonly Workbooks m_workbooks;

        public ApplicationClass()
        {
            m_workbooks = new Workbooks(this);
        }

        /// <summary>The stand-in writes the file formats of Excel 2007 (.xlsx) and older (.xls).</summary>
        public string Version
        {
            get { return "12.0"; }
        }

        public Workbooks Workbooks
        {
            get { return m_workbooks; }
        }

        internal Workbook ActiveWorkbook { get; set; }

        /// <summary>The window of the active workbook; its pane settings go to the active sheet.</summary>
        public Window ActiveWindow
        {
            get { return new Window(ActiveWorkbook == null ? null : ActiveWorkbook.ActiveSheet); }
        }

        /// <summary>Ends the session: open workbooks are dropped unsaved.</summary>
        public void Quit()
        {
            m_workbooks.List.Clear();
            ActiveWorkbook = null;
        }

        internal static bool IsMissing(object o)
        {
            return o == null || o is Missing;
        }
    }

    public class Workbooks
    {
        private readonly ApplicationClass m_app;
        internal readonly List<Workbook> List = new List<Workbook>();

        internal Workbooks(ApplicationClass app)
        {
            m_app = app;
        }

        /// <summary>A new workbook with one empty sheet; it becomes the active one.</summary>
        public Workbook Add(object Template)
        {
            Workbook wb = new Workbook(m_app);
            List.Add(wb);
            m_app.ActiveWorkbook = wb;
            return wb;
        }
    }

    /// <summary>Pane settings of the sheet that was active when the window was asked for.</summary>
    public class Window
    {
        private readonly Worksheet m_sheet;

        internal Window(Worksheet sheet)
        {
            m_sheet = sheet;
        }

        /// <summary>Rows above the split.</summary>
        public int SplitRow
        {
            get { return m_sheet.SplitRow; }
            set { m_sheet.SplitRow = value; }
        }

        /// <summary>Columns left of the split.</summary>
        public int SplitColumn
        {
            get { return m_sheet.SplitColumn; }
            set { m_sheet.SplitColumn = value; }
        }

        /// <summary>Freezes the panes at the split (only frozen panes are saved).</summary>
        public bool FreezePanes
        {
            get { return m_sheet.Frozen; }
            set { m_sheet.Frozen = value; }
        }
    }

    public enum XlSheetType
    {
        xlWorksheet
    }

    public enum XlFileFormat
    {
        /// <summary>Excel 97-2003 workbook (.xls).</summary>
        xlExcel8,
        /// <summary>Excel workbook (.xlsx).</summary>
        xlOpenXMLWorkbook
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange
    }

    /// <summary>A colour as Excel numbers it: red + green * 256 + blue * 65536.</summary>
    public enum XlRgbColor
    {
    }
}
