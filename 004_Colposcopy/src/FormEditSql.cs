/*
 * A fixed-size modal dialog through which the caller shows and edits the SQL Server connection and
 * service settings. The caller assigns the properties before ShowDialog and reads them back after
 * it; the form itself checks and stores nothing. Enter and Esc act as OK and Cancel, and both
 * buttons close the dialog through their DialogResult.
 */
using System;
using System.Windows.Forms;

namespace Colposcopy
{
	/// <summary>
	/// Edits the SQL Server settings: server, login, password, the SQL service name and whether
	/// the program starts that service. With StartSql set, only the service settings are offered.
	/// OK keeps the edits, Cancel drops them; the caller saves them.
	/// </summary>
	public class FormEditSql : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox tServer;
		private System.Windows.Forms.TextBox tLogin;
		private System.Windows.Forms.TextBox tPassword;
		private System.Windows.Forms.TextBox tSqlServiceName;
		private System.Windows.Forms.CheckBox cbAutoSqlService;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormEditSql()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// True when the SQL service could not be checked or started: the server, login and
		/// password are then left as they are.
		/// </summary>
		public bool StartSql
		{
			// Only the server, login and password boxes follow this flag; the service name and the
			// checkbox stay editable either way. There is no getter, and false enables the three
			// boxes again.
			set
			{
				tServer.Enabled = !value;
				tLogin.Enabled = !value;
				tPassword.Enabled = !value;
			}
		}
		/// <summary>
		/// Each property reads or writes its control directly, so after ShowDialog it returns what
		/// is on screen whichever button closed the form. The caller must check DialogResult before
		/// saving.
		/// </summary>
		public string Server
		{
			get { return tServer.Text; }
			set { tServer.Text = value; }
		}
		public string Login
		{
			get { return tLogin.Text; }
			set { tLogin.Text = value; }
		}
		public string Password
		{
			get { return tPassword.Text; }
			set { tPassword.Text = value; }
		}
		public string SqlServiceName
		{
			get { return tSqlServiceName.Text; }
			set { tSqlServiceName.Text = value; }
		}
		public bool AutoSqlServiceRun
		{
			get { return cbAutoSqlService.Checked; }
			set { cbAutoSqlService.Checked = value; }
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
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.tServer = new System.Windows.Forms.TextBox();
			this.tLogin = new System.Windows.Forms.TextBox();
			this.tPassword = new System.Windows.Forms.TextBox();
			this.tSqlServiceName = new System.Windows.Forms.TextBox();
			this.cbAutoSqlService = new System.Windows.Forms.CheckBox();
			this.bOK = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 19);
			this.label1.TabIndex = 0;
			this.label1.Text = "SQL Server:";
			// 
			// tServer
			// 
			this.tServer.Location = new System.Drawing.Point(140, 12);
			this.tServer.Name = "tServer";
			this.tServer.Size = new System.Drawing.Size(220, 20);
			this.tServer.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 45);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(120, 19);
			this.label2.TabIndex = 2;
			this.label2.Text = "Login:";
			// 
			// tLogin
			// 
			this.tLogin.Location = new System.Drawing.Point(140, 42);
			this.tLogin.Name = "tLogin";
			this.tLogin.Size = new System.Drawing.Size(220, 20);
			this.tLogin.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(12, 75);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(120, 19);
			this.label3.TabIndex = 4;
			this.label3.Text = "Password:";
			// 
			// tPassword
			// 
			this.tPassword.Location = new System.Drawing.Point(140, 72);
			this.tPassword.Name = "tPassword";
			this.tPassword.PasswordChar = '*';
			this.tPassword.Size = new System.Drawing.Size(220, 20);
			this.tPassword.TabIndex = 5;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(12, 105);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(120, 19);
			this.label4.TabIndex = 6;
			this.label4.Text = "SQL service name:";
			// 
			// tSqlServiceName
			// 
			this.tSqlServiceName.Location = new System.Drawing.Point(140, 102);
			this.tSqlServiceName.Name = "tSqlServiceName";
			this.tSqlServiceName.Size = new System.Drawing.Size(220, 20);
			this.tSqlServiceName.TabIndex = 7;
			// 
			// cbAutoSqlService
			// 
			this.cbAutoSqlService.Location = new System.Drawing.Point(140, 130);
			this.cbAutoSqlService.Name = "cbAutoSqlService";
			this.cbAutoSqlService.Size = new System.Drawing.Size(220, 20);
			this.cbAutoSqlService.TabIndex = 8;
			this.cbAutoSqlService.Text = "Start the SQL service";
			// 
			// bOK
			// 
			this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bOK.Location = new System.Drawing.Point(180, 165);
			this.bOK.Name = "bOK";
			this.bOK.Size = new System.Drawing.Size(85, 30);
			this.bOK.TabIndex = 9;
			this.bOK.Text = "OK";
			// 
			// bCancel
			// 
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(275, 165);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(85, 30);
			this.bCancel.TabIndex = 10;
			this.bCancel.Text = "Cancel";
			// 
			// FormEditSql
			// 
			this.AcceptButton = this.bOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(380, 210);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.cbAutoSqlService);
			this.Controls.Add(this.tSqlServiceName);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.tPassword);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.tLogin);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tServer);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormEditSql";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SQL Server Setting";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
