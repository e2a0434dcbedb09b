/*
 * Main window of the colposcopy program: it stays locked behind a logo until a physician logs in,
 * then fills the patient and reminder grids for that physician and saves reminder edits back
 * through the CDbAgent. Settings come from colposcopy.conf in the startup folder, held in a static
 * ClassConfigureFile that other code reaches through ConfigureFile. The splitter positions, the
 * worklist-pane flag and the window location are written back there when the form closes.
 * checkSignature checks the XML signature of license.xml against an embedded RSA public key, and
 * checkLicense checks its product, expiry and machine ID; the product flags checkLicense sets
 * decide which admin menus are enabled. Logging out records the time, clears all per-physician
 * state and shows the login dialog again, and cancelling that dialog ends the program.
 */
namespace Colposcopy
{
    using System;
    using System.IO;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Data;
    using System.Data.SqlClient;

    using System.ServiceProcess;
    using DbAgent;
    using NorneVan.Dicom.Adapter;
    using NorneVan.Dicom;

    using LibConfigureFile;

    using System.Reflection;
    using System.Xml;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;
    using System.Management;

    public partial class Mainform : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPatientList;
        private System.Windows.Forms.TabPage tabReminder;
        private System.Windows.Forms.Label label2;
        private System.ComponentModel.IContainer components;
        private DbAgent.CDbAgent m_dbAgent;
        private System.Windows.Forms.Button bPatientAdd;
        private System.Windows.Forms.Button bPatientEdit;
        /// <summary>
        /// Id of the logged-in physician; it is passed to the patient and reminder loads, and
        /// logOut sets it back to 0.
        /// </summary>
        private int physician_id;
        private int assistPhysician_id;
        /// <summary>
        /// Row id returned by Add_PhysicianLog for the current session; 0 means no open log entry,
        /// so logOut skips the log-out update.
        /// </summary>
        private int physicianLog_id;
        private System.Windows.Forms.TextBox tPhyName;
        private System.Windows.Forms.Button bLogOut;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tMachine;
        private FormLogin login;
        /// <summary>
        /// Holds the Reminder_log and Status tables; update_reminderList and logOut replace it with
        /// a new DataSet instead of clearing it.
        /// </summary>
        private DataSet dsReminder = new DataSet();
        private DataSet dsPatient = new DataSet();
        private System.Windows.Forms.Button bReminderUpdate;
        private System.Windows.Forms.Button bPatientDetail;
        private bool exitClick;
        private System.Windows.Forms.ContextMenu contextMenuRemind;
        private System.Windows.Forms.Button bVisitReport;
        private System.Windows.Forms.Button bRemindReport;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tTotalAcc;
        private System.Windows.Forms.PictureBox pictureBox1;
        private DataSet dsPhysician;
        private DataSet dsPhysicianUnHideList;
        private System.Data.DataView dvPhysician;
        /// <summary>
        /// Created once in the constructor and kept for the life of the form; logOut detaches its
        /// table rather than replacing the view.
        /// </summary>
        private System.Data.DataView dvPatient;
        private System.Data.DataView dvReminder;
        private string authorizeCode;
        /// <summary>
        /// True only while the last login dialog ended with OK.
        /// </summary>
        private bool accessAllow;
        private bool bEnableFoot = true;

        private string path;
        private string m_strConfigurePath;
        private string m_server;
        private string m_login;
        private string m_password;
        private string m_sqlServiceName;

        private string m_licenseType;
        private string m_capture;
        private string m_footName;
        private bool b_autoSqlService;
        /// <summary>
        /// Admin flag of the logged-in physician, read from the bAdmin column; menu changes in
        /// dicomEnable and norneVanViewEnable only happen while it is true.
        /// </summary>
        private bool bAdmin;

        private string m_version;
        private string m_expire;
        private string m_regStatus;
        private string m_sid;

        private const string _swVersion = "12.1.0(x64)DCM";
        private const string _delPw = "<DELETE_PASSWORD>";
        private const string _embedAdmin = "<ADMIN_PASSWORD>";
        private bool b_norneVanView;

        private int picWidth;
        private int picHeight;
        private int p9W;
        private int p9H;
        private int pBigW;
        private int pBigH;

        private int m_UserInternalCapture;
        private string m_ExeCommand;
        private string m_ExeArguments;
        private string m_WatchVdoFolder;
        private string m_WatchImgFolder;
        private string m_videoFilter;
        private string m_ImageFilter;

        private int installUnit_id;


        private string[] searchData = new string[4];
        private string[] searchFields = { "FirstName", "HN", "IdCard", "LastName" };

