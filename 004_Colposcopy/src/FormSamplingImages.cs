/*
 * Compares two byte arrays per sampled image, one called original and one called copy. The
 * constructor lists the items and selects the first one, which raises the selection handler. The
 * handler decodes both arrays into the two picture boxes and reports their lengths and whether
 * they match byte for byte. setPicture owns every Bitmap it puts in a box and disposes the
 * previous one each time. Dispose empties both boxes through setPicture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DbAgent;

namespace Colposcopy
{
	/// <summary>
	/// Original against copy for the images GetSamplingImages picked: the list on the left, the
	/// original picture and its varbinary copy side by side, and whether their bytes are the same.
	/// </summary>
	public class FormSamplingImages : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox lbImages;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox picOriginal;
		private System.Windows.Forms.PictureBox picCopy;
		private System.Windows.Forms.Label lCompare;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Kept in the same order as the list box entries, so a list box index is also an index
		/// into this list.
		/// </summary>
		private List<CDbAgent.SamplingImageItem> m_items;

		public FormSamplingImages(List<CDbAgent.SamplingImageItem> items)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_items = items;
			foreach (CDbAgent.SamplingImageItem item in items)
			{
				lbImages.Items.Add(item.ImageList_ID + " " + item.Caption.Trim());
			}
			this.Text += " (" + items.Count + ")";
			if (items.Count > 0)
			{
				// Setting the index raises SelectedIndexChanged, so the first pair is shown
				// without a click. With no items the handler never runs, and only the message is
				// shown.
				lbImages.SelectedIndex = 0;
			}
			else
			{
				lCompare.Text = "ไม่พบภาพตัวอย่าง\nNo image to compare.";
			}
		}

		private void lbImages_SelectedIndexChanged(object sender, EventArgs e)
		{
			CDbAgent.SamplingImageItem item = m_items[lbImages.SelectedIndex];
			setPicture(picOriginal, item.Original);
			setPicture(picCopy, item.Copy);
			// A null on either side counts as different, even when both are null. Both null gives
			// "0 bytes, copy 0 bytes: DIFFERENT".
			bool same = item.Original != null && item.Copy != null && item.Original.SequenceEqual(item.Copy);
			lCompare.Text = String.Format("ImageList_ID {0}: original {1} bytes, copy {2} bytes: {3}", item.ImageList_ID,
				item.Original == null ? 0 : item.Original.Length, item.Copy == null ? 0 : item.Copy.Length,
				same ? "same" : "DIFFERENT");
		}

		/// <summary>
		/// Bytes that are no picture leave the box empty.
		/// </summary>
		private static void setPicture(PictureBox box, byte[] data)
		{
			// The image is taken off the box before it is disposed, so the box never paints a
			// disposed Image.
			Image old = box.Image;
			box.Image = null;
			if (old != null)
			{
				old.Dispose();
			}
			if (data == null)
			{
				return;
			}
			// Image.FromStream throws ArgumentException for bytes that are not a valid image. That
			// exception is caught, and the box stays empty.
			try
			{
				using (MemoryStream ms = new MemoryStream(data))
				{
					// Image.FromStream needs its stream for the image's lifetime, so the Bitmap
					// copy is what lets the stream close at the end of the using block.
					box.Image = new Bitmap(Image.FromStream(ms));
				}
			}
			catch (ArgumentException)
			{
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Going through setPicture disposes the Bitmaps this form created.
				setPicture(picOriginal, null);
				setPicture(picCopy, null);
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
			this.lbImages = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.picOriginal = new System.Windows.Forms.PictureBox();
			this.picCopy = new System.Windows.Forms.PictureBox();
			this.lCompare = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.picOriginal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picCopy)).BeginInit();
			this.SuspendLayout();
			// 
			// lbImages
			// 
			this.lbImages.Location = new System.Drawing.Point(8, 8);
			this.lbImages.Name = "lbImages";
			this.lbImages.Size = new System.Drawing.Size(160, 394);
			this.lbImages.TabIndex = 0;
			this.lbImages.SelectedIndexChanged += new System.EventHandler(this.lbImages_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(176, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(352, 18);
			this.label1.Text = "Original (Picture)";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(536, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(352, 18);
			this.label2.Text = "Copy (VarBinary)";
			// 
			// picOriginal
			// 
			this.picOriginal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.picOriginal.Location = new System.Drawing.Point(176, 28);
			this.picOriginal.Name = "picOriginal";
			this.picOriginal.Size = new System.Drawing.Size(352, 340);
			this.picOriginal.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.picOriginal.TabStop = false;
			// 
			// picCopy
			// 
			this.picCopy.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.picCopy.Location = new System.Drawing.Point(536, 28);
			this.picCopy.Name = "picCopy";
			this.picCopy.Size = new System.Drawing.Size(352, 340);
			this.picCopy.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.picCopy.TabStop = false;
			// 
			// lCompare
			// 
			this.lCompare.Location = new System.Drawing.Point(176, 376);
			this.lCompare.Name = "lCompare";
			this.lCompare.Size = new System.Drawing.Size(712, 30);
			// 
			// FormSamplingImages
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(896, 412);
			this.Controls.Add(this.lCompare);
			this.Controls.Add(this.picCopy);
			this.Controls.Add(this.picOriginal);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lbImages);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormSamplingImages";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Sampling View Original VS Copy Image";
			((System.ComponentModel.ISupportInitialize)(this.picOriginal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picCopy)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
