using System;
 
namespace Colposcopy
{
    using CrystalDecisions.ReportSource;
    using CrystalDecisions.Shared;
    using CrystalDecisions.CrystalReports;
    using CrystalDecisions.CrystalReports.Engine;
    using System.ComponentModel;
 
    /// <summary>
    /// Class encapsulating the report as a cached object.
    /// </summary>
    [global::System.Drawing.ToolboxBitmap(typeof(CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedrptPatientDetailBlank : Component, CrystalDecisions.ReportSource.ICachedReport
    {
        /// <summary>
        /// Gets or sets a value indicating whether objects based on this report can be cached.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable
        {
            // The setter ignores assignments, so this always reports true.
            get { return true; }
            set {;}
        }

        /// <summary>
        /// Gets or sets a value indicating whether objects based on this report can share database
        /// logon information.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo
        {
            // This is always false, whatever is assigned, so documents from this class do not
            // share database logon information.
            get { return false; }
            set {;}
        }
 
        /// <summary>
        /// Gets or sets the time after which objects based on this report expire.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.TimeSpan CacheTimeOut
        {
            // This is fixed to the library's default timeout, and assignments have no effect.
            get { return CachedReportConstants.DEFAULT_TIMEOUT; }
            set {;}
        }
 
        /// <summary>
        /// Create a new instance of ReportDocument and persisted372M data into this ReportDocument
        /// </summary>
        public virtual ReportDocument CreateReport()
        {
            // This builds a new document on every call. It passes on this component's Site, which
            // is null when the component is not sited.
            rptPatientDetailBlank document = new rptPatientDetailBlank();
            document.Site = this.Site;
            return document;
        }
 
        /// <summary>
        /// Return a string that uniquely identifies the instance of the report class with 
        /// a given set of parameter values, data-selection formula, grouping level, and locale.
        /// </summary>
        public virtual string GetCustomizedCacheKey(RequestContext request)
        {
            // A custom key must change with everything that alters the output. Otherwise a cached
            // document made for one request could be handed to another.
            string key = null;
            // The default is to let CR generate a key, by returning null.
            // Write your own implementation if you do not like the default.

            // If your report contains sub reports, the key must also 
            // involve all the nested sub reports.  For details, please refer 
            // to the product documentation.

            return key;
        }
    }
}
