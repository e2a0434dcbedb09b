// Stand-in for Crystal Reports' Windows Forms viewer: a control that shows the report's name, parameters and data tables in grids.
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace CrystalDecisions.Windows.Forms
{
    public enum ToolPanelViewType
    {
        None
    }

    /// <summary>
    /// Shows the report given as ReportSource: a heading with its name and parameter values,
    /// and one tab with a read-only grid per data table.
    /// </summary>
    public class CrystalReportViewer : UserControl
    {
        private readonly Label m_heading = new Label();
        private readonly TabControl m_tabs = new TabControl();
        private object m_source;
        private ParameterFields m_parameterFields;

        public CrystalReportViewer()
        {
            m_heading.Dock = DockStyle.Top;
            m_heading.Height = 48;
            m_heading.Name = "heading";
            m_tabs.Dock = DockStyle.Fill;
            m_tabs.Name = "tables";
            Controls.Add(m_tabs);
            Controls.Add(m_heading);
        }

        public int ActiveViewIndex { get; set; }
        public string SelectionFormula { get; set; }
        public string ViewTimeSelectionFormula { get; set; }
        public bool ShowCopyButton { get; set; }
        public bool ShowGroupTreeButton { get; set; }
        public bool ShowLogo { get; set; }
        public bool ShowParameterPanelButton { get; set; }
        public bool ShowTextSearchButton { get; set; }
        public bool ShowCloseButton { get; set; }
        public bool ShowRefreshButton { get; set; }
        public bool EnableDrillDown { get; set; }
        public ToolPanelViewType ToolPanelView { get; set; }

        /// <summary>Parameter values handed to the report when it is shown.</summary>
        public ParameterFields ParameterFieldInfo
        {
            get { return m_parameterFields; }
            set { m_parameterFields = value; Show(); }
        }

        /// <summary>The report document shown; setting it (again) shows it anew.</summary>
        public object ReportSource
        {
            get { return m_source; }
            set { m_source = value; Show(); }
        }

        public override void Refresh()
        {
            Show();
            base.Refresh();
        }

        private new void Show()
        {
            ReportDocument doc = m_source as ReportDocument;
            m_tabs.TabPages.Clear();
            if (doc == null)
            {
                m_heading.Text = "";
                return;
            }
            if (m_parameterFields != null)
                foreach (ParameterField p in m_parameterFields)
                    doc.SetParameterValue(p.Name, p.CurrentValue);
            StringBuilder h = new StringBuilder(doc.ReportName);
            foreach (ParameterFieldDefinition p in doc.DataDefinition.ParameterFields)
                h.Append(h.Length > doc.ReportName.Length ? ", " : "\r\n").Append(p.Name).Append(": ").Append(p.CurrentValue);
            m_heading.Text = h.ToString();
            foreach (Table t in doc.Database.Tables)
            {
                TabPage page = new TabPage(t.Name);
                DataGridView grid = new DataGridView();
                grid.Dock = DockStyle.Fill;
                grid.ReadOnly = true;
                grid.AllowUserToAddRows = false;
                grid.DataSource = t.Data;
                page.Controls.Add(grid);
                m_tabs.TabPages.Add(page);
            }
        }
    }
}
