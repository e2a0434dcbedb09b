// Stand-in for Crystal Reports' CrystalDecisions.Shared types that the report code names.
using System.Collections.ObjectModel;

namespace CrystalDecisions.Shared
{
    /// <summary>Export formats; the stand-in writes PDF only.</summary>
    public enum ExportFormatType
    {
        PortableDocFormat
    }

    /// <summary>A named report parameter.</summary>
    public interface IParameterField
    {
        string Name { get; }
    }

    /// <summary>A parameter with the value a viewer hands to the report it shows.</summary>
    public class ParameterField : IParameterField
    {
        public string Name { get; set; }
        public object CurrentValue { get; set; }
    }

    /// <summary>Parameters given to a viewer (CrystalReportViewer.ParameterFieldInfo).</summary>
    public class ParameterFields : Collection<ParameterField>
    {
    }

    /// <summary>Named by the report classes' toolbox attribute only.</summary>
    public class ExportOptions
    {
    }

    /// <summary>The request a cached report is asked for; it carries nothing here.</summary>
    public class RequestContext
    {
    }
}
