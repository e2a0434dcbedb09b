// The visit report classes the patient detail form names, made like rptPhysicianReminder (layouts in the stand-in are placeholders).
namespace Colposcopy {

    /// <summary>
    ///Summary description for rptPatientDetail.
    ///</summary>
    public class rptPatientDetail : global::CrystalDecisions.CrystalReports.Engine.ReportClass {

        public rptPatientDetail() {
        }

        public override string ResourceName {
            get {
                return "rptPatientDetail.rpt";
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
                return "Colposcopy.rptPatientDetail.rpt";
            }
            set {
                // do nothing
            }
        }
    }

    /// <summary>
    ///Summary description for rptProcedureNotes.
    ///</summary>
    public class rptProcedureNotes : global::CrystalDecisions.CrystalReports.Engine.ReportClass {

        public rptProcedureNotes() {
        }

        public override string ResourceName {
            get {
                return "rptProcedureNotes.rpt";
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
                return "Colposcopy.rptProcedureNotes.rpt";
            }
            set {
                // do nothing
            }
        }
    }

    /// <summary>
    ///Summary description for rptProcedureNotes_Edit.
    ///</summary>
    public class rptProcedureNotes_Edit : global::CrystalDecisions.CrystalReports.Engine.ReportClass {

        public rptProcedureNotes_Edit() {
        }

        public override string ResourceName {
            get {
                return "rptProcedureNotes-Edit.rpt";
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
                return "Colposcopy.rptProcedureNotes-Edit.rpt";
            }
            set {
                // do nothing
            }
        }
    }
}
