/*
 * Lists a patient's captured video clips from the configured video folder, showing each clip's
 * capture time (parsed from its file name) and any visit records that refer to it. Selecting a row
 * plays the clip in the shared player form. Checked clips can be handed to a subscriber as
 * references, or deleted if nothing refers to them. Load reads the patient's clip list from the
 * database into dsClipList and wraps it in dvClip; updateListViewClip then matches each file on
 * disk against dvClip by name, so that data must be loaded before the list is built. After an add
 * or a delete the list is rebuilt from the folder.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using DbAgent;
using MediaPlayer;
using System.IO;
using System.Linq;


namespace Colposcopy
{
	/// <summary>
	/// Summary description for FormClipBrowser.
	/// </summary>
	public class FormClipBrowser : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView listViewClip;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tPatient;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Carries the checked clip file names, without their folder, to handlers of
		/// OnAddRefListEvent.
		/// </summary>
		public class AddRefListEventArgs : System.EventArgs
		{
			string []file;
			public AddRefListEventArgs(string []FileName)
			{
				file = FileName;
			}
			public string []ClipFileName
			{
				get
				{
					return file;
				}
			}
		}
		public delegate void OnAddRefListEventHandler(object sender, AddRefListEventArgs e); 
		public event OnAddRefListEventHandler OnAddRefListEvent;

		private System.Windows.Forms.Button bBrowserAddList;
		private System.Windows.Forms.Button bBrowserDelete;
		private System.Windows.Forms.Button bBrowserExit;
		private FormMediaPlay m_playMedia = null;
		CDbAgent m_dbAgent;
		private System.Windows.Forms.Button bSelectNoRef;
		private System.Windows.Forms.Button bUnselect;
		private System.Data.DataSet dsClipList;
		private System.Data.DataView dvClip;
		private System.Windows.Forms.ToolTip toolTip1;
		string m_patient_id;
		string setupVideoPath;
		string[] arrayVideoFilter;
		public FormClipBrowser(string patient_id, string patientName, FormMediaPlay playMedia
			, CDbAgent dbA, string videoPath, string videoFilter)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Entries are compared with lower-case extensions that include the dot, such as
			// ".avi". Entries are not trimmed, so ".avi, .mp4" yields " .mp4", which never
			// matches. An entry of exactly ".*" turns off extension filtering.
			arrayVideoFilter = videoFilter.Split(new Char[] { ',' });

			m_playMedia = playMedia;
			setupVideoPath = videoPath;
			m_dbAgent = dbA;
			tPatient.Text = patientName;
			listViewClip.View = View.Details;
			listViewClip.CheckBoxes = true;
			listViewClip.LabelEdit = false;
			listViewClip.AllowColumnReorder = false;
			listViewClip.GridLines = true;
			listViewClip.FullRowSelect = true;
			listViewClip.Scrollable = true;
			listViewClip.Columns.Add("[/] Mark for row selection",196, HorizontalAlignment.Left);
			listViewClip.Columns.Add("Created Date of V.Clip",120, HorizontalAlignment.Left);
			listViewClip.Columns.Add("Reference to Visit date",200, HorizontalAlignment.Left);
			toolTip1.SetToolTip(this.listViewClip, "Click at any row to play video clip");
			listViewClip.SelectedIndexChanged += new System.EventHandler(listViewClip_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.FormClipBrowser_Load);
			m_patient_id = patient_id;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing)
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
			this.components = new System.ComponentModel.Container();
			this.listViewClip = new System.Windows.Forms.ListView();
			this.label1 = new System.Windows.Forms.Label();
			this.tPatient = new System.Windows.Forms.TextBox();
			this.bBrowserAddList = new System.Windows.Forms.Button();
			this.bBrowserDelete = new System.Windows.Forms.Button();
			this.bBrowserExit = new System.Windows.Forms.Button();
			this.bSelectNoRef = new System.Windows.Forms.Button();
			this.bUnselect = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// listViewClip
			// 
			this.listViewClip.HideSelection = false;
			this.listViewClip.Location = new System.Drawing.Point(10, 83);
			this.listViewClip.Name = "listViewClip";
			this.listViewClip.Size = new System.Drawing.Size(614, 288);
			this.listViewClip.TabIndex = 0;
			this.listViewClip.UseCompatibleStateImageBehavior = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(19, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(144, 19);
			this.label1.TabIndex = 1;
			this.label1.Text = "All Clip file for Patient:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tPatient
			// 
			this.tPatient.BackColor = System.Drawing.Color.DarkKhaki;
			this.tPatient.Location = new System.Drawing.Point(173, 18);
			this.tPatient.Name = "tPatient";
			this.tPatient.Size = new System.Drawing.Size(451, 22);
			this.tPatient.TabIndex = 2;
			// 
			// bBrowserAddList
			// 
			this.bBrowserAddList.Location = new System.Drawing.Point(22, 377);
			this.bBrowserAddList.Name = "bBrowserAddList";
			this.bBrowserAddList.Size = new System.Drawing.Size(259, 26);
			this.bBrowserAddList.TabIndex = 3;
			this.bBrowserAddList.Text = "Add to Today Visit V.Clip reference List";
			this.bBrowserAddList.Click += new System.EventHandler(this.bBrowserAddList_Click);
			// 
			// bBrowserDelete
			// 
			this.bBrowserDelete.Location = new System.Drawing.Point(301, 377);
			this.bBrowserDelete.Name = "bBrowserDelete";
			this.bBrowserDelete.Size = new System.Drawing.Size(201, 26);
			this.bBrowserDelete.TabIndex = 4;
			this.bBrowserDelete.Text = "Permanently Delete V.Clip file";
			this.bBrowserDelete.Click += new System.EventHandler(this.bBrowserDelete_Click);
			// 
			// bBrowserExit
			// 
			this.bBrowserExit.Location = new System.Drawing.Point(521, 377);
			this.bBrowserExit.Name = "bBrowserExit";
			this.bBrowserExit.Size = new System.Drawing.Size(90, 26);
			this.bBrowserExit.TabIndex = 5;
			this.bBrowserExit.Text = "Exit";
			this.bBrowserExit.Click += new System.EventHandler(this.bBrowserExit_Click);
			// 
			// bSelectNoRef
			// 
			this.bSelectNoRef.Location = new System.Drawing.Point(10, 55);
			this.bSelectNoRef.Name = "bSelectNoRef";
			this.bSelectNoRef.Size = new System.Drawing.Size(172, 27);
			this.bSelectNoRef.TabIndex = 6;
			this.bSelectNoRef.Text = "Select No Reference Row";
			this.bSelectNoRef.Click += new System.EventHandler(this.bSelectNoRef_Click);
			// 
			// bUnselect
			// 
			this.bUnselect.Location = new System.Drawing.Point(192, 55);
			this.bUnselect.Name = "bUnselect";
			this.bUnselect.Size = new System.Drawing.Size(125, 27);
			this.bUnselect.TabIndex = 7;
			this.bUnselect.Text = "Unselect All Row";
			this.bUnselect.Click += new System.EventHandler(this.bUnselect_Click);
			// 
			// FormClipBrowser
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(653, 443);
			this.ControlBox = false;
			this.Controls.Add(this.bUnselect);
			this.Controls.Add(this.bSelectNoRef);
			this.Controls.Add(this.bBrowserExit);
			this.Controls.Add(this.bBrowserDelete);
			this.Controls.Add(this.bBrowserAddList);
			this.Controls.Add(this.tPatient);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.listViewClip);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "FormClipBrowser";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Video Clip Browser";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		void updateListViewClip()
		{
			// For patient id 12 the search pattern is "ClipLog12_*.*".
			String ff = "ClipLog" + m_patient_id + "_*.*";
			string[] files;
			if (arrayVideoFilter.Contains(".*"))
			{
				files = Directory.GetFiles(setupVideoPath, ff);
				// The window caption shows the search path only when no extension filter applies.
				Text = setupVideoPath + "\\" + ff;
			}
			else
			{
				files = Directory.GetFiles(setupVideoPath, ff)
						.Where(f => arrayVideoFilter.Contains(new FileInfo(f).Extension.ToLower()))
						.ToArray();
			}
			listViewClip.Items.Clear();
			foreach (String s in files)
			{
				String f = Path.GetFileName(s);
				ListViewItem item= new ListViewItem();
				item.Text = f;
				int n = f.IndexOf("_",0);
				// Takes the text after the first underscore, drops the last four characters (a
				// three-letter extension and its dot), and splits it on '-'. For
				// "ClipLog12_a-b-c-d-e-f.avi" (25 chars) n is 9, giving Substring(10, 11) =
				// "a-b-c-d-e-f". The next line shows it as "c/b/a d:e:f". Fewer than six parts
				// throws, and the error ends in Load's catch.
				string[] dtString = f.Substring(n+1,f.Length-n-5).Split('-');
				item.SubItems.Add(dtString[2] + "/" + dtString[1] + "/" + dtString[0]
					+" " + dtString[3] + ":" + dtString[4] + ":" + dtString[5]);
				// Doubles any apostrophe so the name can sit inside the quoted filter expression.
				// The filter is reset for every file, so it always holds the last file's name
				// afterwards.
				dvClip.RowFilter="ClipFileName = '" + f.Replace("'", "''") +"'";  
				if(dvClip.Count>0)
				{ 
					string reference = "";
					for (int i = 0; i < dvClip.Count; i++)
					{
						// One matching row shows its visit date alone. Two rows show " *date1
						// *date2".
						if (dvClip.Count > 1)
						{
							reference += " *";
						}
						reference += dvClip[i].Row["VisitDateTime"].ToString();
					}
					item.SubItems.Add(reference);
				}
				else
				{
					// This literal is what the delete and select-unreferenced handlers compare
					// against, so all three must stay identical.
					item.SubItems.Add("No Reference");
				}
				listViewClip.Items.Add(item);
			}
			listViewClip.Refresh();
		}
		/* close form
		 * =========== */
		private void bBrowserExit_Click(object sender, System.EventArgs e)
		{
			// The player form belongs to the caller and is only hidden, not disposed.
			m_playMedia.Hide();
			this.Close();
		}
		/* Event- when user click on the table
		 * ================================== */
		private void listViewClip_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (!m_playMedia.Visible)
				{
					m_playMedia.Owner = this;
					m_playMedia.Show(this);
				}
				// FocusedItem is used rather than the selection, so deselecting a row also replays
				// the focused clip. Any error, such as no focused item, is shown in a message box.
				m_playMedia.PlayClip(setupVideoPath + "\\" + listViewClip.Items[listViewClip.FocusedItem.Index].Text);
			}
			catch(Exception k)
			{
				MessageBox.Show(k.Message);
			}
		}
		/* Event click to pass value to upper layer
		 * ======================================= */
		private void bBrowserAddList_Click(object sender, System.EventArgs e)
		{
			int n;
			int numChecked=0;
			// Count number of clip rows that user checked
			for (n=0;n<listViewClip.Items.Count;n++)
			{
				if (listViewClip.Items[n].Checked)
					numChecked++;
			}
			if (numChecked > 0)
			{
				if (MessageBox.Show("There are " + numChecked.ToString()
									+ " Video Clip to be refered in Today Visit V.Clip list.\n\nClick OK to confirm to add reference!"
									, " CAUTION !", MessageBoxButtons.OKCancel) == DialogResult.OK)
				{
					// Sized from the first count. Checked states cannot change while the modal
					// confirmation is open.
					string[] addFile = new string[numChecked];
					numChecked = 0;
					for (n = 0; n < listViewClip.Items.Count; ++n)
					{
						if (listViewClip.Items[n].Checked)
						{
							try
							{
								addFile[numChecked++] = listViewClip.Items[n].Text;
							}
							catch (Exception k)
							{
								MessageBox.Show("" + k.Message);
							}
						}
					}
					// Subscribers receive bare file names and are expected to record the
					// references; the reload below then shows them.
					if (OnAddRefListEvent != null)
					{
						OnAddRefListEvent(this, new AddRefListEventArgs(addFile));
					}
					// The list is read again so the clips just referred to show their visit and
					// cannot be deleted as unreferenced.
					dsClipList = m_dbAgent.Get_PatientClipList(Convert.ToInt32(m_patient_id));
					dvClip = new DataView(dsClipList.Tables["PatientClipList"]);
					updateListViewClip();
				}
			}
			else
			{
				MessageBox.Show("There is no video clip to be added");
			}
		}
		/* Event click to actual DELETE file
		 * ================================ */
		private void bBrowserDelete_Click(object sender, EventArgs e)
		{
			int n;
			int numChecked=0;
			for (n=0;n<listViewClip.Items.Count;n++)
			{
				if (listViewClip.Items[n].Checked)
				{
					// Only unreferenced rows count toward deletion. Each checked referenced row
					// gets its own message and is unchecked.
					if (listViewClip.Items[n].SubItems[2].Text == "No Reference")
					{
						numChecked++;
					}
					else
					{
						MessageBox.Show("You can not delete clipFile that beeing refered by Patient record.\n Program will do an un-checked for you!");
						listViewClip.Items[n].Checked = false;
					}
				}
			}
			if (numChecked > 0)
			{
				if(MessageBox.Show("There are "+numChecked.ToString()+" Video Clip to be permanently deleted from the ..\\capture folder."
					+ "\n\nClick OK to confirm delete!", " CAUTION !",MessageBoxButtons.OKCancel) == DialogResult.OK)
				{
					// If the player has a file loaded, it is switched to ClipLogBlank.avi and
					// cleaned up, with pauses of 1 s and 4 s. This lets the player let go of the
					// clip before any file is removed.
					if (m_playMedia.PlayFileName != string.Empty)
					{
						if (!m_playMedia.Visible)
						{
							m_playMedia.Owner = this;
							m_playMedia.Show(this);
						}
						m_playMedia.PlayClip(setupVideoPath + "\\ClipLogBlank.avi");
						System.Threading.Thread.Sleep(1000);
						m_playMedia.PlayerCleanUp();
						System.Threading.Thread.Sleep(4000);
					}
					for (n=listViewClip.Items.Count-1;n>=0;n--)
					{
						if (listViewClip.Items[n].Checked)
						{
							try
							{
								System.IO.File.Delete(setupVideoPath + "\\" + listViewClip.Items[n].Text);
								// A failed delete shows its message, and the loop continues with
								// the remaining rows.
								listViewClip.Items[n].Text ="Deleted";
							}
							catch (Exception k)
							{
								MessageBox.Show(""+k.Message);
							}
						}
					}
					// Rebuilds from the folder, so deleted files drop out of the list.
					updateListViewClip();
				}
			}
			else
			{
				MessageBox.Show("There is no video clip to be deleted");
			}
		}

		/// <summary>
		/// Checks every row whose third column reads "No Reference" and leaves the other rows as
		/// they are.
		/// </summary>
		private void bSelectNoRef_Click(object sender, System.EventArgs e)
		{
			for (int i=0;i<listViewClip.Items.Count;i++)
			{
				if (listViewClip.Items[i].SubItems[2].Text== "No Reference")
				{
					listViewClip.Items[i].Checked = true;
				}
			}
		}

		private void bUnselect_Click(object sender, System.EventArgs e)
		{
			for (int i=0;i<listViewClip.Items.Count;i++)
			{
				listViewClip.Items[i].Checked = false;
			}
		}

		/// <summary>
		/// If the fetch fails, the two database-agent creation methods are run and their returned
		/// text is shown, then Close is requested. The second block still runs, and if dsClipList
		/// was not set, its exception shows the "Please try again" message.
		/// </summary>
		private void FormClipBrowser_Load(object sender, EventArgs e)
		{
			try
			{
				dsClipList = m_dbAgent.Get_PatientClipList(Convert.ToInt32(m_patient_id));
			}
			catch (Exception k)
			{
				MessageBox.Show(k.Message + "\r\n"
						+ "If you had used the version older than V.1.3.4, \r\n"
						+ "then application will run an automatic SQL upgraded program for you.");
				MessageBox.Show(m_dbAgent.CreatViewClipList() + "\nPlease try again!");
				MessageBox.Show(m_dbAgent.CreatGetPatientClipList() + "\nPlease try again!");
				this.Close();
			}
			try
			{
				dvClip = new DataView(dsClipList.Tables["PatientClipList"]);
				updateListViewClip();
			}
			catch
			{
				MessageBox.Show("        Please try again.          ");
			}
		}
	}
}
