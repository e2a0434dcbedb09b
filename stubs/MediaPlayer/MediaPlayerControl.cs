// Stand-in for the Windows Media Player control: shows the clip's name and size and holds the file open while it "plays".
using System;
using System.IO;
using System.Windows.Forms;

namespace MediaPlayer
{
    /// <summary>
    /// A player that shows which clip it plays instead of its pictures. The clip file stays open
    /// (others may read it) from the moment it is given until Close, as a player holds the file
    /// it plays; Stop leaves it open.
    /// </summary>
    public class MediaPlayerControl : UserControl
    {
        private readonly Label m_label = new Label();
        private FileStream m_file;
        private string m_url = string.Empty;
        private bool m_playing;

        public MediaPlayerControl()
        {
            m_label.Dock = DockStyle.Fill;
            m_label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            m_label.Name = "clip";
            Controls.Add(m_label);
        }

        /// <summary>
        /// The clip's path; setting it releases the clip before and plays this one. A clip that
        /// cannot be opened is reported in the control, not thrown.
        /// </summary>
        public string URL
        {
            get { return m_url; }
            set
            {
                Close();
                m_url = value ?? string.Empty;
                if (m_url.Length > 0)
                    Play();
            }
        }

        public bool Playing
        {
            get { return m_playing; }
        }

        /// <summary>Plays the clip of URL, opening it again after Close.</summary>
        public void Play()
        {
            if (m_file == null)
            {
                string path = m_url.Replace('\\', Path.DirectorySeparatorChar);
                try
                {
                    m_file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                catch (Exception e)
                {
                    m_label.Text = "Cannot play " + Path.GetFileName(path) + ": " + e.Message;
                    return;
                }
            }
            m_playing = true;
            m_label.Text = "Playing " + Describe();
        }

        /// <summary>Stops playing; the clip stays open.</summary>
        public void Stop()
        {
            m_playing = false;
            if (m_file != null)
                m_label.Text = "Stopped " + Describe();
        }

        /// <summary>Stops and releases the clip file.</summary>
        public void Close()
        {
            m_playing = false;
            if (m_file != null)
            {
                m_file.Dispose();
                m_file = null;
            }
            m_label.Text = string.Empty;
        }

        private string Describe()
        {
            return Path.GetFileName(m_file.Name) + " (" + (m_file.Length / 1024.0).ToString("N1") + " KB)";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }
    }
}
