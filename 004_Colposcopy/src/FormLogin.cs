using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace Colposcopy
{
	/// <summary>
	/// Login of a physician with the password, and the choice of an assistant. The physician is
	/// chosen from the list (ComboLogin on) or typed as the login name (ComboLogin off, or typed
	/// into the list box); a typed login finds also the physicians hidden from the list, such as
	/// the administrator. A wrong password is refused on the form itself and the form stays open.
	/// </summary>
	public class FormLogin : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cbPhysician;
		private System.Windows.Forms.TextBox tLogin;
		private System.Windows.Forms.TextBox tPassword;
		private System.Windows.Forms.ComboBox cbAssist;
		private System.Windows.Forms.Label lMessage;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private DataTable physicianList;
		private DataTable physicianAll;
		private bool bComboLogin;
		private int m_physician_id = -1;
		private int m_assist_id = -1;
		private string m_assistName = "";

		public int Physician_id
		{
			get
			{
				return m_physician_id;
			}
		}
		/// <summary>
		/// -1 when no assistant is chosen.
		/// </summary>
		public int AssistPhysician_id
		{
			get
			{
				return m_assist_id;
			}
		}
		public string AssistName
		{
			get
			{
				return m_assistName;
			}
		}

		/// <summary>
		/// dsUnHideList holds the table "Physician" of Get_PhysicianUnHideList and dsAssist the
		/// table "PhysicianAssistant" of Get_PhysicianAssistantUnHideList (Physician_id,
		/// Physician, Login); dsPhysician the table "Physician" of Get_Physician, whose rows carry
		/// the passwords.
		/// </summary>
		public FormLogin(DataSet dsUnHideList, DataSet dsPhysician, DataSet dsAssist, bool comboLogin)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			bComboLogin = comboLogin;
			physicianAll = dsPhysician.Tables["Physician"];
			physicianList = dsUnHideList.Tables["Physician"];
			cbPhysician.DataSource = physicianList;
			cbPhysician.DisplayMember = "Physician";
			cbPhysician.ValueMember = "Physician_id";
			cbPhysician.Visible = bComboLogin;
			tLogin.Visible = !bComboLogin;
			label1.Text = bComboLogin ? "แพทย์ (Physician):" : "ชื่อผู้ใช้ (Login):";

			// The first choice is "no assistant".
			DataTable assist = dsAssist.Tables["PhysicianAssistant"];
			DataRow none = assist.NewRow();
			none["Physician_id"] = -1;
			none["Physician"] = "-";
			assist.Rows.InsertAt(none, 0);
			cbAssist.DataSource = assist;
			cbAssist.DisplayMember = "Physician";
			cbAssist.ValueMember = "Physician_id";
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
			this.cbPhysician = new System.Windows.Forms.ComboBox();
			this.tLogin = new System.Windows.Forms.TextBox();
			this.tPassword = new System.Windows.Forms.TextBox();
			this.cbAssist = new System.Windows.Forms.ComboBox();
			this.lMessage = new System.Windows.Forms.Label();
			this.bOK = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(130, 21);
			this.label1.TabIndex = 0;
			this.label1.Text = "แพทย์ (Physician):";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cbPhysician
			// 
			this.cbPhysician.Location = new System.Drawing.Point(148, 15);
			this.cbPhysician.Name = "cbPhysician";
			this.cbPhysician.Size = new System.Drawing.Size(260, 21);
			this.cbPhysician.TabIndex = 1;
			// 
			// tLogin
			// 
			this.tLogin.Location = new System.Drawing.Point(148, 15);
			this.tLogin.Name = "tLogin";
			this.tLogin.Size = new System.Drawing.Size(260, 21);
			this.tLogin.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(130, 21);
			this.label2.TabIndex = 2;
			this.label2.Text = "รหัสผ่าน (Password):";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tPassword
			// 
			this.tPassword.Location = new System.Drawing.Point(148, 48);
			this.tPassword.Name = "tPassword";
			this.tPassword.PasswordChar = '*';
			this.tPassword.Size = new System.Drawing.Size(260, 21);
			this.tPassword.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(12, 81);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(130, 21);
			this.label3.TabIndex = 4;
			this.label3.Text = "ผู้ช่วย (Assistant):";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cbAssist
			// 
			this.cbAssist.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbAssist.Location = new System.Drawing.Point(148, 81);
			this.cbAssist.Name = "cbAssist";
			this.cbAssist.Size = new System.Drawing.Size(260, 21);
			this.cbAssist.TabIndex = 5;
			// 
			// lMessage
			// 
			this.lMessage.ForeColor = System.Drawing.Color.Red;
			this.lMessage.Location = new System.Drawing.Point(12, 112);
			this.lMessage.Name = "lMessage";
			this.lMessage.Size = new System.Drawing.Size(396, 34);
			this.lMessage.TabIndex = 6;
			// 
			// bOK
			// 
			this.bOK.Location = new System.Drawing.Point(228, 152);
			this.bOK.Name = "bOK";
			this.bOK.Size = new System.Drawing.Size(87, 32);
			this.bOK.TabIndex = 7;
			this.bOK.Text = "OK";
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// bCancel
			// 
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(321, 152);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(87, 32);
			this.bCancel.TabIndex = 8;
			this.bCancel.Text = "Cancel";
			// 
			// FormLogin
			// 
			this.AcceptButton = this.bOK;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(424, 196);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.lMessage);
			this.Controls.Add(this.cbAssist);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.tPassword);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tLogin);
			this.Controls.Add(this.cbPhysician);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormLogin";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Login";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Finds the physician (the one chosen from the list, else the one whose login was typed,
		/// case ignored) and compares the password exactly. On a match the form closes with OK;
		/// otherwise the message is shown and the password is cleared.
		/// </summary>
		private void bOK_Click(object sender, System.EventArgs e)
		{
			DataRow row = null;
			string typed = (bComboLogin ? cbPhysician.Text : tLogin.Text).Trim();
			if (bComboLogin && cbPhysician.SelectedItem != null
				&& ((DataRowView)cbPhysician.SelectedItem).Row["Physician"].ToString() == cbPhysician.Text)
			{
				row = physicianAll.Select("Physician_id = " + Convert.ToInt32(cbPhysician.SelectedValue))[0];
			}
			else
			{
				foreach (DataRow r in physicianAll.Rows)
				{
					if (String.Equals(r["Login"].ToString().Trim(), typed, StringComparison.OrdinalIgnoreCase))
					{
						row = r;
						break;
					}
				}
			}
			if (row == null || row["Password"].ToString().Trim() != tPassword.Text)
			{
				lMessage.Text = "ชื่อผู้ใช้หรือรหัสผ่านไม่ถูกต้อง กรุณาลองใหม่\r\nWrong login or password, please try again.";
				tPassword.Text = "";
				tPassword.Focus();
				return;
			}
			m_physician_id = Convert.ToInt32(row["Physician_id"]);
			if (cbAssist.SelectedItem != null && Convert.ToInt32(cbAssist.SelectedValue) != -1)
			{
				m_assist_id = Convert.ToInt32(cbAssist.SelectedValue);
				m_assistName = ((DataRowView)cbAssist.SelectedItem).Row["Physician"].ToString();
			}
			else
			{
				m_assist_id = -1;
				m_assistName = "";
			}
			this.DialogResult = DialogResult.OK;
		}
	}
}
