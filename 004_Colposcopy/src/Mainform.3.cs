/*
 * Creates a patient from the worklist entry held in the form's pInitial, pName, pSurName, pHn and
 * pBd fields. It prefills the add-patient dialog with these fields, converts the birth date text
 * using the configured worklist date format and culture, and reloads the physician's patient list
 * once the dialog is confirmed. Any failure on this path is shown in a message box.
 */
using DbAgent;
using Microsoft.Win32;
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Resources;
using System.Management;
using System.IO.Ports;
using System.ServiceProcess;

namespace Colposcopy
{
    public partial class Mainform : System.Windows.Forms.Form
    {
        private void bNewPatientFromMwl_Click(object sender, EventArgs e)
        {
            try
            {
                // A form shown with ShowDialog is only hidden when it closes, not disposed, so the
                // using releases it, also when the birth date below does not parse.
                using (FormAddPatient newpatient_form = new FormAddPatient(physician_id, tPhyName.Text, m_dbAgent))
                {
                    newpatient_form.StartPosition = FormStartPosition.CenterParent;
                    newpatient_form.DefaultInitial = pInitial;
                    newpatient_form.NewPatientFirstName = pName;
                    newpatient_form.NewPatientLastName = pSurName;
                    newpatient_form.NewPatientHN = pHn;
                    // ParseExact needs pBd to match mwlDateFormat exactly: with a format of
                    // yyyyMMdd, "19800115" gives 15 January 1980, but "1980-01-15" throws, so the
                    // dialog never opens. An unknown mwlCulture name also throws when the culture
                    // is created.
                    newpatient_form.NewPatientBirthDate = DateTime.ParseExact(pBd, mwlDateFormat, new System.Globalization.CultureInfo(mwlCulture));
                    if (newpatient_form.ShowDialog() == DialogResult.OK)
                    {
                        // Only OK reloads the list, so a cancelled dialog leaves it as it was.
                        update_patientList(physician_id);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception from the dialog, including ones unrelated to dates, ends here
                // with the same hint about the worklist setup.
                MessageBox.Show(ex.Message +  "\nPlease check menu setup Modality worklist server for MWL DateTime formate, MWL CultureInfo and Patient Name Seperator");
            }
        }

        private delegate void SafeCallDelegateQueryBtn(bool b);
        private delegate void SafeCallDgvWorkListRefresh();
    }
}
