/*
 * Shows physicians and their log-ins in two read-only grids. The constructor fills the upper grid
 * once from Get_PhysicianLog. Each change of the selected physician row then runs
 * Get_PhysicianLogDetail for that row's physician_id and rebinds the lower grid.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DbAgent;

namespace Colposcopy
{
	/// <summary>
	/// Physician log-in history: the physicians with their count of actions (Get_PhysicianLog),
	/// and for the one picked each log-in with what was done (Get_PhysicianLogDetail).
	/// </summary>
	public class FormPhysicianLog : System.Windows.Forms.Form
	{
		/// <summary>
		/// MultiSelect is off and whole rows are selected, so CurrentRow is the one physician
		/// picked.
		/// </summary>
		private System.Windows.Forms.DataGridView dgPhysician;
		private System.Windows.Forms.DataGridView dgDetail;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private CDbAgent m_dbAgent;

		public FormPhysicianLog(CDbAgent dbAgent)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_dbAgent = dbAgent;
			// Both Get_ calls give null when the query fails: the grid then stays empty.
			DataSet ds = m_dbAgent.Get_PhysicianLog();
			dgPhysician.DataSource = ds == null ? null : ds.Tables["Physicianlog"];
		}

		private void dgPhysician_SelectionChanged(object sender, EventArgs e)
		{
			// With no current row, or a row that is not bound to a DataRowView (as when the grid
			// has no data), the detail grid is cleared rather than left showing the previous
			// physician's log.
			if (dgPhysician.CurrentRow == null || !(dgPhysician.CurrentRow.DataBoundItem is DataRowView))
			{
				dgDetail.DataSource = null;
				return;
			}
			DataRowView r = (DataRowView)dgPhysician.CurrentRow.DataBoundItem;
			// A new query runs on every selection change. If the DataSet has no table named
			// PhysicianlogDetail, the name lookup yields null and the grid stays empty.
			DataSet ds = m_dbAgent.Get_PhysicianLogDetail(Convert.ToInt32(r["physician_id"]));
			dgDetail.DataSource = ds == null ? null : ds.Tables["PhysicianlogDetail"];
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
			this.dgPhysician = new System.Windows.Forms.DataGridView();
			this.dgDetail = new System.Windows.Forms.DataGridView();
			((System.ComponentModel.ISupportInitialize)(this.dgPhysician)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dgDetail)).BeginInit();
			this.SuspendLayout();
			// 
			// dgPhysician
			// 
			this.dgPhysician.AllowUserToAddRows = false;
			this.dgPhysician.AllowUserToDeleteRows = false;
			this.dgPhysician.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.dgPhysician.Location = new System.Drawing.Point(8, 8);
			this.dgPhysician.MultiSelect = false;
			this.dgPhysician.Name = "dgPhysician";
			this.dgPhysician.ReadOnly = true;
			this.dgPhysician.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgPhysician.Size = new System.Drawing.Size(784, 180);
			this.dgPhysician.TabIndex = 0;
			this.dgPhysician.SelectionChanged += new System.EventHandler(this.dgPhysician_SelectionChanged);
			// 
			// dgDetail
			// 
			this.dgDetail.AllowUserToAddRows = false;
			this.dgDetail.AllowUserToDeleteRows = false;
			this.dgDetail.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.dgDetail.Location = new System.Drawing.Point(8, 196);
			this.dgDetail.Name = "dgDetail";
			this.dgDetail.ReadOnly = true;
			this.dgDetail.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgDetail.Size = new System.Drawing.Size(784, 296);
			this.dgDetail.TabIndex = 1;
			// 
			// FormPhysicianLog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(800, 500);
			this.Controls.Add(this.dgDetail);
			this.Controls.Add(this.dgPhysician);
			this.MinimizeBox = false;
			this.Name = "FormPhysicianLog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Physician Log In History";
			((System.ComponentModel.ISupportInitialize)(this.dgPhysician)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dgDetail)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
