// Stand-in for Crystal Reports' report engine (CrystalDecisions.CrystalReports.Engine): documents hold the loaded file name, data tables and parameters, and export them as PDF.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    /// <summary>
    /// A report: the layout file it was loaded from, the data tables bound to it and its
    /// parameter values. The layout files are placeholders, so the tables and parameters are the
    /// ones the caller binds and sets, in the order it does so.
    /// </summary>
    public class ReportDocument : Component
    {
        private string m_path;
        private readonly Database m_database = new Database();
        private readonly DataDefinition m_dataDefinition = new DataDefinition();
        private readonly ReportDefinition m_reportDefinition = new ReportDefinition();

        /// <summary>"file://" and the path given to Load; empty before a Load.</summary>
        public string FileName
        {
            get
            {
                if (m_path != null)
                    return "file://" + m_path;
                return DefaultFileName;
            }
        }

        protected virtual string DefaultFileName
        {
            get { return string.Empty; }
        }

        public Database Database
        {
            get { return m_database; }
        }

        public DataDefinition DataDefinition
        {
            get { return m_dataDefinition; }
        }

        public ReportDefinition ReportDefinition
        {
            get { return m_reportDefinition; }
        }

        /// <summary>Opens a layout file; what the document held before is dropped.</summary>
        public void Load(string filename)
        {
            string path = filename.Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(path))
                throw new FileNotFoundException("Load report failed: " + filename, filename);
            m_path = Path.GetFullPath(path);
            m_database.Tables.Clear();
            m_dataDefinition.ParameterFields.Clear();
        }

        /// <summary>Binds every table of the set, by position.</summary>
        public void SetDataSource(DataSet dataSet)
        {
            for (int i = 0; i < dataSet.Tables.Count; i++)
                m_database.Tables[i].SetDataSource(dataSet.Tables[i]);
        }

        public void SetParameterValue(string name, object val)
        {
            m_dataDefinition.ParameterFields.GetOrAdd(name).CurrentValue = val;
        }

        /// <summary>The report's name as its file is named, or its class name.</summary>
        internal string ReportName
        {
            get
            {
                string file = FileName;
                int i = file.IndexOf("://", StringComparison.Ordinal);
                string name = Path.GetFileName(i >= 0 ? file.Substring(i + 3) : file);
                return name.Length > 0 ? name : GetType().Name;
            }
        }

        public void ExportToDisk(ExportFormatType formatType, string fileName)
        {
            if (formatType != ExportFormatType.PortableDocFormat)
                throw new NotSupportedException("Export format " + formatType);
            File.WriteAllBytes(fileName.Replace('\\', Path.DirectorySeparatorChar), PdfWriter.Write(this));
        }
    }

    /// <summary>
    /// Base of the classes made from report layouts embedded in the program; such a report is
    /// named by its resource.
    /// </summary>
    public abstract class ReportClass : ReportDocument
    {
        public abstract string ResourceName { get; set; }
        public abstract bool NewGenerator { get; set; }
        public abstract string FullResourceName { get; set; }

        protected override string DefaultFileName
        {
            get { return "res://" + ResourceName; }
        }
    }

    public class Database
    {
        private readonly Tables m_tables = new Tables();

        public Tables Tables
        {
            get { return m_tables; }
        }
    }

    /// <summary>
    /// The report's tables. A placeholder layout names none, so a table comes into being when it
    /// is first asked for: by the next free position or by name.
    /// </summary>
    public class Tables : IEnumerable<Table>
    {
        private readonly List<Table> m_list = new List<Table>();

        public int Count
        {
            get { return m_list.Count; }
        }

        public Table this[int index]
        {
            get
            {
                if (index == m_list.Count)
                    m_list.Add(new Table(null));
                return m_list[index];
            }
        }

        public Table this[string name]
        {
            get
            {
                foreach (Table t in m_list)
                    if (string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))
                        return t;
                Table n = new Table(name);
                m_list.Add(n);
                return n;
            }
        }

        internal void Clear()
        {
            m_list.Clear();
        }

        public IEnumerator<Table> GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
    }

    public class Table
    {
        private string m_name;

        internal Table(string name)
        {
            m_name = name;
        }

        /// <summary>The name it was asked for by, else the name of the data bound to it.</summary>
        public string Name
        {
            get { return m_name ?? (Data != null ? Data.TableName : string.Empty); }
        }

        internal DataTable Data { get; private set; }

        public void SetDataSource(DataTable dataTable)
        {
            Data = dataTable;
        }
    }

    public class DataDefinition
    {
        private readonly ParameterFieldDefinitions m_fields = new ParameterFieldDefinitions();

        public ParameterFieldDefinitions ParameterFields
        {
            get { return m_fields; }
        }
    }

    /// <summary>The report's parameters in the order they were first set.</summary>
    public class ParameterFieldDefinitions : IEnumerable<ParameterFieldDefinition>
    {
        private readonly List<ParameterFieldDefinition> m_list = new List<ParameterFieldDefinition>();

        public int Count
        {
            get { return m_list.Count; }
        }

        public ParameterFieldDefinition this[int index]
        {
            get { return m_list[index]; }
        }

        internal ParameterFieldDefinition GetOrAdd(string name)
        {
            foreach (ParameterFieldDefinition p in m_list)
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                    return p;
            ParameterFieldDefinition n = new ParameterFieldDefinition(name);
            m_list.Add(n);
            return n;
        }

        internal void Clear()
        {
            m_list.Clear();
        }

        public IEnumerator<ParameterFieldDefinition> GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
    }

    public class ParameterFieldDefinition : IParameterField
    {
        internal ParameterFieldDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public object CurrentValue { get; internal set; }
    }

    /// <summary>The sections the exported page is made of, top to bottom.</summary>
    public class ReportDefinition
    {
        private readonly Sections m_sections = new Sections();

        public Sections Sections
        {
            get { return m_sections; }
        }
    }

    public class Sections
    {
        private readonly Section[] m_list =
        {
            new Section("ReportHeaderSection"), new Section("PageHeaderSection"), new Section("DetailSection"),
            new Section("ReportFooterSection"), new Section("PageFooterSection")
        };

        public int Count
        {
            get { return m_list.Length; }
        }

        public Section this[int index]
        {
            get { return m_list[index]; }
        }
    }

    public class Section
    {
        internal Section(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