        private System.Windows.Forms.TextBox tSearchPatient;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tSearchReminder;
        private System.Windows.Forms.ComboBox cbSearchStatus;
        private System.Windows.Forms.CheckBox cbEnableStatus;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox tSearchHn;
        private System.Windows.Forms.TextBox tVisibleRow;
        private System.Windows.Forms.Label label15;

        private string headAlign = "Left";

        private System.Windows.Forms.DataGridView dgPatientList;

        private System.Windows.Forms.DataGridView dgReminderList;
        /// <summary>
        /// DICOM Specific Character Set term for UTF-8.
        /// </summary>
        private string dcmCharSet = "ISO_IR 192";
        private string dcmPnFormat = "DicomPN";
        private int recLimit = 600;
        /// <summary>
        /// Follows the "DCM" product flag of license.xml through dicomEnable.
        /// </summary>
        private bool enDcm = true;
        private string localAe;
        private string targetAe;
        private string pacsHost;
        private string pacsPort;
        private string modality;
        private string accNumPrefix;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private System.Windows.Forms.SplitContainer splitContainer4;
        private System.Windows.Forms.SplitContainer splitContainer5;
        /// <summary>
        /// Static, so every Mainform instance and any other class shares the last configuration set
        /// through ConfigureFile.
        /// </summary>
        private static ClassConfigureFile configFile;


        /// <summary>
        /// Both folders sit under the executable's folder, not under the per-machine data folder
        /// used for logs.
        /// </summary>
        private string hisReportPath = System.Windows.Forms.Application.StartupPath + @"\historyReport";
        private string dicomFolder = Application.StartupPath + @"\dicom";
        private Label label4;
        private TextBox tSearchId;
        private string dbVersion = "";
        private string logFilePath;
        private string migrationLogFile;
        private SplitContainer splitContainer6;
        private SplitContainer splitContainer7;
        private GroupBox groupBox1;
        private Label label10;
        private TextBox StationNameEdit;
        private CheckBox cbAnyModality;
        private Button QueryBtn;
        private Label label11;
        private Label label12;
        private CheckBox checkBox3;
        private Label label13;
        private CheckBox checkBox2;
        private DateTimePicker dateStartDate;
        private CheckBox checkBox1;
        private DateTimePicker dateExact;
        private DateTimePicker dateEndDate;
        private bool bAutoGenAccNum = true;
        private Button bNewPatientFromMwl;
        private TextBox tPac;
        private string MwlLocalAe;
        private string MwlTargetAe;
        private string MwlHost;
        private string MwlPort;
        private string MwlModality;
        private TextBox tSearchSurName;
        private Label label14;
        private PictureBox PicWait;
        private CheckBox cbSearchPatList;
        private DataGridView dgvWorklist;
        private TextBox tMwlSearchHn;
        private Label label7;
        private TextBox tMWL;
        private Label label16;
        private TextBox tTotalMwl;
        /// <summary>
        /// Worklist table built by worklistTable in the constructor; its DefaultView is what the
        /// MWL HN search box filters.
        /// </summary>
        private DataTable rq;
        private TextBox tAssist;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem mainMenu1;
        private ToolStripMenuItem menuRegPhysician;
        private ToolStripMenuItem mnuEdit;
        private ToolStripMenuItem menuProfile;
        private ToolStripMenuItem menuFixSplitPanel;
        private ToolStripMenuItem menuFixCaptureFrame;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mnuHideMwl;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem menuSQL;
        private ToolStripMenuItem menuStation;
        private ToolStripMenuItem menuVideo;
        private ToolStripMenuItem menuVideoDevice;
        private ToolStripMenuItem menuFoot;
        private ToolStripMenuItem setupMasterFilesToolStripMenuItem;
        private ToolStripMenuItem menuPacs;
        private ToolStripMenuItem menuMwl;
        private ToolStripMenuItem mnuReport;
        private ToolStripMenuItem mColpoStatRpt;
        private ToolStripMenuItem setupLicenseToolStripMenuItem;
        private ToolStripMenuItem menuSaveConfigFile;
        private ToolStripMenuItem upgradeSQLManuallyToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem viewLogFileToolStripMenuItem;
        private ToolStripMenuItem mnuViewDcmLog;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem mnPatVisitRpt;
        private ToolStripMenuItem mnRemindRpt;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem mnExcel;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem menuLogout;
        private ToolStripMenuItem physicianLogInHistoryToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem logoutToolStripMenuItem;
        private ToolStripMenuItem imagePerformaceLogToolStripMenuItem;
        private ToolStripMenuItem fineTuneSQLSERVERToolStripMenuItem;
        private ToolStripMenuItem tempDdTunerToolStripMenuItem;
        private ToolStripMenuItem sqlServerConfiguratorToolStripMenuItem;
        private ToolStripMenuItem masterDbAutoTuneToolStripMenuItem;
        private ToolStripMenuItem msDbAutoTuneToolStripMenuItem;
        private ToolStripMenuItem migrationImageColumnToVariableBinMAXToolStripMenuItem;
        private ToolStripMenuItem addVariableBinaryMaxToImageTableToolStripMenuItem;
        private ToolStripMenuItem copyImageToVariableBinaryToolStripMenuItem;
        private ToolStripMenuItem recheckCompletionOfCopyImageProcessToolStripMenuItem;
        private ToolStripMenuItem startUsingImageFromVariableBinaryToolStripMenuItem;
        private ToolStripMenuItem dropImageColumnToolStripMenuItem;
        private ToolStripMenuItem rollbackUsingPictureFromImageOldTypeToolStripMenuItem;
        private ToolStripMenuItem samplingViewOriginalVSCopyImageToolStripMenuItem;
        private ToolStripMenuItem alterCharToVarcharInSQLTableToolStripMenuItem;
        private ToolStripMenuItem testDCMFileToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator8;
        /// <summary>
        /// Gate for updateConfigFile: while false, closing the form writes no layout values to the
        /// configuration file.
        /// </summary>
        private bool bMainformSetupHadloaded = false;

