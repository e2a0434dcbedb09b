namespace Colposcopy
{
    using System;
    using System.Data;
    using System.IO;
    using System.Windows.Forms;
    using CrystalDecisions.CrystalReports.Engine;

    public partial class Mainform : System.Windows.Forms.Form
    {
        #region reports
        /// <summary>
        /// Visit statistics of the patient selected in the list (rptVisitStatistic).
        /// </summary>
        private void bVisitReport_Click(object sender, EventArgs e)
        {
            if (dgPatientList.SelectedRows.Count == 0) {
                MessageBox.Show("กรุณาเลือกคนไข้\nPlease select a patient.");
                return;
            }
            DataRowView patient = (DataRowView)dgPatientList.SelectedRows[0].DataBoundItem;
            int patient_id = Convert.ToInt32(patient["Patient_id"]);
            ReportDocument rpt = new rptVisitStatistic();
            rpt.SetDataSource(m_dbAgent.Get_VisitStatisticReportByPatient(patient_id));
            newReportForm(patient).showReport(rpt, this, patient_id);
        }

        /// <summary>
        /// Visit statistics of every patient in the physician's account (rptVisitStatisticInAcc).
        /// </summary>
        private void mnPatVisitRpt_Click(object sender, EventArgs e)
        {
            // The Report menu stays clickable on the locked window, before any database.
            if (m_dbAgent == null) return;
            ReportDocument rpt = new rptVisitStatisticInAcc();
            rpt.SetDataSource(m_dbAgent.Get_VisitStatisticReportByPhysician(physician_id));
            newReportForm(null).showReport(rpt, this, 0);
        }

        /// <summary>
        /// The physician's reminders (rptReminderInAcc), only those of the status chosen when the
        /// status filter is on.
        /// </summary>
        private void bRemindReport_Click(object sender, EventArgs e)
        {
            // The Report menu stays clickable on the locked window, before any database.
            if (m_dbAgent == null) return;
            int status_id = 0;
            if (cbEnableStatus.Checked && cbSearchStatus.SelectedValue != null) {
                status_id = Convert.ToInt32(cbSearchStatus.SelectedValue);
            }
            ReportDocument rpt = new rptReminderInAcc();
            rpt.SetDataSource(m_dbAgent.Get_ReminderReport(0, physician_id, status_id));
            newReportForm(null).showReport(rpt, this, 0);
        }

        /// <summary>
        /// Colposcopy statistics over all visits, from the month of the first visit to the month of
        /// the last (the layout StartupPath\rptColpoStatistic.rpt).
        /// </summary>
        private void mColpoStatRpt_Click(object sender, EventArgs e)
        {
            // The Report menu stays clickable on the locked window, before any database.
            if (m_dbAgent == null) return;
            string min = m_dbAgent.Get_minDateVisit();
            if (min == "") {
                MessageBox.Show("ยังไม่มีการตรวจ\nThere is no visit yet.");
                return;
            }
            DateTime start = DateTime.Parse(min);
            DateTime end = DateTime.Parse(m_dbAgent.Get_maxDateVisit()).AddMonths(1);
            // The end month is not included, so it is the month after the last visit.
            DataSet ds = m_dbAgent.Get_PatientLogDetail(start.Month.ToString(), start.Year.ToString(),
                end.Month.ToString(), end.Year.ToString());
            newReportForm(null).showReport(new ReportDocument(), path + @"\rptColpoStatistic.rpt", ds, 0, this);
        }

        /// <summary>
        /// A report window with the history folder, the PACS settings and the log file; for a
        /// patient also the DICOM identity of the last visit (its study UID and accession number,
        /// made when missing).
        /// </summary>
        private ReportForm newReportForm(DataRowView patient)
        {
            Directory.CreateDirectory(dicomFolder);
            ReportForm form = new ReportForm(hisReportPath, enDcm);
            form.LocalAe = localAe;
            form.TargetAe = targetAe;
            form.PacsHost = pacsHost;
            form.PacsPort = pacsPort;
            form.LogFilePath = logFilePath;
            form.Modality = modality;
            form.Physician = tPhyName.Text;
            form.InstanceNum = 1;
            form.SeriesDateTime = DateTime.Now;
            form.StudyDate = DateTime.Now;
            form.StationName = tMachine.Text;
            if (patient == null) {
                return form;
            }
            form.HN = patient["HN"].ToString().Trim();
            form.PatientName = patient["LastName"].ToString().Trim() + "^" + patient["FirstName"].ToString().Trim();
            if (patient["BirthDate"] != DBNull.Value) {
                form.PatientBirthDate = Convert.ToDateTime(patient["BirthDate"]);
            }
            DataTable visits = m_dbAgent.Get_PatientLogDetail(Convert.ToInt32(patient["Patient_id"])).Tables[0];
            if (visits.Rows.Count > 0) {
                DataRow visit = visits.Rows[visits.Rows.Count - 1];
                DbAgent.CDbAgent.VisitDicomInfo info = m_dbAgent.GetOrCreateVisitDicomInfo(Convert.ToInt32(visit["PatientLogDetail_id"]),
                    () => new rzdcxLib.DCXUID().CreateUID(rzdcxLib.UID_TYPE.UID_STUDY));
                form.StudyInstanceUID = info.StudyInstanceUid;
                form.AccessNum = info.AccessionNumber;
                form.InstitutionName = visit["OrganizeName"].ToString().Trim();
                if (visit["VisitDateTime"] != DBNull.Value) {
                    form.StudyDate = Convert.ToDateTime(visit["VisitDateTime"]);
                    form.SeriesDateTime = form.StudyDate;
                }
            }
            return form;
        }
        #endregion
    }
}
