// Stand-in for RZDCX (rzdcxLib): the pixel data setters of DCXOBJ (BMP frames, JPEG frames, an MPEG-4 stream).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Dicom;
using Dicom.Imaging;
using Dicom.IO.Buffer;

namespace rzdcxLib
{
    public partial class DCXOBJ
    {
        /// <summary>Frames from a ';' list of BMP files of one size, as 8-bit interleaved RGB (Secondary Capture, multi-frame when more than one).</summary>
        public void SetBMPFrames(string files)
        {
            SetFrames(files);
        }

        /// <summary>
        /// Frames from a ';' list of JPEG files. RZDCX keeps them encapsulated; stubs/Dicom offers no JPEG transfer
        /// syntax, so here they are decoded to RGB frames like BMP ones.
        /// </summary>
        public void SetJpegFrames(string files)
        {
            SetFrames(files);
        }

        private void SetFrames(string files)
        {
            try
            {
                var frames = new List<byte[]>();
                int rows = 0, cols = 0;
                foreach (string f in files.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    using (var bmp = new Bitmap(f.Trim()))
                    {
                        if (frames.Count == 0) { rows = bmp.Height; cols = bmp.Width; }
                        else if (bmp.Height != rows || bmp.Width != cols) throw new COMException("Frame size differs: " + f);
                        frames.Add(Rgb(bmp));
                    }
                }
                if (frames.Count == 0) throw new COMException("No frames.");
                SetImageModule(rows, cols, frames.Count, "RGB");
                DicomPixelData pd = DicomPixelData.Create(m_ds, true);
                foreach (byte[] fr in frames) pd.AddFrame(new MemoryByteBuffer(fr));
            }
            catch (Exception ex)
            {
                throw Fail(ex);
            }
        }

        /// <summary>The whole MPEG-4 file as one fragment of the pixel data, described by props.</summary>
        public void SetVideoStream(string file, ENCAPSULATED_VIDEO_PROPS props)
        {
            try
            {
                byte[] data = File.ReadAllBytes(file);
                if (data.Length % 2 != 0) Array.Resize(ref data, data.Length + 1);
                ChangeSyntax(DicomTransferSyntax.MPEG4AVCH264HighProfileLevel41);
                SetImageModule(props.Height, props.width, 0, "YBR_PARTIAL_420");
                m_ds.AddOrUpdate(DicomTag.NumberOfFrames, props.NumberOfFrames.ToString());
                m_ds.AddOrUpdate(DicomTag.FrameTime, props.FrameDurationMiliSec.ToString());
                var frag = new DicomOtherByteFragment(DicomTag.PixelData);
                frag.Fragments.Add(new MemoryByteBuffer(data));
                m_ds.AddOrUpdate(frag);
            }
            catch (Exception ex)
            {
                throw Fail(ex);
            }
        }

        private void SetImageModule(int rows, int cols, int frames, string photometric)
        {
            if (!m_ds.Contains(DicomTag.SOPClassUID))
                m_ds.AddOrUpdate(DicomTag.SOPClassUID, frames > 1 ? DicomUID.MultiFrameTrueColorSecondaryCaptureImageStorage : DicomUID.SecondaryCaptureImageStorage);
            m_ds.AddOrUpdate(DicomTag.Rows, (ushort)rows);
            m_ds.AddOrUpdate(DicomTag.Columns, (ushort)cols);
            m_ds.AddOrUpdate(DicomTag.SamplesPerPixel, (ushort)3);
            m_ds.AddOrUpdate(DicomTag.PhotometricInterpretation, photometric);
            m_ds.AddOrUpdate(DicomTag.PlanarConfiguration, (ushort)0);
            m_ds.AddOrUpdate(DicomTag.BitsAllocated, (ushort)8);
            m_ds.AddOrUpdate(DicomTag.BitsStored, (ushort)8);
            m_ds.AddOrUpdate(DicomTag.HighBit, (ushort)7);
            m_ds.AddOrUpdate(DicomTag.PixelRepresentation, (ushort)0);
            if (frames > 1) m_ds.AddOrUpdate(DicomTag.NumberOfFrames, frames.ToString());
        }

        /// <summary>Moves the elements so far into a dataset of the given transfer syntax.</summary>
        private void ChangeSyntax(DicomTransferSyntax ts)
        {
            var ds = new DicomDataset(ts) { AutoValidate = false };
            foreach (DicomItem item in m_ds) ds.AddOrUpdate(item);
            m_ds = ds;
        }

        private static byte[] Rgb(Bitmap bmp)
        {
            int w = bmp.Width, h = bmp.Height;
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                byte[] row = new byte[Math.Abs(bd.Stride)];
                byte[] rgb = new byte[w * h * 3];
                for (int y = 0; y < h; y++)
                {
                    Marshal.Copy(bd.Scan0 + y * bd.Stride, row, 0, row.Length);
                    for (int x = 0; x < w; x++)
                    {
                        int o = (y * w + x) * 3;
                        rgb[o] = row[x * 3 + 2];
                        rgb[o + 1] = row[x * 3 + 1];
                        rgb[o + 2] = row[x * 3];
                    }
                }
                return rgb;
            }
            finally
            {
                bmp.UnlockBits(bd);
            }
        }
    }
}
