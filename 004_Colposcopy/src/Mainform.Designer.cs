namespace Colposcopy
{
    partial class Mainform
    {
        #region Windows Form Designer generated code
        /// <summary>
        /// Creates the controls that Mainform.cs declares. The logo and the wait picture are blank
        /// placeholders: the art is not in the code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.mainMenu1 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuRegPhysician = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.menuProfile = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuFixSplitPanel = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFixCaptureFrame = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHideMwl = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuSQL = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStation = new System.Windows.Forms.ToolStripMenuItem();
            this.menuVideo = new System.Windows.Forms.ToolStripMenuItem();
            this.menuVideoDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFoot = new System.Windows.Forms.ToolStripMenuItem();
            this.setupMasterFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuPacs = new System.Windows.Forms.ToolStripMenuItem();
            this.menuMwl = new System.Windows.Forms.ToolStripMenuItem();
            this.setupLicenseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSaveConfigFile = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.upgradeSQLManuallyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fineTuneSQLSERVERToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tempDdTunerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sqlServerConfiguratorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.masterDbAutoTuneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.msDbAutoTuneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.migrationImageColumnToVariableBinMAXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addVariableBinaryMaxToImageTableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyImageToVariableBinaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recheckCompletionOfCopyImageProcessToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startUsingImageFromVariableBinaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dropImageColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rollbackUsingPictureFromImageOldTypeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.samplingViewOriginalVSCopyImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alterCharToVarcharInSQLTableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.viewLogFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewDcmLog = new System.Windows.Forms.ToolStripMenuItem();
            this.imagePerformaceLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.testDCMFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuReport = new System.Windows.Forms.ToolStripMenuItem();
            this.mColpoStatRpt = new System.Windows.Forms.ToolStripMenuItem();
            this.mnPatVisitRpt = new System.Windows.Forms.ToolStripMenuItem();
            this.mnRemindRpt = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.mnExcel = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.physicianLogInHistoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.menuLogout = new System.Windows.Forms.ToolStripMenuItem();
            this.logoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.splitContainer4 = new System.Windows.Forms.SplitContainer();
            this.splitContainer5 = new System.Windows.Forms.SplitContainer();
            this.splitContainer6 = new System.Windows.Forms.SplitContainer();
            this.splitContainer7 = new System.Windows.Forms.SplitContainer();
            this.label2 = new System.Windows.Forms.Label();
            this.tPhyName = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.tAssist = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tMachine = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tTotalAcc = new System.Windows.Forms.TextBox();
            this.bLogOut = new System.Windows.Forms.Button();
            this.bPatientAdd = new System.Windows.Forms.Button();
            this.bPatientEdit = new System.Windows.Forms.Button();
            this.bPatientDetail = new System.Windows.Forms.Button();
            this.bVisitReport = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPatientList = new System.Windows.Forms.TabPage();
            this.tabReminder = new System.Windows.Forms.TabPage();
            this.label3 = new System.Windows.Forms.Label();
            this.tSearchPatient = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.tSearchSurName = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.tSearchHn = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tSearchId = new System.Windows.Forms.TextBox();
            this.cbSearchPatList = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.tVisibleRow = new System.Windows.Forms.TextBox();
            this.lCount = new System.Windows.Forms.Label();
            this.dgPatientList = new System.Windows.Forms.DataGridView();
            this.label6 = new System.Windows.Forms.Label();
            this.tSearchReminder = new System.Windows.Forms.TextBox();
            this.cbEnableStatus = new System.Windows.Forms.CheckBox();
            this.cbSearchStatus = new System.Windows.Forms.ComboBox();
            this.bReminderUpdate = new System.Windows.Forms.Button();
            this.bRemindReport = new System.Windows.Forms.Button();
            this.dgReminderList = new System.Windows.Forms.DataGridView();
            this.contextMenuRemind = new System.Windows.Forms.ContextMenu();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label10 = new System.Windows.Forms.Label();
            this.StationNameEdit = new System.Windows.Forms.TextBox();
            this.cbAnyModality = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.dateExact = new System.Windows.Forms.DateTimePicker();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.label12 = new System.Windows.Forms.Label();
            this.dateStartDate = new System.Windows.Forms.DateTimePicker();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.label13 = new System.Windows.Forms.Label();
            this.dateEndDate = new System.Windows.Forms.DateTimePicker();
            this.QueryBtn = new System.Windows.Forms.Button();
            this.PicWait = new System.Windows.Forms.PictureBox();
            this.label7 = new System.Windows.Forms.Label();
            this.tMwlSearchHn = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.tTotalMwl = new System.Windows.Forms.TextBox();
            this.bNewPatientFromMwl = new System.Windows.Forms.Button();
            this.tPac = new System.Windows.Forms.TextBox();
            this.dgvWorklist = new System.Windows.Forms.DataGridView();
            this.tMWL = new System.Windows.Forms.TextBox();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PicWait)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgPatientList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgReminderList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvWorklist)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.splitContainer4.Panel1.SuspendLayout();
            this.splitContainer4.Panel2.SuspendLayout();
            this.splitContainer4.SuspendLayout();
            this.splitContainer5.Panel1.SuspendLayout();
            this.splitContainer5.Panel2.SuspendLayout();
            this.splitContainer5.SuspendLayout();
            this.splitContainer6.Panel1.SuspendLayout();
            this.splitContainer6.Panel2.SuspendLayout();
            this.splitContainer6.SuspendLayout();
            this.splitContainer7.Panel1.SuspendLayout();
            this.splitContainer7.Panel2.SuspendLayout();
            this.splitContainer7.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPatientList.SuspendLayout();
            this.tabReminder.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mainMenu1,
            this.logoutToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1264, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // mainMenu1
            // 
            this.mainMenu1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuRegPhysician,
            this.mnuEdit,
            this.menuProfile,
            this.toolStripSeparator1,
            this.menuFixSplitPanel,
            this.menuFixCaptureFrame,
            this.mnuHideMwl,
            this.toolStripSeparator2,
            this.menuSQL,
            this.menuStation,
            this.menuVideo,
            this.menuVideoDevice,
            this.menuFoot,
            this.setupMasterFilesToolStripMenuItem,
            this.menuPacs,
            this.menuMwl,
            this.setupLicenseToolStripMenuItem,
            this.menuSaveConfigFile,
            this.toolStripSeparator3,
            this.upgradeSQLManuallyToolStripMenuItem,
            this.fineTuneSQLSERVERToolStripMenuItem,
            this.migrationImageColumnToVariableBinMAXToolStripMenuItem,
            this.alterCharToVarcharInSQLTableToolStripMenuItem,
            this.toolStripSeparator4,
            this.viewLogFileToolStripMenuItem,
            this.mnuViewDcmLog,
            this.imagePerformaceLogToolStripMenuItem,
            this.testDCMFileToolStripMenuItem,
            this.toolStripSeparator5,
            this.mnuReport,
            this.toolStripSeparator7,
            this.physicianLogInHistoryToolStripMenuItem,
            this.toolStripSeparator8,
            this.menuLogout});
            this.mainMenu1.Name = "mainMenu1";
            this.mainMenu1.Text = "Main Menu";
            // 
            // menuRegPhysician
            // 
            this.menuRegPhysician.Name = "menuRegPhysician";
            this.menuRegPhysician.Text = "Register Physician";
            // 
            // mnuEdit
            // 
            this.mnuEdit.Name = "mnuEdit";
            this.mnuEdit.Text = "Edit";
            // 
            // menuProfile
            // 
            this.menuProfile.Name = "menuProfile";
            this.menuProfile.Text = "Profile";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // menuFixSplitPanel
            // 
            this.menuFixSplitPanel.Name = "menuFixSplitPanel";
            this.menuFixSplitPanel.Text = "Fix Split Panel";
            this.menuFixSplitPanel.Click += new System.EventHandler(this.menuFixSplitPanel_Click);
            // 
            // menuFixCaptureFrame
            // 
            this.menuFixCaptureFrame.Name = "menuFixCaptureFrame";
            this.menuFixCaptureFrame.Text = "Fix Capture Frame";
            this.menuFixCaptureFrame.Click += new System.EventHandler(this.menuFixCaptureFrame_Click);
            // 
            // mnuHideMwl
            // 
            this.mnuHideMwl.Name = "mnuHideMwl";
            this.mnuHideMwl.Text = "Hide MWL Pane";
            this.mnuHideMwl.Click += new System.EventHandler(this.mnuHideMwl_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // menuSQL
            // 
            this.menuSQL.Name = "menuSQL";
            this.menuSQL.Text = "SQL";
            this.menuSQL.Click += new System.EventHandler(this.menuSQL_Click);
            // 
            // menuStation
            // 
            this.menuStation.Name = "menuStation";
            this.menuStation.Text = "Station";
            // 
            // menuVideo
            // 
            this.menuVideo.Name = "menuVideo";
            this.menuVideo.Text = "Video";
            // 
            // menuVideoDevice
            // 
            this.menuVideoDevice.Name = "menuVideoDevice";
            this.menuVideoDevice.Text = "Video Device";
            // 
            // menuFoot
            // 
            this.menuFoot.Name = "menuFoot";
            this.menuFoot.Text = "Foot Switch";
            // 
            // setupMasterFilesToolStripMenuItem
            // 
            this.setupMasterFilesToolStripMenuItem.Name = "setupMasterFilesToolStripMenuItem";
            this.setupMasterFilesToolStripMenuItem.Text = "Setup Master Files";
            // 
            // menuPacs
            // 
            this.menuPacs.Name = "menuPacs";
            this.menuPacs.Text = "PACS";
            // 
            // menuMwl
            // 
            this.menuMwl.Name = "menuMwl";
            this.menuMwl.Text = "MWL";
            // 
            // setupLicenseToolStripMenuItem
            // 
            this.setupLicenseToolStripMenuItem.Name = "setupLicenseToolStripMenuItem";
            this.setupLicenseToolStripMenuItem.Text = "Setup License";
            // 
            // menuSaveConfigFile
            // 
            this.menuSaveConfigFile.Name = "menuSaveConfigFile";
            this.menuSaveConfigFile.Text = "Save Config File";
            this.menuSaveConfigFile.Click += new System.EventHandler(this.menuSaveConfigFile_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // upgradeSQLManuallyToolStripMenuItem
            // 
            this.upgradeSQLManuallyToolStripMenuItem.Name = "upgradeSQLManuallyToolStripMenuItem";
            this.upgradeSQLManuallyToolStripMenuItem.Text = "Upgrade SQL Manually";
            this.upgradeSQLManuallyToolStripMenuItem.Click += new System.EventHandler(this.upgradeSQLManuallyToolStripMenuItem_Click);
            // 
            // fineTuneSQLSERVERToolStripMenuItem
            // 
            this.fineTuneSQLSERVERToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tempDdTunerToolStripMenuItem,
            this.sqlServerConfiguratorToolStripMenuItem,
            this.masterDbAutoTuneToolStripMenuItem,
            this.msDbAutoTuneToolStripMenuItem});
            this.fineTuneSQLSERVERToolStripMenuItem.Name = "fineTuneSQLSERVERToolStripMenuItem";
            this.fineTuneSQLSERVERToolStripMenuItem.Text = "Fine Tune SQL SERVER";
            // 
            // tempDdTunerToolStripMenuItem
            // 
            this.tempDdTunerToolStripMenuItem.Name = "tempDdTunerToolStripMenuItem";
            this.tempDdTunerToolStripMenuItem.Text = "TempDB Tuner";
            this.tempDdTunerToolStripMenuItem.Click += new System.EventHandler(this.tempDdTunerToolStripMenuItem_Click);
            // 
            // sqlServerConfiguratorToolStripMenuItem
            // 
            this.sqlServerConfiguratorToolStripMenuItem.Name = "sqlServerConfiguratorToolStripMenuItem";
            this.sqlServerConfiguratorToolStripMenuItem.Text = "SQL Server Configurator";
            this.sqlServerConfiguratorToolStripMenuItem.Click += new System.EventHandler(this.sqlServerConfiguratorToolStripMenuItem_Click);
            // 
            // masterDbAutoTuneToolStripMenuItem
            // 
            this.masterDbAutoTuneToolStripMenuItem.Name = "masterDbAutoTuneToolStripMenuItem";
            this.masterDbAutoTuneToolStripMenuItem.Text = "Master DB Auto Tune";
            this.masterDbAutoTuneToolStripMenuItem.Click += new System.EventHandler(this.masterDbAutoTuneToolStripMenuItem_Click);
            // 
            // msDbAutoTuneToolStripMenuItem
            // 
            this.msDbAutoTuneToolStripMenuItem.Name = "msDbAutoTuneToolStripMenuItem";
            this.msDbAutoTuneToolStripMenuItem.Text = "MSDB Auto Tune";
            this.msDbAutoTuneToolStripMenuItem.Click += new System.EventHandler(this.msDbAutoTuneToolStripMenuItem_Click);
            // 
            // migrationImageColumnToVariableBinMAXToolStripMenuItem
            // 
            this.migrationImageColumnToVariableBinMAXToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addVariableBinaryMaxToImageTableToolStripMenuItem,
            this.copyImageToVariableBinaryToolStripMenuItem,
            this.recheckCompletionOfCopyImageProcessToolStripMenuItem,
            this.startUsingImageFromVariableBinaryToolStripMenuItem,
            this.dropImageColumnToolStripMenuItem,
            this.rollbackUsingPictureFromImageOldTypeToolStripMenuItem,
            this.samplingViewOriginalVSCopyImageToolStripMenuItem});
            this.migrationImageColumnToVariableBinMAXToolStripMenuItem.Name = "migrationImageColumnToVariableBinMAXToolStripMenuItem";
            this.migrationImageColumnToVariableBinMAXToolStripMenuItem.Text = "Migration Image Column to VarBinary(MAX)";
            // 
            // addVariableBinaryMaxToImageTableToolStripMenuItem
            // 
            this.addVariableBinaryMaxToImageTableToolStripMenuItem.Name = "addVariableBinaryMaxToImageTableToolStripMenuItem";
            this.addVariableBinaryMaxToImageTableToolStripMenuItem.Text = "Add VarBinary(MAX) to Image Table";
            this.addVariableBinaryMaxToImageTableToolStripMenuItem.Click += new System.EventHandler(this.addVariableBinaryMaxToImageTableToolStripMenuItem_Click);
            // 
            // copyImageToVariableBinaryToolStripMenuItem
            // 
            this.copyImageToVariableBinaryToolStripMenuItem.Name = "copyImageToVariableBinaryToolStripMenuItem";
            this.copyImageToVariableBinaryToolStripMenuItem.Text = "Copy Image to VarBinary";
            this.copyImageToVariableBinaryToolStripMenuItem.Click += new System.EventHandler(this.copyImageToVariableBinaryToolStripMenuItem_Click);
            // 
            // recheckCompletionOfCopyImageProcessToolStripMenuItem
            // 
            this.recheckCompletionOfCopyImageProcessToolStripMenuItem.Name = "recheckCompletionOfCopyImageProcessToolStripMenuItem";
            this.recheckCompletionOfCopyImageProcessToolStripMenuItem.Text = "Recheck Completion of Copy Image Process";
            this.recheckCompletionOfCopyImageProcessToolStripMenuItem.Click += new System.EventHandler(this.recheckCompletionOfCopyImageProcessToolStripMenuItem_Click);
            // 
            // startUsingImageFromVariableBinaryToolStripMenuItem
            // 
            this.startUsingImageFromVariableBinaryToolStripMenuItem.Name = "startUsingImageFromVariableBinaryToolStripMenuItem";
            this.startUsingImageFromVariableBinaryToolStripMenuItem.Text = "Start Using Image from VarBinary";
            this.startUsingImageFromVariableBinaryToolStripMenuItem.Click += new System.EventHandler(this.startUsingImageFromVariableBinaryToolStripMenuItem_Click);
            // 
            // dropImageColumnToolStripMenuItem
            // 
            this.dropImageColumnToolStripMenuItem.Name = "dropImageColumnToolStripMenuItem";
            this.dropImageColumnToolStripMenuItem.Text = "Drop Image Column";
            this.dropImageColumnToolStripMenuItem.Click += new System.EventHandler(this.dropImageColumnToolStripMenuItem_Click);
            // 
            // rollbackUsingPictureFromImageOldTypeToolStripMenuItem
            // 
            this.rollbackUsingPictureFromImageOldTypeToolStripMenuItem.Name = "rollbackUsingPictureFromImageOldTypeToolStripMenuItem";
            this.rollbackUsingPictureFromImageOldTypeToolStripMenuItem.Text = "Rollback Using Picture from Image (Old Type)";
            this.rollbackUsingPictureFromImageOldTypeToolStripMenuItem.Click += new System.EventHandler(this.rollbackUsingPictureFromImageOldTypeToolStripMenuItem_Click);
            // 
            // samplingViewOriginalVSCopyImageToolStripMenuItem
            // 
            this.samplingViewOriginalVSCopyImageToolStripMenuItem.Name = "samplingViewOriginalVSCopyImageToolStripMenuItem";
            this.samplingViewOriginalVSCopyImageToolStripMenuItem.Text = "Sampling View Original VS Copy Image";
            this.samplingViewOriginalVSCopyImageToolStripMenuItem.Click += new System.EventHandler(this.samplingViewOriginalVSCopyImageToolStripMenuItem_Click);
            // 
            // alterCharToVarcharInSQLTableToolStripMenuItem
            // 
            this.alterCharToVarcharInSQLTableToolStripMenuItem.Name = "alterCharToVarcharInSQLTableToolStripMenuItem";
            this.alterCharToVarcharInSQLTableToolStripMenuItem.Text = "Alter Char to Varchar in SQL Table";
            this.alterCharToVarcharInSQLTableToolStripMenuItem.Click += new System.EventHandler(this.alterCharToVarcharInSQLTableToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // viewLogFileToolStripMenuItem
            // 
            this.viewLogFileToolStripMenuItem.Name = "viewLogFileToolStripMenuItem";
            this.viewLogFileToolStripMenuItem.Text = "View Log File";
            this.viewLogFileToolStripMenuItem.Click += new System.EventHandler(this.viewLogFileToolStripMenuItem_Click);
            // 
            // mnuViewDcmLog
            // 
            this.mnuViewDcmLog.Name = "mnuViewDcmLog";
            this.mnuViewDcmLog.Text = "View DCM Log";
            this.mnuViewDcmLog.Click += new System.EventHandler(this.mnuViewDcmLog_Click);
            // 
            // imagePerformaceLogToolStripMenuItem
            // 
            this.imagePerformaceLogToolStripMenuItem.Name = "imagePerformaceLogToolStripMenuItem";
            this.imagePerformaceLogToolStripMenuItem.Text = "Image Performace Log";
            this.imagePerformaceLogToolStripMenuItem.Click += new System.EventHandler(this.imagePerformaceLogToolStripMenuItem_Click);
            // 
            // testDCMFileToolStripMenuItem
            // 
            this.testDCMFileToolStripMenuItem.Name = "testDCMFileToolStripMenuItem";
            this.testDCMFileToolStripMenuItem.Text = "Test DCM File";
            this.testDCMFileToolStripMenuItem.Click += new System.EventHandler(this.testDCMFileToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            // 
            // mnuReport
            // 
            this.mnuReport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mColpoStatRpt,
            this.mnPatVisitRpt,
            this.mnRemindRpt,
            this.toolStripSeparator6,
            this.mnExcel});
            this.mnuReport.Name = "mnuReport";
            this.mnuReport.Text = "Report";
            // 
            // mColpoStatRpt
            // 
            this.mColpoStatRpt.Name = "mColpoStatRpt";
            this.mColpoStatRpt.Text = "Colposcopy Statistic Report";
            this.mColpoStatRpt.Click += new System.EventHandler(this.mColpoStatRpt_Click);
            // 
            // mnPatVisitRpt
            // 
            this.mnPatVisitRpt.Name = "mnPatVisitRpt";
            this.mnPatVisitRpt.Text = "Patient Visit Report";
            this.mnPatVisitRpt.Click += new System.EventHandler(this.mnPatVisitRpt_Click);
            // 
            // mnRemindRpt
            // 
            this.mnRemindRpt.Name = "mnRemindRpt";
            this.mnRemindRpt.Text = "Reminder Report";
            this.mnRemindRpt.Click += new System.EventHandler(this.bRemindReport_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            // 
            // mnExcel
            // 
            this.mnExcel.Name = "mnExcel";
            this.mnExcel.Text = "Export to Excel";
            this.mnExcel.Click += new System.EventHandler(this.mnExcel_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            // 
            // physicianLogInHistoryToolStripMenuItem
            // 
            this.physicianLogInHistoryToolStripMenuItem.Name = "physicianLogInHistoryToolStripMenuItem";
            this.physicianLogInHistoryToolStripMenuItem.Text = "Physician Log In History";
            this.physicianLogInHistoryToolStripMenuItem.Click += new System.EventHandler(this.physicianLogInHistoryToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            // 
            // menuLogout
            // 
            this.menuLogout.Name = "menuLogout";
            this.menuLogout.Text = "Logout";
            this.menuLogout.Click += new System.EventHandler(this.bLogOut_Click);
            // 
            // logoutToolStripMenuItem
            // 
            this.logoutToolStripMenuItem.Name = "logoutToolStripMenuItem";
            this.logoutToolStripMenuItem.Text = "Logout";
            this.logoutToolStripMenuItem.Click += new System.EventHandler(this.bLogOut_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.Image = new System.Drawing.Bitmap(640, 480);
            this.pictureBox1.Location = new System.Drawing.Point(0, 24);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(1264, 737);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // splitContainer1 (header over the rest)
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 24);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.bLogOut);
            this.splitContainer1.Panel1.Controls.Add(this.tTotalAcc);
            this.splitContainer1.Panel1.Controls.Add(this.label5);
            this.splitContainer1.Panel1.Controls.Add(this.tMachine);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Controls.Add(this.tAssist);
            this.splitContainer1.Panel1.Controls.Add(this.label15);
            this.splitContainer1.Panel1.Controls.Add(this.tPhyName);
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(1264, 737);
            this.splitContainer1.SplitterDistance = 87;
            this.splitContainer1.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 10);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 20);
            this.label2.TabIndex = 0;
            this.label2.Text = "Physician:";
            // 
            // tPhyName
            // 
            this.tPhyName.Location = new System.Drawing.Point(90, 7);
            this.tPhyName.Name = "tPhyName";
            this.tPhyName.ReadOnly = true;
            this.tPhyName.Size = new System.Drawing.Size(220, 20);
            this.tPhyName.TabIndex = 1;
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(8, 40);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(80, 20);
            this.label15.TabIndex = 2;
            this.label15.Text = "Assistant:";
            // 
            // tAssist
            // 
            this.tAssist.Location = new System.Drawing.Point(90, 37);
            this.tAssist.Name = "tAssist";
            this.tAssist.ReadOnly = true;
            this.tAssist.Size = new System.Drawing.Size(220, 20);
            this.tAssist.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(330, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(110, 20);
            this.label1.TabIndex = 4;
            this.label1.Text = "Machine:";
            // 
            // tMachine
            // 
            this.tMachine.Location = new System.Drawing.Point(440, 7);
            this.tMachine.Name = "tMachine";
            this.tMachine.ReadOnly = true;
            this.tMachine.Size = new System.Drawing.Size(200, 20);
            this.tMachine.TabIndex = 5;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(330, 40);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(110, 20);
            this.label5.TabIndex = 6;
            this.label5.Text = "Total in account:";
            // 
            // tTotalAcc
            // 
            this.tTotalAcc.Location = new System.Drawing.Point(440, 37);
            this.tTotalAcc.Name = "tTotalAcc";
            this.tTotalAcc.ReadOnly = true;
            this.tTotalAcc.Size = new System.Drawing.Size(80, 20);
            this.tTotalAcc.TabIndex = 7;
            // 
            // bLogOut
            // 
            this.bLogOut.Location = new System.Drawing.Point(660, 7);
            this.bLogOut.Name = "bLogOut";
            this.bLogOut.Size = new System.Drawing.Size(90, 50);
            this.bLogOut.TabIndex = 8;
            this.bLogOut.Text = "Log Out";
            this.bLogOut.UseVisualStyleBackColor = true;
            this.bLogOut.Click += new System.EventHandler(this.bLogOut_Click);
            // 
            // splitContainer2 (patient buttons beside the tabs and the worklist)
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.bVisitReport);
            this.splitContainer2.Panel1.Controls.Add(this.bPatientDetail);
            this.splitContainer2.Panel1.Controls.Add(this.bPatientEdit);
            this.splitContainer2.Panel1.Controls.Add(this.bPatientAdd);
            this.splitContainer2.Panel2.Controls.Add(this.splitContainer3);
            this.splitContainer2.Size = new System.Drawing.Size(1264, 646);
            this.splitContainer2.SplitterDistance = 81;
            this.splitContainer2.TabIndex = 0;
            // 
            // bPatientAdd
            // 
            this.bPatientAdd.Location = new System.Drawing.Point(3, 6);
            this.bPatientAdd.Name = "bPatientAdd";
            this.bPatientAdd.Size = new System.Drawing.Size(75, 50);
            this.bPatientAdd.TabIndex = 0;
            this.bPatientAdd.Text = "Add Patient";
            this.bPatientAdd.UseVisualStyleBackColor = true;
            this.bPatientAdd.Click += new System.EventHandler(this.bPatientAdd_Click);
            // 
            // bPatientEdit
            // 
            this.bPatientEdit.Location = new System.Drawing.Point(3, 62);
            this.bPatientEdit.Name = "bPatientEdit";
            this.bPatientEdit.Size = new System.Drawing.Size(75, 50);
            this.bPatientEdit.TabIndex = 1;
            this.bPatientEdit.Text = "Edit Patient";
            this.bPatientEdit.UseVisualStyleBackColor = true;
            this.bPatientEdit.Click += new System.EventHandler(this.bPatientEdit_Click);
            // 
            // bPatientDetail
            // 
            this.bPatientDetail.Location = new System.Drawing.Point(3, 118);
            this.bPatientDetail.Name = "bPatientDetail";
            this.bPatientDetail.Size = new System.Drawing.Size(75, 50);
            this.bPatientDetail.TabIndex = 2;
            this.bPatientDetail.Text = "Patient Detail";
            this.bPatientDetail.UseVisualStyleBackColor = true;
            this.bPatientDetail.Click += new System.EventHandler(this.bPatientDetail_Click);
            // 
            // bVisitReport
            // 
            this.bVisitReport.Location = new System.Drawing.Point(3, 174);
            this.bVisitReport.Name = "bVisitReport";
            this.bVisitReport.Size = new System.Drawing.Size(75, 50);
            this.bVisitReport.TabIndex = 3;
            this.bVisitReport.Text = "Visit Report";
            this.bVisitReport.UseVisualStyleBackColor = true;
            this.bVisitReport.Click += new System.EventHandler(this.bVisitReport_Click);
            // 
            // splitContainer3 (tabs beside the worklist pane)
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Panel1.Controls.Add(this.tabControl1);
            this.splitContainer3.Panel2.Controls.Add(this.splitContainer6);
            this.splitContainer3.Size = new System.Drawing.Size(1179, 646);
            this.splitContainer3.SplitterDistance = 758;
            this.splitContainer3.TabIndex = 0;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPatientList);
            this.tabControl1.Controls.Add(this.tabReminder);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(758, 646);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPatientList
            // 
            this.tabPatientList.Controls.Add(this.splitContainer4);
            this.tabPatientList.Location = new System.Drawing.Point(4, 22);
            this.tabPatientList.Name = "tabPatientList";
            this.tabPatientList.Size = new System.Drawing.Size(750, 620);
            this.tabPatientList.TabIndex = 0;
            this.tabPatientList.Text = "Patient List";
            this.tabPatientList.UseVisualStyleBackColor = true;
            // 
            // splitContainer4 (patient search over the patient list)
            // 
            this.splitContainer4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer4.Location = new System.Drawing.Point(0, 0);
            this.splitContainer4.Name = "splitContainer4";
            this.splitContainer4.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer4.Panel1.Controls.Add(this.lCount);
            this.splitContainer4.Panel1.Controls.Add(this.tVisibleRow);
            this.splitContainer4.Panel1.Controls.Add(this.label8);
            this.splitContainer4.Panel1.Controls.Add(this.cbSearchPatList);
            this.splitContainer4.Panel1.Controls.Add(this.tSearchId);
            this.splitContainer4.Panel1.Controls.Add(this.label4);
            this.splitContainer4.Panel1.Controls.Add(this.tSearchHn);
            this.splitContainer4.Panel1.Controls.Add(this.label9);
            this.splitContainer4.Panel1.Controls.Add(this.tSearchSurName);
            this.splitContainer4.Panel1.Controls.Add(this.label14);
            this.splitContainer4.Panel1.Controls.Add(this.tSearchPatient);
            this.splitContainer4.Panel1.Controls.Add(this.label3);
            this.splitContainer4.Panel2.Controls.Add(this.dgPatientList);
            this.splitContainer4.Size = new System.Drawing.Size(750, 620);
            this.splitContainer4.SplitterDistance = 65;
            this.splitContainer4.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 6);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(140, 18);
            this.label3.TabIndex = 0;
            this.label3.Text = "First name";
            // 
            // tSearchPatient
            // 
            this.tSearchPatient.Location = new System.Drawing.Point(6, 26);
            this.tSearchPatient.Name = "tSearchPatient";
            this.tSearchPatient.Size = new System.Drawing.Size(140, 20);
            this.tSearchPatient.TabIndex = 1;
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(152, 6);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(140, 18);
            this.label14.TabIndex = 2;
            this.label14.Text = "Surname";
            // 
            // tSearchSurName
            // 
            this.tSearchSurName.Location = new System.Drawing.Point(152, 26);
            this.tSearchSurName.Name = "tSearchSurName";
            this.tSearchSurName.Size = new System.Drawing.Size(140, 20);
            this.tSearchSurName.TabIndex = 3;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(298, 6);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(110, 18);
            this.label9.TabIndex = 4;
            this.label9.Text = "HN";
            // 
            // tSearchHn
            // 
            this.tSearchHn.Location = new System.Drawing.Point(298, 26);
            this.tSearchHn.Name = "tSearchHn";
            this.tSearchHn.Size = new System.Drawing.Size(110, 20);
            this.tSearchHn.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(414, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(130, 18);
            this.label4.TabIndex = 6;
            this.label4.Text = "ID Card";
            // 
            // tSearchId
            // 
            this.tSearchId.Location = new System.Drawing.Point(414, 26);
            this.tSearchId.Name = "tSearchId";
            this.tSearchId.Size = new System.Drawing.Size(130, 20);
            this.tSearchId.TabIndex = 7;
            // 
            // cbSearchPatList
            // 
            this.cbSearchPatList.Location = new System.Drawing.Point(552, 26);
            this.cbSearchPatList.Name = "cbSearchPatList";
            this.cbSearchPatList.Size = new System.Drawing.Size(100, 20);
            this.cbSearchPatList.TabIndex = 8;
            this.cbSearchPatList.Text = "All patients";
            this.cbSearchPatList.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(658, 6);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(80, 18);
            this.label8.TabIndex = 9;
            this.label8.Text = "Rows";
            // 
            // tVisibleRow
            // 
            this.tVisibleRow.Location = new System.Drawing.Point(658, 26);
            this.tVisibleRow.Name = "tVisibleRow";
            this.tVisibleRow.ReadOnly = true;
            this.tVisibleRow.Size = new System.Drawing.Size(50, 20);
            this.tVisibleRow.TabIndex = 10;
            // 
            // lCount
            // 
            this.lCount.Location = new System.Drawing.Point(6, 48);
            this.lCount.Name = "lCount";
            this.lCount.Size = new System.Drawing.Size(300, 16);
            this.lCount.TabIndex = 11;
            // 
            // dgPatientList
            // 
            this.dgPatientList.AllowUserToAddRows = false;
            this.dgPatientList.AllowUserToDeleteRows = false;
            this.dgPatientList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgPatientList.Location = new System.Drawing.Point(0, 0);
            this.dgPatientList.MultiSelect = false;
            this.dgPatientList.Name = "dgPatientList";
            this.dgPatientList.ReadOnly = true;
            this.dgPatientList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgPatientList.Size = new System.Drawing.Size(750, 551);
            this.dgPatientList.TabIndex = 0;
            // 
            // tabReminder
            // 
            this.tabReminder.Controls.Add(this.splitContainer5);
            this.tabReminder.Location = new System.Drawing.Point(4, 22);
            this.tabReminder.Name = "tabReminder";
            this.tabReminder.Size = new System.Drawing.Size(750, 620);
            this.tabReminder.TabIndex = 1;
            this.tabReminder.Text = "Reminder";
            this.tabReminder.UseVisualStyleBackColor = true;
            // 
            // splitContainer5 (reminder filters beside the reminder list)
            // 
            this.splitContainer5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer5.Location = new System.Drawing.Point(0, 0);
            this.splitContainer5.Name = "splitContainer5";
            this.splitContainer5.Panel1.Controls.Add(this.bRemindReport);
            this.splitContainer5.Panel1.Controls.Add(this.bReminderUpdate);
            this.splitContainer5.Panel1.Controls.Add(this.cbSearchStatus);
            this.splitContainer5.Panel1.Controls.Add(this.cbEnableStatus);
            this.splitContainer5.Panel1.Controls.Add(this.tSearchReminder);
            this.splitContainer5.Panel1.Controls.Add(this.label6);
            this.splitContainer5.Panel2.Controls.Add(this.dgReminderList);
            this.splitContainer5.Size = new System.Drawing.Size(750, 620);
            this.splitContainer5.SplitterDistance = 269;
            this.splitContainer5.TabIndex = 0;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(6, 8);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(250, 18);
            this.label6.TabIndex = 0;
            this.label6.Text = "Search";
            // 
            // tSearchReminder
            // 
            this.tSearchReminder.Location = new System.Drawing.Point(6, 28);
            this.tSearchReminder.Name = "tSearchReminder";
            this.tSearchReminder.Size = new System.Drawing.Size(250, 20);
            this.tSearchReminder.TabIndex = 1;
            // 
            // cbEnableStatus
            // 
            this.cbEnableStatus.Location = new System.Drawing.Point(6, 60);
            this.cbEnableStatus.Name = "cbEnableStatus";
            this.cbEnableStatus.Size = new System.Drawing.Size(250, 20);
            this.cbEnableStatus.TabIndex = 2;
            this.cbEnableStatus.Text = "Status";
            this.cbEnableStatus.UseVisualStyleBackColor = true;
            // 
            // cbSearchStatus
            // 
            this.cbSearchStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSearchStatus.Enabled = false;
            this.cbSearchStatus.Location = new System.Drawing.Point(6, 82);
            this.cbSearchStatus.Name = "cbSearchStatus";
            this.cbSearchStatus.Size = new System.Drawing.Size(250, 21);
            this.cbSearchStatus.TabIndex = 3;
            // 
            // bReminderUpdate
            // 
            this.bReminderUpdate.Location = new System.Drawing.Point(6, 120);
            this.bReminderUpdate.Name = "bReminderUpdate";
            this.bReminderUpdate.Size = new System.Drawing.Size(120, 50);
            this.bReminderUpdate.TabIndex = 4;
            this.bReminderUpdate.Text = "Update Reminder";
            this.bReminderUpdate.UseVisualStyleBackColor = true;
            this.bReminderUpdate.Click += new System.EventHandler(this.bReminderUpdate_Click);
            // 
            // bRemindReport
            // 
            this.bRemindReport.Location = new System.Drawing.Point(136, 120);
            this.bRemindReport.Name = "bRemindReport";
            this.bRemindReport.Size = new System.Drawing.Size(120, 50);
            this.bRemindReport.TabIndex = 5;
            this.bRemindReport.Text = "Reminder Report";
            this.bRemindReport.UseVisualStyleBackColor = true;
            this.bRemindReport.Click += new System.EventHandler(this.bRemindReport_Click);
            // 
            // dgReminderList
            // 
            this.dgReminderList.AllowUserToAddRows = false;
            this.dgReminderList.AllowUserToDeleteRows = false;
            this.dgReminderList.ContextMenu = this.contextMenuRemind;
            this.dgReminderList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgReminderList.Location = new System.Drawing.Point(0, 0);
            this.dgReminderList.Name = "dgReminderList";
            this.dgReminderList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgReminderList.Size = new System.Drawing.Size(477, 620);
            this.dgReminderList.TabIndex = 0;
            // 
            // splitContainer6 (worklist query over the worklist)
            // 
            this.splitContainer6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer6.Location = new System.Drawing.Point(0, 0);
            this.splitContainer6.Name = "splitContainer6";
            this.splitContainer6.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer6.Panel1.Controls.Add(this.groupBox1);
            this.splitContainer6.Panel2.Controls.Add(this.splitContainer7);
            this.splitContainer6.Size = new System.Drawing.Size(417, 646);
            this.splitContainer6.SplitterDistance = 268;
            this.splitContainer6.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tPac);
            this.groupBox1.Controls.Add(this.bNewPatientFromMwl);
            this.groupBox1.Controls.Add(this.tTotalMwl);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this.tMwlSearchHn);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.PicWait);
            this.groupBox1.Controls.Add(this.QueryBtn);
            this.groupBox1.Controls.Add(this.dateEndDate);
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Controls.Add(this.checkBox3);
            this.groupBox1.Controls.Add(this.dateStartDate);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.checkBox2);
            this.groupBox1.Controls.Add(this.dateExact);
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.Add(this.cbAnyModality);
            this.groupBox1.Controls.Add(this.StationNameEdit);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(417, 268);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Modality Worklist";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(8, 22);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(80, 18);
            this.label10.TabIndex = 0;
            this.label10.Text = "Station AE";
            // 
            // StationNameEdit
            // 
            this.StationNameEdit.Location = new System.Drawing.Point(90, 19);
            this.StationNameEdit.Name = "StationNameEdit";
            this.StationNameEdit.Size = new System.Drawing.Size(150, 20);
            this.StationNameEdit.TabIndex = 1;
            // 
            // cbAnyModality
            // 
            this.cbAnyModality.Location = new System.Drawing.Point(250, 19);
            this.cbAnyModality.Name = "cbAnyModality";
            this.cbAnyModality.Size = new System.Drawing.Size(150, 20);
            this.cbAnyModality.TabIndex = 2;
            this.cbAnyModality.Text = "Any Modality";
            this.cbAnyModality.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(8, 50);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(18, 20);
            this.checkBox1.TabIndex = 3;
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(28, 52);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(80, 18);
            this.label11.TabIndex = 4;
            this.label11.Text = "Exact date";
            // 
            // dateExact
            // 
            this.dateExact.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateExact.Location = new System.Drawing.Point(110, 50);
            this.dateExact.Name = "dateExact";
            this.dateExact.Size = new System.Drawing.Size(130, 20);
            this.dateExact.TabIndex = 5;
            // 
            // checkBox2
            // 
            this.checkBox2.Location = new System.Drawing.Point(8, 78);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(18, 20);
            this.checkBox2.TabIndex = 6;
            this.checkBox2.UseVisualStyleBackColor = true;
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(28, 80);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(80, 18);
            this.label12.TabIndex = 7;
            this.label12.Text = "Start date";
            // 
            // dateStartDate
            // 
            this.dateStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateStartDate.Location = new System.Drawing.Point(110, 78);
            this.dateStartDate.Name = "dateStartDate";
            this.dateStartDate.Size = new System.Drawing.Size(130, 20);
            this.dateStartDate.TabIndex = 8;
            // 
            // checkBox3
            // 
            this.checkBox3.Location = new System.Drawing.Point(8, 106);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.Size = new System.Drawing.Size(18, 20);
            this.checkBox3.TabIndex = 9;
            this.checkBox3.UseVisualStyleBackColor = true;
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(28, 108);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(80, 18);
            this.label13.TabIndex = 10;
            this.label13.Text = "End date";
            // 
            // dateEndDate
            // 
            this.dateEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateEndDate.Location = new System.Drawing.Point(110, 106);
            this.dateEndDate.Name = "dateEndDate";
            this.dateEndDate.Size = new System.Drawing.Size(130, 20);
            this.dateEndDate.TabIndex = 11;
            // 
            // QueryBtn
            // 
            this.QueryBtn.Location = new System.Drawing.Point(250, 50);
            this.QueryBtn.Name = "QueryBtn";
            this.QueryBtn.Size = new System.Drawing.Size(90, 50);
            this.QueryBtn.TabIndex = 12;
            this.QueryBtn.Text = "Query";
            this.QueryBtn.UseVisualStyleBackColor = true;
            this.QueryBtn.Click += new System.EventHandler(this.QueryBtn_Click);
            // 
            // PicWait
            // 
            this.PicWait.Image = new System.Drawing.Bitmap(48, 48);
            this.PicWait.Location = new System.Drawing.Point(350, 50);
            this.PicWait.Name = "PicWait";
            this.PicWait.Size = new System.Drawing.Size(48, 48);
            this.PicWait.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PicWait.TabIndex = 13;
            this.PicWait.TabStop = false;
            this.PicWait.Visible = false;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(8, 142);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(80, 18);
            this.label7.TabIndex = 14;
            this.label7.Text = "Patient ID";
            // 
            // tMwlSearchHn
            // 
            this.tMwlSearchHn.Location = new System.Drawing.Point(90, 139);
            this.tMwlSearchHn.Name = "tMwlSearchHn";
            this.tMwlSearchHn.Size = new System.Drawing.Size(150, 20);
            this.tMwlSearchHn.TabIndex = 15;
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(250, 142);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(50, 18);
            this.label16.TabIndex = 16;
            this.label16.Text = "Total";
            // 
            // tTotalMwl
            // 
            this.tTotalMwl.Location = new System.Drawing.Point(300, 139);
            this.tTotalMwl.Name = "tTotalMwl";
            this.tTotalMwl.ReadOnly = true;
            this.tTotalMwl.Size = new System.Drawing.Size(60, 20);
            this.tTotalMwl.TabIndex = 17;
            // 
            // bNewPatientFromMwl
            // 
            this.bNewPatientFromMwl.Location = new System.Drawing.Point(8, 172);
            this.bNewPatientFromMwl.Name = "bNewPatientFromMwl";
            this.bNewPatientFromMwl.Size = new System.Drawing.Size(160, 40);
            this.bNewPatientFromMwl.TabIndex = 18;
            this.bNewPatientFromMwl.Text = "New Patient from MWL";
            this.bNewPatientFromMwl.UseVisualStyleBackColor = true;
            this.bNewPatientFromMwl.Click += new System.EventHandler(this.bNewPatientFromMwl_Click);
            // 
            // tPac
            // 
            this.tPac.Location = new System.Drawing.Point(180, 182);
            this.tPac.Name = "tPac";
            this.tPac.ReadOnly = true;
            this.tPac.Size = new System.Drawing.Size(220, 20);
            this.tPac.TabIndex = 19;
            // 
            // splitContainer7 (worklist over the selected item)
            // 
            this.splitContainer7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer7.Location = new System.Drawing.Point(0, 0);
            this.splitContainer7.Name = "splitContainer7";
            this.splitContainer7.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer7.Panel1.Controls.Add(this.dgvWorklist);
            this.splitContainer7.Panel2.Controls.Add(this.tMWL);
            this.splitContainer7.Size = new System.Drawing.Size(417, 374);
            this.splitContainer7.SplitterDistance = 176;
            this.splitContainer7.TabIndex = 0;
            // 
            // dgvWorklist
            // 
            this.dgvWorklist.AllowUserToAddRows = false;
            this.dgvWorklist.AllowUserToDeleteRows = false;
            this.dgvWorklist.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvWorklist.Location = new System.Drawing.Point(0, 0);
            this.dgvWorklist.MultiSelect = false;
            this.dgvWorklist.Name = "dgvWorklist";
            this.dgvWorklist.ReadOnly = true;
            this.dgvWorklist.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvWorklist.Size = new System.Drawing.Size(417, 176);
            this.dgvWorklist.TabIndex = 0;
            this.dgvWorklist.SelectionChanged += new System.EventHandler(this.dgvWorklist_SelectionChanged);
            // 
            // tMWL
            // 
            this.tMWL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tMWL.Location = new System.Drawing.Point(0, 0);
            this.tMWL.Multiline = true;
            this.tMWL.Name = "tMWL";
            this.tMWL.ReadOnly = true;
            this.tMWL.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tMWL.Size = new System.Drawing.Size(417, 194);
            this.tMWL.TabIndex = 0;
            // 
            // Mainform
            // 
            this.ClientSize = new System.Drawing.Size(1264, 761);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Mainform";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Colposcopy";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PicWait)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgPatientList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgReminderList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvWorklist)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.ResumeLayout(false);
            this.splitContainer4.Panel1.ResumeLayout(false);
            this.splitContainer4.Panel1.PerformLayout();
            this.splitContainer4.Panel2.ResumeLayout(false);
            this.splitContainer4.ResumeLayout(false);
            this.splitContainer5.Panel1.ResumeLayout(false);
            this.splitContainer5.Panel1.PerformLayout();
            this.splitContainer5.Panel2.ResumeLayout(false);
            this.splitContainer5.ResumeLayout(false);
            this.splitContainer6.Panel1.ResumeLayout(false);
            this.splitContainer6.Panel2.ResumeLayout(false);
            this.splitContainer6.ResumeLayout(false);
            this.splitContainer7.Panel1.ResumeLayout(false);
            this.splitContainer7.Panel2.ResumeLayout(false);
            this.splitContainer7.Panel2.PerformLayout();
            this.splitContainer7.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPatientList.ResumeLayout(false);
            this.tabReminder.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
