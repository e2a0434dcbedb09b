/*
 * Wraps an embedded Crystal Reports layout as a typed report class and supplies cache-aware
 * factory components for it and for five other report types. rptPhysicianReminder names its .rpt
 * resource and exposes five sections and six parameter fields through properties that look each
 * one up by position, not by name. Each Cached* component implements ICachedReport with fixed
 * values: caching on, database logon sharing off, the library's default timeout, and a null custom
 * cache key. The only thing that differs between the cached components is which report type
 * CreateReport builds. CreateReport copies the component's Site onto the new report. None of these
 * classes holds any state of its own.
 */
namespace Colposcopy {
    
    
    /// <summary>
    ///Summary description for rptPhysicianReminder.
    ///</summary>
    public class rptPhysicianReminder : global::CrystalDecisions.CrystalReports.Engine.ReportClass {

        /// <summary>
        /// The constructor takes no arguments and sets nothing; every other member reads from state
        /// kept by the ReportClass base.
        /// </summary>
        public rptPhysicianReminder() {
        }

        /// <summary>
        /// ResourceName is the bare file name of the embedded layout, and FullResourceName below is
        /// the same name with the namespace in front; both must match the .rpt file's actual name
        /// for the layout to be located.
        /// </summary>
        public override string ResourceName {
            get {
                return "rptPhysicianReminder.rpt";
            }
            // Assignments are accepted and thrown away, so the getter keeps returning the fixed
            // name and a caller cannot point this class at another layout through this property.
            set {
                // do nothing
            }
        }

        /// <summary>
        /// NewGenerator is pinned to true; as with the names, setting it has no effect.
        /// </summary>
        public override bool NewGenerator {
            get {
                return true;
            }
            set {
                // do nothing
            }
        }

        public override string FullResourceName {
            get {
                // Built as namespace plus file name: "Colposcopy" + "." +
                // "rptPhysicianReminder.rpt" gives this string, so renaming the .rpt file or
                // moving it to another namespace means editing both this value and ResourceName.
                return "Colposcopy.rptPhysicianReminder.rpt";
            }
            set {
                // do nothing
            }
        }

