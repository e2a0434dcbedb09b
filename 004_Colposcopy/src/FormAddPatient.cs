/*
 * A modal dialog that adds a patient or edits one, doing all database work through the CDbAgent it
 * is given. Load restores the saved size and fills the initial and sex lists and the
 * registered-patient grid. It then fills the fields from the stored patient row, or from the New*
 * properties the caller set beforehand. Typing a first name or HN narrows the grid through a
 * DataView row filter. Save checks the input on the form, writes through the agent and closes with
 * DialogResult.OK only when the agent answers "OK"; every close writes the size and splitter
 * position back to the configuration.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Colposcopy
{
    /// <summary>
    /// Adds a patient to the physician's account, its fields filled from a worklist row by
    /// Mainform. Its screen comes with the add-patient job.
    /// With Patient_id set it edits that patient instead (Update_Patient). A required field left
    /// empty, or an HN or ID card that another patient has, is refused on the form itself and the
    /// form stays open. On the right, the registered patients whose first name and HN start with
    /// what is typed. The size and the splitter are kept in the settings AddPatSize and AddPatV.
    /// </summary>
    public class FormAddPatient : System.Windows.Forms.Form
    {
        private int physician_id;
        private string physicianName;
        private DbAgent.CDbAgent m_dbAgent;
        /// <summary>
        /// 0 means add; a positive value is the patient Load reads and Save updates. It is also
        /// passed as text to Check_Hn and Check_IdCard, "0" when adding.
        /// </summary>
        private int m_patient_id = 0;
        /// <summary>
        /// Load binds the grid to this view rather than to the table, so the RowFilter set by
        /// filterRegister is what the grid shows.
        /// </summary>
        private DataView dvRegister = new DataView();

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox tPhysician;
        private System.Windows.Forms.ComboBox cbInitial;
        private System.Windows.Forms.TextBox tFirstName;
        private System.Windows.Forms.TextBox tLastName;
        private System.Windows.Forms.ComboBox cbSex;
        private System.Windows.Forms.DateTimePicker dtBirthDate;
        private System.Windows.Forms.TextBox tHN;
        private System.Windows.Forms.TextBox tIdCard;
        private System.Windows.Forms.Label lMessage;
        private System.Windows.Forms.Button bSave;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.DataGridView dgRegister;

        /// <summary>
        /// The New* values are read only by Load and only when Patient_id is 0; null strings become
        /// empty fields.
        /// </summary>
        public string DefaultInitial { get; set; }
        public string NewPatientFirstName { get; set; }
        public string NewPatientLastName { get; set; }
        public string NewPatientHN { get; set; }
        /// <summary>
        /// Left unset it is DateTime.MinValue, which is below the picker's MinDate, so Load keeps
        /// the picker's own value instead of assigning one the picker would reject.
        /// </summary>
        public DateTime NewPatientBirthDate { get; set; }

        /// <summary>
        /// 0 (the default) adds a new patient; a Patient_id opens that patient for editing.
        /// </summary>
        public int Patient_id
        {
            get { return m_patient_id; }
            set { m_patient_id = value; }
        }

        public FormAddPatient(int physicianId, string physicianName, DbAgent.CDbAgent dbAgent)
        {
            InitializeComponent();
            this.physician_id = physicianId;
            this.physicianName = physicianName;
            this.m_dbAgent = dbAgent;
            // Load changes this title to "Edit Patient" when Patient_id is positive, so Patient_id
            // must be set before the form is shown.
            this.Text = "Add Patient";
            this.Load += new EventHandler(this.FormAddPatient_Load);
            this.FormClosed += new FormClosedEventHandler(this.FormAddPatient_FormClosed);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.tPhysician = new System.Windows.Forms.TextBox();
            this.cbInitial = new System.Windows.Forms.ComboBox();
            this.tFirstName = new System.Windows.Forms.TextBox();
            this.tLastName = new System.Windows.Forms.TextBox();
            this.cbSex = new System.Windows.Forms.ComboBox();
            this.dtBirthDate = new System.Windows.Forms.DateTimePicker();
            this.tHN = new System.Windows.Forms.TextBox();
            this.tIdCard = new System.Windows.Forms.TextBox();
            this.lMessage = new System.Windows.Forms.Label();
            this.bSave = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.dgRegister = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgRegister)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1 (the fields | the registered patients)
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Controls.Add(this.tPhysician);
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.cbInitial);
            this.splitContainer1.Panel1.Controls.Add(this.label3);
            this.splitContainer1.Panel1.Controls.Add(this.tFirstName);
            this.splitContainer1.Panel1.Controls.Add(this.label4);
            this.splitContainer1.Panel1.Controls.Add(this.tLastName);
            this.splitContainer1.Panel1.Controls.Add(this.label5);
            this.splitContainer1.Panel1.Controls.Add(this.cbSex);
            this.splitContainer1.Panel1.Controls.Add(this.label6);
            this.splitContainer1.Panel1.Controls.Add(this.dtBirthDate);
            this.splitContainer1.Panel1.Controls.Add(this.label7);
            this.splitContainer1.Panel1.Controls.Add(this.tHN);
            this.splitContainer1.Panel1.Controls.Add(this.label8);
            this.splitContainer1.Panel1.Controls.Add(this.tIdCard);
            this.splitContainer1.Panel1.Controls.Add(this.lMessage);
            this.splitContainer1.Panel1.Controls.Add(this.bSave);
            this.splitContainer1.Panel1.Controls.Add(this.bCancel);
            this.splitContainer1.Panel2.Controls.Add(this.dgRegister);
            this.splitContainer1.Size = new System.Drawing.Size(900, 638);
            this.splitContainer1.SplitterDistance = 392;
            this.splitContainer1.TabIndex = 0;
            // 
            // label1 .. label8 and their fields, one row each
            // 
            this.label1.Location = new System.Drawing.Point(8, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(130, 21);
            this.label1.Text = "แพทย์ (Physician):";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tPhysician.Location = new System.Drawing.Point(144, 15);
            this.tPhysician.Name = "tPhysician";
            this.tPhysician.ReadOnly = true;
            this.tPhysician.Size = new System.Drawing.Size(230, 21);
            this.tPhysician.TabStop = false;
            this.label2.Location = new System.Drawing.Point(8, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(130, 21);
            this.label2.Text = "คำนำหน้า (Initial):";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbInitial.Location = new System.Drawing.Point(144, 48);
            this.cbInitial.Name = "cbInitial";
            this.cbInitial.Size = new System.Drawing.Size(230, 21);
            this.cbInitial.TabIndex = 1;
            this.label3.Location = new System.Drawing.Point(8, 81);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(130, 21);
            this.label3.Text = "ชื่อ (First name):";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tFirstName.Location = new System.Drawing.Point(144, 81);
            this.tFirstName.MaxLength = 50;
            this.tFirstName.Name = "tFirstName";
            this.tFirstName.Size = new System.Drawing.Size(230, 21);
            this.tFirstName.TabIndex = 2;
            this.tFirstName.TextChanged += new System.EventHandler(this.filterRegister);
            this.label4.Location = new System.Drawing.Point(8, 114);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(130, 21);
            this.label4.Text = "นามสกุล (Last name):";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tLastName.Location = new System.Drawing.Point(144, 114);
            this.tLastName.MaxLength = 50;
            this.tLastName.Name = "tLastName";
            this.tLastName.Size = new System.Drawing.Size(230, 21);
            this.tLastName.TabIndex = 3;
            this.label5.Location = new System.Drawing.Point(8, 147);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(130, 21);
            this.label5.Text = "เพศ (Sex):";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbSex.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSex.Location = new System.Drawing.Point(144, 147);
            this.cbSex.Name = "cbSex";
            this.cbSex.Size = new System.Drawing.Size(230, 21);
            this.cbSex.TabIndex = 4;
            this.label6.Location = new System.Drawing.Point(8, 180);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(130, 21);
            this.label6.Text = "วันเกิด (Birth date):";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.dtBirthDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtBirthDate.Location = new System.Drawing.Point(144, 180);
            this.dtBirthDate.Name = "dtBirthDate";
            this.dtBirthDate.Size = new System.Drawing.Size(230, 21);
            this.dtBirthDate.TabIndex = 5;
            this.label7.Location = new System.Drawing.Point(8, 213);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(130, 21);
            this.label7.Text = "HN:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tHN.Location = new System.Drawing.Point(144, 213);
            this.tHN.MaxLength = 20;
            this.tHN.Name = "tHN";
            this.tHN.Size = new System.Drawing.Size(230, 21);
            this.tHN.TabIndex = 6;
            this.tHN.TextChanged += new System.EventHandler(this.filterRegister);
            this.label8.Location = new System.Drawing.Point(8, 246);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(130, 21);
            this.label8.Text = "บัตรประชาชน (ID card):";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tIdCard.Location = new System.Drawing.Point(144, 246);
            this.tIdCard.MaxLength = 20;
            this.tIdCard.Name = "tIdCard";
            this.tIdCard.Size = new System.Drawing.Size(230, 21);
            this.tIdCard.TabIndex = 7;
            // 
            // lMessage
            // 
            this.lMessage.ForeColor = System.Drawing.Color.Red;
            this.lMessage.Location = new System.Drawing.Point(8, 279);
            this.lMessage.Name = "lMessage";
            this.lMessage.Size = new System.Drawing.Size(366, 48);
            // 
            // bSave
            // 
            this.bSave.Location = new System.Drawing.Point(194, 335);
            this.bSave.Name = "bSave";
            this.bSave.Size = new System.Drawing.Size(87, 32);
            this.bSave.TabIndex = 8;
            this.bSave.Text = "Save";
            this.bSave.Click += new System.EventHandler(this.bSave_Click);
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(287, 335);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(87, 32);
            this.bCancel.TabIndex = 9;
            this.bCancel.Text = "Cancel";
            // 
            // dgRegister
            // 
            this.dgRegister.AllowUserToAddRows = false;
            this.dgRegister.AllowUserToDeleteRows = false;
            this.dgRegister.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgRegister.Name = "dgRegister";
            this.dgRegister.ReadOnly = true;
            this.dgRegister.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgRegister.TabStop = false;
            // 
            // FormAddPatient
            // 
            this.AcceptButton = this.bSave;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(900, 638);
            this.Controls.Add(this.splitContainer1);
            this.Name = "FormAddPatient";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.dgRegister)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Fills the lists (Get_InitialPatient, Get_SexPatient, Get_RegisterPatient), then the fields:
        /// the patient being edited (Get_Patient), or the New* values Mainform set.
        /// </summary>
        private void FormAddPatient_Load(object sender, EventArgs e)
        {
            restoreSize();
            tPhysician.Text = physicianName;
            // The tables are taken by name from the returned DataSets. cbInitial keeps the default
            // editable style, so its text need not match an item.
            cbInitial.DataSource = m_dbAgent.Get_InitialPatient().Tables["InitialPatient"];
            cbInitial.DisplayMember = "Initial";
            cbSex.DataSource = m_dbAgent.Get_SexPatient().Tables["SexPatient"];
            cbSex.DisplayMember = "Sex";
            // The register is loaded before the fields are filled below, so the TextChanged filter
            // those assignments raise applies to these rows.
            DataSet ds = new DataSet();
            m_dbAgent.Get_RegisterPatient(ref ds);
            dvRegister.Table = ds.Tables["Patient"];
            dgRegister.DataSource = dvRegister;

            if (m_patient_id > 0) {
                // In edit mode the first row returned for the id supplies every field, with text
                // columns trimmed.
                DataRow r = m_dbAgent.Get_Patient(m_patient_id).Rows[0];
                this.Text = "Edit Patient";
                cbInitial.Text = r["Initial"].ToString().Trim();
                tFirstName.Text = r["FirstName"].ToString().Trim();
                tLastName.Text = r["LastName"].ToString().Trim();
                // FindStringExact gives -1 when the stored sex matches no item, which leaves
                // nothing selected, so Save asks for it.
                cbSex.SelectedIndex = cbSex.FindStringExact(r["Sex"].ToString().Trim());
                // A null birth date leaves the picker at its current value, and Save then stores
                // that value.
                if (r["BirthDate"] != DBNull.Value) {
                    dtBirthDate.Value = Convert.ToDateTime(r["BirthDate"]);
                }
                tHN.Text = r["HN"].ToString().Trim();
                tIdCard.Text = r["IdCard"].ToString().Trim();
            }
            else {
                cbInitial.Text = DefaultInitial ?? "";
                tFirstName.Text = NewPatientFirstName ?? "";
                tLastName.Text = NewPatientLastName ?? "";
                // No sex is preselected, so the user must pick one before Save passes its required
                // check.
                cbSex.SelectedIndex = -1;
                if (NewPatientBirthDate > dtBirthDate.MinDate) {
                    dtBirthDate.Value = NewPatientBirthDate;
                }
                tHN.Text = NewPatientHN ?? "";
            }
        }

        private void filterRegister(object sender, EventArgs e)
        {
            // Both conditions are prefix matches joined by AND, and doubling a single quote keeps
            // it a literal in the expression. Example: first name "O'Neil" and HN "12" give
            // FirstName LIKE 'O''Neil%' AND HN LIKE '12%'. With both boxes empty the filter is
            // empty and every row shows.
            string filter = "";
            if (tFirstName.Text.Trim() != "") {
                filter = "FirstName LIKE '" + tFirstName.Text.Trim().Replace("'", "''") + "%'";
            }
            if (tHN.Text.Trim() != "") {
                filter += (filter == "" ? "" : " AND ") + "HN LIKE '" + tHN.Text.Trim().Replace("'", "''") + "%'";
            }
            dvRegister.RowFilter = filter;
        }

        /// <summary>
        /// Initial, first name, last name, sex and HN are required; the HN and a given ID card must
        /// belong to no other patient (Check_Hn, Check_IdCard). Then Add_NewPatientInAccount puts
        /// a new patient in the physician's account, or Update_Patient saves the one edited.
        /// </summary>
        private void bSave_Click(object sender, EventArgs e)
        {
            // Every value is trimmed, so a field of spaces counts as empty. cbSex is a drop-down
            // list, so its Text is the selected item or empty.
            string initial = cbInitial.Text.Trim();
            string firstName = tFirstName.Text.Trim();
            string lastName = tLastName.Text.Trim();
            string sex = cbSex.Text.Trim();
            string hn = tHN.Text.Trim();
            string idcard = tIdCard.Text.Trim();
            if (initial == "" || firstName == "" || lastName == "" || sex == "" || hn == "") {
                lMessage.Text = "กรุณากรอก คำนำหน้า ชื่อ นามสกุล เพศ และ HN\r\nPlease fill in the initial, first name, last name, sex and HN.";
                return;
            }
            // Any count above 0 keeps the form open with the message and puts focus on the HN box.
            if (m_dbAgent.Check_Hn(hn, m_patient_id.ToString()) > 0) {
                lMessage.Text = "HN " + hn + " มีผู้ป่วยใช้แล้ว\r\nHN " + hn + " belongs to another patient.";
                tHN.Focus();
                return;
            }
            // An empty ID card skips the check, so several patients may have none.
            if (idcard != "" && m_dbAgent.Check_IdCard(idcard, m_patient_id.ToString()) > 0) {
                lMessage.Text = "เลขบัตรประชาชน " + idcard + " มีผู้ป่วยใช้แล้ว\r\nID card " + idcard + " belongs to another patient.";
                tIdCard.Focus();
                return;
            }
            string retMsg;
            // Birth dates are saved without their time part. An exception from the agent becomes
            // its message and is shown like any other answer that is not "OK", keeping the form
            // open.
            try {
                if (m_patient_id > 0) {
                    retMsg = m_dbAgent.Update_Patient(m_patient_id, firstName, lastName, initial, sex, dtBirthDate.Value.Date, hn, idcard);
                }
                else {
                    retMsg = m_dbAgent.Add_NewPatientInAccount(physician_id, firstName, lastName, initial, sex, dtBirthDate.Value.Date, hn, idcard);
                }
            }
            catch (Exception ex) {
                retMsg = ex.Message;
            }
            if (retMsg != "OK") {
                lMessage.Text = "บันทึกไม่สำเร็จ\r\nCould not save: " + retMsg;
                return;
            }
            // Setting DialogResult closes the modal form. bSave has no DialogResult of its own, so
            // every failed path above leaves the form open.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// AddPatSize is stored as Size.ToString gives it, "{Width=916, Height=677}".
        /// </summary>
        private void restoreSize()
        {
            // Checked right after this read; when it is false the designer size is kept.
            string size = Mainform.ConfigureFile.read("/colposcopy/config/AddPatSize");
            if (Mainform.ConfigureFile.accessSucceeded) {
                // Example: "{Width=916, Height=677}" gives groups 916 and 677 and a size of 916 x
                // 677. Text that does not match leaves the size unchanged.
                Match m = Regex.Match(size, @"Width=(\d+),\s*Height=(\d+)");
                if (m.Success) {
                    this.Size = new Size(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
                }
            }
            int distance;
            // Checked against the container's width after the size above is applied. A missing,
            // non-numeric, zero or too-large value keeps the designer's 392.
            if (int.TryParse(Mainform.ConfigureFile.read("/colposcopy/config/AddPatV"), out distance) && distance > 0 && distance < splitContainer1.Width) {
                splitContainer1.SplitterDistance = distance;
            }
        }

        private void FormAddPatient_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Size.ToString writes the "{Width=..., Height=...}" form that restoreSize parses.
            // Both values are saved however the form closes, Cancel included.
            Mainform.ConfigureFile.update("/colposcopy/config/AddPatSize", this.Size.ToString());
            Mainform.ConfigureFile.update("/colposcopy/config/AddPatV", splitContainer1.SplitterDistance.ToString());
        }
    }
}