        private string mwlSelectedHn = string.Empty;
        private string mwlSelectedStudyUid = string.Empty;
        private string mwlSelectedAccNum = string.Empty;
        private string mwlSelectedRefPhysician = string.Empty;
        private string mwlSelectedReqPhysician = string.Empty;
        private string mwlSelectedProcDesc = string.Empty;

        private Label lCount;
        private string pInitial;
        private string pName;
        private string pSurName;
        private string pHn;
        private string pBd;
        private string mwlDateFormat;
        private string mwlNameSeperator;
        private string mwlCulture;
        private string mwlNameFormat;
        private AppDicomEngine engine;

        private bool bComboLogin = true;


        public Mainform()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Logs go to a per-machine NorneVan\Logs folder under the common application data
            // folder, not to the program folder.
            String logdir = Path.Combine (
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "NorneVan", "Logs");
            // CreateDirectory does nothing if the folder already exists, so this is harmless on
            // every start.
            Directory.CreateDirectory(logdir);
            this.migrationLogFile = Path.Combine(logdir, "migrationLog.txt");
            // The PACS log: what the report windows and ClassDcmPacs write about each send.
            this.logFilePath = Path.Combine(logdir, "pacsLog.txt");

            // The title ends with " V." and the build string, e.g. " V.12.1.0(x64)DCM".
            this.Text += " V." + _swVersion;

            // The views exist before any data is loaded, so filters and logOut can touch dvPatient
            // and dvReminder before the first login.
            this.dvPatient = new System.Data.DataView();
            this.dvReminder = new System.Data.DataView();

