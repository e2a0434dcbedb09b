/*
 * Builds Secondary Capture DICOM images from bitmap files that GDI+ can open, storing uncompressed
 * 8-bit RGB pixels with the samples interleaved. SendJpegAsync turns one image into a minimal
 * dataset, writes it to disk with DicomFile.Save, then pushes it to the peer through the base
 * class's SendAsync. CreateDcmFileFromBmp splits a delimited path list and hands the array to
 * CreateMultiFrameDcmFromImages. That method fills the patient, study and series attributes, adds
 * one frame per image in array order, and saves the file locally without sending it. Both routes
 * reorder the bitmap's BGR bytes into RGB rows and drop the row padding.
 */
using Dicom;
using Dicom.Imaging;
using Dicom.IO.Buffer;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace NorneVan.Dicom
{
    /// <summary>
    /// Store SCU for images; the peer address, AE titles and send path live in StoreScuBase, so
    /// each constructor only forwards to the matching base constructor.
    /// </summary>
    public class StoreImageScu : StoreScuBase
    {
        public StoreImageScu(string callingAe, string calledAe, string host, int port)
            : base(callingAe, calledAe, host, port) { }

        public StoreImageScu(string ae, string host, int port)
            : base(ae, host, port) { }
            
        /// <summary>
        /// Each call generates new SOP instance, study and series UIDs, so every image sent this
        /// way lands in a study of its own. The local copy at saveDcmPath is written before the
        /// network send, so it exists even when the send later throws.
        /// </summary>
        public async Task SendJpegAsync(string jpegPath, string patientId, string patientName, string saveDcmPath)
        {
            string sopInstanceUid = DicomUID.Generate().UID;

            // Only identifiers go in here; the pixel attributes are added after the bitmap is
            // decoded.
            DicomDataset dataset = new DicomDataset(DicomTransferSyntax.ExplicitVRLittleEndian)
            {
                { DicomTag.SOPClassUID, DicomUID.SecondaryCaptureImageStorage },
                { DicomTag.SOPInstanceUID, sopInstanceUid },
                { DicomTag.PatientID, patientId },
                { DicomTag.PatientName, patientName },
                { DicomTag.StudyInstanceUID, DicomUID.Generate() },
                { DicomTag.SeriesInstanceUID, DicomUID.Generate() },
                { DicomTag.Modality, "OT" }
            };

            Bitmap bmp = new Bitmap(jpegPath);
            // Rows and Columns come from the decoded bitmap and are cast to ushort because both
            // tags have VR US.
            dataset.AddOrUpdate(DicomTag.Rows, (ushort)bmp.Height);
            dataset.AddOrUpdate(DicomTag.Columns, (ushort)bmp.Width);
            dataset.AddOrUpdate(DicomTag.SamplesPerPixel, (ushort)3);
            dataset.AddOrUpdate(DicomTag.PhotometricInterpretation, "RGB");
            dataset.AddOrUpdate(DicomTag.BitsAllocated, (ushort)8);
            dataset.AddOrUpdate(DicomTag.BitsStored, (ushort)8);
            dataset.AddOrUpdate(DicomTag.HighBit, (ushort)7);
            dataset.AddOrUpdate(DicomTag.PixelRepresentation, (ushort)0);
            // PlanarConfiguration 0 means the samples are interleaved per pixel (R,G,B,R,G,B…),
            // which is the layout the copy loop below produces.
            dataset.AddOrUpdate(DicomTag.PlanarConfiguration, (ushort)0);

            // DicomPixelData.Create reads BitsAllocated, PhotometricInterpretation and the other
            // pixel tags set above, so they must already be in the dataset. Passing true asks for
            // a new, empty pixel data element for AddFrame to fill.
            DicomPixelData pixelData = DicomPixelData.Create(dataset, true);

            Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            // Requesting Format24bppRgb makes GDI+ hand back 3 bytes per pixel, whatever format
            // the file decoded to.
            BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            int width = bmp.Width;
            int height = bmp.Height;
            // GDI+ rounds the stride up to a multiple of 4 bytes, so it can exceed width*3. For
            // example, a 5-pixel row has a stride of 16 but an rgbStride of 15, and the extra byte
            // is left behind.
            int stride = Math.Abs(bmpData.Stride);
            int bytesPerPixel = 3;
            int rgbStride = width * bytesPerPixel;

            byte[] rgbData = new byte[rgbStride * height];
            byte[] row = new byte[stride];

            for (int y = 0; y < height; y++)
            {
                // Copies the whole padded row out of unmanaged memory; the loop below reads only
                // its first width*3 bytes.
                System.Runtime.InteropServices.Marshal.Copy(bmpData.Scan0 + (y * stride), row, 0, stride);
                for (int x = 0; x < width; x++)
                {
                    int srcIdx = x * 3;
                    // Example: in a 5-wide image, pixel (2,1) reads row bytes 6..8 and writes
                    // rgbData bytes 21..23.
                    int destIdx = y * rgbStride + (x * 3);
                    
                    // แปลง BGR (24bppRgb ของ Windows) เป็น RGB ให้ถูกต้อง
                    rgbData[destIdx] = row[srcIdx + 2];     // R
                    rgbData[destIdx + 1] = row[srcIdx + 1]; // G
                    rgbData[destIdx + 2] = row[srcIdx];     // B
                }
            }

            // The bits are unlocked before the bitmap is disposed; from here on only the managed
            // rgbData copy is used.
            bmp.UnlockBits(bmpData);
            bmp.Dispose();
            // The single frame is height*width*3 bytes, which matches Rows, Columns and
            // SamplesPerPixel above.
            pixelData.AddFrame(new MemoryByteBuffer(rgbData));

            DicomFile file = new DicomFile(dataset);
            file.Save(saveDcmPath);
            
            // SendAsync wraps the same dataset in a new DicomFile with its own file meta; the file
            // object saved above is not passed on.
            await SendAsync(dataset, DicomUID.SecondaryCaptureImageStorage.UID, sopInstanceUid);
        }

        /// <summary>
        /// รับ path รูปแบบ "p1;p2;p3" แล้วสร้าง Multi-frame SC ให้เอง
        /// </summary>
        public void CreateDcmFileFromBmp(
            string dcmFileName,
            string listBmpFile,
            int instanceNum,
            string accessNum,
            DateTime seriesDateTime,
            string modality,
            string patientName,
            string HN,
            DateTime patBirthDate,
            string ageVisit,
            string physician,
            string institutionName,
            string stationName,
            string studyInstanceUID,
            DateTime studyDate,
            string seriesInstanceUID,
            string dcmCharSet)
        {
            // Null, empty or whitespace-only lists fail here, before any splitting.
            if (string.IsNullOrWhiteSpace(listBmpFile))
            {
                throw new ArgumentException("listBmpFile is empty.");
            }

            // Both ';' and ',' separate paths; each piece is trimmed and blank pieces are dropped.
            // For example, "a.bmp; b.jpg,,c.bmp" yields three paths in that order.
            string[] imagePaths = listBmpFile
                .Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim())
                .Where(p => !string.IsNullOrEmpty(p))
                .ToArray();

            // A list made only of separators and spaces, such as " ; ", passes the first check but
            // leaves nothing here.
            if (imagePaths.Length == 0)
            {
                throw new ArgumentException("No valid image path found.");
            }

            // All arguments pass through unchanged, so the frame order is the order in
            // listBmpFile.
            CreateMultiFrameDcmFromImages(
                dcmFileName,
                imagePaths,
                instanceNum,
                accessNum,
                seriesDateTime,
                modality,
                patientName,
                HN,
                patBirthDate,
                ageVisit,
                physician,
                institutionName,
                stationName,
                studyInstanceUID,
                studyDate,
                seriesInstanceUID,
                dcmCharSet);
        }

        /// <summary>
        /// สร้าง Multi-frame DICOM (SC) จาก BMP/JPG หลายรูป
        /// ลำดับ frame คือ imagePaths (ต้องส่ง p1;p2;p3 ให้ถูกลำดับบนสุด)
        /// </summary>
        public void CreateMultiFrameDcmFromImages(
            string dcmFileName,
            string[] imagePaths,
            int instanceNum,
            string accessNum,
            DateTime seriesDateTime,
            string modality,
            string patientName,
            string HN,
            DateTime patBirthDate,
            string ageVisit,
            string physician,
            string institutionName,
            string stationName,
            string studyInstanceUID,
            DateTime studyDate,
            string seriesInstanceUID,
            string dcmCharSet)
        {
            if (imagePaths == null || imagePaths.Length == 0)
            {
                throw new ArgumentException("imagePaths is empty.");
            }

            // A blank charset falls back to ISO_IR 166, the DICOM term for TIS-620 Thai. Any value
            // containing "192", such as ISO_IR 192, makes AddThaiString write UTF-8 bytes;
            // otherwise it writes TIS-620.
            string safeCharSet = string.IsNullOrWhiteSpace(dcmCharSet) ? "ISO_IR 166" : dcmCharSet.Trim();
            bool useUtf8 = safeCharSet.Contains("192");

            int rows;
            int cols;
            // The first image fixes Rows and Columns for every frame. It is opened here only to
            // read its size, disposed at once, and decoded again in the frame loop.
            using (Bitmap firstBmp = new Bitmap(imagePaths[0]))
            {
                cols = firstBmp.Width;
                rows = firstBmp.Height;
            }

            // One path gives a single-frame Secondary Capture object; two or more give Multi-frame
            // True Color SC with a NumberOfFrames value.
            bool isMultiFrame = imagePaths.Length > 1;
            DicomUID sopClassUid = isMultiFrame
                ? DicomUID.MultiFrameTrueColorSecondaryCaptureImageStorage
                : DicomUID.SecondaryCaptureImageStorage;

            // The accession number is cut to 16 characters, the SH limit. The physician name loses
            // '^' and '=' and is cut to 64 characters.
            string accessNumSafe = SafeShortString(accessNum, 16);
            string physicianSafe = SafePersonName(physician, 64);

            // With AutoValidate off, AddOrUpdate stores values without fo-dicom checking them
            // against their VR, which lets values such as the empty PatientOrientation below
            // through.
            DicomDataset ds = new DicomDataset(DicomTransferSyntax.ExplicitVRLittleEndian)
            {
                AutoValidate = false
            };

            // SpecificCharacterSet must agree with the encoding AddThaiString uses for the text
            // elements below.
            ds.AddOrUpdate(DicomTag.SpecificCharacterSet, safeCharSet);
            ds.AddOrUpdate(DicomTag.SOPClassUID, sopClassUid);
            ds.AddOrUpdate(DicomTag.SOPInstanceUID, DicomUID.Generate());
            ds.AddOrUpdate(DicomTag.InstanceNumber, instanceNum.ToString(CultureInfo.InvariantCulture));
            // ToAD converts a Buddhist-era year to the Gregorian one, so dates are stored as
            // Gregorian yyyyMMdd; times use the 24-hour HHmmss form.
            ds.AddOrUpdate(DicomTag.InstanceCreationDate, ToAD(seriesDateTime));
            ds.AddOrUpdate(DicomTag.InstanceCreationTime, seriesDateTime.ToString("HHmmss", CultureInfo.InvariantCulture));

            ds.AddOrUpdate(DicomTag.Manufacturer, "NorneVan");
            ds.AddOrUpdate(DicomTag.ManufacturerModelName, "NorneVan DICOM");
            ds.AddOrUpdate(DicomTag.ConversionType, "WSD");
            ds.AddOrUpdate(DicomTag.BurnedInAnnotation, "YES");

            // Free-text fields go through AddThaiString so their bytes match the chosen character
            // set. PatientID is only trimmed, and a null becomes empty.
            AddThaiString(ds, DicomTag.PatientName, patientName, useUtf8);
            ds.AddOrUpdate(DicomTag.PatientID, (HN ?? string.Empty).Trim());
            ds.AddOrUpdate(DicomTag.PatientSex, "F");
            ds.AddOrUpdate(DicomTag.PatientBirthDate, ToAD(patBirthDate));

            // Age is optional: an input with no usable number gives an empty string, and the tag
            // is left out rather than written blank.
            string dicomAge = FormatDicomAge(ageVisit);
            if (!string.IsNullOrEmpty(dicomAge))
            {
                ds.AddOrUpdate(DicomTag.PatientAge, dicomAge);
            }

            AddThaiString(ds, DicomTag.ReferringPhysicianName, physicianSafe, useUtf8);
            AddThaiString(ds, DicomTag.InstitutionName, institutionName, useUtf8);
            AddThaiString(ds, DicomTag.StationName, stationName, useUtf8);

            ds.AddOrUpdate(DicomTag.StudyInstanceUID, studyInstanceUID);
            ds.AddOrUpdate(DicomTag.StudyDate, ToAD(studyDate));
            ds.AddOrUpdate(DicomTag.StudyTime, studyDate.ToString("HHmmss", CultureInfo.InvariantCulture));
            ds.AddOrUpdate(DicomTag.StudyDescription, "Colposcopy");
            // The same truncated accession number fills both StudyID and AccessionNumber.
            ds.AddOrUpdate(DicomTag.StudyID, accessNumSafe);
            ds.AddOrUpdate(DicomTag.AccessionNumber, accessNumSafe);

            ds.AddOrUpdate(DicomTag.SeriesInstanceUID, seriesInstanceUID);
            ds.AddOrUpdate(DicomTag.SeriesNumber, "1");
            ds.AddOrUpdate(DicomTag.SeriesDate, ToAD(seriesDateTime));
            ds.AddOrUpdate(DicomTag.SeriesTime, seriesDateTime.ToString("HHmmss", CultureInfo.InvariantCulture));
            ds.AddOrUpdate(DicomTag.Modality, modality);
            ds.AddOrUpdate(DicomTag.PatientOrientation, string.Empty);

            // These must be set before DicomPixelData.Create below, which reads them. The values
            // describe the packed RGB bytes that ExtractRgb24Bytes returns.
            ds.AddOrUpdate(DicomTag.Rows, (ushort)rows);
            ds.AddOrUpdate(DicomTag.Columns, (ushort)cols);
            ds.AddOrUpdate(DicomTag.SamplesPerPixel, (ushort)3);
            ds.AddOrUpdate(DicomTag.PhotometricInterpretation, "RGB");
            ds.AddOrUpdate(DicomTag.PlanarConfiguration, (ushort)0);
            ds.AddOrUpdate(DicomTag.BitsAllocated, (ushort)8);
            ds.AddOrUpdate(DicomTag.BitsStored, (ushort)8);
            ds.AddOrUpdate(DicomTag.HighBit, (ushort)7);
            ds.AddOrUpdate(DicomTag.PixelRepresentation, (ushort)0);

            if (isMultiFrame)
            {
                ds.AddOrUpdate(
                    DicomTag.NumberOfFrames,
                    imagePaths.Length.ToString(CultureInfo.InvariantCulture));
            }

            DicomPixelData pixelData = DicomPixelData.Create(ds, true);

            // Frames are appended in array order, so frame 1 is imagePaths[0]. A missing file or a
            // size mismatch throws part way through, before the save, so no file is written.
            foreach (string frameImagePath in imagePaths)
            {
                if (!File.Exists(frameImagePath))
                {
                    throw new FileNotFoundException("Image file not found.", frameImagePath);
                }

                using (Bitmap bmp = new Bitmap(frameImagePath))
                {
                    // Rows and Columns apply to all frames, so every image must match the first;
                    // for example, a 640x480 image followed by an 800x600 one throws here.
                    if (bmp.Width != cols || bmp.Height != rows)
                    {
                        throw new InvalidOperationException(
                            $"Image size mismatch at '{frameImagePath}': expected {cols}x{rows}, got {bmp.Width}x{bmp.Height}.");
                    }

                    // The bitmap in the using block is left untouched; ExtractRgb24Bytes works on
                    // a copy.
                    byte[] rgbData = ExtractRgb24Bytes(bmp);
                    pixelData.AddFrame(new MemoryByteBuffer(rgbData));
                }
            }

            // Writes only to dcmFileName; unlike SendJpegAsync, this method sends nothing over the
            // network.
            FoDicomLocalSaver.Save(ds, dcmFileName);
        }

        /// <summary>
        /// Returns the image as tightly packed RGB bytes, width*3 per row with the top row first,
        /// ready to be added as one DICOM frame.
        /// </summary>
        private byte[] ExtractRgb24Bytes(Bitmap source)
        {
            // A 24bpp source is cloned as it is; any other format is converted by Clone(rect,
            // format). Either way, the caller's bitmap is never locked.
            Bitmap rgbBitmap = source.PixelFormat == PixelFormat.Format24bppRgb
                ? (Bitmap)source.Clone()
                : source.Clone(new Rectangle(0, 0, source.Width, source.Height), PixelFormat.Format24bppRgb);

            using (rgbBitmap)
            {
                int width = rgbBitmap.Width;
                int height = rgbBitmap.Height;

                BitmapData bmpData = rgbBitmap.LockBits(
                    new Rectangle(0, 0, width, height),
                    ImageLockMode.ReadOnly,
                    PixelFormat.Format24bppRgb);

                try
                {
                    // Same stride handling as SendJpegAsync: for a 2x1 image the stride is 8 and
                    // rowBytes is 6, so two padding bytes per row are skipped.
                    int stride = Math.Abs(bmpData.Stride);
                    int rowBytes = width * 3;
                    byte[] rgbData = new byte[rowBytes * height];
                    byte[] row = new byte[stride];

                    for (int y = 0; y < height; y++)
                    {
                        Marshal.Copy(IntPtr.Add(bmpData.Scan0, y * stride), row, 0, stride);

                        for (int x = 0; x < width; x++)
                        {
                            int srcIdx = x * 3;
                            int destIdx = y * rowBytes + (x * 3);

                            // GDI+ stores 24bpp pixels as B,G,R in memory, so the bytes are
                            // swapped into the R,G,B order that PhotometricInterpretation RGB
                            // declares.
                            rgbData[destIdx] = row[srcIdx + 2];     // R
                            rgbData[destIdx + 1] = row[srcIdx + 1]; // G
                            rgbData[destIdx + 2] = row[srcIdx];     // B
                        }
                    }

                    return rgbData;
                }
                finally
                {
                    // The finally block unlocks the bits even when the copy throws, before the
                    // using block disposes the clone.
                    rgbBitmap.UnlockBits(bmpData);
                }
            }
        }
    }
}
