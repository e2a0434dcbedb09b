/*
 * Checks at startup that the configured SQL Server Windows service is running and that both the
 * server and the Colposcopy database accept a connection. When a check fails, it offers to edit
 * the settings or attach the database files. CheckDB drives the whole sequence: it reads settings
 * through ClassConfigureFile, optionally starts the service, tests "master" and then "Colposcopy"
 * with testSqlConnection, and writes any edited settings back. testSqlConnection opens the
 * connection on a worker thread (openConnection) and polls the shared flags bfinallize and
 * bConnectionSuccess every 500 ms while animating a marker in tStatus. Server, Login and Password
 * expose the values finally used.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using DbAgent;
using System.Diagnostics;
using System.Threading;
using System.ServiceProcess;
using LibConfigureFile;

namespace Colposcopy
{
	/// <summary>
	/// Summary description for FormConfigureDB.
	/// </summary>
	
	public class FormConfigureDB : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tStatus;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Holds the result of the most recent testSqlConnection call.
		/// </summary>
		public bool ConnectionSuccess
		{
			get
			{
				return bConnectionSuccess;
			}
		}
		private string m_server;
		private string serviceName;
		private string m_login;
		private string m_password;

		public string Server
		{
			get
			{
				return m_server;
			}
		}
		public string Login
		{
			get
			{
				return m_login;
			}
		}
		public string Password
		{
			get
			{
				return m_password;
			}
		}
		public string SqlServiceName
		{
			get
			{
				return serviceName;
			}
			set
			{
				serviceName = value;
			}
		}
		public bool AutoSqlService
		{
			get
			{
				return bAutoSqlService;
			}
			set
			{
				bAutoSqlService = value;
			}
		}
		private System.Windows.Forms.Button bCheck;
		private CDbAgent m_dbMaster;
		/// <summary>
		/// Set when the user cancels the settings editor or the attach prompt, or when attaching
		/// throws. Only the attach-prompt cancel also leaves the attach loop. CheckDB returns its
		/// negation at the end.
		/// </summary>
		private bool exitClick;
		/// <summary>
		/// Set true by openConnection once Open has finished. testSqlConnection waits on it and
		/// then resets it to false.
		/// </summary>
		private bool bfinallize=false;
		private SqlConnection sqlCon;
		private bool bConnectionSuccess=false;
		private System.Windows.Forms.Button bCancel;
		/// <summary>
		/// Holds the worker thread only while a connection test is running; it is set back to null
		/// after the wait.
		/// </summary>
		private System.Threading.Thread sqlOpenThread;
		private bool bAutoSqlService = true;

		public FormConfigureDB()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Load += new System.EventHandler(this.FormConfigureDB_Load);
		}
		private void FormConfigureDB_Load(object sender, System.EventArgs e)
		{
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.tStatus = new System.Windows.Forms.TextBox();
			this.bCheck = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 46);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(153, 19);
			this.label1.TabIndex = 0;
			this.label1.Text = "Database action  status:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tStatus
			// 
			this.tStatus.AcceptsReturn = true;
			this.tStatus.BackColor = System.Drawing.Color.DarkKhaki;
			this.tStatus.Location = new System.Drawing.Point(0, 68);
			this.tStatus.Multiline = true;
			this.tStatus.Name = "tStatus";
			this.tStatus.Size = new System.Drawing.Size(586, 220);
			this.tStatus.TabIndex = 1;
			// 
			// bCheck
			// 
			this.bCheck.Enabled = false;
			this.bCheck.Location = new System.Drawing.Point(340, 3);
			this.bCheck.Name = "bCheck";
			this.bCheck.Size = new System.Drawing.Size(99, 58);
			this.bCheck.TabIndex = 5;
			this.bCheck.Text = "Check Database connection";
			this.bCheck.Visible = false;
			this.bCheck.Click += new System.EventHandler(this.bCheck_Click);
			// 
			// bCancel
			// 
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Enabled = false;
			this.bCancel.Location = new System.Drawing.Point(481, 3);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(90, 58);
			this.bCancel.TabIndex = 6;
			this.bCancel.Text = "Cancel";
			this.bCancel.UseVisualStyleBackColor = true;
			this.bCancel.Visible = false;
			this.bCancel.Click += new System.EventHandler(this.bCancel_Click_1);
			// 
			// FormConfigureDB
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(591, 295);
			this.ControlBox = false;
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bCheck);
			this.Controls.Add(this.tStatus);
			this.Controls.Add(this.label1);
			this.Name = "FormConfigureDB";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Check SQL MSDE & Colpocopy Database";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		/// <summary>
		/// Shows this form modelessly over owner so the status log stays visible during the checks.
		/// Returns false when the user declines setup or cancels an editor, and true when the user
		/// declines the database retry. Otherwise it returns the negation of exitClick.
		/// </summary>
		public bool CheckDB(ClassConfigureFile reader,IWin32Window owner)
		{
			StartPosition = FormStartPosition.CenterParent;
			this.Show(owner);
			exitClick = false;
			// find SqlExpress & Colposcopy DB
			try
			{
				bAutoSqlService = Mainform.ConvertToBoolean(reader.read("/colposcopy/config/autoSqlService"));
				serviceName = reader.read("/colposcopy/config/sqlServiceName");
				if (bAutoSqlService)
				{
					// The service is checked and started only when automatic service handling is
					// enabled in the settings.
					ServiceController sqlService = new ServiceController(serviceName);
					tStatus.Text = "Check SQL service status: " + sqlService.Status.ToString() + "\r\n";
					if (sqlService.Status.Equals(ServiceControllerStatus.Stopped)
						|| sqlService.Status.Equals(ServiceControllerStatus.StopPending))
					{
						MessageBox.Show(serviceName + " service had stop, Nornevan will try to start it");
						sqlService.Start();
						tStatus.Text += serviceName + " status: " + sqlService.Status.ToString();
						// Waits at most 30 s for Running; a service that does not get there throws
						// a timeout, which the catch below reports before opening FormEditSql.
						sqlService.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
						tStatus.Text += " -> " + sqlService.Status.ToString() + "\r\n";
					}
				}
			}
			catch(Exception ek)
			{
				
				// Any failure in this block lands here, including reading the settings or an
				// unknown service name. OK in the editor writes both service settings back to the
				// configuration.
				MessageBox.Show(ek.Message);
				FormEditSql editSql = new FormEditSql();
				editSql.StartSql = true;
				editSql.SqlServiceName = serviceName;
				editSql.AutoSqlServiceRun = bAutoSqlService;
				if (editSql.ShowDialog() == DialogResult.OK)
				{
					reader.update("/colposcopy/config/sqlServiceName", editSql.SqlServiceName);
					reader.update("/colposcopy/config/autoSqlService", editSql.AutoSqlServiceRun.ToString());
					serviceName = editSql.SqlServiceName;
					bAutoSqlService = editSql.AutoSqlServiceRun;
				}
				editSql.Dispose();
			}
			m_server = reader.read("/colposcopy/config/server");
			m_login = reader.read("/colposcopy/config/login");
			m_password = reader.read("/colposcopy/config/password");
			tStatus.Text += "1.Check SQL:"+ m_server + " service\r\n";
			Refresh();
			// Testing "master" first separates an unreachable server from a missing Colposcopy
			// database.
			if (!testSqlConnection(m_server,m_login,m_password,"master"))
			{
				if (MessageBox.Show("ไม่สามารถติดต่อกับ SQL server ตามที่ระบุไว้ได้ ท่านจะเข้าหน้าจอ Setup ข้อมูล หรือไม่?"
					, "SQL connection fail", MessageBoxButtons.YesNo)==DialogResult.No)
				{
					return false;
				}
				FormEditSql formEdit = new FormEditSql();
				formEdit.Server = m_server;
				formEdit.Login = m_login;
				formEdit.Password = m_password;
				formEdit.SqlServiceName = serviceName;
				formEdit.AutoSqlServiceRun = bAutoSqlService;
				// Cancel ends the check with false. Any other result accepts the edited values and
				// saves all five settings.
				if (formEdit.ShowDialog()==DialogResult.Cancel)
				{
					formEdit.Dispose();
					exitClick = true;
					return false;
				}
				m_server = formEdit.Server;
				m_login = formEdit.Login;
				m_password = formEdit.Password;
				serviceName = formEdit.SqlServiceName;
				bAutoSqlService = formEdit.AutoSqlServiceRun;
				reader.update("/colposcopy/config/server",m_server);
				reader.update("/colposcopy/config/login",m_login);
				reader.update("/colposcopy/config/password",m_password);
				reader.update("/colposcopy/config/sqlServiceName", serviceName);
				reader.update("/colposcopy/config/autoSqlService", bAutoSqlService.ToString());
				formEdit.Close();
				formEdit.Dispose();
				// Clears the earlier log. Master is not tested again; the Colposcopy test below
				// runs with the new values.
				tStatus.Text = "\r\nRecheck...\r\n";
				tStatus.Text += "1.Check SQL:" + m_server + " service available?\r\n";
			}
			if (!exitClick)
			{
				tStatus.Text += "2.Check DataBase: Colposcopy available?\r\n";
				if (!testSqlConnection(m_server,m_login,m_password,"Colposcopy"))
				{
					if (MessageBox.Show("ไม่สามารถติดต่อกับไฟล์ฐานข้อมูล Colposcopy ได้ ท่านจะลองเชื่อมต่อใหม่อีกครั้ง หรือไม่?"
						, "Connect database Colposcolpy Fail"
						, MessageBoxButtons.YesNo) == DialogResult.No)
					{
						// The user chose not to retry, yet true is returned with the database
						// still unreachable.
						return true;
					}
					tStatus.Text += "RETRY AGAIN!";
					Refresh();
					tStatus.Text += "WAITING AND RETRY AGAIN!";
					// Each pass asks to attach the .mdf and .ldf files from the data folder under
					// the startup path, waits 4 s, and tests again. While the database stays
					// unreachable, only Cancel at the prompt leaves the loop.
					while (!testSqlConnection(m_server,m_login,m_password,"Colposcopy"))
					{
						tStatus.Text += "  - Database not available\r\n  - Begin to attach Colposcopy database, please wait...";
						m_dbMaster = new CDbAgent(m_server,m_login,m_password,"master");
						try
						{
							if (MessageBox.Show("Begin to attached Colposcopy database"
								,"WARNNING!",MessageBoxButtons.OKCancel) == DialogResult.Cancel)
							{
								exitClick = true;
								break;
							}
							m_dbMaster.AttachedDB("Colposcopy",Application.StartupPath + @"\data\Colposcopy_data.mdf",Application.StartupPath + @"\data\Colposcopy_Log.LDF");
						}
						catch(Exception ek)
						{
							MessageBox.Show(ek.Message + @"Please check Colposcopy_Data.MDF file" + "\n\r" );
							exitClick = true;
						}
						// Wait for 4 sec
						System.Threading.Thread.Sleep(4000);
						tStatus.Text = "2.Check DataBase: Colposcopy available?\r\n";
					}
				}
			}
			return !exitClick;
		}

		private bool testSqlConnection(string Server,string Login,string Password, string catalog)
		{
			string  myConnectionString;
			// Example result: "data source=S;initial catalog=master;user id=u;password=p" for
			// server S, login u and password p.
			myConnectionString ="data source=" +Server;
			myConnectionString +=";initial catalog=" +catalog;
			myConnectionString +=";user id=" +Login;
			myConnectionString +=";password=" +Password;
			sqlCon = new SqlConnection(myConnectionString);
			tStatus.Text += "  -Test connection to " + catalog + ",Please Wait...";
			Refresh();
			sqlOpenThread = new Thread(new ThreadStart(openConnection));
			// Reset before the worker starts, so a stale success from an earlier test is not read.
			bConnectionSuccess = false;
			sqlOpenThread.Start();
			// Waitting for complete opening in separated thread.
			int n=0;
			tStatus.Text += "#\\";
			// The UI thread blocks here, so tStatus.Refresh is what repaints it. An even n shows
			// "#\" and an odd n shows "#/".
			while (!bfinallize)
			{
				if ((n % 2) >0)
				{
					tStatus.Text = tStatus.Text.Replace("#\\","#/");
				}
				else
				{
					tStatus.Text = tStatus.Text.Replace("#/","#\\");
				}
				tStatus.Refresh();
				Thread.Sleep(500);
				n++;
			}
			tStatus.Text = tStatus.Text.Replace("#\\","");
			tStatus.Text = tStatus.Text.Replace("#/","");
			tStatus.Refresh();
			bfinallize = false;
			sqlOpenThread = null;
			// Returns true whenever Open did not throw, even if the state check below reports
			// "Fail!". The connection is closed straight after the test.
			if (bConnectionSuccess)
			{
				tStatus.Text += "OK! Connection state:";
				if (sqlCon.State == System.Data.ConnectionState.Open)
				{
					tStatus.Text += "Success!\r\n";
				}
				else
				{
					tStatus.Text += "Fail!\r\n";
				}
				sqlCon.Close();
				Refresh();
				return true;
			}
			else
			{
				tStatus.Text += "Connection Fail!\r\n";
				Refresh();
				return false;
			}
		}

		/// <summary>
		/// Runs on the worker thread, and any error message box is shown from that thread.
		/// bfinallize is set last, so the polling loop sees the final bConnectionSuccess.
		/// </summary>
		private void openConnection()
		{
			bfinallize = false;
			try
			{
				sqlCon.Open();
				bConnectionSuccess = true;
			}
			catch(Exception ek)
			{
				bConnectionSuccess = false;
				MessageBox.Show(ek.Message);
			}
			bfinallize = true;
		}
		// ------------- Start check the database when click button
		private void bCheck_Click(object sender, System.EventArgs e)
		{
			tStatus.Text = "";
			if (!testSqlConnection(m_server,m_login,m_password,"Colposcopy"))
			{
				MessageBox.Show("Colposcopy_Data.MDF file may error!.\n\r"
					+"Please check the file at [ApplicationFolder]\\data\n\r"
					+"Or Database is still attaching the file, please Click [Check connection] again.\n\r");
			}
		}
		// -------------  End check the database when click button

		private void bCancel_Click_1(object sender, System.EventArgs e)
		{
			try
			{
				// Aborts the worker only while it is running. Any exception is shown before the
				// form closes.
				if (sqlOpenThread.ThreadState == System.Threading.ThreadState.Running)
				{
					sqlOpenThread.Abort();
				}
			}
			catch(Exception ek)
			{
				MessageBox.Show(ek.Message);
			}
			tStatus.Text += "\r\nTest connection Terminated by USER\r\n";
			Refresh();
			this.Close();
		}

	}
}
