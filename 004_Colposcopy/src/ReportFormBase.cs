/*
 * Base form that carries a study's patient, physician, PACS and station details as settable
 * properties and offers five showReport overloads for subclasses to override. Every overload here
 * has an empty body, so calling one on a plain ReportFormBase shows nothing.
 */
using System;
using System.Data;
using System.Windows.Forms;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;

namespace Colposcopy
{
    public class ReportFormBase : System.Windows.Forms.Form
    {
        public int InstanceNum { get; set; }
        /// <summary>
        /// 檢查編號
        /// </summary>
        public string AccessNum { get; set; }

        public string Modality { get; set; }
        public string PatientName { get; set; }
        /// <summary>
        /// 病歷號
        /// </summary>
        public string HN { get; set; }
        public string LogFilePath { get; set; }
        /// <summary>
        /// 患者年紀
        /// </summary>
        public string AgeVisit { get; set; }
        /// <summary>
        /// 主治醫生
        /// </summary>
        public string Physician { get; set; }
        /// <summary>
        /// 醫院名称
        /// </summary>
        public string InstitutionName { get; set; }
        /// <summary>
        /// 站點名稱
        /// </summary>
        public string StationName { get; set; }
        /// <summary>
        /// StudyInstanceUID and SeriesInstanceUID are plain strings with no format check, and they
        /// stay null until a caller sets them.
        /// </summary>
        public string StudyInstanceUID { get; set; }
        public string SeriesInstanceUID { get; set; }
        /// <summary>
        /// 檢查日期
        /// </summary>
        public DateTime SeriesDateTime { get; set; }
        /// <summary>
        /// 患者生日
        /// </summary>
        public DateTime PatientBirthDate { get; set; }
        /// <summary>
        /// 影像日期
        /// </summary>
        public DateTime StudyDate { get; set; }
        /// <summary>
        /// LocalAe, TargetAe, PacsHost and PacsPort are all strings; PacsPort is kept as text too,
        /// so any conversion to a number is left to the code that reads it.
        /// </summary>
        public string LocalAe { get; set; }
        public string TargetAe { get; set; }
        public string PacsHost { get; set; }
        public string PacsPort { get; set; }
        /// <summary>
        /// An override receives the report document with the patient id and owner window; the
        /// manual-entry flag and table are handed over for the subclass to act on.
        /// </summary>
        public virtual void showReport(ReportDocument repdoc, int patient_id, System.Windows.Forms.IWin32Window owner
            , bool enableManualEntry, DataTable manualEntry)
        {

        }
        public virtual void showReport(ReportDocument repdoc, IWin32Window owner, int patient_id)
        {

        }
        public virtual void showReport(ReportDocument repdoc, ParameterFields pfs, string rptname, DataSet dsSource, int patient_id, System.Windows.Forms.IWin32Window owner)
        {

        }
        public virtual void showReport(ReportDocument repdoc, string rptname, DataSet dsSource, int patient_id, System.Windows.Forms.IWin32Window owner)
        {

        }
        public virtual void showReport(ReportDocument repdoc, string summary, string region_node, string Dt, int patient_id, System.Windows.Forms.IWin32Window owner)
        {

        }
    }
}
