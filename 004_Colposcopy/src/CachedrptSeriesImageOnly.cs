/*
 * Wraps the rptSeriesImageOnly report in a designer component that a report cache can reach
 * through ICachedReport. Each CreateReport call builds a new report document, while the cache
 * settings are fixed values whose setters discard whatever is assigned.
 */
using System;
using System.ComponentModel;
using System.Drawing;

#region Using directives

using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportSource;
using CrystalDecisions.Shared;

#endregion

namespace Colposcopy
{
    [ToolboxBitmapAttribute(typeof(ExportOptions), "report.bmp")]
    
    public class CachedrptSeriesImageOnly : Component, ICachedReport
    {
        public CachedrptSeriesImageOnly()
            : base()
        {
        }
        // state information for caching...
        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable
        {
            get
            {
                return true;
            }
            set
            {
                // do nothing...
            }
        }

        /// <summary>
        /// Hidden from the property grid and left out of designer-generated code, so the fixed
        /// false value cannot be edited there either.
        /// </summary>
        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo
        {
            get
            {
                return false;
            }
            set
            {
                // do nothing...
            }
        }

        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual TimeSpan CacheTimeOut
        {
            get
            {
                // The timeout comes from the shared CachedReportConstants value, so changing that
                // constant changes it for each of these report wrappers at once.
                return CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set
            {
                // do nothing...
            }
        }
        
        // a new instance should be created...        
        public virtual ReportDocument CreateReport()
        {
            ReportDocument document = new Colposcopy.rptSeriesImageOnly();
            // The new document takes this component's Site, which is null when the component has
            // not been placed in a container.
            document.Site = this.Site;
            return document;
        }

        public virtual string GetCustomizedCacheKey(RequestContext request)
        {
            // use the default server-side caching policy...
            return null;
        }

    }
}
