using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MediaPlayer
{
	/// <summary>
	/// The clip player FormClipBrowser shows beside itself: one player control that plays the clip
	/// given to PlayClip. The caller makes it once and reuses it, so closing it only hides it.
	/// </summary>
	public class FormMediaPlay : System.Windows.Forms.Form
	{
		private MediaPlayerControl mediaPlayer1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private string m_playFileName = string.Empty;

		public FormMediaPlay()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.FormClosing += new FormClosingEventHandler(this.FormMediaPlay_FormClosing);
		}

		/// <summary>
		/// The full path of the clip given last to PlayClip; empty, not null, before anything plays.
		/// </summary>
		public string PlayFileName
		{
			get
			{
				return m_playFileName;
			}
		}

		public void PlayClip(string fullPath)
		{
			m_playFileName = fullPath;
			this.Text = "Play: " + System.IO.Path.GetFileName(fullPath.Replace('\\', '/'));
			mediaPlayer1.URL = fullPath;
		}

		/// <summary>
		/// Stops the player and lets go of the clip file, so it can be deleted.
		/// </summary>
		public void PlayerCleanUp()
		{
			mediaPlayer1.Close();
		}

		private void FormMediaPlay_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The form is reused by its owner: closing by the user stops the clip and hides it.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				mediaPlayer1.Close();
				this.Hide();
			}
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
			this.mediaPlayer1 = new MediaPlayerControl();
			this.SuspendLayout();
			// 
			// mediaPlayer1
			// 
			this.mediaPlayer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mediaPlayer1.Location = new System.Drawing.Point(0, 0);
			this.mediaPlayer1.Name = "mediaPlayer1";
			this.mediaPlayer1.Size = new System.Drawing.Size(480, 360);
			this.mediaPlayer1.TabIndex = 0;
			// 
			// FormMediaPlay
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(480, 360);
			this.Controls.Add(this.mediaPlayer1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "FormMediaPlay";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Play";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
