using System;
using System.Windows.Forms;

namespace Colposcopy
{
	/// <summary>
	/// Shows a log text read-only: a log file, or what an admin job (schema upgrade, migration
	/// step, tuner, char to nvarchar) has just written.
	/// </summary>
	public class FormLogView : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox tLog;
		private System.Windows.Forms.Button bClose;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormLogView(string title, string text)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Text = title;
			// The logs are written with Environment.NewLine; the TextBox wants CRLF.
			tLog.Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n");
			tLog.Select(tLog.TextLength, 0);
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
		private void InitializeComponent()
		{
			this.tLog = new System.Windows.Forms.TextBox();
			this.bClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// tLog
			// 
			this.tLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tLog.Font = new System.Drawing.Font("Courier New", 9F);
			this.tLog.Location = new System.Drawing.Point(8, 8);
			this.tLog.Multiline = true;
			this.tLog.Name = "tLog";
			this.tLog.ReadOnly = true;
			this.tLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tLog.Size = new System.Drawing.Size(684, 410);
			this.tLog.TabIndex = 0;
			this.tLog.WordWrap = false;
			// 
			// bClose
			// 
			this.bClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bClose.Location = new System.Drawing.Point(612, 426);
			this.bClose.Name = "bClose";
			this.bClose.Size = new System.Drawing.Size(80, 26);
			this.bClose.TabIndex = 1;
			this.bClose.Text = "Close";
			// 
			// FormLogView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.bClose;
			this.ClientSize = new System.Drawing.Size(700, 460);
			this.Controls.Add(this.bClose);
			this.Controls.Add(this.tLog);
			this.MinimizeBox = false;
			this.Name = "FormLogView";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Log";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
