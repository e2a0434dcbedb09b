// The report classes that rptPhysicianReminder.rpt.cs and the report menus name, made like rptPhysicianReminder (layouts in the stand-in are placeholders).
namespace Colposcopy {

    /// <summary>
    ///Summary description for rptReminder.
    ///</summary>
    public class rptReminder : global::CrystalDecisions.CrystalReports.Engine.ReportClass {

        public rptReminder() {
        }

        public override string ResourceName {
            get {
                return "rptReminder.rpt";
            }
            set {
                // do nothing
            }
        }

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
                return "Colposcopy.rptReminder.rpt";
            }
            set {
                // do nothing
            }
        }
    }

    /// <summary>
    ///Summary description for rptReminderInAcc.
    ///</summary>
    public class rptReminderInAcc : global::CrystalDecisions.CrystalReports.Engine.ReportClass {

        public rptReminderInAcc() {
        }

        public override string ResourceName {
            get {
                return "rptReminderInAcc.rpt";
            }
            set {
                // do nothing
            }
        }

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
                return "Colposcopy.rptReminderInAcc.rpt";
            }
            set {
                // do nothing
            }
        }
    }

    /// <summary>
    ///Summary description for rptSeriesImage.
    ///</summary>
    public class rptSeriesImage : global::CrystalDecisions.CrystalReports.Engine.ReportClass {

        public rptSeriesImage() {
        }

        public override string ResourceName {
            get {
                return "rptSeriesImage.rpt";
            }
            set {
                // do nothing
            }
        }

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
                return "Colposcopy.rptSeriesImage.rpt";
            }
            set {
                // do nothing
            }
        }
    }

    /// <summary>
    ///Summary description for rptVisitStatistic.
    ///</summary>
    public class rptVisitStatistic : global::CrystalDecisions.CrystalReports.Engine.ReportClass {

        public rptVisitStatistic() {
        }

        public override string ResourceName {
            get {
                return "rptVisitStatistic.rpt";
            }
            set {
                // do nothing
            }
        }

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
                return "Colposcopy.rptVisitStatistic.rpt";
            }
            set {
                // do nothing
            }
        }
    }

    /// <summary>
    ///Summary description for rptVisitStatisticInAcc.
    ///</summary>
    public class rptVisitStatisticInAcc : global::CrystalDecisions.CrystalReports.Engine.ReportClass {

        public rptVisitStatisticInAcc() {
        }

        public override string ResourceName {
            get {
                return "rptVisitStatisticInAcc.rpt";
            }
            set {
                // do nothing
            }
        }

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
                return "Colposcopy.rptVisitStatisticInAcc.rpt";
            }
            set {
                // do nothing
            }
        }
    }

}
