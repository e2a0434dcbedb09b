/*
 * Shows and edits one patient's visits. On load it fills the visit and assessment choice lists
 * from the database, loads the visits and logs that the record was read. Choosing a visit in
 * listVisit runs showVisit, which reads that visit's assessment, images and clips into dsAssess,
 * dsImage and dsClip; the save, image, clip, PACS and report handlers then work on those same
 * DataSets and on the row that Visit returns. A new visit is only an Added row of dsVisit until
 * Save Visit writes it, and until then Visit_id is 0, so the image, clip, PACS and report actions
 * refuse to run. Both the PACS send and the reports take the visit's DICOM study identity from
 * GetOrCreateVisitDicomInfo.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using DbAgent;
using MediaPlayer;
using CrystalDecisions.CrystalReports.Engine;

namespace Colposcopy
{
	/// <summary>
	/// One patient's visits (showPatientDetail): the visit list, the chosen visit's record and its
	/// colposcopy assessment, its images and clip references; from the visit its clips
	/// (FormClipBrowser), its images to the PACS and its reports.
	/// </summary>
	public class FormPatientDetail : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TextBox tPatient;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.ListBox listVisit;
		private System.Windows.Forms.Button bNewVisit;
		private System.Windows.Forms.Button bSaveVisit;
		private System.Windows.Forms.Panel panelVisit;
		private System.Windows.Forms.DateTimePicker dtVisit;
		private System.Windows.Forms.GroupBox groupAssess;
		private System.Windows.Forms.ListView listViewImage;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ListBox listClip;
		private System.Windows.Forms.Button bAddImage;
		private System.Windows.Forms.Button bImageToPacs;
		private System.Windows.Forms.Button bClip;
		private System.Windows.Forms.Button bRptPatientDetail;
		private System.Windows.Forms.Button bRptProcedureNotes;
		private System.Windows.Forms.Button bRptProcedureNotesEdit;
		private System.Windows.Forms.Button bExit;

		// The visit's text fields, each shown in the control of the same index; the first seven
		// choose from the lists of Get_PatientLogDetailCombo.
		private string[] visitFields = { "ReferBy", "ReasonForVisit", "ProblemArea", "Contraception", "Previoustreatment", "Cytology", "Histology", "Impression", "Recommend", "Comment" };
		/// <summary>
		/// Table names of Get_PatientLogDetailCombo, matched by index to the first seven entries of
		/// visitFields. The length of this array decides how many of the visit controls are
		/// ComboBoxes rather than TextBoxes.
		/// </summary>
		private string[] visitCombos = { "ComboReferBy", "comboReason", "ComboProblem", "ComboContrace", "ComboPreviousTreat", "ComboCytology", "ComboHistology" };
		/// <summary>
		/// Built in InitializeComponent with one control per entry of visitFields, in the same
		/// order. showVisit and bSaveVisit copy Text between these controls and the visit row's
		/// columns by that shared index.
		/// </summary>
		private Control[] visitControls;
		// The assessment's look-up fields (Get_ComboAssessment tables of the same names) and its text fields.
		private string[] assessLookups = { "Anatomy", "Margin", "Colour", "Vessels", "Iodine", "tZoneType" };
		/// <summary>
		/// One DropDownList per entry of assessLookups, bound in FormPatientDetail_Load. Its
		/// SelectedValue is read from and written to the assessment row's "&lt;name&gt;_id" column.
		/// </summary>
		private ComboBox[] assessCombos;
		private string[] assessFields = { "Adequaty", "Impression", "LesionSize", "Note" };
		/// <summary>
		/// One TextBox per entry of assessFields, matched by index to the assessment row's text
		/// columns.
		/// </summary>
		private TextBox[] assessTexts;

		CDbAgent m_dbAgent;
		/// <summary>
		/// The single player that is passed to each FormClipBrowser. It is created with this form,
		/// hidden after each browse and disposed in Dispose.
		/// </summary>
		private FormMediaPlay m_playMedia = new FormMediaPlay();
		private DataRowView m_patient;
		private int m_patient_id;
		/// <summary>
		/// A value of 0 or less means the patient is not in the physician's account, and bNewVisit
		/// then refuses to add a visit.
		/// </summary>
		private int m_patientLog_id;
		private DataSet dsVisit;
		/// <summary>
		/// dsVisit holds all of the patient's visits. dsAssess, dsImage and dsClip hold only the
		/// chosen visit's rows and are replaced by showVisit each time the choice changes; the add
		/// and save handlers write their new rows through these same DataSets.
		/// </summary>
		private DataSet dsAssess;
		private DataSet dsImage;
		private DataSet dsClip;

		/// <summary>
		/// Settings of the caller (colposcopy.conf): clip folder and filter, image file filter,
		/// PACS, history and log paths, the unit, the physician and assistant.
		/// </summary>
		public string CapturePath { get; set; }
		public string VideoFilter { get; set; }
		public string ImageFilter { get; set; }
		/// <summary>
		/// When false, Send to PACS only shows a message; the value is also passed on to the report
		/// windows.
		/// </summary>
		public bool DcmEnable { get; set; }
		public string LocalAe { get; set; }
		public string TargetAe { get; set; }
		public string PacsHost { get; set; }
		public string PacsPort { get; set; }
		public string Modality { get; set; }
		/// <summary>
		/// The accession number offered to GetOrCreateVisitDicomInfo is this prefix followed by the
		/// visit id, so visit 57 gives the prefix plus "57".
		/// </summary>
		public string AccNumPrefix { get; set; }
		public string LogFilePath { get; set; }
		public string HisReportPath { get; set; }
		/// <summary>
		/// Created if missing before img&lt;ImageList_id&gt;.bmp and .dcm are written into it.
		/// </summary>
		public string DicomFolder { get; set; }
		public string StationName { get; set; }
		public string Physician { get; set; }
		public int InstallUnit_id { get; set; }
		/// <summary>
		/// A new visit gets this value as PhysicianAssistID only when it is above 0.
		/// </summary>
		public int PhysicianAssist_id { get; set; }
		/// <summary>The physician's log-in (Add_PhysicianLog) that the actions here are logged to.</summary>
		public int PhysicianLog_id { get; set; }
		/// <summary>The Image Performance Log, where each load of a visit's images is timed.</summary>
		public string PerfLogFile { get; set; }

		/// <param name="patient">the patient's row of the patient list (Patient_id, names, HN, BirthDate)</param>
		/// <param name="patientLog_id">the patient's place in the physician's account; new visits go to it</param>
		public FormPatientDetail(CDbAgent dbA, DataRowView patient, int patientLog_id)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_dbAgent = dbA;
			m_patient = patient;
			m_patient_id = Convert.ToInt32(patient["Patient_id"]);
			m_patientLog_id = patientLog_id;
			// The header shows PatientName with "^" replaced by a space, then the trimmed HN, then
			// the birth date when the row has one.
			tPatient.Text = PatientName.Replace("^", " ") + "   HN: " + patient["HN"].ToString().Trim()
				+ (patient["BirthDate"] != DBNull.Value ? "   " + Convert.ToDateTime(patient["BirthDate"]).ToString("d MMM yyyy") : "");
			// The database work runs on Load rather than here, so the caller must set
			// PhysicianLog_id and PerfLogFile, which the load uses, before the form is shown.
			this.Load += new System.EventHandler(this.FormPatientDetail_Load);
		}

		/// <summary>
		/// The name in DICOM person-name form, last name and first name trimmed and joined by "^";
		/// the screen and the clip browser show it with a space instead.
		/// </summary>
		private string PatientName
		{
			get { return m_patient["LastName"].ToString().Trim() + "^" + m_patient["FirstName"].ToString().Trim(); }
		}

		/// <summary>
		/// The splitter places and the form's size and place as the settings hold them
		/// (DetailSplit1/2, DetailWidth/DetailHeight, FormPatientDatailLocation "X,Y").
		/// </summary>
		public void SetLayout(int split1, int split2, Size size, Point location)
		{
			// The size is set first, so that the splitter distances are checked against the new
			// size.
			this.Size = size;
			this.Location = location;
			// A distance that does not fit raises ArgumentException, and the designer's distance
			// is then kept.
			try
			{
				splitContainer1.SplitterDistance = split1;
				splitContainer2.SplitterDistance = split2;
			}
			catch (ArgumentException)
			{
				// a distance the window cannot hold keeps the designer's
			}
		}

		/// <summary>
		/// Read by the caller so it can store the splitter places back in the settings.
		/// </summary>
		public int Split1 { get { return splitContainer1.SplitterDistance; } }
		public int Split2 { get { return splitContainer2.SplitterDistance; } }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The player belongs to this form; its own FormClosing only hides it when the user
				// closes it, so it is disposed here.
				m_playMedia.Dispose();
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
			this.tPatient = new System.Windows.Forms.TextBox();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.listVisit = new System.Windows.Forms.ListBox();
			this.bNewVisit = new System.Windows.Forms.Button();
			this.bSaveVisit = new System.Windows.Forms.Button();
			this.panelVisit = new System.Windows.Forms.Panel();
			this.dtVisit = new System.Windows.Forms.DateTimePicker();
			this.groupAssess = new System.Windows.Forms.GroupBox();
			this.listViewImage = new System.Windows.Forms.ListView();
			this.imageList1 = new System.Windows.Forms.ImageList();
			this.listClip = new System.Windows.Forms.ListBox();
			this.bAddImage = new System.Windows.Forms.Button();
			this.bImageToPacs = new System.Windows.Forms.Button();
			this.bClip = new System.Windows.Forms.Button();
			this.bRptPatientDetail = new System.Windows.Forms.Button();
			this.bRptProcedureNotes = new System.Windows.Forms.Button();
			this.bRptProcedureNotesEdit = new System.Windows.Forms.Button();
			this.bExit = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tPatient
			// 
			this.tPatient.BackColor = System.Drawing.Color.DarkKhaki;
			this.tPatient.Dock = System.Windows.Forms.DockStyle.Top;
			this.tPatient.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.tPatient.Name = "tPatient";
			this.tPatient.ReadOnly = true;
			this.tPatient.TabIndex = 0;
			// 
			// splitContainer1: the visits | the visit
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Size = new System.Drawing.Size(1200, 760);
			this.splitContainer1.SplitterDistance = 163;
			this.splitContainer1.Panel1.Controls.Add(this.listVisit);
			this.splitContainer1.Panel1.Controls.Add(this.bNewVisit);
			this.splitContainer1.Panel1.Controls.Add(this.bSaveVisit);
			this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
			// 
			// listVisit
			// 
			this.listVisit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listVisit.IntegralHeight = false;
			this.listVisit.Name = "listVisit";
			this.listVisit.TabIndex = 0;
			this.listVisit.SelectedIndexChanged += new System.EventHandler(this.listVisit_SelectedIndexChanged);
			// 
			// bNewVisit
			// 
			this.bNewVisit.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bNewVisit.Name = "bNewVisit";
			this.bNewVisit.Size = new System.Drawing.Size(163, 30);
			this.bNewVisit.TabIndex = 1;
			this.bNewVisit.Text = "New Visit";
			this.bNewVisit.Click += new System.EventHandler(this.bNewVisit_Click);
			// 
			// bSaveVisit
			// 
			this.bSaveVisit.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bSaveVisit.Name = "bSaveVisit";
			this.bSaveVisit.Size = new System.Drawing.Size(163, 30);
			this.bSaveVisit.TabIndex = 2;
			this.bSaveVisit.Text = "Save Visit";
			this.bSaveVisit.Click += new System.EventHandler(this.bSaveVisit_Click);
			// 
			// splitContainer2: the visit's record and assessment | its images and clips
			// 
			this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer2.Name = "splitContainer2";
			this.splitContainer2.Size = new System.Drawing.Size(1030, 760);
			this.splitContainer2.SplitterDistance = 643;
			this.splitContainer2.Panel1.Controls.Add(this.panelVisit);
			this.splitContainer2.Panel2.Controls.Add(this.listViewImage);
			this.splitContainer2.Panel2.Controls.Add(this.listClip);
			this.splitContainer2.Panel2.Controls.Add(this.bAddImage);
			this.splitContainer2.Panel2.Controls.Add(this.bImageToPacs);
			this.splitContainer2.Panel2.Controls.Add(this.bClip);
			this.splitContainer2.Panel2.Controls.Add(this.bRptPatientDetail);
			this.splitContainer2.Panel2.Controls.Add(this.bRptProcedureNotes);
			this.splitContainer2.Panel2.Controls.Add(this.bRptProcedureNotesEdit);
			this.splitContainer2.Panel2.Controls.Add(this.bExit);
			// 
			// panelVisit
			// 
			this.panelVisit.AutoScroll = true;
			this.panelVisit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelVisit.Name = "panelVisit";
			this.panelVisit.Controls.Add(this.groupAssess);
			addLabel(this.panelVisit, "Visit Date", 10);
			this.dtVisit.CustomFormat = "dd/MM/yyyy HH:mm";
			this.dtVisit.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtVisit.Location = new System.Drawing.Point(150, 10);
			this.dtVisit.Name = "dtVisit";
			this.dtVisit.Size = new System.Drawing.Size(200, 22);
			this.panelVisit.Controls.Add(this.dtVisit);
			this.visitControls = new Control[visitFields.Length];
			for (int i = 0; i < visitFields.Length; i++)
			{
				addLabel(this.panelVisit, visitFields[i], 40 + i * 30);
				Control c = i < visitCombos.Length ? (Control)new ComboBox() : new TextBox();
				c.Location = new System.Drawing.Point(150, 40 + i * 30);
				c.Name = "t" + visitFields[i];
				c.Size = new System.Drawing.Size(460, 22);
				this.panelVisit.Controls.Add(c);
				this.visitControls[i] = c;
			}
			// 
			// groupAssess
			// 
			this.groupAssess.Location = new System.Drawing.Point(5, 345);
			this.groupAssess.Name = "groupAssess";
			this.groupAssess.Size = new System.Drawing.Size(615, 345);
			this.groupAssess.Text = "Colposcopy Assessment";
			this.assessCombos = new ComboBox[assessLookups.Length];
			for (int i = 0; i < assessLookups.Length; i++)
			{
				addLabel(this.groupAssess, assessLookups[i], 20 + i * 30);
				ComboBox c = new ComboBox();
				c.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				c.Location = new System.Drawing.Point(145, 20 + i * 30);
				c.Name = "cb" + assessLookups[i];
				c.Size = new System.Drawing.Size(300, 22);
				this.groupAssess.Controls.Add(c);
				this.assessCombos[i] = c;
			}
			this.assessTexts = new TextBox[assessFields.Length];
			for (int i = 0; i < assessFields.Length; i++)
			{
				addLabel(this.groupAssess, assessFields[i], 200 + i * 30);
				TextBox t = new TextBox();
				t.Location = new System.Drawing.Point(145, 200 + i * 30);
				t.Name = "tAssess" + assessFields[i];
				t.Size = new System.Drawing.Size(460, 22);
				this.groupAssess.Controls.Add(t);
				this.assessTexts[i] = t;
			}
			// 
			// listViewImage
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(160, 120);
			this.listViewImage.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.listViewImage.LargeImageList = this.imageList1;
			this.listViewImage.Location = new System.Drawing.Point(5, 5);
			this.listViewImage.Name = "listViewImage";
			this.listViewImage.Size = new System.Drawing.Size(370, 420);
			this.listViewImage.TabIndex = 0;
			// 
			// listClip: the visit's clip references
			// 
			this.listClip.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.listClip.IntegralHeight = false;
			this.listClip.Location = new System.Drawing.Point(5, 430);
			this.listClip.Name = "listClip";
			this.listClip.Size = new System.Drawing.Size(370, 90);
			this.listClip.TabIndex = 1;
			addButton(this.bAddImage, "bAddImage", "Add Image from File", 0, new System.EventHandler(this.bAddImage_Click));
			addButton(this.bImageToPacs, "bImageToPacs", "Send Images to PACS", 1, new System.EventHandler(this.bImageToPacs_Click));
			addButton(this.bClip, "bClip", "Video Clips", 2, new System.EventHandler(this.bClip_Click));
			addButton(this.bRptPatientDetail, "bRptPatientDetail", "Patient Detail Report", 3, new System.EventHandler(this.bRptPatientDetail_Click));
			addButton(this.bRptProcedureNotes, "bRptProcedureNotes", "Procedure Notes", 4, new System.EventHandler(this.bRptProcedureNotes_Click));
			addButton(this.bRptProcedureNotesEdit, "bRptProcedureNotesEdit", "Procedure Notes (Manual Entry)", 5, new System.EventHandler(this.bRptProcedureNotesEdit_Click));
			addButton(this.bExit, "bExit", "Exit", 6, new System.EventHandler(this.bExit_Click));
			// 
			// FormPatientDetail
			// 
			this.ClientSize = new System.Drawing.Size(1200, 790);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.tPatient);
			this.Name = "FormPatientDetail";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Patient Detail";
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
			this.splitContainer2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private static void addLabel(Control parent, string text, int top)
		{
			Label l = new Label();
			// The label sits 3 pixels below the control's top so that it lines up with the
			// 22-pixel control beside it.
			l.Location = new System.Drawing.Point(10, top + 3);
			l.Size = new System.Drawing.Size(135, 19);
			l.Text = text;
			parent.Controls.Add(l);
		}

		private void addButton(Button b, string name, string text, int row, EventHandler click)
		{
			b.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			// Buttons fill a two-column grid: even rows go at x 5 and odd rows at x 175, and each
			// pair sits 32 pixels below the last, starting at y 525. For example, row 3 lands at
			// (175, 557).
			b.Location = new System.Drawing.Point(5 + (row % 2) * 170, 525 + (row / 2) * 32);
			b.Name = name;
			b.Size = new System.Drawing.Size(165, 28);
			b.Text = text;
			b.Click += click;
		}

		private void FormPatientDetail_Load(object sender, EventArgs e)
		{
			// Only the first column of each combo table is used, with null and blank values
			// skipped. These ComboBoxes keep the default DropDown style, so free text can also be
			// typed.
			DataSet combo = m_dbAgent.Get_PatientLogDetailCombo();
			for (int i = 0; i < visitCombos.Length; i++)
			{
				ComboBox c = (ComboBox)visitControls[i];
				foreach (DataRow r in combo.Tables[visitCombos[i]].Rows)
				{
					if (r[0] != DBNull.Value && r[0].ToString().Trim() != "")
						c.Items.Add(r[0].ToString().Trim());
				}
			}
			DataSet lookups = m_dbAgent.Get_ComboAssessment();
			for (int i = 0; i < assessLookups.Length; i++)
			{
				DataTable t = lookups.Tables[assessLookups[i]];
				// Anatomy names itself in AnatomyName, the others in Des.
				assessCombos[i].DisplayMember = t.Columns.Contains("Des") ? "Des" : "AnatomyName";
				assessCombos[i].ValueMember = assessLookups[i] + "_id";
				assessCombos[i].DataSource = t;
			}
			// With select id 0 the last visit is chosen, unless some row has id 0. The read is
			// then logged with the chosen visit's date, or with an empty date when there is no
			// visit.
			loadVisits(0);
			logAction(0, Visit);
		}

		/// <summary>
		/// One action of the physician's log-in history (Add_PhysicianLogDetail, statuses of
		/// LogStatus): 0 read the patient's record, 1 add a visit, 2 edit a visit; with the
		/// visit's date and the time of the action.
		/// </summary>
		private void logAction(byte logStatus, DataRow visit)
		{
			// The visit date is written as dd/MM/yyyy HH:mm, or left empty, and the action time as
			// HH:mm:ss of now.
			string visitDate = visit == null || visit["VisitDateTime"] == DBNull.Value ? "" : Convert.ToDateTime(visit["VisitDateTime"]).ToString("dd/MM/yyyy HH:mm");
			m_dbAgent.Add_PhysicianLogDetail(PhysicianLog_id, m_patient_id, logStatus, visitDate, DateTime.Now.ToString("HH:mm:ss"));
		}

		/// <summary>
		/// Reloads the patient's visits (Get_PatientLogDetail) and chooses the visit of that id, or
		/// the last one.
		/// </summary>
		private void loadVisits(int select_id)
		{
			// Reloading replaces dsVisit, so any unsaved new visit row is dropped.
			dsVisit = m_dbAgent.Get_PatientLogDetail(m_patient_id);
			listVisit.Items.Clear();
			int sel = -1;
			foreach (DataRow r in dsVisit.Tables["PatientLogDetail"].Rows)
			{
				listVisit.Items.Add(r["VisitDateTime"] == DBNull.Value ? "-" : Convert.ToDateTime(r["VisitDateTime"]).ToString("dd/MM/yyyy HH:mm"));
				if (Convert.ToInt32(r["PatientLogDetail_id"]) == select_id)
					sel = listVisit.Items.Count - 1;
			}
			// With no match the last visit is chosen; with an empty list this gives -1.
			if (sel < 0)
				sel = listVisit.Items.Count - 1;
			listVisit.SelectedIndex = sel;
			// An empty list leaves the index at -1, which raises no change event, so showVisit is
			// called directly to clear the fields.
			if (sel < 0)
				showVisit();
		}

		/// <summary>The chosen visit's row, null when there is none (or a new one not yet saved).</summary>
		private DataRow Visit
		{
			get
			{
				int i = listVisit.SelectedIndex;
				// List indexes line up with the table's rows, because loadVisits adds one item per
				// row in order and bNewVisit appends both its row and its item at the end.
				return i < 0 ? null : dsVisit.Tables["PatientLogDetail"].Rows[i];
			}
		}

		private int Visit_id
		{
			get
			{
				DataRow r = Visit;
				// A row that has not been saved has no database id yet, so it reports 0, the same
				// as no visit; callers treat 0 as "not saved".
				return r == null || r.RowState == DataRowState.Added ? 0 : Convert.ToInt32(r["PatientLogDetail_id"]);
			}
		}

		private void listVisit_SelectedIndexChanged(object sender, EventArgs e)
		{
			showVisit();
		}

		/// <summary>Fills the record, the assessment, the images and the clips of the chosen visit.</summary>
		private void showVisit()
		{
			DataRow v = Visit;
			dtVisit.Value = v != null && v["VisitDateTime"] != DBNull.Value ? Convert.ToDateTime(v["VisitDateTime"]) : DateTime.Now;
			for (int i = 0; i < visitFields.Length; i++)
				visitControls[i].Text = v == null ? "" : v[visitFields[i]].ToString().Trim();
			int id = Visit_id;
			// For a new visit or no visit this asks for id 0; only the first assessment row is
			// used.
			dsAssess = m_dbAgent.Get_ColpoAssessment(id);
			DataRow a = dsAssess.Tables["ColpoAssessment"].Rows.Count > 0 ? dsAssess.Tables["ColpoAssessment"].Rows[0] : null;
			for (int i = 0; i < assessLookups.Length; i++)
			{
				// A null lookup id clears the choice rather than keeping the previous visit's
				// choice.
				if (a == null || a[assessLookups[i] + "_id"] == DBNull.Value)
					assessCombos[i].SelectedIndex = -1;
				else
					assessCombos[i].SelectedValue = a[assessLookups[i] + "_id"];
			}
			for (int i = 0; i < assessFields.Length; i++)
				assessTexts[i].Text = a == null ? "" : a[assessFields[i]].ToString().Trim();
			showImages(id);
			showClips(id);
		}

		private void showImages(int visit_id)
		{
			// The timing covers both the query and the decoding of the pictures, and is written
			// with the database version.
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			dsImage = m_dbAgent.Get_Image(visit_id);
			listViewImage.Items.Clear();
			imageList1.Images.Clear();
			foreach (DataRow r in dsImage.Tables["ImageList"].Rows)
			{
				Image img = Picture(r);
				if (img != null)
					imageList1.Images.Add(img);
				// A picture that cannot be decoded gets image index -1, so every row still gets a
				// caption and the image indexes stay matched to the images actually added.
				listViewImage.Items.Add(new ListViewItem(r["Caption"].ToString().Trim(), img != null ? imageList1.Images.Count - 1 : -1));
			}
			watch.Stop();
			ClassLogManager.WritePerformance(PerfLogFile, m_dbAgent.Get_version().Trim(),
				"Load " + dsImage.Tables["ImageList"].Rows.Count + " image(s) of visit " + visit_id, watch.ElapsedMilliseconds);
		}

		private void showClips(int visit_id)
		{
			dsClip = m_dbAgent.Get_Clip(visit_id);
			listClip.Items.Clear();
			foreach (DataRow r in dsClip.Tables["ClipList"].Rows)
				listClip.Items.Add(r["ClipFileName"].ToString().Trim());
		}

		private static Image Picture(DataRow r)
		{
			// Returns null for a null picture or for bytes that Image.FromStream rejects with
			// ArgumentException.
			if (r["Picture"] == DBNull.Value)
				return null;
			try
			{
				return Image.FromStream(new MemoryStream((byte[])r["Picture"]));
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		private void bNewVisit_Click(object sender, EventArgs e)
		{
			if (m_patientLog_id <= 0)
			{
				MessageBox.Show("คนไข้นี้ไม่อยู่ในบัญชีของท่าน\nThis patient is not in your account.");
				return;
			}
			DataTable t = dsVisit.Tables["PatientLogDetail"];
			// one new visit at a time: a new one not yet saved is the one shown
			foreach (DataRow r in t.Rows)
			{
				// One new visit at a time: if an unsaved row exists, the click does nothing.
				if (r.RowState == DataRowState.Added)
					return;
			}
			DataRow v = t.NewRow();
			v["PatientLog_id"] = m_patientLog_id;
			v["InstallUnit_id"] = InstallUnit_id;
			v["VisitDateTime"] = DateTime.Now;
			if (PhysicianAssist_id > 0)
				v["PhysicianAssistID"] = PhysicianAssist_id;
			t.Rows.Add(v);
			// The "* " marks the visit as unsaved until loadVisits rebuilds the list after a save.
			listVisit.Items.Add("* " + DateTime.Now.ToString("dd/MM/yyyy HH:mm"));
			listVisit.SelectedIndex = listVisit.Items.Count - 1;
		}

		/// <summary>
		/// Saves the visit (Update_PatientLogDetail) and then its assessment (Update_ColpoAssessment),
		/// which a new visit can only have once the visit has its id.
		/// </summary>
		private void bSaveVisit_Click(object sender, EventArgs e)
		{
			DataRow v = Visit;
			if (v == null)
			{
				MessageBox.Show("กรุณาเพิ่มการตรวจ\nPlease add a visit first.");
				return;
			}
			// The status is taken from the row state before anything is written: 1 for a new
			// visit, 2 for an edit.
			byte logStatus = v.RowState == DataRowState.Added ? (byte)1 : (byte)2;
			v["VisitDateTime"] = dtVisit.Value;
			for (int i = 0; i < visitFields.Length; i++)
				v[visitFields[i]] = visitControls[i].Text;
			int id;
			try
			{
				int newId = m_dbAgent.Update_PatientLogDetail(dsVisit);
				// The returned id is used when the row is still Added or when the id is positive;
				// otherwise the row's own id is used. For example, editing visit 12 with a return
				// of 0 gives 12.
				id = v.RowState == DataRowState.Added || newId > 0 ? newId : Convert.ToInt32(v["PatientLogDetail_id"]);
				DataTable ca = dsAssess.Tables["ColpoAssessment"];
				// The visit's existing assessment row is reused, or a new one is made; a new row
				// is attached to the table only after it has been filled.
				DataRow a = ca.Rows.Count > 0 ? ca.Rows[0] : ca.NewRow();
				a["PatientLogDetail_id"] = id;
				for (int i = 0; i < assessLookups.Length; i++)
					a[assessLookups[i] + "_id"] = assessCombos[i].SelectedValue ?? DBNull.Value;
				for (int i = 0; i < assessFields.Length; i++)
					a[assessFields[i]] = assessTexts[i].Text;
				if (a.RowState == DataRowState.Detached)
					ca.Rows.Add(a);
				m_dbAgent.Update_ColpoAssessment(dsAssess);
			}
			catch (Exception k)
			{
				// An exception from either update skips the log entry and the reload, so the typed
				// values stay in the rows and on screen.
				MessageBox.Show("บันทึกไม่สำเร็จ\nSave failed: " + k.Message);
				return;
			}
			logAction(logStatus, v);
			// The reload selects the saved visit by its id.
			loadVisits(id);
		}

		/// <summary>An image file added to the chosen visit (Update_Image), its file name as caption.</summary>
		private void bAddImage_Click(object sender, EventArgs e)
		{
			if (Visit_id == 0)
			{
				MessageBox.Show("กรุณาบันทึกการตรวจก่อน\nPlease save the visit first.");
				return;
			}
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				// ImageFilter lists extensions as ".bmp,.jpg,..."
				dlg.Filter = "Image files|*" + (ImageFilter ?? ".bmp,.jpg").Replace(",", ";*") + "|All files|*.*";
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
				addImage(dlg.FileName);
			}
		}

		private void addImage(string fileName)
		{
			byte[] picture = File.ReadAllBytes(fileName);
			try
			{
				// The file is decoded once only to check that it is an image; the original bytes,
				// not a re-encoded copy, are stored.
				Image.FromStream(new MemoryStream(picture)).Dispose();
			}
			catch (ArgumentException)
			{
				MessageBox.Show("ไม่ใช่ไฟล์ภาพ\nNot an image file: " + fileName);
				return;
			}
			DataTable t = dsImage.Tables["ImageList"];
			DataRow r = t.NewRow();
			r["PatientLogDetail_id"] = Visit_id;
			// The first image of a visit becomes its default; the count is read before the new row
			// is added.
			r["SetDefault"] = t.Rows.Count == 0;
			r["Caption"] = Path.GetFileNameWithoutExtension(fileName);
			r["Comment"] = "";
			r["Picture"] = picture;
			t.Rows.Add(r);
			// A return of 0 means nothing was saved; the images are reloaded either way.
			if (m_dbAgent.Update_Image(dsImage) == 0)
				MessageBox.Show("บันทึกภาพไม่สำเร็จ\nThe image was not saved.");
			showImages(Visit_id);
		}

		/// <summary>
		/// The patient's clips in the capture folder (FormClipBrowser); those the user adds become
		/// clip references of the chosen visit.
		/// </summary>
		private void bClip_Click(object sender, EventArgs e)
		{
			if (Visit_id == 0)
			{
				MessageBox.Show("กรุณาบันทึกการตรวจก่อน\nPlease save the visit first.");
				return;
			}
			using (FormClipBrowser browser = new FormClipBrowser(m_patient_id.ToString(), PatientName.Replace("^", " "), m_playMedia, m_dbAgent, CapturePath, VideoFilter))
			{
				browser.OnAddRefListEvent += new FormClipBrowser.OnAddRefListEventHandler(this.clipBrowser_OnAddRefListEvent);
				browser.ShowDialog(this);
			}
			// The shared player may still be showing a clip after the dialog closes, so it is
			// hidden here.
			m_playMedia.Hide();
		}

		private void clipBrowser_OnAddRefListEvent(object sender, FormClipBrowser.AddRefListEventArgs e)
		{
			int id = Visit_id;
			DataTable t = dsClip.Tables["ClipList"];
			foreach (string f in e.ClipFileName)
			{
				// a clip already referred to by this visit is not added twice
				if (t.Select("ClipFileName = '" + f.Replace("'", "''") + "'").Length > 0)
					continue;
				DataRow r = t.NewRow();
				r["PatientLogDetail_id"] = id;
				r["ClipFileName"] = f;
				r["Comment"] = "";
				t.Rows.Add(r);
			}
			// When every clip was already present there are no pending changes, so a result of 0
			// shows no message.
			if (m_dbAgent.Update_Clip(dsClip) == 0 && t.GetChanges() != null)
				MessageBox.Show("บันทึกไม่สำเร็จ\nThe clip references were not saved.");
			showClips(id);
		}

		/// <summary>Age at the visit as DICOM writes it, for example "045Y".</summary>
		private string AgeVisit(DateTime visit)
		{
			if (m_patient["BirthDate"] == DBNull.Value)
				return "";
			DateTime bd = Convert.ToDateTime(m_patient["BirthDate"]);
			// One year less when the visit falls earlier in the year than the birthday. For
			// example, years 45 apart with the visit on day 61 and the birthday on day 166 give
			// 44, written as "044Y".
			int age = visit.Year - bd.Year - (visit.DayOfYear < bd.DayOfYear ? 1 : 0);
			return age.ToString("000") + "Y";
		}

		private DateTime VisitDate
		{
			get { return Visit["VisitDateTime"] == DBNull.Value ? DateTime.Now : Convert.ToDateTime(Visit["VisitDateTime"]); }
		}

		private DateTime BirthDate
		{
			get { return m_patient["BirthDate"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(m_patient["BirthDate"]); }
		}

		/// <summary>
		/// The visit's images, each made a bitmap and a DICOM file in the dicom folder under the
		/// visit's study (GetOrCreateVisitDicomInfo) in one new series, then sent to the PACS.
		/// </summary>
		private void bImageToPacs_Click(object sender, EventArgs e)
		{
			if (!DcmEnable)
			{
				MessageBox.Show("DICOM is not enabled.");
				return;
			}
			int id = Visit_id;
			if (id == 0 || dsImage.Tables["ImageList"].Rows.Count == 0)
			{
				MessageBox.Show("ไม่มีภาพที่จะส่ง\nThere is no image to be sent.");
				return;
			}
			if (MessageBox.Show("ท่านต้องการส่งภาพ " + dsImage.Tables["ImageList"].Rows.Count + " ภาพไปยัง PACS?\nSend the images of this visit to PACS?", "WARNING", MessageBoxButtons.YesNo) != DialogResult.Yes)
				return;
			// The study UID is given as a function, so a new one is made only if
			// GetOrCreateVisitDicomInfo calls it.
			CDbAgent.VisitDicomInfo info = m_dbAgent.GetOrCreateVisitDicomInfo(id,
				() => new rzdcxLib.DCXUID().CreateUID(rzdcxLib.UID_TYPE.UID_STUDY), AccNumPrefix + id);
			// Each send makes one new series UID that all of its images share, so sending again
			// creates another series.
			string series = new rzdcxLib.DCXUID().CreateUID(rzdcxLib.UID_TYPE.UID_SERIES);
			Directory.CreateDirectory(DicomFolder);
			string files = "";
			int n = 0;
			foreach (DataRow r in dsImage.Tables["ImageList"].Rows)
			{
				Image img = Picture(r);
				if (img == null)
					continue;
				// n counts only decodable images and serves as the instance number. For example,
				// three rows with an undecodable second one give instances 1 and 2.
				n++;
				// Files are named by ImageList_id, so sending the same image again overwrites its
				// files.
				string name = DicomFolder + "\\img" + r["ImageList_id"];
				ClassDcmPacs.ConvertToBitmap(name + ".bmp", img);
				ClassDcmPacs.CreateDcmFileFromBmp(name + ".dcm", n, name + ".bmp", info.AccessionNumber, DateTime.Now, Modality, PatientName,
					m_patient["HN"].ToString().Trim(), BirthDate, AgeVisit(VisitDate), Physician, Visit["OrganizeName"].ToString().Trim(),
					StationName, info.StudyInstanceUid, VisitDate, series);
				files += (files == "" ? "" : ";") + name + ".dcm";
			}
			// The log line is appended only when SendToPacs returns true.
			if (ClassDcmPacs.SendToPacs(files, LocalAe, TargetAe, PacsHost, PacsPort, LogFilePath, m_patient["HN"].ToString().Trim()))
			{
				using (StreamWriter w = File.AppendText(LogFilePath))
				{
					w.WriteLine(DateTime.Now.ToString() + ": [" + m_patient["HN"].ToString().Trim() + "] [Send " + n + " image(s) of visit " + info.AccessionNumber + " to PACS]");
				}
			}
		}

		/// <summary>
		/// The chosen visit's record, assessment and images, and the patient's row (Get_Patient),
		/// as the visit reports take them.
		/// </summary>
		private DataSet VisitReportData()
		{
			DataSet ds = new DataSet();
			// Clone copies only the schema; ImportRow then adds just the chosen visit.
			DataTable v = dsVisit.Tables["PatientLogDetail"].Clone();
			v.ImportRow(Visit);
			ds.Tables.Add(v);
			ds.Tables.Add(dsAssess.Tables["ColpoAssessment"].Copy());
			ds.Tables.Add(dsImage.Tables["ImageList"].Copy());
			ds.Tables.Add(m_dbAgent.Get_Patient(m_patient_id).Copy());
			return ds;
		}

		/// <summary>The visit's DICOM identity and the PACS settings on a report window.</summary>
		private void setReportForm(ReportFormBase form)
		{
			int id = Visit_id;
			// The same DICOM identity that the PACS send uses, with instance number 1, and the
			// visit date used as both study date and series date.
			CDbAgent.VisitDicomInfo info = m_dbAgent.GetOrCreateVisitDicomInfo(id,
				() => new rzdcxLib.DCXUID().CreateUID(rzdcxLib.UID_TYPE.UID_STUDY), AccNumPrefix + id);
			Directory.CreateDirectory(DicomFolder);
			form.LocalAe = LocalAe;
			form.TargetAe = TargetAe;
			form.PacsHost = PacsHost;
			form.PacsPort = PacsPort;
			form.LogFilePath = LogFilePath;
			form.Modality = Modality;
			form.Physician = Physician;
			form.InstanceNum = 1;
			form.StationName = StationName;
			form.HN = m_patient["HN"].ToString().Trim();
			form.PatientName = PatientName;
			form.PatientBirthDate = BirthDate;
			form.AgeVisit = AgeVisit(VisitDate);
			form.StudyInstanceUID = info.StudyInstanceUid;
			form.AccessNum = info.AccessionNumber;
			form.InstitutionName = Visit["OrganizeName"].ToString().Trim();
			form.StudyDate = VisitDate;
			form.SeriesDateTime = VisitDate;
		}

		private bool visitSaved()
		{
			// Shared by the report buttons: a visit that is new or absent shows the message and
			// stops the report.
			if (Visit_id == 0)
			{
				MessageBox.Show("กรุณาบันทึกการตรวจก่อน\nPlease save the visit first.");
				return false;
			}
			return true;
		}

		private void bRptPatientDetail_Click(object sender, EventArgs e)
		{
			if (!visitSaved())
				return;
			showVisitReport(new rptPatientDetail());
		}

		private void bRptProcedureNotes_Click(object sender, EventArgs e)
		{
			if (!visitSaved())
				return;
			showVisitReport(new rptProcedureNotes());
		}

		private void showVisitReport(ReportDocument rpt)
		{
			rpt.SetDataSource(VisitReportData());
			using (ReportForm form = new ReportForm(HisReportPath, DcmEnable))
			{
				setReportForm(form);
				form.showReport(rpt, this, m_patient_id);
			}
		}

		/// <summary>
		/// Procedure notes with the findings entered by hand in ReportFormInteractive (its table
		/// ManualEntry).
		/// </summary>
		private void bRptProcedureNotesEdit_Click(object sender, EventArgs e)
		{
			if (!visitSaved())
				return;
			// Twelve of the columns hold check marks (bool) and the other twelve hold text; the
			// table starts empty and the same object is passed to ReportFormInteractive for
			// editing.
			DataTable manual = new DataTable("ManualEntry");
			manual.Columns.Add("PatientLogDetail_id", typeof(int));
			foreach (string c in new string[] { "Indicator", "Satisfactory", "Unsatisfactory", "Normal", "AbNormal", "AbnormalFind", "Acetowhite",
				"Mosaic", "Punctation", "Atypical", "Micro", "Leukoplakia", "Others", "OthersText", "SizeAbnormal", "OutsideTzone", "Biopsy",
				"Endocervical", "Colpoimpress", "PlanRecommend", "EstimateBlood", "MinimalBlood", "Complication", "ComplicationDetail" })
			{
				bool check = c == "Satisfactory" || c == "Unsatisfactory" || c == "Normal" || c == "AbNormal" || c == "AbnormalFind" || c == "Mosaic"
					|| c == "Punctation" || c == "Atypical" || c == "Micro" || c == "Leukoplakia" || c == "Others" || c == "MinimalBlood";
				manual.Columns.Add(c, check ? typeof(bool) : typeof(string));
			}
			ReportDocument rpt = new rptProcedureNotes_Edit();
			rpt.SetDataSource(VisitReportData());
			// ManualEntry is bound on its own, after the rest of the report's data has been set.
			rpt.Database.Tables["ManualEntry"].SetDataSource(manual);
			using (ReportFormInteractive form = new ReportFormInteractive(HisReportPath, DcmEnable))
			{
				setReportForm(form);
				form.showReport(rpt, m_patient_id, this, true, manual);
			}
		}

		private void bExit_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