            this.dgPatientList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.dgPatientList_MouseDoubleClick);
            dgReminderList.CellFormatting += new DataGridViewCellFormattingEventHandler(this.dgReminderList_CellFormatting);
            tSearchPatient.TextChanged += new EventHandler(this.tSearchPatient_TextChanged);
            tSearchSurName.TextChanged +=new EventHandler(this.tSearchSurName_TextChanged);
            tSearchHn.TextChanged += new EventHandler(this.tSearchHn_TextChanged);
            tSearchId.TextChanged += new EventHandler(this.tSearchId_TextChanged);
            tSearchReminder.TextChanged += new EventHandler(this.tSearchReminder_TextChanged);
            cbSearchStatus.SelectedValueChanged += new EventHandler(this.cbSearchStatus_SelectedValueChanged);
            cbEnableStatus.CheckedChanged += new EventHandler(this.cbEnableStatus_CheckedChanged);

            tMwlSearchHn.TextChanged += new EventHandler(this.TMwlSearchHn_TextChanged);
            // rq must be set before the MWL search box fires TextChanged, because the handler
            // reads rq.DefaultView.
            rq = worklistTable();

            path = System.Windows.Forms.Application.StartupPath;
            string filename = System.Windows.Forms.Application.StartupPath + "\\colposcopy.conf";
            this.m_strConfigurePath = filename;

            // Replaces the shared static configuration with the file beside this executable.
            ConfigureFile = new ClassConfigureFile(this.m_strConfigurePath);

            this.Closing +=new CancelEventHandler(this.Mainform_Closing);
            this.FormClosed +=new FormClosedEventHandler(this.Mainform_FormClosed);
            this.Load +=new EventHandler(this.Mainform_Load);
            
            this.cbSearchPatList.CheckedChanged += new EventHandler(this.CbSearchPatList_CheckedChanged);

            // Double buffering is turned on for the two grids that are redrawn most as their
            // contents change.
            doubleBuffered(dgvWorklist, true);
            doubleBuffered(dgPatientList, true);
        }

        

        public static ClassConfigureFile ConfigureFile
        {
            get { return configFile; }
            set { configFile = value; }
        }

        /// <summary>
        /// Keeps only worklist rows whose Patient ID starts with the typed text. Single quotes are
        /// doubled so the filter literal stays valid; typing O'B gives [Patient ID] LIKE 'O''B%'.
        /// </summary>
        private void TMwlSearchHn_TextChanged(object sender, EventArgs e)
        {

            rq.DefaultView.RowFilter = "[Patient ID] LIKE '" + tMwlSearchHn.Text.Replace("'", "''") + "%'";
        }

        private void Mainform_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The layout is saved after the form has closed, while the splitters and bounds still
            // hold their final values.
            updateConfigFile();

        }

        /// <summary>
        /// Writes the seven splitter distances, the hide-MWL menu state and the window position to
        /// colposcopy.conf, but only once bMainformSetupHadloaded is set. Without that guard, an
        /// early close would overwrite the saved layout with the designer defaults.
        /// </summary>
        private void updateConfigFile()
        {
            if (bMainformSetupHadloaded) {
                ConfigureFile.update("/colposcopy/config/HideMwlPane", mnuHideMwl.Checked.ToString());
                ConfigureFile.update("/colposcopy/config/MainSplit1", splitContainer1.SplitterDistance.ToString());
                ConfigureFile.update("/colposcopy/config/MainSplit2", splitContainer2.SplitterDistance.ToString());
                ConfigureFile.update("/colposcopy/config/MainSplit3", splitContainer3.SplitterDistance.ToString());
                ConfigureFile.update("/colposcopy/config/MainSplit4", splitContainer4.SplitterDistance.ToString());
                ConfigureFile.update("/colposcopy/config/MainSplit5", splitContainer5.SplitterDistance.ToString());
                ConfigureFile.update("/colposcopy/config/MainSplit6", splitContainer6.SplitterDistance.ToString());
                ConfigureFile.update("/colposcopy/config/MainSplit7", splitContainer7.SplitterDistance.ToString());

                Point winPos;
                // When the window is maximized or minimized, Location is not the normal position,
                // so RestoreBounds gives the position to come back to. It is stored as "X,Y", e.g.
                // "120,80".
                if (this.WindowState == FormWindowState.Normal) {
                    winPos = this.Location;
                }
                else {
                    winPos = this.RestoreBounds.Location;
                }
                ConfigureFile.update("/colposcopy/config/MainLocation", String.Format("{0},{1}", winPos.X, winPos.Y));

            }
        }

        
        /// <summary>
        /// DoubleBuffered is a protected property of Control, so it is set through reflection with
        /// NonPublic binding. Nothing is changed in a Remote Desktop (terminal server) session.
        /// </summary>
        private void doubleBuffered(DataGridView dgv, bool setting) { 
            if (!SystemInformation.TerminalServerSession){ 
                Type dgvType = dgv.GetType(); 
                PropertyInfo pi = dgvType.GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
                pi.SetValue(dgv, setting, null); 
            } 
        } 

        /// <summary>
        /// Trims only the displayed text of data cells, not the value in the bound table; RowIndex
        /// -1 is the header row and is skipped.
        /// </summary>
        private void dgReminderList_CellFormatting( object sender, DataGridViewCellFormattingEventArgs e){

            if(e.RowIndex > -1 && e.Value != null){
                    e.Value = e.Value.ToString().Trim();	
            }	
        }



        private void dgPatientList_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A double-click with no selected row does nothing.
            if (this.dgPatientList.SelectedRows.Count > 0)  {
                this.showPatientDetail();
            }
        }

        /// <summary>
        /// Shows FormLogin. On OK the login is logged (Add_PhysicianLog), the admin flag read from
        /// the physician's row, the menus set and the lists loaded. Cancel ends the program.
        /// </summary>
        private void showLogin()
        {
            // The physician lists are loaded fresh before each dialog, so physicians added since
            // the last login appear.
            dsPhysicianUnHideList = m_dbAgent.Get_PhysicianUnHideList();
            dsPhysician = m_dbAgent.Get_Physician();
            login = new FormLogin(dsPhysicianUnHideList, dsPhysician, m_dbAgent.Get_PhysicianAssistantUnHideList(), bComboLogin);
            accessAllow = (login.ShowDialog(this) == DialogResult.OK);
            if (!accessAllow) {
                login.Dispose();
                // appExit ends the message loop; the early return keeps the rest of the login
                // steps from running on a cancelled dialog.
                appExit();
                return;
            }
            physician_id = login.Physician_id;
            assistPhysician_id = login.AssistPhysician_id;
            tPhyName.Text = m_dbAgent.Get_PhysicianName(physician_id);
            tAssist.Text = login.AssistName;
            login.Dispose();
            // The log row id is kept so logOut can write the log-out time to the same row.
            physicianLog_id = m_dbAgent.Add_PhysicianLog(physician_id, DateTime.Now);

            // The admin flag and authorize code come from the already loaded Physician table,
            // filtered to this physician's id. A missing row or a DBNull bAdmin counts as not
            // admin, and a missing row gives an empty authorize code.
            dvPhysician = new DataView(dsPhysician.Tables["Physician"], "Physician_id = " + physician_id, "", DataViewRowState.CurrentRows);
            bAdmin = dvPhysician.Count > 0 && dvPhysician[0]["bAdmin"] != DBNull.Value && Convert.ToBoolean(dvPhysician[0]["bAdmin"]);
            authorizeCode = dvPhysician.Count > 0 ? dvPhysician[0]["AuthorizeCode"].ToString().Trim() : "";
            setMenuItem(bAdmin);
            // Both only touch the menus for an admin, so they are applied again now that bAdmin is known.
            dicomEnable(enDcm);
            norneVanViewEnable(b_norneVanView);
            // Hiding the logo enables the buttons again before the lists are loaded.
            showLogo(false);

            update_patientList(physician_id);
            update_reminderList();
        }

        /// <summary>
        /// Writes the log-out time, clears the lists and the names and locks the window behind the
        /// logo.
        /// </summary>
        private void logOut()
        {
            // The guard keeps a second logout, or one with no open session, from writing a log-out
            // time.
            if (physicianLog_id > 0) {
                m_dbAgent.Update_PhysicianLogOut(physicianLog_id, DateTime.Now);
            }
            physicianLog_id = 0;
            physician_id = 0;
            // The assistant id is reset to -1, while the physician ids are reset to 0.
            assistPhysician_id = -1;
            bAdmin = false;
            tPhyName.Text = "";
            tAssist.Text = "";
            dgPatientList.DataSource = null;
            dgReminderList.DataSource = null;
            // New DataSets drop the previous physician's rows so none of them can show after the
            // next login.
            dsPatient = new DataSet();
            dsReminder = new DataSet();
            dvPatient.Table = null;
            dvReminder.Table = null;
            tTotalAcc.Text = "";
            tVisibleRow.Text = "";
            showLogo(true);
            // setMenuItem(false) disables the main-menu items but still leaves Edit, Profile and
            // Report enabled.
            setMenuItem(false);
        }

        private void bLogOut_Click(object sender, EventArgs e)
        {
            // The top-level Logout item stays clickable while the window is locked, before any
            // database or login.
            if (m_dbAgent == null) return;
            // Logging out goes straight on to a new login; cancelling that dialog ends the
            // program.
            logOut();
            showLogin();
        }

        private void menuSQL_Click(object sender, EventArgs e)
        {
            // The dialog is filled from the configuration file, not from the values in use. OK
            // writes the file only, so the running connection keeps its old settings until the
            // next start.
            FormEditSql formEdit = new FormEditSql();
            formEdit.Server = ConfigureFile.read("/colposcopy/config/server");
            formEdit.Login = ConfigureFile.read("/colposcopy/config/login");
            formEdit.Password = ConfigureFile.read("/colposcopy/config/password");
            formEdit.SqlServiceName = ConfigureFile.read("/colposcopy/config/sqlServiceName");
            formEdit.AutoSqlServiceRun = ConvertToBoolean(ConfigureFile.read("/colposcopy/config/autoSqlService"));
            if (formEdit.ShowDialog(this) == DialogResult.OK) {
                ConfigureFile.update("/colposcopy/config/server", formEdit.Server);
                ConfigureFile.update("/colposcopy/config/login", formEdit.Login);
                ConfigureFile.update("/colposcopy/config/password", formEdit.Password);
                ConfigureFile.update("/colposcopy/config/sqlServiceName", formEdit.SqlServiceName);
                ConfigureFile.update("/colposcopy/config/autoSqlService", formEdit.AutoSqlServiceRun.ToString());
                MessageBox.Show("บันทึกแล้ว จะใช้ค่าใหม่เมื่อเปิดโปรแกรมครั้งต่อไป\nSaved, the new settings are used at the next start.");
            }
            // The dialog is disposed whether it ended with OK or not.
            formEdit.Dispose();
        }

        /// <summary>
        /// Loads the physician's reminders (table Reminder_log) and the status list (table Status)
        /// into the grid, the status filter and the context menu, then applies the filters.
        /// </summary>
        private void update_reminderList()
        {
            // A new DataSet each time, so rows removed in the database do not linger from the
            // previous load.
            dsReminder = new DataSet();
            m_dbAgent.Get_ReminderLog(physician_id, ref dsReminder);
            DataTable status = dsReminder.Tables["Status"];
            // The status chosen for the filter stays chosen after a reload.
            object chosen = cbSearchStatus.SelectedValue;
            // Setting DataSource resets the selection, which is why the chosen status is saved
            // first and put back afterwards.
            cbSearchStatus.DataSource = status;
            cbSearchStatus.DisplayMember = "StatusDes";
            cbSearchStatus.ValueMember = "Status_id";
            if (chosen != null) {
                cbSearchStatus.SelectedValue = chosen;
            }
            // The context menu is rebuilt on every load; without Clear each reload would add the
            // statuses again. Each item keeps its Status_id in Tag for contextMenuRemind_Click.
            contextMenuRemind.MenuItems.Clear();
            foreach (DataRow r in status.Rows) {
                MenuItem item = new MenuItem(r["StatusDes"].ToString().Trim(), new EventHandler(this.contextMenuRemind_Click));
                item.Tag = r["Status_id"];
                contextMenuRemind.MenuItems.Add(item);
            }
            dvReminder.Table = dsReminder.Tables["Reminder_log"];
            dgReminderList.DataSource = dvReminder;
            filterReminderList();
        }

        /// <summary>
        /// Saves the reminder rows changed in the grid (Update_RemiderLog, which writes the table
        /// "ReminderLog") and reloads the list.
        /// </summary>
        private void bReminderUpdate_Click(object sender, EventArgs e)
        {
            if (dvReminder.Table == null) {
                return;
            }
            // EndEdit commits a cell still being edited, so GetChanges also sees the value in the
            // active cell.
            dgReminderList.EndEdit();
            DataTable changes = dvReminder.Table.GetChanges();
            // GetChanges returns null when no row changed; then nothing is saved and the grid is
            // not reloaded.
            if (changes == null) {
                return;
            }
            // Only the changed rows are sent, in a copy of the table renamed before it is put into
            // its own DataSet.
            changes.TableName = "ReminderLog";
            DataSet ds = new DataSet();
            ds.Tables.Add(changes);
            // A result of 0 is treated as failure. The list is reloaded either way, so edits that
            // failed to save are replaced by the database rows.
            if (m_dbAgent.Update_RemiderLog(ds) == 0) {
                MessageBox.Show("บันทึกการแจ้งเตือนไม่สำเร็จ\nThe reminders could not be saved.");
            }
            update_reminderList();
        }

        /// <summary>
        /// The status picked from the context menu is saved at once for each selected reminder
        /// (Update_RemiderStatus).
        /// </summary>
        private void contextMenuRemind_Click(object sender, EventArgs e)
        {
            // The status id comes from the Tag set in update_reminderList.
            int status_id = Convert.ToInt32(((MenuItem)sender).Tag);
            // Each selected reminder is written with its own call; with no selection nothing is
            // written, but the list is still reloaded.
            foreach (DataGridViewRow row in dgReminderList.SelectedRows) {
                // The grid is bound to dvReminder, so each bound item is a DataRowView of
                // Reminder_log.
                DataRowView r = (DataRowView)row.DataBoundItem;
                m_dbAgent.Update_RemiderStatus(Convert.ToInt32(r["ReminderLog_id"]), status_id);
            }
            update_reminderList();
        }


        /// <summary>
        /// Checks license.xml in the startup folder for product, expiry and machine ID and returns
        /// whether it may be used. A missing file, an IMG licence, an unreadable expiry node or a
        /// machine ID error return false at once. An expired date or a wrong machine only set valid
        /// to false, so the checks go on and both messages can appear.
        /// </summary>
        private bool checkLicense()
        {
            bool valid = true;

            LibConfigureFile.CConfigureReader licenseXml = null;
            try { licenseXml = new LibConfigureFile.CConfigureReader(); }
            catch (Exception e) { MessageBox.Show(e.Message); }
            if (!licenseXml.Load(System.Windows.Forms.Application.StartupPath + @"\license.xml"))
            {
                MessageBox.Show("ไม่พบไฟล์ License.xml");
                return false;
            }
            string lokey;
            lokey = "";

            // The version string holds the product flags: "DCM" turns on the DICOM menus, "VIEW"
            // selects the viewer product and "IMG" rejects the file.
            lokey = licenseXml.Read("/license/version");
            this.m_version = lokey;
            // Both enable calls run before any expiry or machine check, so a licence rejected
            // later has already set enDcm and b_norneVanView.
            dicomEnable(m_version.Contains("DCM"));
            
            // norneVanViewEnable returns its argument, so this branch is taken exactly when the
            // version contains "VIEW", and that licence's expiry is read from viewexpires instead
            // of expires.
            if (norneVanViewEnable(m_version.Contains("VIEW"))) {
                try {
                    lokey = licenseXml.Read("/license/viewexpires");
                }
                catch {
                    MessageBox.Show("License.xml ไม่ใช่ของ NorneVanView");
                    return false;
                }
            }
            else {
                if(m_version.Contains("IMG")) {
                    MessageBox.Show("License.xml เป็นของ NorneVanImage ไม่สามารถนำมาใช้กับ NorneVan ได้ครับ กรุณาติดต่อเจ้าหน้าที่");
                    return false;
                }
                
                try {
                    lokey = licenseXml.Read("/license/expires");
                }
                catch {
                    MessageBox.Show("License.xml ไม่ใช่ของ NorneVan กรุณาติดต่อเจ้าหน้าที่");
                    return false;
                }
            }

            // A null expiry read is treated as a licence that never expires.
            if (lokey == null) {
                this.m_expire = "Never Expires";
            } else {
                this.m_expire = lokey;

                // The date is parsed with the th-TH culture's date rules. A date already passed
                // sets valid to false; an expiry still in the future marks the licence as DEMO by
                // adding " DEMO" to m_version.
                if (Convert.ToDateTime(this.m_expire, new System.Globalization.CultureInfo("th-TH")) < DateTime.Now) {
                    MessageBox.Show("Your license had been expired.\nPlease contract you vendor to renew the license.");
                    valid = false;
                } else {
                    this.m_version += " DEMO";
                }
            }
          
            #region VERIFY LICENSE KEY BY SID
            //verify LicenseKey by SID 

            lokey = "";
            lokey = licenseXml.Read("/license/sid");
            this.m_sid = lokey;

            //ตัดสินว่าเป็น 0 หรือ 1 หรือ 2
            int st = 0;
            // The sid length selects which machine ID to compare: shorter than 50 characters means
            // the board serial number, exactly 64 means the hardware fingerprint, and any other
            // length means the UUID. For example, a 64-character sid is compared with
            // GetHardwareFingerprint().
            if (this.m_sid.Length < 50) {
                st = 1; //Type 1 : Machine ID = BaseBoard Serialnumber
            }
            else {
                if (this.m_sid.Length == 64) {
                    st = 2;  //Type 2 : Machine ID = hardware fingerprint
                }
                else {
                    st = 0;  //Type 0 : Machine ID = UUID
                }
            }

            string boardSN = "";
            try {
                switch (st) {
                    case 0:
                        boardSN = ComputerID.UUID();
                        break;
                    case 1:
                        boardSN = ComputerID.BoardSn();
                        break;
                    case 2:
                        boardSN = ComputerID.GetHardwareFingerprint();
                        break;
                }
            }
            catch (Exception e)  {
                MessageBox.Show("ComputerID.UUID() or BaseBoardSN error: " + e.Message + "\nPlease recheck Windows System!");
                return false;
            }
            // The comparison is exact and case-sensitive; any difference from the current
            // machine's ID rejects the licence.
            if (this.m_sid != boardSN) {
                MessageBox.Show("Your license is restricted to the PC,\nyou are not allow to reinstall this license in others PC.\nPlease contract you vendor to renew the license.");
                valid = false;
            }
            //checked LicenseKey By SID
            #endregion

            return valid;
        }

        

        /// <summary>
        /// Records whether the viewer product is licensed and returns the same value. For an admin,
        /// the video, video device and foot menus are disabled while it is true.
        /// </summary>
        private bool norneVanViewEnable(bool en)
        {
            b_norneVanView = en;
            if(bAdmin){
            menuVideo.Enabled = !en;
            menuVideoDevice.Enabled = !en;
            menuFoot.Enabled = !en;
            }

            return en;
        }

        /// <summary>
        /// Records whether DICOM is licensed and, for an admin only, enables or disables the PACS
        /// and MWL menus to match.
        /// </summary>
        private void dicomEnable(bool en)
        {
            enDcm = en;
            if (bAdmin)
            {
                menuPacs.Enabled = en;
                menuMwl.Enabled = en;
            }
        }



        /// <summary>
        /// Verifies the XML digital signature in license.xml with the RSA public key in the
        /// embedded resource Colposcopy.PubKey.xml. Failing to read the key, load the file, find
        /// the signature or check it shows a message and returns false; a signature that does not
        /// match also shows a message.
        /// </summary>
        private bool checkSignature()
        {

            Assembly assy=null; 
            try
            {
            assy = Assembly.GetExecutingAssembly();
            }
            catch (Exception d)
            {
                MessageBox.Show("1"+d.Message);

            }

            # region FROM ResouceFile

            string pubKeyXml = string.Empty;
            try{
                // The resource name is the default namespace followed by the file name.
                StreamReader sr = new StreamReader(assy.GetManifestResourceStream("Colposcopy.PubKey.xml"));
                pubKeyXml = sr.ReadToEnd();
                sr.Close();
            }
            catch(Exception e){
                MessageBox.Show(String.Format("Error: could not import public key: {0}\n", e.Message));
                return false;
            }
            #endregion

            RSACryptoServiceProvider rsaKey = null;
            XmlDocument licenseXmlDoc = null;
            
            try{
                rsaKey= new RSACryptoServiceProvider();
                // FromXmlString loads only the public key parts, which is all CheckSignature
                // needs.
                rsaKey.FromXmlString(pubKeyXml);
                licenseXmlDoc = new XmlDocument();
            }
            catch(Exception e){
                MessageBox.Show(e.Message + "RSACryptoServiceProvider" );
            }
            try{
                licenseXmlDoc.Load(System.Windows.Forms.Application.StartupPath + @"\license.xml");
            }
            catch(Exception e){
                MessageBox.Show("license.xml file error: " + e.Message);
                return false;
            }


            SignedXml key_SignedXml;
            try{
                key_SignedXml = new SignedXml(licenseXmlDoc);
            }
            catch(Exception e){
                MessageBox.Show("SignedXML" + e.Message);
                return false;
            }

            try{
                // Localizing your Signature element
                XmlNodeList elem_SignedXmlList = licenseXmlDoc.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#");
                XmlElement elem_SignedXml = (XmlElement)elem_SignedXmlList[0];
                
                // Load parsed signature to SignedXML object
                key_SignedXml.LoadXml(elem_SignedXml);

            }catch{
                MessageBox.Show("Error: no signature found.");
                return false;
            }

            bool checkSignature = false;
            try{
                // CheckSignature recomputes the digest of the signed document and verifies it with
                // the public key; any change to license.xml after signing makes it return false.
                checkSignature = key_SignedXml.CheckSignature(rsaKey);
            }
            catch(Exception e){
                MessageBox.Show("7"+e.Message);
                return false;
            }

            if (!checkSignature) {
                MessageBox.Show("FAILED: The license.xml file Signature is invalid.\nPlease send the Requested License File to your vendor.\nThen copy license.xml into the Application folder");
            }

            return checkSignature;
        }
        
        /// <summary>
        /// true covers the whole form with the logo and disables the main buttons; false hides it,
        /// sets its height to 0 and enables them again.
        /// </summary>
        private void showLogo(bool b)
        {
            if (b) {
                this.pictureBox1.Width = this.Width;
                this.pictureBox1.Height = this.Height;
                this.pictureBox1.Show();
                this.entireButton(false);
            }
            else {
                this.pictureBox1.Hide();
                this.entireButton(true);
                this.pictureBox1.Height = 0;
            }
        }

        /// <summary>
        /// Turns the seven main buttons on or off together, the Logout button among them.
        /// </summary>
        private void entireButton(bool b) {
            this.bPatientAdd.Enabled = b;
            this.bPatientDetail.Enabled = b;
            this.bPatientEdit.Enabled = b;
            this.bVisitReport.Enabled = b;
            this.bLogOut.Enabled = b;
            this.bReminderUpdate.Enabled = b;
            this.bRemindReport.Enabled = b;
        }

        /// <summary>
        /// Every item under the main menu follows b; Edit, Profile and Report are then enabled in
        /// any case, so they stay usable before login.
        /// </summary>
        private void setMenuItem(bool b)
        {
            foreach (ToolStripItem t in mainMenu1.DropDownItems) {
                t.Enabled = b;
            }
            
            this.mnuEdit.Enabled = true;
            this.menuProfile.Enabled = true;
            this.mnuReport.Enabled = true;
        }
        
        private void appExit()
        {
            // Application.Exit closes all forms and ends the message loop after the current
            // handler returns; it does not stop the code that called it.
            Application.Exit();
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the designer-created components and is disposed only on an explicit
            // Dispose, not during finalization.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
