using System;
using System.Windows.Forms;

namespace Colposcopy
{
    /// <summary>
    /// Adds a patient to the physician's account, its fields filled from a worklist row by
    /// Mainform. Its screen comes with the add-patient job.
    /// </summary>
    public class FormAddPatient : System.Windows.Forms.Form
    {
        private int physician_id;
        private string physicianName;
        private DbAgent.CDbAgent m_dbAgent;

        public string DefaultInitial { get; set; }
        public string NewPatientFirstName { get; set; }
        public string NewPatientLastName { get; set; }
        public string NewPatientHN { get; set; }
        public DateTime NewPatientBirthDate { get; set; }

        public FormAddPatient(int physicianId, string physicianName, DbAgent.CDbAgent dbAgent)
        {
            this.physician_id = physicianId;
            this.physicianName = physicianName;
            this.m_dbAgent = dbAgent;
            this.Text = "Add Patient";
        }
    }
}
