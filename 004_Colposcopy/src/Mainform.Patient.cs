/*
 * Handles patient add and edit dialogs, the modality worklist pane and a DICOM tag viewer. Add and
 * edit both open FormAddPatient and reload the patient list when it returns OK. A worklist query
 * reads its criteria on the UI thread, runs on a background thread that replaces the shared table
 * rq, and returns to the UI thread through Invoke for the grid and button updates. Selecting a
 * worklist row fills the p* and mwlSelected* fields that the rest of the form uses for a new
 * patient.
 */
namespace Colposcopy
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using NorneVan.Dicom;
    using NorneVan.Dicom.Adapter;

    public partial class Mainform : System.Windows.Forms.Form
    {
        #region add and edit patients
        private void bPatientAdd_Click(object sender, EventArgs e)
        {
            // On OK, update_patientList rebuilds dsPatient, so the new patient appears in the
            // list.
            FormAddPatient newpatient_form = new FormAddPatient(physician_id, tPhyName.Text, m_dbAgent);
            newpatient_form.StartPosition = FormStartPosition.CenterParent;
            if (newpatient_form.ShowDialog(this) == DialogResult.OK) {
                update_patientList(physician_id);
            }
            newpatient_form.Dispose();
        }

        /// <summary>
        /// The patient of the selected row opens in FormAddPatient, which saves with Update_Patient.
        /// </summary>
        private void bPatientEdit_Click(object sender, EventArgs e)
        {
            // SelectedRows[0] below needs at least one selected row.
            if (dgPatientList.SelectedRows.Count == 0) {
                MessageBox.Show("กรุณาเลือกผู้ป่วย\nPlease select a patient.");
                return;
            }
            DataRowView r = (DataRowView)dgPatientList.SelectedRows[0].DataBoundItem;
            FormAddPatient edit_form = new FormAddPatient(physician_id, tPhyName.Text, m_dbAgent);
            edit_form.StartPosition = FormStartPosition.CenterParent;
            // Setting Patient_id before ShowDialog is the only difference from bPatientAdd_Click.
            edit_form.Patient_id = Convert.ToInt32(r["Patient_id"]);
            if (edit_form.ShowDialog(this) == DialogResult.OK) {
                update_patientList(physician_id);
            }
            edit_form.Dispose();
        }
        #endregion

        #region worklist pane
        /// <summary>
        /// The columns QueryWorklistToDataTableAsync fills; rq starts as this empty table, so the
        /// Patient ID filter works before the first query.
        /// </summary>
        private static DataTable worklistTable()
        {
            // Every column is a string. The names must match the r["..."] lookups in
            // dgvWorklist_SelectionChanged, where a renamed column throws.
            DataTable t = new DataTable("Worklist");
            foreach (string c in new string[] { "Patient Name", "Patient ID", "Patient BirthDate", "Patient Sex", "Accession Number",
                "Modality", "ProcedureStartDate", "Scheduled Station AE Title", "Scheduled Procedure Step Description",
                "Requested Procedure Description", "Requesting Physicians Name", "Referring Physicians Name", "Study Instance ID" }) {
                t.Columns.Add(c, typeof(string));
            }
            return t;
        }

        /// <summary>
        /// Queries the worklist server of the Mwl* settings off the UI thread: station AE (empty for
        /// any), the MwlModality unless "Any Modality" is checked, the exact date (checkBox1) or the
        /// range from checkBox2/checkBox3.
        /// </summary>
        private void QueryBtn_Click(object sender, EventArgs e)
        {
            // Controls are read here on the UI thread, so the worker thread only sees the captured
            // values criteria and mod.
            WorklistQueryCriteria criteria = new WorklistQueryCriteria();
            criteria.StationAETitle = StationNameEdit.Text.Trim();
            criteria.ExactDateEnabled = checkBox1.Checked;
            criteria.ExactDate = dateExact.Value.Date;
            criteria.StartDateEnabled = checkBox2.Checked;
            criteria.StartDate = dateStartDate.Value.Date;
            criteria.EndDateEnabled = checkBox3.Checked;
            criteria.EndDate = dateEndDate.Value.Date;
            // An empty modality stands for any modality.
            string mod = cbAnyModality.Checked ? "" : MwlModality;

            // The button is disabled before the thread starts so that a second click cannot run a
            // parallel query. The finally block in queryWorklist enables it again.
            queryBtnEnable(false);
            Thread query = new Thread(() => queryWorklist(criteria, mod));
            // As a background thread it does not keep the process alive when the application
            // exits.
            query.IsBackground = true;
            query.Start();
        }

        private void queryWorklist(WorklistQueryCriteria criteria, string mod)
        {
            try {
                MwlConnectionConfig conn = new MwlConnectionConfig();
                conn.CallingAe = MwlLocalAe;
                conn.CalledAe = MwlTargetAe;
                conn.Host = MwlHost;
                // A non-numeric or out-of-range port, for example "70000", throws here. The catch
                // below reports it as a failed query.
                conn.Port = ushort.Parse(MwlPort);
                conn.Culture = mwlCulture;
                // GetResult blocks only this worker thread and rethrows the task's exception
                // unwrapped. Each query fills a fresh empty table that replaces rq.
                rq = DicomFactory.QueryWorklistToDataTableAsync(engine, conn, worklistTable(), criteria, mod).GetAwaiter().GetResult();
                dgvWorkListRefresh();
            }
            catch (Exception ex) {
                MessageBox.Show("ค้นหา Worklist ไม่สำเร็จ\nThe worklist query failed: " + ex.Message + "\nPlease check menu setup Modality worklist server.");
            }
            finally {
                // Runs on success and on failure, so the button never stays disabled.
                queryBtnEnable(true);
            }
        }

        /// <summary>
        /// While a query runs the button is off and PicWait shows.
        /// </summary>
        private void queryBtnEnable(bool b)
        {
            // This method is called from both the UI thread and the worker. Invoke is synchronous,
            // so the worker continues only after the controls have changed.
            if (this.InvokeRequired) {
                this.Invoke(new SafeCallDelegateQueryBtn(queryBtnEnable), b);
                return;
            }
            QueryBtn.Enabled = b;
            PicWait.Visible = !b;
        }

        private void dgvWorkListRefresh()
        {
            if (this.InvokeRequired) {
                this.Invoke(new SafeCallDgvWorkListRefresh(dgvWorkListRefresh));
                return;
            }
            // The HN search box's handler runs against the new rq before the grid is bound to it.
            TMwlSearchHn_TextChanged(tMwlSearchHn, EventArgs.Empty);
            dgvWorklist.DataSource = rq.DefaultView;
            // This counts every row of rq, whatever the view's filter hides.
            tTotalMwl.Text = rq.Rows.Count.ToString();
        }

        /// <summary>
        /// The selected row becomes the patient that bNewPatientFromMwl adds: the name is split by
        /// MwlNameSeperator into the parts MwlNameFormat names (I initial, N name, S surname), the
        /// birth date (DICOM yyyyMMdd) is written in MwlDateFormat and MwlCulture, as
        /// bNewPatientFromMwl_Click reads it.
        /// </summary>
        private void dgvWorklist_SelectionChanged(object sender, EventArgs e)
        {
            // With no selected row, for example while the grid is rebound, the fields keep the
            // previous selection.
            if (dgvWorklist.SelectedRows.Count == 0) {
                return;
            }
            DataRowView r = (DataRowView)dgvWorklist.SelectedRows[0].DataBoundItem;
            string[] sep = new string[] { mwlNameSeperator };
            // StringSplitOptions.None keeps empty parts, so each name part stays at the same index
            // as its letter in the format.
            string[] names = r["Patient Name"].ToString().Split(sep, StringSplitOptions.None);
            string[] format = mwlNameFormat.Split(sep, StringSplitOptions.None);
            // Cleared so that no part of the previously selected row survives when this name has
            // fewer parts. With format "S^N^I" and a name "A^B", the loop stops after two parts
            // and pInitial stays "".
            pInitial = "";
            pName = "";
            pSurName = "";
            for (int i = 0; i < format.Length && i < names.Length; i++) {
                // Letters other than I, N and S leave their part unused.
                switch (format[i].Trim().ToUpper()) {
                    case "I": pInitial = names[i].Trim(); break;
                    case "N": pName = names[i].Trim(); break;
                    case "S": pSurName = names[i].Trim(); break;
                }
            }
            pHn = r["Patient ID"].ToString();
            DateTime? bd = FoDicomWorklistScu.ParseToGregorianDate(r["Patient BirthDate"].ToString());
            // A birth date that cannot be parsed gives null, and pBd becomes "".
            pBd = bd.HasValue ? bd.Value.ToString(mwlDateFormat, new CultureInfo(mwlCulture)) : "";
            mwlSelectedHn = pHn;
            mwlSelectedStudyUid = r["Study Instance ID"].ToString();
            mwlSelectedAccNum = r["Accession Number"].ToString();
            mwlSelectedRefPhysician = r["Referring Physicians Name"].ToString();
            mwlSelectedReqPhysician = r["Requesting Physicians Name"].ToString();
            mwlSelectedProcDesc = r["Requested Procedure Description"].ToString();

            // Trim removes only the outer spaces. With pInitial empty, " B A" becomes "B A", but
            // an empty middle part leaves two spaces inside.
            tPac.Text = (pInitial + " " + pName + " " + pSurName).Trim();
            string item = "";
            // tMWL lists every column of the selected row, one "name: value" per line.
            foreach (DataColumn c in r.Row.Table.Columns) {
                item += c.ColumnName + ": " + r[c.ColumnName] + "\r\n";
            }
            tMWL.Text = item;
        }

        private void mnuHideMwl_Click(object sender, EventArgs e)
        {
            // restoreLayout reads this checked state back through the HideMwlPane setting.
            mnuHideMwl.Checked = !mnuHideMwl.Checked;
            splitContainer3.Panel2Collapsed = mnuHideMwl.Checked;
        }
        #endregion

        #region test a DCM file
        private async void testDCMFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "DICOM (*.dcm)|*.dcm|All files (*.*)|*.*";
            if (dlg.ShowDialog(this) == DialogResult.OK) {
                // showDicomTags returns once its window is shown, so the file dialog is disposed
                // after that.
                await showDicomTags(dlg.FileName);
            }
            dlg.Dispose();
        }

        /// <summary>
        /// The tag summary of the DicomEngine setting's engine, in a window of its own.
        /// </summary>
        private async Task showDicomTags(string fileName)
        {
            string summary;
            try {
                // A read error becomes the displayed text instead of propagating, so the window
                // opens either way.
                summary = await DicomFactory.ReadDicomTagsSummaryAsync(engine, fileName);
            }
            catch (Exception ex) {
                summary = "อ่านไฟล์ DICOM ไม่ได้\r\nThe DICOM file could not be read: " + ex.Message;
            }
            Form f = new Form();
            TextBox t = new TextBox();
            t.Multiline = true;
            t.ReadOnly = true;
            t.ScrollBars = ScrollBars.Both;
            t.WordWrap = false;
            t.Dock = DockStyle.Fill;
            t.Font = new Font(FontFamily.GenericMonospace, 9);
            t.Text = summary;
            f.Controls.Add(t);
            f.Name = "FormDicomTags";
            f.Text = "DICOM: " + Path.GetFileName(fileName);
            f.Size = new Size(700, 640);
            f.StartPosition = FormStartPosition.CenterParent;
            // The window is modeless and owned by Mainform, so this method returns at once.
            f.Show(this);
        }
        #endregion
    }
}
