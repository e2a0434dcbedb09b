/*
 * Shows a Crystal Reports document in a dialog beside a panel of colposcopy entry fields, and lets
 * the user export it. A caller picks a showReport overload, which stores the patient id and
 * report, binds any data and blocks in ShowDialog until the form closes. While the form is open,
 * the update button copies the panel into a one-row ManualEntry table and rebinds the report. The
 * menu items export the report either to a PDF in the history log folder or as DICOM sent to PACS.
 * Each kind of export succeeds at most once per form instance, guarded by its own flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System.IO;

namespace Colposcopy
{
    public class ReportFormInteractive : ReportFormBase
    {
        private CrystalDecisions.Windows.Forms.CrystalReportViewer crystalReportViewer1;
        private System.ComponentModel.Container components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem savePDFtoHistoryLogToolStripMenuItem;
        private ToolStripMenuItem sendPDFtoPACSToolStripMenuItem;

        /// <summary>
        /// The report last passed to showReport; the update, history and PACS handlers all work on
        /// it, so they rely on a showReport call having happened first.
        /// </summary>
        private ReportDocument CrRepDoc;

        /// <summary>
        /// Patient id from showReport; it names the history PDF and fills PatientLogDetail_id in
        /// the manual entry row.
        /// </summary>
        private int pat_id;
        private string hisReportPath;
        /// <summary>
        /// Appended to hisReportPath with no separator added, so its leading backslash supplies
        /// one: a path of D:\Log and patient 42 gives
        /// D:\Log\ReportLog42_&lt;stamp&gt;-&lt;type&gt;.pdf.
        /// </summary>
        private const string hisReportFile = "\\ReportLog";
        /// <summary>
        /// Set after a successful history export, after which clicks only show a notice; it lives
        /// per form instance, so a new form can save the same report again.
        /// </summary>
        private bool alreadySaved = false;
        private bool alreadySendPacs = false;
        /// <summary>
        /// Set from the constructor argument and applied in crystalReportViewer1_Load to decide
        /// whether the PACS menu item exists for the user.
        /// </summary>
        private bool bDcmEnable;
        /// <summary>
        /// Folder for the temporary PDF and its DICOM file; it is not created here, so if it is
        /// absent the export throws and the PACS handler's catch shows the message.
        /// </summary>
        private string dicomFolder = Application.StartupPath + @"\dicom";
        /// <summary>
        /// The form opens maximized, but every showReport overload that sets a start position sets
        /// CenterParent before ShowDialog.
        /// </summary>
        public ReportFormInteractive(string hisrotyLogPath, bool dcmEnable)
        {
            InitializeComponent();
            bDcmEnable = dcmEnable;
            hisReportPath = hisrotyLogPath;
            crystalReportViewer1.Load += crystalReportViewer1_Load;
            this.Resize += new System.EventHandler(this.ReportForm_Resize);
            this.WindowState = FormWindowState.Maximized;
        }

        /// <summary>
        /// Runs when the viewer loads, after the constructor has stored bDcmEnable.
        /// </summary>
        private void crystalReportViewer1_Load(object sender, EventArgs e)
        {
            // With DICOM disabled the PACS item is both disabled and hidden, so its click handler
            // cannot be reached from the menu.
            sendPDFtoPACSToolStripMenuItem.Enabled = bDcmEnable;
            sendPDFtoPACSToolStripMenuItem.Visible = bDcmEnable;
        }

        /// <summary>
        /// Releases the components container when disposing, then lets the base form release its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing);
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
            splitContainer1 = new SplitContainer();
            label11 = new Label();
            label7 = new Label();
            label3 = new Label();
            label2 = new Label();
            this.cbComplication = new System.Windows.Forms.ComboBox();
            this.cbEndocer = new System.Windows.Forms.ComboBox();
            this.cbAcetiwhite = new System.Windows.Forms.ComboBox();
            this.cAbnormalFind = new System.Windows.Forms.CheckBox();
            this.bSave = new System.Windows.Forms.Button();
            this.cMinimal = new System.Windows.Forms.CheckBox();
            this.cOthers = new System.Windows.Forms.CheckBox();
            this.cLeukopakia = new System.Windows.Forms.CheckBox();
            this.cMicro = new System.Windows.Forms.CheckBox();
            this.cAtypical = new System.Windows.Forms.CheckBox();
            this.cPunctation = new System.Windows.Forms.CheckBox();
            this.cMosaic = new System.Windows.Forms.CheckBox();
            this.cAbnormal = new System.Windows.Forms.CheckBox();
            this.cNormal = new System.Windows.Forms.CheckBox();
            this.cUnsatisfactory = new System.Windows.Forms.CheckBox();
            this.cSatisfactory = new System.Windows.Forms.CheckBox();
            this.tOthers = new System.Windows.Forms.TextBox();
            this.tEstimate = new System.Windows.Forms.TextBox();
            this.tBiopsy = new System.Windows.Forms.TextBox();
            this.tPlan = new System.Windows.Forms.TextBox();
            this.tComplicaDetail = new System.Windows.Forms.TextBox();
            this.tColpo = new System.Windows.Forms.TextBox();
            this.tOutside = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.tSize = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tIndication = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(splitContainer1)).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // crystalReportViewer1
            // 
            this.crystalReportViewer1.ActiveViewIndex = -1;
            this.crystalReportViewer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.crystalReportViewer1.Cursor = System.Windows.Forms.Cursors.Default;
            this.crystalReportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.crystalReportViewer1.EnableDrillDown = false;
            this.crystalReportViewer1.Location = new System.Drawing.Point(0, 0);
            this.crystalReportViewer1.Name = "crystalReportViewer1";
            this.crystalReportViewer1.SelectionFormula = "";
            this.crystalReportViewer1.ShowCloseButton = false;
            this.crystalReportViewer1.ShowCopyButton = false;
            this.crystalReportViewer1.ShowGroupTreeButton = false;
            this.crystalReportViewer1.ShowLogo = false;
            this.crystalReportViewer1.ShowParameterPanelButton = false;
            this.crystalReportViewer1.ShowRefreshButton = false;
            this.crystalReportViewer1.ShowTextSearchButton = false;
            this.crystalReportViewer1.Size = new System.Drawing.Size(348, 499);
            this.crystalReportViewer1.TabIndex = 0;
            this.crystalReportViewer1.ToolPanelView = CrystalDecisions.Windows.Forms.ToolPanelViewType.None;
            this.crystalReportViewer1.ViewTimeSelectionFormula = "";
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.savePDFtoHistoryLogToolStripMenuItem,this.sendPDFtoPACSToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1002, 30);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // savePDFtoHistoryLogToolStripMenuItem
            // 
            this.savePDFtoHistoryLogToolStripMenuItem.Name = "savePDFtoHistoryLogToolStripMenuItem";
            this.savePDFtoHistoryLogToolStripMenuItem.Size = new System.Drawing.Size(178, 26);
            this.savePDFtoHistoryLogToolStripMenuItem.Text = "Save PDF to HistoryLog";
            this.savePDFtoHistoryLogToolStripMenuItem.Click += new System.EventHandler(this.savePDFtoHistoryLogToolStripMenuItem_Click);
            // 
            // sendPDFtoPACSToolStripMenuItem
            // 
            this.sendPDFtoPACSToolStripMenuItem.Name = "sendPDFtoPACSToolStripMenuItem";
            this.sendPDFtoPACSToolStripMenuItem.Size = new System.Drawing.Size(142, 26);
            this.sendPDFtoPACSToolStripMenuItem.Text = "Send PDF to PACS";
            this.sendPDFtoPACSToolStripMenuItem.Click += new System.EventHandler(this.sendPDFtoPACSToolStripMenuItem_Click);

            // splitContainer1
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.FixedPanel = FixedPanel.Panel1;
            splitContainer1.Location = new Point(0, 30);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Panel1.Controls.Add(label11);
            splitContainer1.Panel1.Controls.Add(label7);
            splitContainer1.Panel1.Controls.Add(label3);
            splitContainer1.Panel1.Controls.Add(label2);
            this.splitContainer1.Panel1.Controls.Add(this.cbComplication);
            this.splitContainer1.Panel1.Controls.Add(this.cbEndocer);
            this.splitContainer1.Panel1.Controls.Add(this.cbAcetiwhite);
            this.splitContainer1.Panel1.Controls.Add(this.cAbnormalFind);
            this.splitContainer1.Panel1.Controls.Add(this.bSave);
            this.splitContainer1.Panel1.Controls.Add(this.cMinimal);
            this.splitContainer1.Panel1.Controls.Add(this.cOthers);
            this.splitContainer1.Panel1.Controls.Add(this.cLeukopakia);
            this.splitContainer1.Panel1.Controls.Add(this.cMicro);
            this.splitContainer1.Panel1.Controls.Add(this.cAtypical);
            this.splitContainer1.Panel1.Controls.Add(this.cPunctation);
            this.splitContainer1.Panel1.Controls.Add(this.cMosaic);
            this.splitContainer1.Panel1.Controls.Add(this.cAbnormal);
            this.splitContainer1.Panel1.Controls.Add(this.cNormal);
            this.splitContainer1.Panel1.Controls.Add(this.cUnsatisfactory);
            this.splitContainer1.Panel1.Controls.Add(this.cSatisfactory);
            this.splitContainer1.Panel1.Controls.Add(this.tOthers);
            this.splitContainer1.Panel1.Controls.Add(this.tEstimate);
            this.splitContainer1.Panel1.Controls.Add(this.tBiopsy);
            this.splitContainer1.Panel1.Controls.Add(this.tPlan);
            this.splitContainer1.Panel1.Controls.Add(this.tComplicaDetail);
            this.splitContainer1.Panel1.Controls.Add(this.tColpo);
            this.splitContainer1.Panel1.Controls.Add(this.tOutside);
            this.splitContainer1.Panel1.Controls.Add(this.label12);
            this.splitContainer1.Panel1.Controls.Add(this.label10);
            this.splitContainer1.Panel1.Controls.Add(this.label9);
            this.splitContainer1.Panel1.Controls.Add(this.label6);
            this.splitContainer1.Panel1.Controls.Add(this.label13);
            this.splitContainer1.Panel1.Controls.Add(this.label8);
            this.splitContainer1.Panel1.Controls.Add(this.tSize);
            this.splitContainer1.Panel1.Controls.Add(this.label5);
            this.splitContainer1.Panel1.Controls.Add(this.tIndication);
            this.splitContainer1.Panel1.Controls.Add(this.label4);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            splitContainer1.Panel1MinSize = 650;
            splitContainer1.Panel2.Controls.Add(crystalReportViewer1);
            splitContainer1.Size = new Size(1002, 499);
            splitContainer1.SplitterDistance = 650;
            splitContainer1.TabIndex = 2;


            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new Point(368, 356);
            label11.Name = "label11";
            label11.Size = new Size(26, 17);
            label11.TabIndex = 8;
            label11.Text = "ml,";

            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(398, 235);
            label7.Name = "label7";
            label7.Size = new Size(153, 17);
            label7.TabIndex = 7;
            label7.Text = "Endocervical curettage";

            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(150, 96);
            label3.Name = "label3";
            label3.Size = new Size(76, 17);
            label3.TabIndex = 7;
            label3.Text = "Acetowhite";

            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(10, 58);
            label2.Name = "label2";
            label2.Size = new Size(65, 17);
            label2.TabIndex = 7;
            label2.Text = "Findings:";

            // 
            // cbComplication
            // 
            this.cbComplication.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbComplication.FormattingEnabled = true;
            this.cbComplication.Items.AddRange(new object[] {
            "",
            "No",
            "Yes"});
            this.cbComplication.Location = new System.Drawing.Point(102, 381);
            this.cbComplication.Name = "cbComplication";
            this.cbComplication.Size = new System.Drawing.Size(107, 24);
            this.cbComplication.TabIndex = 23;
            // 
            // cbEndocer
            // 
            this.cbEndocer.AutoCompleteCustomSource.AddRange(new string[] {
            "",
            "Slow",
            "Rapid"});
            this.cbEndocer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEndocer.FormattingEnabled = true;
            this.cbEndocer.Items.AddRange(new object[] {
            "",
            "Yes",
            "No"});
            this.cbEndocer.Location = new System.Drawing.Point(556, 235);
            this.cbEndocer.Name = "cbEndocer";
            this.cbEndocer.Size = new System.Drawing.Size(87, 24);
            this.cbEndocer.TabIndex = 18;
            // 
            // cbAcetiwhite
            // 
            this.cbAcetiwhite.AutoCompleteCustomSource.AddRange(new string[] {
            "",
            "Slow",
            "Rapid"});
            this.cbAcetiwhite.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAcetiwhite.FormattingEnabled = true;
            this.cbAcetiwhite.Items.AddRange(new object[] {
            "",
            "Slow",
            "Rapid"});
            this.cbAcetiwhite.Location = new System.Drawing.Point(232, 94);
            this.cbAcetiwhite.Name = "cbAcetiwhite";
            this.cbAcetiwhite.Size = new System.Drawing.Size(87, 24);
            this.cbAcetiwhite.TabIndex = 7;
            // 
            // cAbnormalFind
            // 
            this.cAbnormalFind.AutoSize = true;
            this.cAbnormalFind.Location = new System.Drawing.Point(12, 92);
            this.cAbnormalFind.Name = "cAbnormalFind";
            this.cAbnormalFind.Size = new System.Drawing.Size(121, 21);
            this.cAbnormalFind.TabIndex = 6;
            this.cAbnormalFind.Text = "Abnormal Find";
            this.cAbnormalFind.UseVisualStyleBackColor = true;
            // 
            // bSave
            // 
            this.bSave.Location = new System.Drawing.Point(180, 428);
            this.bSave.Name = "bSave";
            this.bSave.Size = new System.Drawing.Size(256, 34);
            this.bSave.TabIndex = 25;
            this.bSave.Text = "Update To Preview Report";
            this.bSave.UseVisualStyleBackColor = true;
            this.bSave.Click += new System.EventHandler(this.bSave_Click);
            // 
            // cMinimal
            // 
            this.cMinimal.AutoSize = true;
            this.cMinimal.Location = new System.Drawing.Point(400, 355);
            this.cMinimal.Name = "cMinimal";
            this.cMinimal.Size = new System.Drawing.Size(151, 21);
            this.cMinimal.TabIndex = 22;
            this.cMinimal.Text = "Minimal Blood Loss";
            this.cMinimal.UseVisualStyleBackColor = true;
            // 
            // cOthers
            // 
            this.cOthers.AutoSize = true;
            this.cOthers.Location = new System.Drawing.Point(265, 133);
            this.cOthers.Name = "cOthers";
            this.cOthers.Size = new System.Drawing.Size(121, 21);
            this.cOthers.TabIndex = 13;
            this.cOthers.Text = "Others specify";
            this.cOthers.UseVisualStyleBackColor = true;
            // 
            // cLeukopakia
            // 
            this.cLeukopakia.AutoSize = true;
            this.cLeukopakia.Location = new System.Drawing.Point(153, 133);
            this.cLeukopakia.Name = "cLeukopakia";
            this.cLeukopakia.Size = new System.Drawing.Size(106, 21);
            this.cLeukopakia.TabIndex = 12;
            this.cLeukopakia.Text = "Leukoplakia";
            this.cLeukopakia.UseVisualStyleBackColor = true;
            // 
            // cMicro
            // 
            this.cMicro.AutoSize = true;
            this.cMicro.Location = new System.Drawing.Point(26, 133);
            this.cMicro.Name = "cMicro";
            this.cMicro.Size = new System.Drawing.Size(121, 21);
            this.cMicro.TabIndex = 11;
            this.cMicro.Text = "Micro papiliary";
            this.cMicro.UseVisualStyleBackColor = true;
            // 
            // cAtypical
            // 
            this.cAtypical.AutoSize = true;
            this.cAtypical.Location = new System.Drawing.Point(510, 95);
            this.cAtypical.Name = "cAtypical";
            this.cAtypical.Size = new System.Drawing.Size(130, 21);
            this.cAtypical.TabIndex = 10;
            this.cAtypical.Text = "Atypical vessels";
            this.cAtypical.UseVisualStyleBackColor = true;
            // 
            // cPunctation
            // 
            this.cPunctation.AutoSize = true;
            this.cPunctation.Location = new System.Drawing.Point(413, 96);
            this.cPunctation.Name = "cPunctation";
            this.cPunctation.Size = new System.Drawing.Size(97, 21);
            this.cPunctation.TabIndex = 9;
            this.cPunctation.Text = "Punctation";
            this.cPunctation.UseVisualStyleBackColor = true;
            // 
            // cMosaic
            // 
            this.cMosaic.AutoSize = true;
            this.cMosaic.Location = new System.Drawing.Point(335, 95);
            this.cMosaic.Name = "cMosaic";
            this.cMosaic.Size = new System.Drawing.Size(74, 21);
            this.cMosaic.TabIndex = 8;
            this.cMosaic.Text = "Mosaic";
            this.cMosaic.UseVisualStyleBackColor = true;
            // 
            // cAbnormal
            // 
            this.cAbnormal.AutoSize = true;
            this.cAbnormal.Location = new System.Drawing.Point(383, 58);
            this.cAbnormal.Name = "cAbnormal";
            this.cAbnormal.Size = new System.Drawing.Size(90, 21);
            this.cAbnormal.TabIndex = 5;
            this.cAbnormal.Text = "Abnormal";
            this.cAbnormal.UseVisualStyleBackColor = true;
            // 
            // cNormal
            // 
            this.cNormal.AutoSize = true;
            this.cNormal.Location = new System.Drawing.Point(306, 58);
            this.cNormal.Name = "cNormal";
            this.cNormal.Size = new System.Drawing.Size(75, 21);
            this.cNormal.TabIndex = 4;
            this.cNormal.Text = "Normal";
            this.cNormal.UseVisualStyleBackColor = true;
            // 
            // cUnsatisfactory
            // 
            this.cUnsatisfactory.AutoSize = true;
            this.cUnsatisfactory.Location = new System.Drawing.Point(184, 58);
            this.cUnsatisfactory.Name = "cUnsatisfactory";
            this.cUnsatisfactory.Size = new System.Drawing.Size(120, 21);
            this.cUnsatisfactory.TabIndex = 3;
            this.cUnsatisfactory.Text = "Unsatisfactory";
            this.cUnsatisfactory.UseVisualStyleBackColor = true;
            // 
            // cSatisfactory
            // 
            this.cSatisfactory.AutoSize = true;
            this.cSatisfactory.Location = new System.Drawing.Point(81, 58);
            this.cSatisfactory.Name = "cSatisfactory";
            this.cSatisfactory.Size = new System.Drawing.Size(104, 21);
            this.cSatisfactory.TabIndex = 2;
            this.cSatisfactory.Text = "Satisfactory";
            this.cSatisfactory.UseVisualStyleBackColor = true;
            // 
            // tOthers
            // 
            this.tOthers.Location = new System.Drawing.Point(385, 133);
            this.tOthers.Name = "tOthers";
            this.tOthers.Size = new System.Drawing.Size(262, 22);
            this.tOthers.TabIndex = 14;
            // 
            // tEstimate
            // 
            this.tEstimate.Location = new System.Drawing.Point(160, 353);
            this.tEstimate.Name = "tEstimate";
            this.tEstimate.Size = new System.Drawing.Size(203, 22);
            this.tEstimate.TabIndex = 21;
            // 
            // tBiopsy
            // 
            this.tBiopsy.Location = new System.Drawing.Point(96, 232);
            this.tBiopsy.Name = "tBiopsy";
            this.tBiopsy.Size = new System.Drawing.Size(298, 22);
            this.tBiopsy.TabIndex = 17;
            // 
            // tPlan
            // 
            this.tPlan.Location = new System.Drawing.Point(189, 293);
            this.tPlan.Multiline = true;
            this.tPlan.Name = "tPlan";
            this.tPlan.Size = new System.Drawing.Size(458, 56);
            this.tPlan.TabIndex = 20;
            // 
            // tComplicaDetail
            // 
            this.tComplicaDetail.Location = new System.Drawing.Point(274, 381);
            this.tComplicaDetail.Name = "tComplicaDetail";
            this.tComplicaDetail.Size = new System.Drawing.Size(373, 22);
            this.tComplicaDetail.TabIndex = 24;
            // 
            // tColpo
            // 
            this.tColpo.Location = new System.Drawing.Point(162, 265);
            this.tColpo.Name = "tColpo";
            this.tColpo.Size = new System.Drawing.Size(486, 22);
            this.tColpo.TabIndex = 19;
            // 
            // tOutside
            // 
            this.tOutside.Location = new System.Drawing.Point(117, 204);
            this.tOutside.Name = "tOutside";
            this.tOutside.Size = new System.Drawing.Size(531, 22);
            this.tOutside.TabIndex = 16;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(10, 385);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(88, 17);
            this.label12.TabIndex = 0;
            this.label12.Text = "Complication";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(10, 358);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(144, 17);
            this.label10.TabIndex = 0;
            this.label10.Text = "Estimated Blood Loss";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(10, 296);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(173, 17);
            this.label9.TabIndex = 0;
            this.label9.Text = "Plan and recommendation";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(10, 235);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(80, 17);
            this.label6.TabIndex = 0;
            this.label6.Text = "Biopsy site:";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(216, 384);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(51, 17);
            this.label13.TabIndex = 0;
            this.label13.Text = "Details";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(10, 268);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(146, 17);
            this.label8.TabIndex = 0;
            this.label8.Text = "Colpocopy impression";
            // 
            // tSize
            // 
            this.tSize.Location = new System.Drawing.Point(180, 176);
            this.tSize.Name = "tSize";
            this.tSize.Size = new System.Drawing.Size(467, 22);
            this.tSize.TabIndex = 15;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(10, 207);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(101, 17);
            this.label5.TabIndex = 0;
            this.label5.Text = "Outside Tzone";
            // 
            // tIndication
            // 
            this.tIndication.Location = new System.Drawing.Point(75, 22);
            this.tIndication.Name = "tIndication";
            this.tIndication.Size = new System.Drawing.Size(572, 22);
            this.tIndication.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(10, 179);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(168, 17);
            this.label4.TabIndex = 0;
            this.label4.Text = "Size and site of abnormal";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "Indication:";

            // 
            // ReportForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(1002, 529);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            this.Name = "ReportFormInteractive";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "ReportForm";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel1.PerformLayout();
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(splitContainer1)).EndInit();
            splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void ReportForm_Resize(object sender, System.EventArgs e)
        {
            // Resize the CrystalReportViewer to fill the form.
            crystalReportViewer1.Bounds = this.ClientRectangle;
        }

        /// <summary>
        /// This is the only overload that takes manual-entry data; it stores the table and flag
        /// that bSave_Click needs. The other overloads do not set them, so on a fresh form the
        /// update button does nothing for them.
        /// </summary>
        public override void showReport(ReportDocument repdoc, int patient_id, IWin32Window owner, bool enableManualEntry, DataTable manualEntry)
        {
            pat_id = patient_id;
            CrRepDoc = repdoc;
            crystalReportViewer1.ReportSource = repdoc;
            dtManualEntry = manualEntry;
            bEnableManaulEntry = enableManualEntry;
            this.Cursor = Cursors.Default;
            // ShowDialog blocks until the user closes the form; errors raised while showing reach
            // this catch and are displayed instead of thrown.
            try
            {
                this.StartPosition = FormStartPosition.CenterParent;
                this.ShowDialog(owner);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Loads the .rpt file named by rptname into repdoc and binds the whole DataSet; Load and
        /// SetDataSource run before the try, so their exceptions go to the caller.
        /// </summary>
        public override void showReport(ReportDocument repdoc, CrystalDecisions.Shared.ParameterFields pfs, string rptname, DataSet dsSource, int patient_id, IWin32Window owner)
        {
            pat_id = patient_id;
            CrRepDoc = repdoc;
            crystalReportViewer1.ParameterFieldInfo = pfs;
            repdoc.Load(rptname);
            repdoc.SetDataSource(dsSource);
            crystalReportViewer1.ReportSource = repdoc;
            this.Cursor = Cursors.Default;
            try
            {
                this.StartPosition = FormStartPosition.CenterParent;
                this.ShowDialog(owner);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Binds tables by position: the first DataTable in dsSource feeds report table 0, the
        /// second feeds table 1, and so on. A DataSet with more tables than the report throws
        /// before the dialog opens, and with fewer, the remaining report tables are not bound here.
        /// </summary>
        public override void showReport(ReportDocument repdoc, string rptname, DataSet dsSource, int patient_id, IWin32Window owner)
        {
            pat_id = patient_id;
            CrRepDoc = repdoc;

            repdoc.Load(rptname);
            int iTb = 0;
            foreach (DataTable dt in dsSource.Tables)
            {
                repdoc.Database.Tables[iTb].SetDataSource(dt);
                iTb++;
            }
            crystalReportViewer1.ReportSource = repdoc;
            this.Cursor = Cursors.Default;
            try
            {
                this.StartPosition = FormStartPosition.CenterParent;
                this.ShowDialog(owner);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Shows repdoc as given, with no loading or binding; unlike the overloads above it leaves
        /// the cursor unchanged.
        /// </summary>
        public override void showReport(ReportDocument repdoc, IWin32Window owner, int patient_id)
        {
            pat_id = patient_id;
            CrRepDoc = repdoc;
            crystalReportViewer1.ReportSource = repdoc;
            try
            {
                this.StartPosition = FormStartPosition.CenterParent;
                this.ShowDialog(owner);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public override void showReport(ReportDocument repdoc, string summary, string region_node, string Dt, int patient_id, IWin32Window owner)
        {
            pat_id = patient_id;
            CrRepDoc = repdoc;
            crystalReportViewer1.ReportSource = repdoc;
            try
            {
                this.StartPosition = FormStartPosition.CenterParent;
                this.ShowDialog(owner);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void savePDFtoHistoryLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The flag is checked before any prompt, so an already saved report never reaches the
            // confirmation dialog.
            if (!alreadySaved)
            {
                saveReportAsPDF();
            }
            else
            {
                MessageBox.Show("ท่านได้ทำการบันทึกเก็บ PDF Report นี้ไปแล้ว!\r\nThis PDF Report had been saved!\r\n\r\nสามารถตรวจสอบได้ที่ เมนู View History Log Report");
            }
        }
        private void sendPDFtoPACSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The confirmation comes before the alreadySendPacs check, so after a successful send
            // the user confirms first and only then sees the already-sent notice.
            DialogResult dResult = MessageBox.Show("ท่านต้องการส่ง PDF Report นี้ไปเก็บยัง PACS?", "WARNING", MessageBoxButtons.YesNo);
            if (dResult == DialogResult.No)
            {
                return;
            }

            // A fixed file name, so each attempt overwrites the previous PDF; SendToPacs reads the
            // DICOM file at this same path with .dcm appended.
            string filePdfPath = dicomFolder + @"\file2pacs.pdf";

            if (!alreadySendPacs)
            {
                try
                {
                    CrRepDoc.ExportToDisk(ExportFormatType.PortableDocFormat, filePdfPath);
                    // CreateDcmFromPdf and SendToPacs signal failure by returning false, and the
                    // handler then returns with no log line here and the flag unset. The patient
                    // and PACS values passed in are inherited members, used here unqualified.
                    if (!ClassDcmPacs.CreateDcmFromPdf(filePdfPath, InstanceNum, AccessNum, SeriesDateTime, Modality, PatientName, HN, PatientBirthDate, AgeVisit, Physician, InstitutionName, StationName, StudyInstanceUID, StudyDate, SeriesInstanceUID)) return;
                    AppendLog(" [" + HN + "] [Create PDF encapsolate DICOM File (" + filePdfPath + ".dcm success]", LogFilePath);
                    if (!ClassDcmPacs.SendToPacs(filePdfPath + ".dcm", LocalAe, TargetAe, PacsHost, PacsPort, LogFilePath, HN)) return;
                    AppendLog(" [" + HN + "] [Send PDF encapsolate DICOM File (" + filePdfPath + ".dcm to PACS]", LogFilePath);
                    // The flag is set only when the export, the wrap and the send all succeeded, so a
                    // failed attempt can be retried.
                    alreadySendPacs = true;
                }
                catch(Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    AppendLog(" [" + HN + "] [PDF encapsolate got error" + ex.Message + "]", LogFilePath);
                }  
            }
            else
            {
                MessageBox.Show("ท่านได้ทำการส่ง PDF Report นี้ไปเก็บไว้ที่ PACS server แล้ว!\r\nThis PDF Report had been sent to PACS server!");
            }
        }

        /// <summary>
        /// Opens the file, appends one line prefixed with the current local time, and closes it on
        /// each call; File.AppendText creates the file if it is absent.
        /// </summary>
        private void AppendLog(string logMessage, string filePath)
        {
            using (StreamWriter w = File.AppendText(filePath))
            {
                w.WriteLine(DateTime.Now.ToString() + ":" + logMessage);
            }
        }
        private void saveReportAsPDF()
        {
            String rptname = System.IO.Path.GetFileName(CrRepDoc.FileName.Substring(CrRepDoc.FileName.IndexOf("://", 0) + 3));

            // Only these eleven names may be saved, compared exactly and case-sensitively; the
            // non-short-circuit | evaluates every comparison but gives the same result as ||.
            if (rptname == "rptPatientDetail.rpt"
                | rptname == "rptPatientDetail2.rpt"
                | rptname == "rptPatientDetail3.rpt"
                | rptname == "rptOneImage.rpt"
                | rptname == "rptSeriesImage.rpt"
                | rptname == "rptSeriesImageOnly.rpt"
                | rptname == "rptProcedureNotes.rpt"
                | rptname == "rptPatientDetail4.rpt"
                | rptname == "rptProcedureNotes2.rpt"
                | rptname == "rptProcedureNotes-Edit.rpt"
                | rptname == "rptProcedureNotes2-Edit.rpt"
                )
            {
                if (MessageBox.Show("กรุณายืนยันเพื่อ บันทึกรายงานนี้เก็บในประวัติคนไข้?\n\rPlease confirm to save PDF file to history log!", "WARNING!", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // CreateDirectory builds every missing level of the path, so the history
                    // folder is made on the first save.
                    if (!System.IO.Directory.Exists(hisReportPath))
                    {
                        System.IO.Directory.CreateDirectory(hisReportPath);
                    }
                    string rptType = "";

                    // Maps each allowed name to the type number appended to the file name. The
                    // numbers follow this switch, not the order of the check above:
                    // rptSeriesImageOnly.rpt is 7 and rptPatientDetail4.rpt is 11. Every allowed
                    // name has a case, so rptType is never left empty here.
                    switch (rptname)
                    {
                        case "rptPatientDetail.rpt":
                            rptType = "1";
                            break;
                        case "rptPatientDetail2.rpt":
                            rptType = "2";
                            break;
                        case "rptPatientDetail3.rpt":
                            rptType = "3";
                            break;
                        case "rptOneImage.rpt":
                            rptType = "4";
                            break;
                        case "rptSeriesImage.rpt":
                            rptType = "5";
                            break;
                        case "rptProcedureNotes.rpt":
                            rptType = "6";
                            break;
                        case "rptSeriesImageOnly.rpt":
                            rptType = "7";
                            break;
                        case "rptProcedureNotes2.rpt":
                            rptType = "8";
                            break;
                        case "rptProcedureNotes-Edit.rpt":
                            rptType = "9";
                            break;
                        case "rptProcedureNotes2-Edit.rpt":
                            rptType = "10";
                            break;
                        case "rptPatientDetail4.rpt":
                            rptType = "11";
                            break;
                    }
                    // The y-M-d-HH-mm-ss stamp writes the year without century and the month and
                    // day without leading zeros, then a 24-hour time with two-digit fields.
                    String pathPDF = hisReportPath + hisReportFile + pat_id.ToString() + "_" + DateTime.Now.ToString("y-M-d-HH-mm-ss") + "-" + rptType + ".pdf";

                    try
                    {
                        CrRepDoc.ExportToDisk(ExportFormatType.PortableDocFormat, pathPDF);
                        MessageBox.Show("Save PDF report to History log DONE!");
                        // Set only after ExportToDisk returns, so a failed export leaves the menu
                        // item able to try again.
                        alreadySaved = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + "\r\nไม่สามารถ Export To Pdf ได้ เนื่องจาก update windows KB3102429\r\nกรุณา uninstall update นี้ออกไปเพื่อแก้ปัญหา");
                    }
                }
            }

            else
            {
                MessageBox.Show("ไม่อนุญาติให้เก็บ PDF report นี้\r\nThis report is not allowed to be recorded in History Log");
            }
        }

        private void bSave_Click(object sender, EventArgs e)
        {
            // Only the first showReport overload can turn this on; otherwise the click has no
            // effect.
            if (bEnableManaulEntry)
            {
                // Clearing first keeps the table at exactly one row holding the current panel
                // values. Each column name used below must exist in the table, or the indexer
                // throws.
                dtManualEntry.Rows.Clear();
                DataRow dr = dtManualEntry.NewRow();

                dr["PatientLogDetail_id"] = pat_id;
                dr["Indicator"] = tIndication.Text;
                dr["Satisfactory"] = cSatisfactory.Checked;
                dr["Unsatisfactory"] = cUnsatisfactory.Checked;
                dr["Normal"] = cNormal.Checked;
                dr["AbNormal"] = cAbnormal.Checked;
                dr["AbnormalFind"] = cAbnormalFind.Checked;
                // SelectedItem is the chosen string, or null when nothing has been picked yet,
                // which is stored as an empty string, like the first blank item.
                dr["Acetowhite"] = cbAcetiwhite.SelectedItem ?? "";
                dr["Mosaic"] = cMosaic.Checked;
                dr["Punctation"] = cPunctation.Checked;
                dr["Atypical"] = cAtypical.Checked;
                dr["Micro"] = cMicro.Checked;
                dr["Leukoplakia"] = cLeukopakia.Checked;
                dr["Others"] = cOthers.Checked;
                dr["OthersText"] = tOthers.Text;
                dr["SizeAbnormal"] = tSize.Text;
                dr["OutsideTzone"] = tOutside.Text;
                dr["Biopsy"] = tBiopsy.Text;
                dr["Endocervical"] = cbEndocer.SelectedItem ?? "";
                dr["Colpoimpress"] = tColpo.Text;
                dr["PlanRecommend"] = tPlan.Text;
                dr["EstimateBlood"] = tEstimate.Text;
                dr["MinimalBlood"] = cMinimal.Checked;
                dr["Complication"] = cbComplication.SelectedItem ?? "";
                dr["ComplicationDetail"] = tComplicaDetail.Text;
                dtManualEntry.Rows.Add(dr);
                // The report must contain a table named ManualEntry; rebinding it and refreshing
                // the viewer redraws the preview with the new values, and nothing is written to
                // disk here.
                CrRepDoc.Database.Tables["ManualEntry"].SetDataSource(dtManualEntry);

                crystalReportViewer1.ReportSource = CrRepDoc;
                crystalReportViewer1.Refresh();
            }
        }

        private Label label11;
        private Label label7;
        private Label label3;
        private Label label2;
        private ComboBox cbComplication;
        private ComboBox cbEndocer;
        private ComboBox cbAcetiwhite;
        private CheckBox cAbnormalFind;
        private Button bSave;
        private CheckBox cMinimal;
        private CheckBox cOthers;
        private CheckBox cLeukopakia;
        private CheckBox cMicro;
        private CheckBox cAtypical;
        private CheckBox cPunctation;
        private CheckBox cMosaic;
        private CheckBox cAbnormal;
        private CheckBox cNormal;
        private CheckBox cUnsatisfactory;
        private CheckBox cSatisfactory;
        private TextBox tOthers;
        private TextBox tEstimate;
        private TextBox tBiopsy;
        private TextBox tPlan;
        private TextBox tComplicaDetail;
        private TextBox tColpo;
        private TextBox tOutside;
        private Label label12;
        private Label label10;
        private Label label9;
        private Label label6;
        private Label label13;
        private Label label8;
        private TextBox tSize;
        private Label label5;
        private TextBox tIndication;
        private Label label4;
        private Label label1;
        /// <summary>
        /// The caller's table from the first showReport overload; bSave_Click replaces its rows in
        /// place, so the caller holds the edited row after the dialog closes.
        /// </summary>
        private DataTable dtManualEntry;
        private bool bEnableManaulEntry;
        private SplitContainer splitContainer1;
    }
}
