/*
 * Opens the detail window for the patient selected in the patient list. The click handler checks
 * that a row is selected, then showPatientDetail works out the patient's PatientLog_id and copies
 * the capture, DICOM, PACS and session settings held by Mainform into the window. It restores the
 * window's layout from the configuration, shows it modally, and writes the layout back once it
 * closes. The ConfigureFile keys written at the end are the same ones read before the window
 * opens.
 */
namespace Colposcopy
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class Mainform : System.Windows.Forms.Form
    {
        #region patient detail
        private void bPatientDetail_Click(object sender, EventArgs e)
        {
            // showPatientDetail reads SelectedRows[0] without checking, so this guard is its
            // precondition.
            if (dgPatientList.SelectedRows.Count == 0) {
                MessageBox.Show("กรุณาเลือกคนไข้\nPlease select a patient.");
                return;
            }
            showPatientDetail();
        }

        /// <summary>
        /// Opens the detail of the patient selected in the list (FormPatientDetail), with its size,
        /// splitters and place as the settings keep them, and keeps them again when it closes.
        /// </summary>
        private void showPatientDetail()
        {
            // The grid is bound either to dvPatient or to a DataTable copied from it in
            // filterPatientList, so the bound item is a DataRowView in both cases.
            DataRowView patient = (DataRowView)dgPatientList.SelectedRows[0].DataBoundItem;
            int patient_id = Convert.ToInt32(patient["Patient_id"]);
            // The list of all registered patients has no PatientLog_id: the patient's place in
            // this physician's account, if any, takes new visits.
            int patientLog_id = 0;
            if (patient.Row.Table.Columns.Contains("PatientLog_id")) {
                patientLog_id = Convert.ToInt32(patient["PatientLog_id"]);
            }
            else {
                DataSet ds = new DataSet();
                m_dbAgent.Get_PatientLog(physician_id, ref ds);
                // Only the first matching row is used; with no match patientLog_id stays 0.
                DataRow[] mine = ds.Tables["Patient_log"].Select("Patient_id = " + patient_id);
                if (mine.Length > 0) {
                    patientLog_id = Convert.ToInt32(mine[0]["PatientLog_id"]);
                }
            }
            // The using block disposes the form only after its splitters and bounds have been read
            // back below.
            using (FormPatientDetail form = new FormPatientDetail(m_dbAgent, patient, patientLog_id)) {
                form.CapturePath = m_capture;
                form.VideoFilter = m_videoFilter;
                form.ImageFilter = m_ImageFilter;
                form.DcmEnable = enDcm;
                form.LocalAe = localAe;
                form.TargetAe = targetAe;
                form.PacsHost = pacsHost;
                form.PacsPort = pacsPort;
                form.Modality = modality;
                form.AccNumPrefix = accNumPrefix;
                form.LogFilePath = logFilePath;
                form.HisReportPath = hisReportPath;
                form.DicomFolder = dicomFolder;
                form.StationName = tMachine.Text;
                form.Physician = tPhyName.Text;
                form.InstallUnit_id = installUnit_id;
                form.PhysicianAssist_id = assistPhysician_id;
                form.PhysicianLog_id = physicianLog_id;
                form.PerfLogFile = perfLogFile;

                // Stored as "X,Y", for example "384,7"; a place off every screen is not taken.
                Size size = new Size(readConf("DetailWidth", 1529), readConf("DetailHeight", 956));
                Point location = new Point(0, 0);
                string[] xy = readConf("FormPatientDatailLocation", "").Split(',');
                int x, y;
                // A missing key gives "", whose Split yields one element, so the window opens at
                // (0,0). The visibility test uses the stored size, not the form's current size.
                if (xy.Length == 2 && int.TryParse(xy[0], out x) && int.TryParse(xy[1], out y)
                    && IsRectVisibleOnAnyScreen(new Rectangle(x, y, size.Width, size.Height))) {
                    location = new Point(x, y);
                }
                // With nothing stored, the splitters default to 163 and 643 and the size to
                // 1529×956.
                form.SetLayout(readConf("DetailSplit1", 163), readConf("DetailSplit2", 643), size, location);
                // ShowDialog blocks until the window closes, so the values saved below are the
                // ones the user left.
                form.ShowDialog(this);

                // While the form is maximized or minimized, Bounds gives that state's rectangle,
                // so RestoreBounds is used to keep the normal-state size and place for the next
                // opening.
                Rectangle bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
                ConfigureFile.update("/colposcopy/config/DetailSplit1", form.Split1.ToString());
                ConfigureFile.update("/colposcopy/config/DetailSplit2", form.Split2.ToString());
                ConfigureFile.update("/colposcopy/config/DetailWidth", bounds.Width.ToString());
                ConfigureFile.update("/colposcopy/config/DetailHeight", bounds.Height.ToString());
                ConfigureFile.update("/colposcopy/config/FormPatientDatailLocation", String.Format("{0},{1}", bounds.X, bounds.Y));
            }
        }
        #endregion
    }
}
