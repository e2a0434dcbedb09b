/*
 * Sets up the main colposcopy window and decides whether the program may run. The constructor
 * builds the designer controls, hooks search, grid and form events, and loads the colposcopy.conf
 * configure file into a static property. On close, the window layout is written back to that file,
 * but only once setup has marked it loaded. checkLicense reads license.xml for the version flags,
 * the expiry date and a machine id that must match this PC. checkSignature verifies license.xml
 * against an RSA public key embedded as a resource. Small helpers toggle the logo, the buttons and
 * the menus.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.IO;
using System.Xml;
using System.Management;
using System.Reflection;
using System.ServiceProcess;
using System.Data.Sql;
using System.Net.NetworkInformation;
using FootStramp;
using LibConfigureFile;
using Microsoft.Win32;
using ViewClass;
using TargaIOClass;


namespace Colposcopy
{
   public partial class Mainform : System.Windows.Forms.Form
   {
      private System.Windows.Forms.TabControl tabControl1;
      private System.Windows.Forms.TabPage tabPatientList;
      private System.Data.DataSet dsReminder = new DataSet();
      private System.Windows.Forms.TabPage tabReminder;
      private System.Windows.Forms.Label label2;
      private System.ComponentModel.IContainer components;
      private DbAgent.CDbAgent m_dbAgent;
      private System.Data.DataSet dsPatient = new DataSet();

      private System.Windows.Forms.Button bPatientAdd;
      private System.Windows.Forms.Button bPatientEdit;

      int physician_id;
      int assistPhysician_id;
      int physicianLog_id;

      private System.Windows.Forms.TextBox tPhyName;
      private System.Windows.Forms.Button bLogOut;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.TextBox tMachine;
      private FormLogin login;
      private Button bReminderUpdate;
      private Button bPatientDetail;
      private bool exitClick = false;
      private bool bEnableFoot = true;
      private ContextMenu contextMenuRemind;
      private Button bVisitReport;
      private Button bRemindReport;
      private Label label5;
      private TextBox tTotalAcc;
      private PictureBox pictureBox1;
      private DataSet dsPhysician;
      private DataSet dsPhysicianUnHideList;
      private DataView dvPhysician;
      private DataView dvPatient;
      private DataView dvReminder;
      private string authorizeCode = null;
      private bool accessAllow = false;
      string path;
      string m_strConfigurePath;
      string m_server;
      string m_login;
      string m_password;
      string m_sqlServiceName;
      string m_licenseType;
      private string m_capture;
      private string m_footName;
      private bool b_autoSqlService;
      /// <summary>
      /// Gates the menu changes in norneVanViewEnable and dicomEnable; while false those methods
      /// only record their flag.
      /// </summary>
      private bool bAdmin;
      private string m_version;
      private string m_expire;
      private string m_regStatus;
      private string m_sid;
      /// <summary>
      /// Appended to the window title by the constructor after " V.".
      /// </summary>
      private const string _swVersion = "12.0.3(x64)DCM";
      private const string _delPw = "<PASSWORD>";
      private const string _embedAdmin = "<PASSWORD>";
      /// <summary>
      /// Set from the license version by norneVanViewEnable: true when the version contains "VIEW".
      /// </summary>
      bool b_norneVanView = false;
      int picWidth;
      int picHeight;
      int p9W;
      int p9H;

      int pBigW;
      int pBigH;

      int m_UserInternalCapture;
      string m_ExeCommand;
      string m_ExeArguments;
      string m_WatchVdoFolder;
      string m_WatchImgFolder;
      string m_videoFilter;
      string m_ImageFilter;
      int installUnit_id = 0;
      private TextBox tSearchPatient;
      private Label label3;
      private Label label6;
      private TextBox tSearchReminder;
      private ComboBox cbSearchStatus;
      private CheckBox cbEnableStatus;
      private Label label8;
      private Label label9;
      private TextBox tSearchHn;
      private TextBox tVisibleRow;
      private Label label15;
      private DataGridView dgPatientList;
      private DataGridView dgReminderList;
      /// <summary>
      /// Has four slots, the same count as the four column names in searchFields.
      /// </summary>
      string[] searchData = new string[4];
      String[] searchFields = new string[] { "FirstName", "HN", "IdCard", "LastName" };
      string headAlign = "Left";
      private int recLimit = 600;
      private string localAe = "";
      private string targetAe = "";
      private string pacsHost = "";
      private string pacsPort = "";
      private string modality = "";
      private string accNumPrefix = "";



      private SplitContainer splitContainer1;
      private SplitContainer splitContainer2;
      private SplitContainer splitContainer3;
      private SplitContainer splitContainer4;
      private SplitContainer splitContainer5;
      /// <summary>
      /// Static, so every Mainform shares one configure file object; each constructor call replaces
      /// it with a fresh one.
      /// </summary>
      private static LibConfigureFile.ClassConfigureFile configFile;
      /// <summary>
      /// Starts true and is overwritten by dicomEnable according to whether the license version
      /// contains "DCM".
      /// </summary>
      private bool enDcm = true;
      private Label label4;
      private TextBox tSearchId;
      /// <summary>
      /// Both folders sit under the executable's startup directory.
      /// </summary>
      private string hisReportPath = System.Windows.Forms.Application.StartupPath + @"\historyReport";
      private string dicomFolder = System.Windows.Forms.Application.StartupPath + @"\dicom";
      private string dbVersion = "";
      string logFilePath;
      /// <summary>
      /// Built by the constructor as migrationLog.txt inside the shared NorneVan\Logs folder.
      /// </summary>
      private string migrationLogFile;
      bool bAutoGenAccNum = true;
      bool bComboLogin = true;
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
      /// tMwlSearchHn's TextChanged handler filters this table's DefaultView, so it must hold a
      /// table before that text box is edited.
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
      /// <summary>
      /// While false, closing the form writes nothing to the configure file, because
      /// updateConfigFile checks this flag first.
      /// </summary>
      bool bMainformSetupHadloaded = false;
      string pInitial;
      string pName;
      string pSurName;
      string pHn;
      string pBd;

      string mwlDateFormat;
      string mwlNameSeperator;
      string mwlCulture;
      string mwlNameFormat;
      /// <summary>
      /// InitializeComponent must run before the event wiring below, because every control
      /// referenced afterwards is created there.
      /// </summary>
      public Mainform()
      {
         //
         // Required for Windows Form Designer support
         //
         InitializeComponent();

         // Uses the machine-wide application data folder; CreateDirectory does nothing when the
         // folder already exists, so repeated starts are harmless.
         string migrationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "NorneVan", "Logs");
         Directory.CreateDirectory(migrationPath);
         migrationLogFile = Path.Combine(migrationPath, "migrationLog.txt");

         // With the constant shown, a title "Form" becomes "Form V.12.0.3(x64)DCM".
         this.Text = this.Text + " V." + _swVersion;
         dvPatient = new DataView();
         dvReminder = new DataView();

         // These handlers are attached in code in addition to whatever the designer attached, so
         // each fires once per event only if the designer did not wire the same method.
         this.dgPatientList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.dgPatientList_MouseDoubleClick);
         this.dgReminderList.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgReminderList_CellFormatting);
         tSearchPatient.TextChanged += new System.EventHandler(this.tSearchPatient_TextChanged);
         tSearchSurName.TextChanged += new System.EventHandler(this.tSearchSurName_TextChanged);
         tSearchHn.TextChanged += new System.EventHandler(this.tSearchHn_TextChanged);
         tSearchId.TextChanged += new EventHandler(this.tSearchId_TextChanged);
         tSearchReminder.TextChanged += new System.EventHandler(this.tSearchReminder_TextChanged);
         cbSearchStatus.SelectedValueChanged += new System.EventHandler(this.cbSearchStatus_SelectedValueChanged);
         cbEnableStatus.CheckedChanged += new System.EventHandler(this.cbEnableStatus_CheckedChanged);
         tMwlSearchHn.TextChanged += new System.EventHandler(this.TMwlSearchHn_TextChanged);
         
         path = Application.StartupPath;
         // The configure file is always colposcopy.conf beside the executable, with no fallback
         // location.
         String configureFile = Application.StartupPath + @"\colposcopy.conf";
         m_strConfigurePath = configureFile;

         // Stored through the static property, so other code reads the same configure object.
         ConfigureFile = new LibConfigureFile.ClassConfigureFile(m_strConfigurePath);
         this.Closing += new System.ComponentModel.CancelEventHandler(Mainform_Closing);

         // FormClosed is where the layout gets saved; Closing is hooked separately to
         // Mainform_Closing.
         this.FormClosed += new FormClosedEventHandler(this.Mainform_FormClosed);
         this.Load += new System.EventHandler(this.Mainform_Load);
         cbSearchPatList.CheckedChanged += new System.EventHandler(CbSearchPatList_CheckedChanged);
         // Turns on double buffering for the worklist grid and the patient grid through the
         // reflection helper below.
         doubleBuffered(this.dgvWorklist, true);
         doubleBuffered(this.dgPatientList, true);


      }
      public static ClassConfigureFile ConfigureFile
      {
         get { return configFile; }
         set { configFile = value; }
      }
      /// <summary>
      /// Quotes in the text are doubled so the filter stays valid: typing O'Ne produces [Patient
      /// ID] LIKE 'O''Ne%', matching IDs that start with O'Ne. Square brackets are needed because
      /// the column name has a space. Empty text gives LIKE '%', which shows every row with a
      /// non-null ID.
      /// </summary>
      private void TMwlSearchHn_TextChanged(object sender, EventArgs e)
      {
         rq.DefaultView.RowFilter = "[Patient ID] LIKE '" + tMwlSearchHn.Text.Replace("'", "''") + "%'";
      }
      /// <summary>
      /// Persists the layout after the form has closed, while the controls are still readable.
      /// </summary>
      void Mainform_FormClosed(object sender, FormClosedEventArgs e)
      {
         this.updateConfigFile();
      }

      /// <summary>
      /// Writes the HideMwlPane check state, seven splitter distances and the window position as
      /// text values under /colposcopy/config.
      /// </summary>
      private void updateConfigFile()
      {
         if (bMainformSetupHadloaded)
         {
            string wStr = mnuHideMwl.Checked.ToString();
            ConfigureFile.update(@"/colposcopy/config/HideMwlPane", wStr);

            // Each splitter distance is saved as a plain integer string under MainSplit1 through
            // MainSplit7, in container order.
            wStr = splitContainer1.SplitterDistance.ToString();
            ConfigureFile.update(@"/colposcopy/config/MainSplit1", wStr);
            wStr = splitContainer2.SplitterDistance.ToString();
            ConfigureFile.update(@"/colposcopy/config/MainSplit2", wStr);
            wStr = splitContainer3.SplitterDistance.ToString();
            ConfigureFile.update(@"/colposcopy/config/MainSplit3", wStr);
            wStr = splitContainer4.SplitterDistance.ToString();
            ConfigureFile.update(@"/colposcopy/config/MainSplit4", wStr);
            wStr = splitContainer5.SplitterDistance.ToString();
            ConfigureFile.update(@"/colposcopy/config/MainSplit5", wStr);
            wStr = splitContainer6.SplitterDistance.ToString();
            ConfigureFile.update(@"/colposcopy/config/MainSplit6", wStr);
            wStr = splitContainer7.SplitterDistance.ToString();
            ConfigureFile.update(@"/colposcopy/config/MainSplit7", wStr);

            Point p;
            // A maximized or minimized window's Location is not its normal position, so
            // RestoreBounds is used then. For example, a maximized window that would restore at
            // 120,80 saves "120,80".
            if (this.WindowState == FormWindowState.Normal)
            {
               p = this.Location;
            }
            else
            {
               p = this.RestoreBounds.Location;
            }
            ConfigureFile.update(@"/colposcopy/config/MainLocation", string.Format("{0},{1}", p.X, p.Y));
         }
      }

      /// <summary>
      /// DoubleBuffered is a protected property of Control, so it is reached through reflection
      /// with NonPublic | Instance binding flags.
      /// </summary>
      void doubleBuffered(DataGridView dgv, bool setting)
      {
         Type dgvType = dgv.GetType();
         // In a terminal server session the grid is left as it is and setting is ignored.
         if (!SystemInformation.TerminalServerSession)
         {
            PropertyInfo pi;
            pi = dgvType.GetProperty("DoubleBuffered",
              BindingFlags.Instance | BindingFlags.NonPublic);
            pi.SetValue(dgv, setting, null);
         }
      }

      /// <summary>
      /// Trims the displayed text of data cells only. Header cells have RowIndex -1 and are
      /// skipped, as are null values; the underlying data is unchanged.
      /// </summary>
      private void dgReminderList_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
      {
         if (e.RowIndex > -1 && e.Value != null)
            e.Value = e.Value.ToString().Trim();
      }

      /// <summary>
      /// A double click opens the detail view only when at least one row is selected.
      /// </summary>
      private void dgPatientList_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
      {
         if (dgPatientList.SelectedRows.Count > 0)
            showPatientDetail();
      }

      /// <summary>
      /// Returns false at once for a missing license file, a wrong product or an unreadable machine
      /// id. Expiry and machine mismatches instead set bResult to false and let the remaining
      /// checks run, so both messages can appear.
      /// </summary>
      private bool checkLicense()
      {
         bool bResult = true;
         CConfigureReader licenseReader = null;
         try
         {
            licenseReader = new CConfigureReader();
         }
         catch (Exception err)
         {
            MessageBox.Show(err.Message);
         }
         // The license is always read from license.xml in the startup folder; a failed load shows
         // a Thai not-found message and returns false.
         if (!licenseReader.Load(Application.StartupPath + @"\license.xml"))
         {
            MessageBox.Show("ไม่พบไฟล์ License.xml");
            return false;
         }

         string tStr = "";

         // The version string drives the feature switches: containing "DCM" enables the DICOM
         // menus through dicomEnable.
         tStr = licenseReader.Read("/license/version");
         m_version = tStr;
         dicomEnable(m_version.Contains("DCM"));
         // norneVanViewEnable returns its argument, so this branch runs only for versions without
         // "VIEW". Those either carry "IMG" and are rejected, or read the normal expiry element.
         // "VIEW" versions read viewexpires instead.
         if (!norneVanViewEnable(m_version.Contains("VIEW")))
         {
            if (m_version.Contains("IMG"))
            {
               MessageBox.Show("License.xml เป็นของ NorneVanImage ไม่สามารถนำมาใช้กับ NorneVan ได้ครับ กรุณาติดต่อเจ้าหน้าที่");
               return false;
            }
            else
            {
               try
               {
                  tStr = licenseReader.Read("/license/expires");
               }
               catch
               {
                  MessageBox.Show("License.xml ไม่ใช่ของ NorneVan กรุณาติดต่อเจ้าหน้าที่");
                  return false;
               }
            }
         }
         else
         {
            try
            {
               tStr = licenseReader.Read("/license/viewexpires");
            }
            catch
            {
               MessageBox.Show("License.xml ไม่ใช่ของ NorneVanView");
               return false;
            }
         }

         // A null expiry element is treated as a license with no end date.
         if (tStr == null)
         {
            m_expire = "Never Expires";
         }
         else
         {
            m_expire = tStr;
            // Parsed with th-TH, whose default calendar is Thai Buddhist, so years are read in
            // that era. For example, 1/1/2570 means 1 January 2027, and the license counts as
            // expired once the current time passes that date.
            if (Convert.ToDateTime(m_expire, new CultureInfo("th-TH")) < System.DateTime.Now)
            {

               MessageBox.Show("Your license had been expired.\nPlease contract you vendor to renew the license.");
               bResult = false;
            }
            else
            {
               m_version = m_version + " DEMO";
            }
         }
         tStr = "";
         tStr = licenseReader.Read("/license/sid");
         m_sid = tStr;

         // The length of the stored sid picks how this PC's id is computed. Under 50 characters
         // uses the board serial number, exactly 64 uses the hardware fingerprint, and any other
         // length (50–63 or over 64) uses the UUID.
         int sidType = 0;
         if (m_sid.Length < 50)
            sidType = 1;          // BoardSerial Number case access
         else if (m_sid.Length == 64)
            sidType = 2;          // HW Fingerprint
         else
            sidType = 0;

         string newsid = "";
         try
         {
            switch (sidType)
            {
               case 0:
                  newsid = ComputerID.UUID();
                  break;
               case 1:
                  newsid = ComputerID.BoardSn();
                  break;
               case 2:
                  newsid = ComputerID.GetHardwareFingerprint();
                  break;
            }
         }
         catch (Exception ex)
         {
            MessageBox.Show("ComputerID.UUID() or BaseBoardSN error: " + ex.Message + "\nPlease recheck Windows System!");
            return false;
         }

         // The comparison is an exact, case-sensitive string match against the freshly computed
         // id.
         if (m_sid != newsid)
         {
            MessageBox.Show("Your license is restricted to the PC,\nyou are not allow to reinstall this license in others PC.\nPlease contract you vendor to renew the license.");
            bResult = false;
         }
         return bResult;
      }
      // *********** view *****************
      private bool norneVanViewEnable(bool en)
      {
         b_norneVanView = en;
         if (bAdmin)
         {
            menuVideo.Enabled = !en;
            menuVideoDevice.Enabled = !en;
            menuFoot.Enabled = !en;
         }
         return en;
      }
      /// <summary>
      /// Records the DICOM flag; for admins it also enables or disables the PACS and MWL menus to
      /// match.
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
      /// Reads the public key from the embedded resource Colposcopy.PubKey.xml, loads license.xml
      /// and verifies its XML-DSig signature with that key. Every failure path shows a message and
      /// returns false; true comes only from a passing CheckSignature.
      /// </summary>
      private bool checkSignature()
      {
         System.Reflection.Assembly codeBase = null;
         try
         {
            codeBase = System.Reflection.Assembly.GetExecutingAssembly();
         }
         catch(Exception back)
         {
            MessageBox.Show(@"1" + back.Message);
         }
         string xmlPublicKey = string.Empty;
         try
         {
            // The resource name must match the assembly's embedded resource name exactly, or
            // GetManifestResourceStream yields no stream and the catch returns false.
            System.IO.StreamReader readpc = new System.IO.StreamReader(
                codeBase.GetManifestResourceStream("Colposcopy.PubKey.xml"));
            xmlPublicKey = readpc.ReadToEnd();
            readpc.Close();
         }
         catch (Exception back)
         {
            MessageBox.Show("Error: could not import public key: {0}\n" + back.Message);
            return false;
         }

         RSACryptoServiceProvider rsaKey = null;
         XmlDocument xmlDoc = null;
         try
         {
            rsaKey = new RSACryptoServiceProvider();
            rsaKey.FromXmlString(xmlPublicKey);
            xmlDoc = new XmlDocument();
         }
         catch (Exception back)
         {
            MessageBox.Show(back.Message +"RSACryptoServiceProvider");
         }

         try
         {
            xmlDoc.Load(Application.StartupPath + @"\license.xml");
         }
         catch (Exception back)
         {
            MessageBox.Show("license.xml file error: " + back.Message);
            return false;
         }
         SignedXml signedXml = null;
         try
         {
            signedXml = new SignedXml(xmlDoc);
         }
         catch (Exception back)
         {
            MessageBox.Show("SignedXML" + back.Message);
            return false;
         }

         try
         {// Find the "Signature" node and create a new
          // XmlNodeList object.
            XmlNode dsSignature = xmlDoc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0];
            // Load the signature node.
            signedXml.LoadXml((XmlElement)dsSignature);
         }
         catch
         {
            MessageBox.Show("Error: no signature found.");
            return false;
         }
         bool portsPass = false;
         try
         {
            // Passing the key makes the check use the embedded public key, not any key information
            // carried inside the signature.
            portsPass = signedXml.CheckSignature(rsaKey);
         }
         catch (Exception back)
         {
            MessageBox.Show(@"7" + back.Message);
            return false;
         }
         if (portsPass == false)
         {
            MessageBox.Show("FAILED: The license.xml file Signature is invalid.\nPlease send the Requested License File to your vendor.\nThen copy license.xml into the Application folder");
         }
         return portsPass;
      }
      /// <summary>
      /// When shown, the logo is stretched to the form's current size and the action buttons are
      /// disabled. Hiding it re-enables them and collapses the picture's height to 0.
      /// </summary>
      private void showLogo(bool b)
      {
         if (b)
         {
            pictureBox1.Width = this.Width;
            pictureBox1.Height = this.Height;
            pictureBox1.Show();
            entireButton(false);
         }
         else
         {
            pictureBox1.Hide();
            entireButton(true);
            pictureBox1.Height = 0;
         }
      }
      /// <summary>
      /// Toggles the seven patient, report, reminder and logout buttons together.
      /// </summary>
      private void entireButton(bool b)
      {
         bPatientAdd.Enabled = b;
         bPatientDetail.Enabled = b;
         bPatientEdit.Enabled = b;
         bVisitReport.Enabled = b;
         bLogOut.Enabled = b;
         bReminderUpdate.Enabled = b;
         bRemindReport.Enabled = b;
      }
      /// <summary>
      /// Sets every item in the main menu's dropdown to b, then enables mnuEdit, menuProfile and
      /// mnuReport whatever b is.
      /// </summary>
      private void setMenuItem(bool b)
      {
         foreach (ToolStripItem menu in this.mainMenu1.DropDownItems)
            menu.Enabled = b;
         this.mnuEdit.Enabled = true;
         this.menuProfile.Enabled = true;
         this.mnuReport.Enabled = true;
      }
      /// <summary>
      /// Ends the whole application's message loops, not just this form.
      /// </summary>
      private void appExit()
      {
         Application.Exit();
      }
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }
   }
}
