/*
 * Shows a Crystal Reports document in a maximized modal viewer, and lets the user keep a PDF copy
 * of it in a per-patient history folder or send it to PACS as a DICOM file. Each showReport
 * overload prepares the document in its own way and records the document and patient id in fields,
 * then blocks in ShowDialog. The two menu handlers read those fields while the dialog is open, so
 * they only work after a showReport call has set the document. Two flags stop the same report from
 * being saved or sent twice by one form instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using CrystalDecisions.Shared;
using CrystalDecisions.Windows.Forms;


using CrystalDecisions.CrystalReports.Engine;
using System.IO;
using Colposcopy;
using System.ComponentModel;
using System.Drawing;
using System.ComponentModel;
using CrystalDecisions.ReportSource;
using CrystalDecisions.Shared;
using System.Data;

namespace Colposcopy
{
    public class ReportForm : ReportFormBase
    {
        /// <summary>
        /// Docked to fill the area below the menu strip; it displays whatever document the last
        /// showReport call assigned.
        /// </summary>
        private CrystalReportViewer crystalReportViewer1;
        private System.ComponentModel.Container components = null;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem savePDFtoHistoryLogToolStripMenuItem;
        private ToolStripMenuItem sendPDFtoPACSToolStripMenuItem;
        /// <summary>
        /// The document being shown; both menu handlers export from it, so it stays null until a
        /// showReport overload runs.
        /// </summary>
        private ReportDocument CrRepDoc = null;
        /// <summary>
        /// Patient id put into the history PDF file name; stays 0 if no overload has set it.
        /// </summary>
        private int pat_id = 0;
        /// <summary>
        /// Decides in the viewer Load handler whether the PACS menu item is shown and enabled at
        /// all.
        /// </summary>
        private bool bDcmEnable = false;
        #region untilModify
        private string hisReportPath = "";
        /// <summary>
        /// Prefix joined straight onto the history folder path, so file names start with
        /// "ReportLog" followed by the patient id.
        /// </summary>
        private const string hisReportFile = "\\ReportLog";
        /// <summary>
        /// Both flags belong to this form instance and no showReport overload clears them, so a
        /// reused form keeps refusing after the first success.
        /// </summary>
        private bool alreadySaved = false;
        private bool alreadySendPacs = false;
        /// <summary>
        /// Fixed folder under the program's startup directory; the PACS handler exports into it but
        /// does not create it, so it must already exist.
        /// </summary>
        string dicomFolder = System.Windows.Forms.Application.StartupPath + "\\dicom";
        #endregion
        /// <summary>
        /// The history log path is used as a folder that is created when missing; dcmEnable
        /// controls the PACS menu item.
        /// </summary>
        public ReportForm(string hisrotyLogPath, bool dcmEnable)
        {
            InitializeComponent();
            bDcmEnable = dcmEnable;
            hisReportPath = hisrotyLogPath;
            this.crystalReportViewer1.Load += new System.EventHandler(this.crystalReportViewer1_Load);
            this.Resize += new System.EventHandler(this.ReportForm_Resize);
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
        }



        /// <summary>
        /// Runs when the viewer loads, after the constructor has stored the flag, so the menu item
        /// reflects the value passed in.
        /// </summary>
        private void crystalReportViewer1_Load(object sender, EventArgs e)
        {
            // Disable PACS button when dicom in config is disable
            this.sendPDFtoPACSToolStripMenuItem.Enabled = bDcmEnable;
            this.sendPDFtoPACSToolStripMenuItem.Visible = bDcmEnable;
        }

        /// <summary>
        /// Disposes the designer container only on explicit disposal, then lets the base class
        /// release the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.crystalReportViewer1 = new CrystalDecisions.Windows.Forms.CrystalReportViewer();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.savePDFtoHistoryLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendPDFtoPACSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // crystalReportViewer1
            // 
            this.crystalReportViewer1.ActiveViewIndex = -1;
            this.crystalReportViewer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.crystalReportViewer1.Cursor = System.Windows.Forms.Cursors.Default;
            this.crystalReportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.crystalReportViewer1.Location = new System.Drawing.Point(0, 28);
            this.crystalReportViewer1.Name = "crystalReportViewer1";
            this.crystalReportViewer1.SelectionFormula = "";
            this.crystalReportViewer1.ShowCopyButton = false;
            this.crystalReportViewer1.ShowGroupTreeButton = false;
            this.crystalReportViewer1.ShowLogo = false;
            this.crystalReportViewer1.ShowParameterPanelButton = false;
            this.crystalReportViewer1.ShowTextSearchButton = false;
            this.crystalReportViewer1.Size = new System.Drawing.Size(868, 345);
            this.crystalReportViewer1.TabIndex = 0;
            this.crystalReportViewer1.ToolPanelView = CrystalDecisions.Windows.Forms.ToolPanelViewType.None;
            this.crystalReportViewer1.ViewTimeSelectionFormula = "";
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.savePDFtoHistoryLogToolStripMenuItem,
            this.sendPDFtoPACSToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(868, 28);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // savePDFtoHistoryLogToolStripMenuItem
            // 
            this.savePDFtoHistoryLogToolStripMenuItem.Name = "savePDFtoHistoryLogToolStripMenuItem";
            this.savePDFtoHistoryLogToolStripMenuItem.Size = new System.Drawing.Size(178, 24);
            this.savePDFtoHistoryLogToolStripMenuItem.Text = "Save PDF to HistoryLog";
            this.savePDFtoHistoryLogToolStripMenuItem.Click += new System.EventHandler(this.savePDFtoHistoryLogToolStripMenuItem_Click);
            // 
            // sendPDFtoPACSToolStripMenuItem
            // 
            this.sendPDFtoPACSToolStripMenuItem.Name = "sendPDFtoPACSToolStripMenuItem";
            this.sendPDFtoPACSToolStripMenuItem.Size = new System.Drawing.Size(142, 24);
            this.sendPDFtoPACSToolStripMenuItem.Text = "Send PDF to PACS";
            this.sendPDFtoPACSToolStripMenuItem.Click += new System.EventHandler(this.sendPDFtoPACSToolStripMenuItem_Click);
            // 
            // ReportForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(868, 373);
            this.Controls.Add(this.crystalReportViewer1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "ReportForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ReportForm";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion

        /// <summary>
        /// Sets the viewer's bounds to the whole client area each time the form is resized.
        /// </summary>
        private void ReportForm_Resize(object sender, EventArgs e)
        {
            this.crystalReportViewer1.Bounds = this.ClientRectangle;
        }


        /// <summary>
        /// Message Dialog window Documentation
        /// </summary>
        /// <param name="repdoc">CrystalDecisions.CrystalReports.Engine.ReportDocument</param>
        /// <param name="owner">Form</param>
        public override void showReport(ReportDocument repdoc, int patient_id, IWin32Window owner, bool enableManualEntry, DataTable manualEntry)
        {
            // Stores the patient and document before showing the dialog, because the menu handlers
            // run while ShowDialog blocks and read these fields.
            pat_id = patient_id;
            CrRepDoc = repdoc;
            this.crystalReportViewer1.ReportSource = repdoc;
            this.Cursor = System.Windows.Forms.Cursors.Default;
            try
            {
                this.StartPosition = FormStartPosition.CenterParent;
                // Blocks until the user closes the viewer; an exception raised during display is
                // shown in a message box instead of reaching the caller.
                this.ShowDialog(owner);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Message Dialog window Documentation
        /// </summary>
        /// <param name="repdoc">CrystalDecisions.CrystalReports.Engine.ReportDocument</param>
        /// <param name="pfs">CrystalDecisions.Shared.ParameterFields</param>
        /// <param name="rptname">string</param>
        /// <param name="dsSource">System.Data.DataSet</param>
        /// <param name="owner">Form</param>
        public override void showReport(ReportDocument repdoc, ParameterFields pfs, string rptname, DataSet dsSource, int patient_id, IWin32Window owner)
        {
            pat_id = patient_id;
            CrRepDoc = repdoc;
            // Parameter values are given to the viewer before the report file is loaded and bound
            // to the whole DataSet.
            this.crystalReportViewer1.ParameterFieldInfo = pfs;
            // Loading the named file into the passed document replaces whatever it held before;
            // failures here happen outside the try and reach the caller.
            repdoc.Load(rptname);
            repdoc.SetDataSource(dsSource);
            this.crystalReportViewer1.ReportSource = repdoc;
            this.Cursor = System.Windows.Forms.Cursors.Default;
            try
            {
                this.StartPosition = FormStartPosition.CenterParent;
                this.ShowDialog(owner);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }


        public override void showReport(ReportDocument repdoc, String rptname, DataSet dsSource, int patient_id, IWin32Window owner)
        {
            pat_id = patient_id;
            CrRepDoc = repdoc;
            repdoc.Load(rptname);
            int i = 0;
            // Binds tables by position: the first DataTable feeds report table 0, the second table
            // 1, and so on, so the DataSet's table order must match the report's table order.
            foreach (System.Data.DataTable t in dsSource.Tables)
            {
                repdoc.Database.Tables[i].SetDataSource(t);
                i++;
            }
            this.crystalReportViewer1.ReportSource = repdoc;
            this.Cursor = System.Windows.Forms.Cursors.Default;
            try
            {
                this.StartPosition = FormStartPosition.CenterParent;
                this.ShowDialog(owner);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Message Dialog window Documentation
        /// </summary>
        /// <param name="repdoc">CrystalDecisions.CrystalReports.Engine.ReportDocument</param>
        /// <param name="owner">Form</param>
        public override void showReport(ReportDocument repdoc, IWin32Window owner, int patient_id)
        {
            pat_id = patient_id;
            CrRepDoc = repdoc;
            this.crystalReportViewer1.ReportSource = repdoc;
            try
            {
                this.StartPosition = FormStartPosition.CenterParent;
                this.ShowDialog(owner);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }


        public override void showReport(ReportDocument repdoc, string summary, string region_node, string Dt, int patient_id, IWin32Window owner)
        {
            pat_id = patient_id;
            CrRepDoc = repdoc;
            // The names "summary", "RgNd" and "Date" must match parameters defined in the report,
            // otherwise SetParameterValue throws before the dialog opens.
            repdoc.SetParameterValue("summary", summary);
            repdoc.SetParameterValue("RgNd", region_node);
            repdoc.SetParameterValue("Date", Dt);
            this.crystalReportViewer1.ReportSource = repdoc;
            try
            {
                this.StartPosition = FormStartPosition.CenterParent;
                this.ShowDialog(owner);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        #region Untilitiy function
        private void savePDFtoHistoryLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A successful save sets the flag; a declined confirmation or a failed export leaves
            // it false so the user can try again.
            if (!alreadySaved)
            {
                saveReportAsPDF();
            }
            else
            {
                MessageBox.Show("ท่านได้ทำการบันทึกเก็บ PDF Report นี้ไปแล้ว!\r\nThis PDF Report had been saved!" +
                "\r\n" + "\r\nสามารถตรวจสอบได้ที่ เมนู View History Log Report");
            }
        }


        private void sendPDFtoPACSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Answering No leaves without touching the sent flag.
            if (MessageBox.Show("ท่านต้องการส่ง PDF Report นี้ไปเก็บยัง PACS?", "WARNING", MessageBoxButtons.YesNo) == DialogResult.No) return;
            // Every send exports to the same file name, so each export overwrites the last; the
            // DICOM file is that name with ".dcm" appended.
            string pdfForDcmFile = dicomFolder + "\\file2pacs.pdf";
            if (!alreadySendPacs)
            {// if has not yet sent to PACS server
                try
                {
                    CrRepDoc.ExportToDisk(ExportFormatType.PortableDocFormat, pdfForDcmFile);
                    // Builds the DICOM file from the exported PDF using the patient and study
                    // values this form reads; a false result ends the send silently with the flag
                    // still false.
                    if (!ClassDcmPacs.CreateDcmFromPdf(
                                    pdfForDcmFile,
                                    InstanceNum,
                                    AccessNum,
                                    SeriesDateTime,
                                    Modality,
                                    PatientName,
                                    HN,
                                    PatientBirthDate,
                                    AgeVisit,
                                    Physician,
                                    InstitutionName,
                                    StationName,
                                    StudyInstanceUID,
                                    StudyDate,
                                    SeriesInstanceUID
                                )) return;
                    AppendLog(" [" + HN + "]" + " [Create PDF encapsolate DICOM File (" + pdfForDcmFile + ".dcm success]", LogFilePath);
                    // A false result from the transfer also returns early, so the success log line
                    // and the flag are written only after the PACS send succeeds.
                    if (!ClassDcmPacs.SendToPacs(pdfForDcmFile + ".dcm", LocalAe, TargetAe, PacsHost, PacsPort, LogFilePath, HN)) return;
                    AppendLog(" [" + HN + "]" + " [Send PDF encapsolate DICOM File (" + pdfForDcmFile + ".dcm to PACS]", LogFilePath);
                    // This is only reached once the DICOM file was created and the PACS took it. A
                    // failure leaves it false, so the user can try again.
                    alreadySendPacs = true;
                }
                catch (Exception ex)
                {
                    // Any exception from export, DICOM creation or sending is shown and logged,
                    // and the flag stays false.
                    MessageBox.Show(ex.Message);
                    AppendLog(" [" + HN + "]" + " [PDF encapsolate got error" + ex.Message + "]", LogFilePath);
                }
            }
            else
            {
                MessageBox.Show("ท่านได้ทำการส่ง PDF Report นี้ไปเก็บไว้ที่ PACS server แล้ว!\r\nThis PDF Report had been sent to PACS server!");
            }

        }

        private void AppendLog(string logMessage, string filePath)
        {
            // File.AppendText creates the log file if it is missing, and the using block closes it
            // after each line, so every call opens the file again.
            using (StreamWriter w = File.AppendText(filePath))
            {
                // Each line is prefixed with the current local time in the current culture's
                // format and a colon.
                w.WriteLine(DateTime.Now.ToString() + ":" + logMessage);
            }
        }

        private void saveReportAsPDF()
        {
            string rptName = Path.GetFileName(CrRepDoc.FileName.Substring((CrRepDoc.FileName.IndexOf("://", 0) + 3)));
            // Only these eleven report files may be saved; any other name goes to the refusal
            // message at the end.
            if (rptName == "rptPatientDetail.rpt" | rptName == "rptPatientDetail2.rpt" |
                rptName == "rptPatientDetail3.rpt" | rptName == "rptOneImage.rpt" |
                rptName == "rptSeriesImage.rpt" | rptName == "rptSeriesImageOnly.rpt" | rptName == "rptProcedureNotes.rpt" |
                rptName == "rptPatientDetail4.rpt" | rptName == "rptProcedureNotes2.rpt" | rptName == "rptProcedureNotes-Edit.rpt" | rptName == "rptProcedureNotes2-Edit.rpt")
            {
                if (MessageBox.Show("กรุณายืนยันเพื่อ บันทึกรายงานนี้เก็บในประวัติคนไข้?\n\rPlease confirm to save PDF file to history log!", "WARNING!",
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Creates the history folder on first use so the export below has a target
                    // directory.
                    if (!Directory.Exists(hisReportPath))
                    {
                        Directory.CreateDirectory(hisReportPath);
                    }
                    // Maps each allowed report file to a fixed numeric id used as the file name
                    // suffix; changing an id changes how future history files are named. The ids
                    // do not follow the order of the names in the check above.
                    string reportFileId = "";
                    switch (rptName)
                    {
                        case "rptPatientDetail.rpt":
                            reportFileId = "1";
                            break;
                        case "rptPatientDetail2.rpt":
                            reportFileId = "2";
                            break;
                        case "rptPatientDetail3.rpt":
                            reportFileId = "3";
                            break;
                        case "rptOneImage.rpt":
                            reportFileId = "4";
                            break;
                        case "rptSeriesImage.rpt":
                            reportFileId = "5";
                            break;
                        case "rptProcedureNotes.rpt":
                            reportFileId = "6";
                            break;
                        case "rptSeriesImageOnly.rpt":
                            reportFileId = "7";
                            break;
                        case "rptProcedureNotes2.rpt":
                            reportFileId = "8";
                            break;
                        case "rptProcedureNotes-Edit.rpt":
                            reportFileId = "9";
                            break;
                        case "rptProcedureNotes2-Edit.rpt":
                            reportFileId = "10";
                            break;
                        case "rptPatientDetail4.rpt":
                            reportFileId = "11";
                            break;

                    }
                    // Gives a name like history folder + "\ReportLog" + patient id + "_" +
                    // timestamp + "-" + id + ".pdf"; the "y" part is the year without century,
                    // month and day are unpadded, and the time fields are two digits, so two saves
                    // within the same second would get the same name.
                    string pdfFileName = hisReportPath + hisReportFile + pat_id.ToString() + "_" + System.DateTime.Now.ToString("y-M-d-HH-mm-ss") + "-" + reportFileId + ".pdf";
                    try
                    {
                        CrRepDoc.ExportToDisk(ExportFormatType.PortableDocFormat, pdfFileName);
                        MessageBox.Show("Save PDF report to History log DONE!");
                        // Set only after the export returns, so a failed export can be retried.
                        alreadySaved = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + "\r\n" + "ไม่สามารถ Export To Pdf ได้" + " " + "เนื่องจาก update windows KB3102429\r\n" + "กรุณา uninstall update นี้ออกไปเพื่อแก้ปัญหา");
                    }
                }
            }
            else
            {
                MessageBox.Show("ไม่อนุญาติให้เก็บ PDF report นี้\r\nThis report is not allowed to be recorded in History Log");
            }
        }
        #endregion

    }
}
