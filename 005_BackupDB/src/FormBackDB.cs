/*
 * Windows Forms utility that backs up and restores the Colposcopy SQL Server database. It detaches
 * the database, copies its MDF data file to or from a path the user picks, and reattaches it from
 * the fixed data folder under the application directory. At startup, server, login and password
 * come from colposcopy.conf. They feed one agent bound to the master catalog, which handles every
 * attach and detach, while each schema-update menu click builds a fresh agent on the Colposcopy
 * catalog. Backup and restore run in a fixed order: detachDB, then the file copy, then attachDB.
 * All work runs on the UI thread, so progress lines are appended to the status box with explicit
 * repaints between blocking steps.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data.SqlClient;
using System.ComponentModel;

using DbAgent;
using LibConfigureFile;
using System.Threading;
using System.Data;

namespace BackupDB
{
	/// <summary>
	/// Single main window holding the connection settings and the database agents that every
	/// handler shares.
	/// </summary>
	public class FormBackDB : System.Windows.Forms.Form
	{
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Button bBackup;
        private System.Windows.Forms.Button bRestore;
        private System.Windows.Forms.TextBox tStatus;
        private System.Windows.Forms.Button bExit;
        private System.Windows.Forms.MainMenu mainMenu1;
        private MenuItem menuItem1;
        private MenuItem menuDetached;
        private MenuItem menuAttached;
        private MenuItem menuItem2;
        private MenuItem menuUpdateV135;
        private MenuItem menuUpdateV137;
        private MenuItem menuItem3;
        private MenuItem menuUpdateV300;
        private MenuItem menuComboSorting;
        private Label label2;
        private MenuItem menuItem4;
        private MenuItem menuItem5;
        private MenuItem mnyAddStoreMasterV7;
        private Label label1;
        private System.ComponentModel.IContainer components;
		/// <summary>
		/// Agent on the master catalog, created once in the constructor; attachDB, detachDB and
		/// menuAttached_Click all go through it.
		/// </summary>
		private CDbAgent m_dbMaster;
		/// <summary>
		/// Agent on the Colposcopy catalog, replaced on each update-menu click, so it stays null
		/// until the first such click.
		/// </summary>
		private CDbAgent m_dbColpo;
		/// <summary>
		/// Connection settings read once from the config file; testSqlConnection and every new
		/// agent reuse them.
		/// </summary>
		string m_server, m_login, m_password;

        public FormBackDB()
		{
			InitializeComponent();

			// The config file is expected beside the executable, the same directory whose data
			// folder backup, restore and attachDB use.
			string dirName = Application.StartupPath+"\\colposcopy.conf";

			CConfigureReader    config	= new CConfigureReader();
			config.Load(dirName);

			m_server	= config.Read("/colposcopy/config/server");
			m_login		= config.Read("/colposcopy/config/login");
			m_password	= config.Read("/colposcopy/config/password");
			// The agent targets master rather than Colposcopy, because the Colposcopy database
			// itself is detached and attached through it.
			m_dbMaster = new CDbAgent(m_server,  m_login,  m_password, "master");
			// The title shows the server so the operator sees which instance will be touched.
			this.Text = "Server: "+m_server;
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout: the Detached, Attached, Update Database and FixMissing menus are
		/// created hidden, so Adminstrator &gt; Alter View_ExcelColpoAssessment is the only visible
		/// menu action, though every handler stays wired. ControlBox is off, leaving the Exit
		/// button as the way to close.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBackDB));
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.bBackup = new System.Windows.Forms.Button();
			this.bRestore = new System.Windows.Forms.Button();
			this.tStatus = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.bExit = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuDetached = new System.Windows.Forms.MenuItem();
			this.menuAttached = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuUpdateV135 = new System.Windows.Forms.MenuItem();
			this.menuUpdateV137 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuUpdateV300 = new System.Windows.Forms.MenuItem();
			this.menuComboSorting = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.mnyAddStoreMasterV7 = new System.Windows.Forms.MenuItem();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// bBackup
			// 
			this.bBackup.Location = new System.Drawing.Point(96, 462);
			this.bBackup.Name = "bBackup";
			this.bBackup.Size = new System.Drawing.Size(106, 36);
			this.bBackup.TabIndex = 0;
			this.bBackup.Text = "Backup";
			this.bBackup.Click += new System.EventHandler(this.bBackup_Click);
			// 
			// bRestore
			// 
			this.bRestore.Location = new System.Drawing.Point(240, 462);
			this.bRestore.Name = "bRestore";
			this.bRestore.Size = new System.Drawing.Size(106, 36);
			this.bRestore.TabIndex = 1;
			this.bRestore.Text = "Restore";
			this.bRestore.Click += new System.EventHandler(this.bRestore_Click);
			// 
			// tStatus
			// 
			this.tStatus.AcceptsReturn = true;
			this.tStatus.BackColor = System.Drawing.Color.DarkKhaki;
			this.tStatus.Location = new System.Drawing.Point(10, 37);
			this.tStatus.Multiline = true;
			this.tStatus.Name = "tStatus";
			this.tStatus.ReadOnly = true;
			this.tStatus.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tStatus.Size = new System.Drawing.Size(595, 415);
			this.tStatus.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(19, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(355, 19);
			this.label1.TabIndex = 3;
			this.label1.Text = "Status:";
			// 
			// bExit
			// 
			this.bExit.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bExit.Location = new System.Drawing.Point(384, 462);
			this.bExit.Name = "bExit";
			this.bExit.Size = new System.Drawing.Size(106, 36);
			this.bExit.TabIndex = 4;
			this.bExit.Text = "Exit";
			this.bExit.Click += new System.EventHandler(this.button1_Click);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItem1,
			this.menuItem2,
			this.menuItem5});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuDetached,
			this.menuAttached,
			this.menuItem4});
			this.menuItem1.Text = "Adminstrator";
			// 
			// menuDetached
			// 
			this.menuDetached.Index = 0;
			this.menuDetached.Text = "Detached Colpoccopy Database";
			this.menuDetached.Visible = false;
			this.menuDetached.Click += new System.EventHandler(this.menuDetached_Click);
			// 
			// menuAttached
			// 
			this.menuAttached.Index = 1;
			this.menuAttached.Text = "Attached Colpscopy Database";
			this.menuAttached.Visible = false;
			this.menuAttached.Click += new System.EventHandler(this.menuAttached_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "Alter View_ExcelColpoAssessment";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuUpdateV135,
			this.menuUpdateV137,
			this.menuItem3,
			this.menuUpdateV300,
			this.menuComboSorting});
			this.menuItem2.Text = "Update Database";
			this.menuItem2.Visible = false;
			// 
			// menuUpdateV135
			// 
			this.menuUpdateV135.Index = 0;
			this.menuUpdateV135.Text = "Update To V1.3.5";
			this.menuUpdateV135.Click += new System.EventHandler(this.menuUpdateV135_Click);
			// 
			// menuUpdateV137
			// 
			this.menuUpdateV137.Index = 1;
			this.menuUpdateV137.Text = "Update To V1.3.7";
			this.menuUpdateV137.Click += new System.EventHandler(this.menuUpdateV137_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "Update To V1.5.0";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuUpdateV300
			// 
			this.menuUpdateV300.Index = 3;
			this.menuUpdateV300.Text = "Update To V3.0.0";
			this.menuUpdateV300.Click += new System.EventHandler(this.menuUpdateV300_Click);
			// 
			// menuComboSorting
			// 
			this.menuComboSorting.Index = 4;
			this.menuComboSorting.Text = "Update StoreProcedureForComboBox-SortingEnable";
			this.menuComboSorting.Click += new System.EventHandler(this.menuComboSorting_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnyAddStoreMasterV7});
			this.menuItem5.Text = "FixMissingStoreProcedureV7.0.0";
			this.menuItem5.Visible = false;
			// 
			// mnyAddStoreMasterV7
			// 
			this.mnyAddStoreMasterV7.Index = 0;
			this.mnyAddStoreMasterV7.Text = "Add StoreProcedure Add* (MasterFile) for V7.0.0";
			this.mnyAddStoreMasterV7.Click += new System.EventHandler(this.mnyAddStoreMasterV7_Click_1);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(10, 462);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(53, 17);
			this.label2.TabIndex = 5;
			this.label2.Text = "V:5.0.6";
			// 
			// FormBackDB
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(608, 512);
			this.ControlBox = false;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.bExit);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tStatus);
			this.Controls.Add(this.bRestore);
			this.Controls.Add(this.bBackup);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "FormBackDB";
			this.Text = "Utility Database";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Windows Forms and its file dialogs need a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
        static void Main()
        {
            Application.Run(new FormBackDB());
        }
		/// <summary>
		/// Detaches the database, copies the live MDF from the fixed data folder to the chosen
		/// path, then reattaches it; only the MDF is copied, not the log file.
		/// </summary>
		private void bBackup_Click(object sender, System.EventArgs e)
		{
			bool status=true;
            // The buttons stay off until the end so a second click cannot start an overlapping
            // detach; menu items are not disabled.
            buttonEnable(false);

			tStatus.Text = "Backup process...\r\n";

            saveFileDialog1.FileName = "Colposcopy_Data";
            saveFileDialog1.Filter = "DB file|*.MDF";
            // Cancelling the dialog skips both detach and attach and only re-enables the buttons.
            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                String backup_filename = saveFileDialog1.FileName;
                string orginal_filename = Application.StartupPath + "\\data\\Colposcopy_Data.MDF";
				
				// detach DB.
				if (detachDB()) 
				{
                    try
                    {
                        // Overwrite is allowed, so picking an existing file replaces it.
                        File.Copy(orginal_filename, backup_filename, true);
                    }
                    catch (Exception e1)
                    {
                        MessageBox.Show(e1.Message);
                        tStatus.Text += " - Error copy backup file.\r\n";
						status = false;
					}

					if (status) 
					{
						tStatus.Text += " - Copy backup file succesfully.\r\n";
					}
				}

				// Reattach runs whenever the dialog was accepted, including after a failed detach
				// or copy, and its result is not checked.
				attachDB();
				
			}
            buttonEnable(true);

        }

        /// <summary>
        /// Toggles only the three buttons; backup, restore, attach and the update handlers pair a
        /// false call with a true call on each exit path.
        /// </summary>
        private void buttonEnable(bool b) 
		{
			bRestore.Enabled = b;
			bBackup.Enabled = b;
			bExit.Enabled = b;
		}

		/// <summary>
		/// Detaches the database, overwrites the fixed-path MDF with the chosen file, then
		/// reattaches from the fixed path, so the copy direction is the reverse of backup.
		/// </summary>
		private void bRestore_Click(object sender, System.EventArgs e)
		{
			bool status=true;
            buttonEnable(false);

			tStatus.Text = "Restore process...\r\n";

            openFileDialog1.FileName = "Colposcopy_Data";
            openFileDialog1.Filter = "DB file|*.MDF";
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK) {

				String restore_filename = openFileDialog1.FileName;
                string orginal_filename = Application.StartupPath + "\\data\\Colposcopy_Data.MDF";

                // detach DB.
                if (detachDB()) {
					try {
                        // When no data file exists at the fixed path, nothing is copied and that
                        // is reported instead of the success line.
                        if (File.Exists(orginal_filename))
                        {
                            tStatus.Text += "File Attribute: " + File.GetAttributes(orginal_filename).ToString() + "\r\n";
                            // Setting the attributes to Archive alone clears a read-only flag,
                            // which would otherwise make File.Copy refuse to overwrite the
                            // destination; the lines before and after log the change.
                            File.SetAttributes(orginal_filename, FileAttributes.Archive);
                            tStatus.Text += "File Attribute: " + File.GetAttributes(orginal_filename).ToString() + "\r\n";
                            File.Copy(restore_filename, orginal_filename, true);
                        }
                        else
                        {
                            tStatus.Text += " - Data file not found, nothing restored: " + orginal_filename + "\r\n";
                            status = false;
                        }

					}
					catch (Exception e1) 
					{
                        MessageBox.Show(e1.Message);
						tStatus.Text += " - Error copy rectored file.\r\n";
						status = false;
						
					}

					if (status) 
					{
						tStatus.Text += " - Copy restored file succesfully.\r\n";
					}
		
					// Four-second pause between copy and reattach, during which the UI is blocked.
					Thread.Sleep(4000);
				}
                
                attachDB();

	        }
            buttonEnable(true);
		}

		/// <summary>
		/// Attaches Colposcopy from the fixed data and log paths; on any exception it shows a
		/// message box and returns false, a result both backup and restore ignore.
		/// </summary>
		private bool attachDB() 
		{
			try 
			{
				tStatus.Text += " - Attached Restored file to "+m_server+"\r\n";
				m_dbMaster.AttachedDB("Colposcopy",
                    Application.StartupPath + "\\data\\Colposcopy_data.mdf",
                    Application.StartupPath + "\\data\\Colposcopy_Log.LDF");
			}
			catch (Exception e1) 
			{
				MessageBox.Show(e1.Message+" -Fail!- Please check Colposcopy_Data.MDF file\n\r");
				return false;
			}

		
			return true;
        }

		/// <summary>
		/// Detaches Colposcopy and then confirms the detach by polling a direct connection; returns
		/// false if the detach throws or the database keeps answering.
		/// </summary>
		private bool detachDB() 
		{
			
			try 
			{
				tStatus.Text += " - Detached Database file from "+m_server+". Please wait.\r\n";
				// Repaints first so the status line appears before the blocking detach call.
				this.Refresh();
				m_dbMaster.DetachedDB("Colposcopy");
			}
            catch (Exception e1) 
			{
				MessageBox.Show(e1.Message + "\r\n -Fail!- Please check Colposcopy_Data.MDF file");
				return false;
			}
			this.Refresh();
 			
			// Gives the server time to drop the database before the first probe.
			Thread.Sleep(4000);
			int c=0;
			
			tStatus.Text += " - Recheck detached database\r\n";
			this.Refresh();
			// A successful connection to the Colposcopy catalog means the detach has not taken
			// effect yet; a failed probe ends the loop as success.
			while(testSqlConnection(m_server, m_login, m_password, "Colposcopy"))
			{
				tStatus.Text += ".";
				Thread.Sleep(4000);
				// c is tested before it increments, so values 0, 1 and 2 pass and the fourth
				// successful probe times out, after the initial 4 s plus four 4 s sleeps, about 20
				// s besides connection time.
				if (c++ > 2) {
					tStatus.Text += "Time out, Make sure that there is user connect to Colposcopy Database, the try to back up again.\r\n";
					return false;
				}
				this.Refresh();
				
			}

			tStatus.Text += " - Detached database: Success\r\n";
			return true;
		}

        /// <summary>
        /// Returns true exactly when Open succeeds; the Success or Fail text that follows only
        /// reports State and does not change the result.
        /// </summary>
        private bool testSqlConnection(string Server, string Login, string Password, string catalog)
        {
			SqlConnectionStringBuilder connBuilder = new SqlConnectionStringBuilder();
			// The ?? "" fallbacks keep null config values out of the builder.
			connBuilder.DataSource = Server ?? "";
			connBuilder.InitialCatalog = catalog ?? "";
			connBuilder.UserID = Login ?? "";
			connBuilder.Password = Password ?? "";
			SqlConnection SqlConn = new SqlConnection(connBuilder.ConnectionString);

			tStatus.Text += "  -Test connection to "+catalog+",Please Wait...";
			this.Refresh();
			try 
			{
				SqlConn.Open();
			}
			catch (Exception e1) 
			{
				tStatus.Text += "Connection: Fail!  "+e1.Message +"\r\n" ;
				this.Refresh();
				return false;
			}

			tStatus.Text += "Connection: OK! Connection state:";
			if (SqlConn.State == ConnectionState.Open) {
				tStatus.Text += "Success!\r\n";
			}
			else
				tStatus.Text += "Fail!\r\n";
				
			SqlConn.Close();
			this.Refresh();
			return true;
        }

        /// <summary>
        /// Ends the application; with no control box on the form this is the normal way out.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
			Application.Exit();
        }

        /// <summary>
        /// Detaches without reattaching, so the database stays off the server until it is attached
        /// again; the buttons are not disabled here.
        /// </summary>
        private void menuDetached_Click(object sender, EventArgs e)
        {
            detachDB();
        }

        /// <summary>
        /// Attaches a user-chosen MDF as Colposcopy, adding a sibling log file when one matches the
        /// naming pattern; the user confirms the file list first.
        /// </summary>
        private void menuAttached_Click(object sender, EventArgs e)
        {
            buttonEnable(false);

            tStatus.Text = "Attached Colposcopy Database Process...\r\n";

            openFileDialog1.FileName = "Colposcopy_Data";
            openFileDialog1.Filter = "DB file|*.MDF";
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {


                // auto attached a Log file of Masters database
                bool LogFileExist = false;
                String DataFileName = openFileDialog1.FileName;
                String LogFileName = null;

                // step 1. search MasterData.MDF position in a string.
                int i = DataFileName.IndexOf("Data.mdf", 0);
                if (i == -1)
                {
                    i = DataFileName.IndexOf("Data.MDF", 0);
                }

                // step 2. create a Log file name. (It same master and different master)
                if (i > 0)
                {
                    LogFileName = DataFileName.Substring(0, i);
                    LogFileName += "Log.LDF";

                    // step 3. cause MasterLog.LDF is not exist if a company register a new data
                    if (File.Exists(LogFileName))
                    {
                        LogFileExist = true;
                    }

                }






                // With no matching log file, the single-file AttachedDB overload is used.
                if (!LogFileExist)
                {
                    if (MessageBox.Show("The following database will be attached;\n" +
                        "1. Data file: " + DataFileName, "Warning", MessageBoxButtons.OKCancel)
                        == DialogResult.OK)
                    {

                        try
                        {
                            tStatus.Text += " - Attached Colposcopy file to " + m_server + "\r\n";
                            m_dbMaster.AttachedDB("Colposcopy", DataFileName);
                        }
                        catch (Exception err1)
                        {
                            MessageBox.Show(err1.Message + " -Fail!- Please check Colposcopy_Data.MDF file\n\r");
                            buttonEnable(true);
                            return;
                        }
                    }
                    else
                    {
                        // Cancel returns early with the buttons restored and nothing attached.
                        buttonEnable(true);
                        return;
                    }

                }
                else
                {
                    // there are Master.mdf and Master_Log.ldf.

                    if (MessageBox.Show("The following database will be attached;\n" +
                        "1. Data file: " + DataFileName + "\n" +
                        "2. Log file: " + LogFileName, "Warning", MessageBoxButtons.OKCancel)
                        == DialogResult.OK)
                    {

                        try
                        {
                            tStatus.Text += " - Attached Colposcopy file to " + m_server + "\r\n";
                            m_dbMaster.AttachedDB("Colposcopy", DataFileName, LogFileName);
                        }
                        catch (Exception err1)
                        {
                            MessageBox.Show(err1.Message + " -Fail!- Please check Colposcopy_Data.MDF file\n\r");
                            buttonEnable(true);
                            return;
                        }
                    }
                    else
                    {
                        buttonEnable(true);
                        return;
                    }

                }

                // Reached only when one of the attach calls returned without throwing.
                tStatus.Text += " - Successfully\r\n";
            }
            buttonEnable(true);

        }

		/// <summary>
		/// Drops and re-adds three foreign-key groups, then adds IX_Physician_2; each agent call
		/// returns a message string that is logged under its step number.
		/// </summary>
		private void menuUpdateV135_Click(object sender, System.EventArgs e)
		{
			buttonEnable(false);
			// An exception while constructing the agent is shown as a connection failure and
			// aborts before any step runs.
			try 
			{
				m_dbColpo = new CDbAgent(m_server,  m_login,  m_password, "Colposcopy");
			}
			catch(Exception e2) 
			{
				MessageBox.Show(e2.Message +"\n\nCould not connect to SQL server.\nPlease email this problem to "+
					"support@vendor.example");
				buttonEnable(true);
				return;
			}

			tStatus.Text = "Update Colposcopy Database to V1.3.5 in Process...\r\n\r\n";
			tStatus.Text += "  1)DROP FK_ClipList_PatientLogDetail relationship. \r\n";
			tStatus.Text += "    - "+m_dbColpo.DropFK_CliLis_PatLog()+"\r\n\r\n";
			// Each Refresh repaints the box between steps, since the handler blocks the UI thread
			// and the form would otherwise update only when it returns.
			tStatus.Refresh();
			tStatus.Text += "  2)ADD FK_ClipList_PatientLogDetail relationship. \r\n";
			tStatus.Text += "    - "+m_dbColpo.AddFK_CliLis_PatLog ()+"\r\n\r\n";
			tStatus.Refresh();
			tStatus.Text += "  3)DROP FK_ColpAssessment_PatientLogDetail relationship. \r\n";
			tStatus.Text += "    - "+m_dbColpo.DropFK_ColAss_PatLog()+"\r\n\r\n";
			tStatus.Refresh();
			tStatus.Text += "  4)ADD FK_ColpAssessment_PatientLogDetail relationship. \r\n";
			tStatus.Text += "    - "+m_dbColpo.AddFK_ColAss_PatLog()+"\r\n\r\n";
			tStatus.Refresh();
			tStatus.Text += "  5)DROP FK_ReminderLog_PatientLog & FX_ReminderLog_Status relationship. \r\n";
			tStatus.Text += "    - "+m_dbColpo.DropFK_RemLog_PatLog_Sta()+"\r\n\r\n";
			tStatus.Refresh();
			tStatus.Text += "  6)ADD FK_ReminderLog_PatientLog & FX_ReminderLog_Status relationship. \r\n";
			tStatus.Text += "    - "+m_dbColpo.AddFK_RemLog_PatLog_Sta()+"\r\n\r\n";
			tStatus.Refresh();
			tStatus.Text += "  7)ADD IX_Physician_2 constrain. \r\n";
			string str = m_dbColpo.AddIX_Physician_2();
			tStatus.Text += "    - "+str+"\r\n";
			// The returned text is checked for two server messages: duplicate physician names
			// block the unique index, and an existing IX_Physician_2 means the update already ran.
			if (str.IndexOf("terminated because a duplicate",0) > 0) 
			{
				MessageBox.Show("There are more than 2 records that have the same Physician FirstName and LastName"
					+" which are not allow in V1.3.5\n" +
					"Please correct this problem and run this update again."
					);
			}
			else if (str.IndexOf("already an index on table 'Physician' named 'IX_Physician_2",0) > 0) 
			{
				MessageBox.Show("It seem like your Colposcopy Database is up to date now.");
			}
			tStatus.Refresh();
			
			buttonEnable(true);

		}

		/// <summary>
		/// Adds the HN column to the Patient table and carries it into two views and two stored
		/// procedures, logging each result.
		/// </summary>
		private void menuUpdateV137_Click(object sender, System.EventArgs e)
		{
			buttonEnable(false);
			try 
			{
				m_dbColpo = new CDbAgent(m_server,  m_login,  m_password, "Colposcopy");
			}
			catch(Exception e2) 
			{
				MessageBox.Show(e2.Message +"\n\nCould not connect to SQL server.\nPlease email this problem to "+
					"support@vendor.example");
				buttonEnable(true);
				return;
			}

			tStatus.Text = "Update Colposcopy Database to V1.3.7 in Process...\r\n\r\n";

			tStatus.Text += "  1)ADD column HN to Patient table. \r\n";
			tStatus.Text += "    - "+m_dbColpo.Add_HN_patient()+"\r\n\r\n";
			// This searches the whole status text, which at this point holds step 1's result;
			// later steps run whether or not the column already existed.
			if (tStatus.Text.IndexOf("name 'HN' in table 'dbo.Patient' is specified more than once",0) > 0) 
			{
				MessageBox.Show("It seem like your Colposcopy Database is up to date for V1.3.7.");
			}
			tStatus.Refresh();
			tStatus.Text += "  2)ADD column HN to View_PatientLog. \r\n";
			tStatus.Text += "    - "+m_dbColpo.Add_HN_ViewPatientLog()+"\r\n\r\n";
			tStatus.Refresh();
			tStatus.Text += "  3)ADD column HN to Update_Patient. \r\n";
			tStatus.Text += "    - "+m_dbColpo.Add_HN_UpdatePatient()+"\r\n\r\n";
			tStatus.Refresh();
			tStatus.Text += "  4)ADD column HN to View_AllPatientLog. \r\n";
			tStatus.Text += "    - "+m_dbColpo.Add_HN_ViewAllPatientLog()+"\r\n\r\n";
			tStatus.Refresh();
			tStatus.Text += "  5)ADD column HN to Add_NewPatientAccount. \r\n";
			tStatus.Text += "    - "+m_dbColpo.Add_HN_AddNewPatientAccount()+"\r\n\r\n";
			tStatus.Refresh();

			
			buttonEnable(true);
		}

		/// <summary>
		/// Creates one stored procedure and alters two, logging each result like the other update
		/// handlers.
		/// </summary>
		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			buttonEnable(false);
			try 
			{
				m_dbColpo = new CDbAgent(m_server,  m_login,  m_password, "Colposcopy");
			}
			catch(Exception e2) 
			{
				MessageBox.Show(e2.Message +"\n\nCould not connect to SQL server.\nPlease email this problem to "+
					"support@vendor.example");
				buttonEnable(true);
				return;
			}

			tStatus.Text = "Update Colposcopy Database to V1.5.0 in Process...\r\n\r\n";

			tStatus.Text += "  1)Create Store Procedure Get_ComboReferBy\r\n";
			tStatus.Text += "    - "+m_dbColpo.CreatGet_ComboReferBy ()+"\r\n\r\n";
			tStatus.Refresh();
			tStatus.Text += "  2)Alter Store Procedure Add_Image\r\n";
			tStatus.Text += "    - "+m_dbColpo.AlterAdd_Image()+"\r\n\r\n";
			tStatus.Refresh();
			tStatus.Text += "  3)Alter Store Procedure Add_ColpoAssessment \r\n";
			tStatus.Text += "    - "+m_dbColpo.AlterAdd_ColpoAssessment()+"\r\n\r\n";
			tStatus.Refresh();

			
			buttonEnable(true);
		}

		/// <summary>
		/// Single-step update that alters View_AllPatientLog and logs the result.
		/// </summary>
		private void menuUpdateV300_Click(object sender, System.EventArgs e)
		{
			buttonEnable(false);
			try 
			{
				m_dbColpo = new CDbAgent(m_server,  m_login,  m_password, "Colposcopy");
			}
			catch(Exception e2) 
			{
				MessageBox.Show(e2.Message +"\n\nCould not connect to SQL server.\nPlease email this problem to "+
					"support@vendor.example");
				buttonEnable(true);
				return;
			}

			tStatus.Text = "Update Colposcopy Database to V3.0.0 in Process...\r\n\r\n";

			tStatus.Text += "  1)Aler View_AllPatientLog\r\n";
			tStatus.Text += "    - "+m_dbColpo.AlterView_AllPatientLog ()+"\r\n\r\n";
			tStatus.Refresh();

			
			buttonEnable(true);
		}

		/// <summary>
		/// Single agent call that changes the combo-box procedures, with its result logged.
		/// </summary>
		private void menuComboSorting_Click(object sender, System.EventArgs e)
		{
			buttonEnable(false);
			try 
			{
				m_dbColpo = new CDbAgent(m_server,  m_login,  m_password, "Colposcopy");
			}
			catch(Exception e2) 
			{
				MessageBox.Show(e2.Message +"\n\nCould not connect to SQL server.\nPlease email this problem to "+
					"support@vendor.example");
				buttonEnable(true);
				return;
			}

			tStatus.Text = "Update Colposcopy Database for StoreProcedure ComboBox sorting order enable...\r\n\r\n";

			tStatus.Text += "  1)Aler Get_Combo..\r\n";
			tStatus.Text += "    - "+m_dbColpo.UpdateComboBoxSortingOrder ()+"\r\n\r\n";
			tStatus.Refresh();

			
			buttonEnable(true);
		}

		/// <summary>
		/// The one visible menu action: shows the agent's result string in a message box. Buttons
		/// are not disabled, and the catch reports any exception, including one from the alter
		/// call, as a connection failure.
		/// </summary>
		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			try
            {
				m_dbColpo = new CDbAgent(m_server,  m_login,  m_password, "Colposcopy");

				MessageBox.Show(m_dbColpo.Alter_View_ExcelColpoAssessment());

			}
			catch(Exception e2) 
			{
				MessageBox.Show(e2.Message +"\n\nCould not connect to SQL server.\nPlease email this problem to "+
					"support@vendor.example");
				buttonEnable(true);
				return;
			}


		}

		/// <summary>
		/// Runs four agent calls that add stored procedures, in order while the message text is
		/// built, and shows their results together labelled 18 to 21. An exception in any call
		/// skips the rest and shows the connection message.
		/// </summary>
		private void mnyAddStoreMasterV7_Click_1(object sender, EventArgs e)
		{
			try
			{
				m_dbColpo = new CDbAgent(m_server, m_login, m_password, "Colposcopy");


				MessageBox.Show("เมนูนี้จะใช้เฉพาะแก้ไข Error Store Procedure not found Add*.* หลังจาก save Master File ไม่ได้เท่านั้น " +
					               "\n\r18: "+
					               m_dbColpo.Add_StoreAdd_Contraception()+
								   "\n\r19: "+							   
					               m_dbColpo.Add_StoreAdd_Cytology() +
					               "\n\r20: "+m_dbColpo.Add_StoreAdd_Gynecologic() +
					               "\n\r21: "+ m_dbColpo.Add_StoreAdd_Histology()+"");


			}
			catch (Exception e2)
			{
				MessageBox.Show(e2.Message + "\n\nCould not connect to SQL server.\nPlease email this problem to " +
					"support@vendor.example");
				buttonEnable(true);
				return;
			}
		}
	}
}