        /// <summary>
        /// Browsable(false) keeps the property out of the designer's property grid, and Hidden
        /// stops the designer from writing it into serialized component code; the same pair sits on
        /// every section and parameter property in this class.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public global::CrystalDecisions.CrystalReports.Engine.Section Section1 {
            get {
                // Sections are read by zero-based index, so Section1 is Sections[0] and each later
                // property adds one; adding, removing or reordering sections in the layout changes
                // which section each property returns.
                return this.ReportDefinition.Sections[0];
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public global::CrystalDecisions.CrystalReports.Engine.Section Section2 {
            get {
                return this.ReportDefinition.Sections[1];
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public global::CrystalDecisions.CrystalReports.Engine.Section Section3 {
            get {
                // Section3 reads index 2, the third section in layout order.
                return this.ReportDefinition.Sections[2];
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public global::CrystalDecisions.CrystalReports.Engine.Section Section4 {
            get {
                return this.ReportDefinition.Sections[3];
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public global::CrystalDecisions.CrystalReports.Engine.Section Section5 {
            get {
                // Section5 reads index 4, the highest section index used here, so the layout needs
                // at least five sections for all five properties to resolve.
                return this.ReportDefinition.Sections[4];
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public global::CrystalDecisions.Shared.IParameterField Parameter_Name {
            get {
                // Parameter fields are also fetched by index in DataDefinition.ParameterFields,
                // and the property name is never compared with the field's own name; if the layout
                // lists its parameters in another order, Parameter_Name returns whatever field
                // sits at index 0.
                return this.DataDefinition.ParameterFields[0];
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public global::CrystalDecisions.Shared.IParameterField Parameter_PhysicianName {
            get {
                // PhysicianName is the second field, index 1.
                return this.DataDefinition.ParameterFields[1];
            }
        }
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public global::CrystalDecisions.Shared.IParameterField Parameter_BirthDate {
            get {
                // BirthDate (index 2) and Age (index 3) are separate parameters; nothing here
                // derives one from the other, so a caller filling both has to keep them consistent
                // itself.
                return this.DataDefinition.ParameterFields[2];
            }
        }
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public global::CrystalDecisions.Shared.IParameterField Parameter_Age {
            get {
                return this.DataDefinition.ParameterFields[3];
            }
        }
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public global::CrystalDecisions.Shared.IParameterField Parameter_Location {
            get {
                // Location is index 4.
                return this.DataDefinition.ParameterFields[4];
            }
        }
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public global::CrystalDecisions.Shared.IParameterField Parameter_HN {
            get {
                // HN is index 5, the sixth and last parameter referenced, so the layout must
                // define at least six parameter fields in this order.
                return this.DataDefinition.ParameterFields[5];
            }
        }
    }
    
    /// <summary>
    /// ToolboxBitmap loads report.bmp from the assembly that holds ExportOptions to give this
    /// component its toolbox icon; deriving from Component lets it be placed on a designer surface,
    /// which is where its Site comes from.
    /// </summary>
    [global::System.Drawing.ToolboxBitmap(typeof(global::CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedrptPhysicianReminder : global::System.ComponentModel.Component, global::CrystalDecisions.ReportSource.ICachedReport {

        /// <summary>
        /// No fields and no setup: every value this class hands out is either a constant or a
        /// freshly built report.
        /// </summary>
        public CachedrptPhysicianReminder() {
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable {
            get {
                // Reports from this factory are marked as cacheable.
                return true;
            }
            // The setter ignores its value, so IsCacheable stays true whatever a caller assigns.
            set {
                // do nothing
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo {
            get {
                // Database logon information is not shared, and like the other settings here this
                // cannot be switched by assignment.
                return false;
            }
            set {
                // do nothing
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual global::System.TimeSpan CacheTimeOut {
            get {
                // The timeout comes from the library's DEFAULT_TIMEOUT constant rather than a
                // TimeSpan chosen in this class, so it follows whatever that constant holds.
                return global::CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set {
                // do nothing
            }
        }

        public virtual global::CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport() {
            // Each call returns a new rptPhysicianReminder carrying this component's Site, so the
            // report sees the same container; when the component has not been sited, the report's
            // Site is null too.
            return new rptPhysicianReminder() { Site = this.Site };
        }

        public virtual string GetCustomizedCacheKey(global::CrystalDecisions.Shared.RequestContext request) {
            string key = null;
            // The request argument is never read and the method always returns null, so no custom
            // key is supplied for any request.
            return key;
        }
    }
    
    /// <summary>
    /// Same shape as CachedrptPhysicianReminder; only the report type built in CreateReport
    /// differs.
    /// </summary>
    [global::System.Drawing.ToolboxBitmap(typeof(global::CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedrptReminder : global::System.ComponentModel.Component, global::CrystalDecisions.ReportSource.ICachedReport {

        public CachedrptReminder() {
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable {
            get {
                // Caching is always reported as enabled.
                return true;
            }
            set {
                // do nothing
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo {
            get {
                // Logon sharing is fixed at false.
                return false;
            }
            set {
                // do nothing
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual global::System.TimeSpan CacheTimeOut {
            get {
                // Uses the library's default timeout constant.
                return global::CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set {
                // do nothing
            }
        }

        public virtual global::CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport() {
            // Builds a new rptReminder per call and hands it this component's Site.
            return new rptReminder() { Site = this.Site };
        }

        public virtual string GetCustomizedCacheKey(global::CrystalDecisions.Shared.RequestContext request) {
            string key = null;
            // Always null; the request is ignored.
            return key;
        }
    }
    
    /// <summary>
    /// Another fixed-setting cache component, this one producing rptReminderInAcc.
    /// </summary>
    [global::System.Drawing.ToolboxBitmap(typeof(global::CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedrptReminderInAcc : global::System.ComponentModel.Component, global::CrystalDecisions.ReportSource.ICachedReport {

        public CachedrptReminderInAcc() {
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable {
            get {
                // Always cacheable; assignments below are discarded.
                return true;
            }
            set {
                // do nothing
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo {
            get {
                // No shared logon information.
                return false;
            }
            set {
                // do nothing
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual global::System.TimeSpan CacheTimeOut {
            get {
                // Default timeout from the library constant.
                return global::CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set {
                // do nothing
            }
        }

        public virtual global::CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport() {
            // A fresh rptReminderInAcc each call, with the Site copied over.
            return new rptReminderInAcc() { Site = this.Site };
        }

        public virtual string GetCustomizedCacheKey(global::CrystalDecisions.Shared.RequestContext request) {
            string key = null;
            // No custom key; returns null for every request.
            return key;
        }
    }
    
    /// <summary>
    /// Cache component that produces rptSeriesImage, with the same fixed settings as the others.
    /// </summary>
    [global::System.Drawing.ToolboxBitmap(typeof(global::CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedrptSeriesImage : global::System.ComponentModel.Component, global::CrystalDecisions.ReportSource.ICachedReport {

        public CachedrptSeriesImage() {
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable {
            get {
                // Fixed at true.
                return true;
            }
            set {
                // do nothing
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo {
            get {
                // Fixed at false.
                return false;
            }
            set {
                // do nothing
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual global::System.TimeSpan CacheTimeOut {
            get {
                // Library default timeout.
                return global::CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set {
                // do nothing
            }
        }

        public virtual global::CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport() {
            // Returns a new rptSeriesImage sharing this component's Site.
            return new rptSeriesImage() { Site = this.Site };
        }

        public virtual string GetCustomizedCacheKey(global::CrystalDecisions.Shared.RequestContext request) {
            string key = null;
            // Returns null without reading the request.
            return key;
        }
    }
    
    /// <summary>
    /// Cache component that produces rptVisitStatistic.
    /// </summary>
    [global::System.Drawing.ToolboxBitmap(typeof(global::CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedrptVisitStatistic : global::System.ComponentModel.Component, global::CrystalDecisions.ReportSource.ICachedReport {

        public CachedrptVisitStatistic() {
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable {
            get {
                // Caching stays on regardless of assignment.
                return true;
            }
            set {
                // do nothing
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo {
            get {
                // Logon sharing stays off.
                return false;
            }
            set {
                // do nothing
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual global::System.TimeSpan CacheTimeOut {
            get {
                // Default timeout constant.
                return global::CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set {
                // do nothing
            }
        }

        public virtual global::CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport() {
            // New rptVisitStatistic per call, Site carried across.
            return new rptVisitStatistic() { Site = this.Site };
        }

        public virtual string GetCustomizedCacheKey(global::CrystalDecisions.Shared.RequestContext request) {
            string key = null;
            // Null key for every request.
            return key;
        }
    }
    
    /// <summary>
    /// Cache component that produces rptVisitStatisticInAcc, the last of the six factories.
    /// </summary>
    [global::System.Drawing.ToolboxBitmap(typeof(global::CrystalDecisions.Shared.ExportOptions), "report.bmp")]
    public class CachedrptVisitStatisticInAcc : global::System.ComponentModel.Component, global::CrystalDecisions.ReportSource.ICachedReport {

        public CachedrptVisitStatisticInAcc() {
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable {
            get {
                // Always true.
                return true;
            }
            set {
                // do nothing
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo {
            get {
                // Always false.
                return false;
            }
            set {
                // do nothing
            }
        }

        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public virtual global::System.TimeSpan CacheTimeOut {
            get {
                // Library default timeout.
                return global::CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT;
            }
            set {
                // do nothing
            }
        }

        public virtual global::CrystalDecisions.CrystalReports.Engine.ReportDocument CreateReport() {
            // Builds a new rptVisitStatisticInAcc and passes on this component's Site, which is
            // null if the component is unsited.
            return new rptVisitStatisticInAcc() { Site = this.Site };
        }

        public virtual string GetCustomizedCacheKey(global::CrystalDecisions.Shared.RequestContext request) {
            string key = null;
            // Ignores the request and returns null, like every other factory here.
            return key;
        }
    }
}
