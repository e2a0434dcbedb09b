/*
 * Implements IDicomEngine with fo-dicom. The three CreateDcmFrom methods turn a PDF, BMP files or
 * an MP4 into a DICOM file by handing a DicomPatientContext's values to StorePdfScu, StoreImageScu
 * or StoreVideoScu, and return the result's path. SendToPacs opens such a file, checks its
 * transfer syntax and pushes it to a DicomNodeConfig's node with a C-STORE, while TestEcho checks
 * that node with a C-ECHO. SaveLocalDcm re-saves a file into another folder, and
 * ReadDicomTagsSummaryAsync prints a fixed tag list through GetFoValue, which handles Thai text.
 * The engine keeps no state between calls.
 */
using Dicom;
using Dicom.Imaging;
using Dicom.Network;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace NorneVan.Dicom
{
	#region FoDicomEngine Engine <-------------------------------------------------------------}

	public sealed class FoDicomEngine : IDicomEngine
    {
        public DicomEngineType EngineType => DicomEngineType.FoDicom;

        /// <summary>
        /// Every uidKind produces a fresh DicomUID.Generate value; the kind passed in does not
        /// change the result.
        /// </summary>
        public string CreateUid(DicomUidKind uidKind)
        {
            return DicomUID.Generate().UID;
        }

        /// <summary>
        /// Runs one blocking C-ECHO against remoteNode and reports the outcome both in the return
        /// value and in message, which always holds text on return.
        /// </summary>
        public bool TestEcho(DicomNodeConfig remoteNode, out string message)
        {
            message = string.Empty;
            if (remoteNode == null)
            {
                message = "Remote DICOM node configuration is null.";
                return false;
            }

            try
            {
                var echo = new DicomCEchoRequest();
                var status = DicomStatus.Success;

                // The reply's status replaces the Success seed, and the result below is read from
                // this captured variable.
                echo.OnResponseReceived += (req, resp) => { status = resp.Status; };

                var client = new DicomClient();
                client.AddRequest(echo);
                // Blocks the calling thread until the association ends; false means no TLS, and
                // the last argument is a fixed 5000 millisecond timeout.
                client.SendAsync(
                    remoteNode.Host,
                    remoteNode.Port,
                    false,
                    remoteNode.CallingAeTitle,
                    remoteNode.CalledAeTitle,
                    5000).GetAwaiter().GetResult();

                message = $"C-ECHO status: {status}";
                // A status counts as success when it equals DicomStatus.Success or when its State
                // is Success, so any success-state status code is accepted.
                return status == DicomStatus.Success || status.State == DicomState.Success;
            }
            catch (Exception ex)
            {
                // Any exception, for example a refused connection, becomes a false result with its
                // text in message instead of being thrown.
                message = "C-ECHO failed: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The SCU's output is taken to be pdfFileName + ".dcm". For "C:\r\a.pdf" and no
        /// outputDcmFileName the result is "C:\r\a.pdf.dcm". With "D:\out\a.dcm" as
        /// outputDcmFileName, D:\out is created and the generated file is copied there, overwriting
        /// any existing file, and the generated file stays in place. A null, blank or missing PDF
        /// path throws FileNotFoundException first.
        /// </summary>
        public string CreateDcmFromPdf(
            string pdfFileName,
            int instanceNumber,
            DicomPatientContext context,
            string outputDcmFileName = null)
        {
            if (string.IsNullOrWhiteSpace(pdfFileName) || !File.Exists(pdfFileName))
            {
                throw new FileNotFoundException("PDF file not found.", pdfFileName);
            }

            var ctx = context ?? new DicomPatientContext();
            // A blank character set falls back to ISO_IR 166; a given one is passed on trimmed, so
            // " ISO_IR 192 " becomes "ISO_IR 192".
            string charSet = string.IsNullOrWhiteSpace(ctx.SpecificCharacterSet) ? "ISO_IR 166" : ctx.SpecificCharacterSet.Trim();

            // The AE titles, host and port here are fixed values, not read from any
            // DicomNodeConfig; this method only calls the SCU's file-building method.
            var scu = new StorePdfScu("NORNEVAN_SCU", "PACS_SCP", "127.0.0.1", 104);
            scu.CreateDcmFromPdf(
                pdfFileName,
                instanceNumber,
                accessNum: ctx.AccessionNumber,
                seriesDateTime: ctx.SeriesDateTime,
                modality: ctx.Modality,
                patientName: ctx.PatientName,
                hn: ctx.PatientId,
                patientBirthDate: ctx.PatientBirthDate,
                AgeVisit: ctx.PatientAge,
                Physician: ctx.ReferringPhysicianName,
                institutionName: ctx.InstitutionName,
                stationName: ctx.StationName,
                studyInstanceUID: ctx.StudyInstanceUid,
                studyDate: ctx.StudyDate,
                seriesInstanceUID: ctx.SeriesInstanceUid,
                dcmCharSet: charSet);

            string generatedDcm = pdfFileName + ".dcm";
            string dcmFile = string.IsNullOrWhiteSpace(outputDcmFileName) ? generatedDcm : outputDcmFileName;
            // The comparison ignores case, so an outputDcmFileName that differs from the generated
            // path only in letter case counts as the same file and no copy is made.
            if (!string.Equals(generatedDcm, dcmFile, StringComparison.OrdinalIgnoreCase))
            {
                string dir = Path.GetDirectoryName(dcmFile);
                if (!string.IsNullOrWhiteSpace(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                File.Copy(generatedDcm, dcmFile, true);
            }
            return dcmFile;
        }

        /// <summary>
        /// Builds one DICOM file directly at outputDcmFileName from the given BMP files and returns
        /// that same path.
        /// </summary>
        public string CreateDcmFromBmp(
            string outputDcmFileName,
            int instanceNumber,
            IEnumerable<string> bmpFiles,
            DicomPatientContext context)
        {
            if (string.IsNullOrWhiteSpace(outputDcmFileName))
            {
                throw new ArgumentException("Output DICOM file name is required.", nameof(outputDcmFileName));
            }

            // Blank entries are dropped and the rest are joined with semicolons into the single
            // string passed to StoreImageScu, so {"a.bmp", "", "b.bmp"} becomes "a.bmp;b.bmp". A
            // null list, or one with only blank entries, throws ArgumentException.
            string bmpPath = string.Join(";", (bmpFiles ?? Enumerable.Empty<string>()).Where(p => !string.IsNullOrWhiteSpace(p)));
            if (string.IsNullOrWhiteSpace(bmpPath))
            {
                throw new ArgumentException("bmpFiles is empty.", nameof(bmpFiles));
            }

            var ctx = context ?? new DicomPatientContext();
            string charSet = string.IsNullOrWhiteSpace(ctx.SpecificCharacterSet) ? "ISO_IR 166" : ctx.SpecificCharacterSet.Trim();

            // The output folder is created first because the SCU writes straight to
            // outputDcmFileName; a bare file name has no folder part and skips this step.
            string directory = Path.GetDirectoryName(outputDcmFileName);
            if (!string.IsNullOrWhiteSpace(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var scu = new StoreImageScu("NORNEVAN_SCU", "PACS_SCP", "127.0.0.1", 104);
            scu.CreateDcmFileFromBmp(
                outputDcmFileName,
                bmpPath,
                instanceNumber,
                accessNum: ctx.AccessionNumber,
                seriesDateTime: ctx.SeriesDateTime,
                modality: ctx.Modality,
                patientName: ctx.PatientName,
                HN: ctx.PatientId,
                patBirthDate: ctx.PatientBirthDate,
                ageVisit: ctx.PatientAge,
                physician: ctx.ReferringPhysicianName,
                institutionName: ctx.InstitutionName,
                stationName: ctx.StationName,
                studyInstanceUID: ctx.StudyInstanceUid,
                studyDate: ctx.StudyDate,
                seriesInstanceUID: ctx.SeriesInstanceUid,
                dcmCharSet: charSet);

            return outputDcmFileName;
        }

        /// <summary>
        /// Follows the same flow as CreateDcmFromPdf: the SCU output is taken to be mp4FileName +
        /// ".dcm" and is copied to outputDcmFileName only when that is given and differs in more
        /// than letter case. Here outputDcmFileName is the second parameter, but in the PDF method
        /// it is the last.
        /// </summary>
        public string CreateDcmFromMp4(
            string mp4FileName,
            string outputDcmFileName,
            int instanceNumber,
            DicomPatientContext context)
        {
            if (string.IsNullOrWhiteSpace(mp4FileName) || !File.Exists(mp4FileName))
            {
                throw new FileNotFoundException("MP4 file not found.", mp4FileName);
            }

            var ctx = context ?? new DicomPatientContext();
            string charSet = string.IsNullOrWhiteSpace(ctx.SpecificCharacterSet) ? "ISO_IR 166" : ctx.SpecificCharacterSet.Trim();

            var scu = new StoreVideoScu("NORNEVAN_SCU", "PACS_SCP", "127.0.0.1", 104);
            // Frame size (1920 wide, 1080 high) and frame rate are fixed here, not read from the
            // video.
            scu.CreateDcmFromMp4(
                mp4FileName,
                instanceNumber,
                accessNum: ctx.AccessionNumber,
                seriesDateTime: ctx.SeriesDateTime,
                modality: ctx.Modality,
                patientName: ctx.PatientName,
                hn: ctx.PatientId,
                patientBirthDate: ctx.PatientBirthDate,
                ageVisit: ctx.PatientAge,
                physician: ctx.ReferringPhysicianName,
                institutionName: ctx.InstitutionName,
                stationName: ctx.StationName,
                studyInstanceUID: ctx.StudyInstanceUid,
                studyDate: ctx.StudyDate,
                seriesInstanceUID: ctx.SeriesInstanceUid,
                dcmCharSet: charSet,
                width: 1920,
                height: 1080,
                fps: 30);

            string generatedDcm = mp4FileName + ".dcm";
            string dcmFile = string.IsNullOrWhiteSpace(outputDcmFileName) ? generatedDcm : outputDcmFileName;
            if (!string.Equals(generatedDcm, dcmFile, StringComparison.OrdinalIgnoreCase))
            {
                string dir = Path.GetDirectoryName(dcmFile);
                if (!string.IsNullOrWhiteSpace(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                File.Copy(generatedDcm, dcmFile, true);
            }
            return dcmFile;
        }

        /// <summary>
        /// Sends one DICOM file to remoteNode with a C-STORE and blocks until the send finishes or
        /// 30 seconds pass. It returns false, with a reason in message, for a missing file, a null
        /// node, a too-small video file, a timeout or any other exception. For video files a true
        /// result still comes with a warning in message.
        /// </summary>
        public bool SendToPacs(string dcmFileName, DicomNodeConfig remoteNode, out string message)
        {
            message = string.Empty;
            if (string.IsNullOrWhiteSpace(dcmFileName) || !File.Exists(dcmFileName))
            {
                message = "DICOM file not found: " + dcmFileName;
                return false;
            }

            if (remoteNode == null)
            {
                message = "Remote DICOM node configuration is null.";
                return false;
            }

            try
            {
                var fileInfo = new FileInfo(dcmFileName);
                var dcmFile = DicomFile.Open(dcmFileName, FileReadOption.Default);

                // Missing SOP identifiers fall back to Secondary Capture and a new UID; the
                // DicomUID.Generate argument is evaluated on every call, even when the file has a
                // SOPInstanceUID.
                string sopClassUid = dcmFile.Dataset.GetSingleValueOrDefault(DicomTag.SOPClassUID, DicomUID.SecondaryCaptureImageStorage.UID);
                string sopInstanceUid = dcmFile.Dataset.GetSingleValueOrDefault(DicomTag.SOPInstanceUID, DicomUID.Generate().UID);

                // ดึง Transfer Syntax จาก FileMetaInfo หรือ Dataset
                DicomTransferSyntax transferSyntax = dcmFile.FileMetaInfo?.TransferSyntax;
                // When the meta header gives no transfer syntax, the dataset's own syntax is used;
                // if both are null, the file is simply not treated as video.
                if (transferSyntax == null)
                {
                    transferSyntax = dcmFile.Dataset?.InternalTransferSyntax;
                }

                bool isVideoCodec = transferSyntax == DicomTransferSyntax.MPEG4AVCH264HighProfileLevel41 ||
                                    string.Equals(transferSyntax?.UID?.UID, "1.2.840.10008.1.2.4.102", StringComparison.OrdinalIgnoreCase);

                // A video file under 10 * 1024 = 10240 bytes is refused before any network
                // traffic. For example, a 9000-byte H.264 file returns false with a warning, while
                // a 9000-byte image file is sent.
                if (isVideoCodec && fileInfo.Length < 10 * 1024)
                {
                    message = $"C-STORE warning: ไฟล์วิดีโอ DICOM ({Path.GetFileName(dcmFileName)}) มีขนาดเล็กผิดปกติ ({fileInfo.Length} bytes) หรืออาจถูกปฏิเสธ Transfer Syntax MPEG-4 AVC/H.264 (1.2.840.10008.1.2.4.102)";
                    return false;
                }

                var scu = new StoreImageScu(
                    remoteNode.CallingAeTitle,
                    remoteNode.CalledAeTitle,
                    remoteNode.Host,
                    remoteNode.Port);

                // The token cancels the send after 30 seconds. GetAwaiter().GetResult() rethrows
                // the task's own exception rather than an AggregateException, which is why the
                // OperationCanceledException handler below catches the timeout.
                using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30)))
                {
                    System.Threading.Tasks.Task.Run(() => scu.SendAsync(
                        dcmFile.Dataset,
                        sopClassUid,
                        sopInstanceUid,
                        cts.Token), cts.Token).GetAwaiter().GetResult();
                }

                // Video still counts as success, but message warns that the PACS may not accept or
                // store the H.264 syntax, and gives the file size for checking on the server side.
                if (isVideoCodec)
                {
                    message = $"C-STORE sent (MPEG-4 AVC/H.264): DicomServer อาจไม่รองรับ Transfer Syntax 1.2.840.10008.1.2.4.102 หรือไม่ได้บันทึกไฟล์วิดีโอจริง (ขนาดไฟล์ {fileInfo.Length} bytes) กรุณาตรวจสอบฝั่ง PACS";
                    return true;
                }

                message = "C-STORE succeeded.";
                return true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation, including the 30-second token firing, lands here and is reported
                // as a timeout.
                message = "C-STORE failed: ส่งไฟล์ไปยัง PACS เกินเวลาที่กำหนด (Timeout)";
                return false;
            }
            catch (Exception ex)
            {
                message = "C-STORE failed: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes a copy of dcmFileName into targetDirectory under the same file name and returns
        /// the new path. It makes the copy by reopening the dataset and saving it through
        /// FoDicomLocalSaver rather than by copying bytes. A missing source throws
        /// FileNotFoundException, a blank folder throws ArgumentException, and an absent folder is
        /// created.
        /// </summary>
        public string SaveLocalDcm(string dcmFileName, string targetDirectory)
        {
            if (string.IsNullOrWhiteSpace(dcmFileName) || !File.Exists(dcmFileName))
            {
                throw new FileNotFoundException("Source DICOM file not found.", dcmFileName);
            }

            if (string.IsNullOrWhiteSpace(targetDirectory))
            {
                throw new ArgumentException("Target directory is required.", nameof(targetDirectory));
            }

            Directory.CreateDirectory(targetDirectory);

            string targetPath = Path.Combine(targetDirectory, Path.GetFileName(dcmFileName));
            var dataset = DicomFile.Open(dcmFileName, FileReadOption.Default).Dataset;
            FoDicomLocalSaver.Save(dataset, targetPath);
            return targetPath;
        }

        // ใช้อ่านและแสดงรายละเอียด DICOM Tag แบบเชิงลึก
        public async Task<string> ReadDicomTagsSummaryAsync(string filePath)
        {
            // Reads the whole file and returns one "(gggg,eeee) Name : value" line per listed tag,
            // after an engine line and the implementation version. A tag absent from the file
            // still gets a line with an empty value.
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath)) throw new FileNotFoundException("DICOM file not found.", filePath);

            var dicomFile = await DicomFile.OpenAsync(filePath, FileReadOption.ReadAll);
            var sb = new StringBuilder();

            sb.AppendLine("[Engine: FoDicom]");

            // This value is read straight from the meta header, not through GetFoValue; a null
            // header gives an empty value.
            var implVersion = dicomFile.FileMetaInfo != null ? dicomFile.FileMetaInfo.GetSingleValueOrDefault(DicomTag.ImplementationVersionName, string.Empty) : string.Empty;
            sb.AppendLine($"(0002,0013) ImplementationVersionName : {implVersion}");

            // เลือก Encoding UTF-8 (192) / Windows-874 สำหรับแสดงข้อมูลภาษาไทยอย่างถูกต้อง
            string specificCharset = GetFoValue(dicomFile, DicomTag.SpecificCharacterSet);
            // Any character set value containing "192", such as "ISO_IR 192", selects UTF-8;
            // anything else, including ISO_IR 166 or no value, selects code page 874. The value
            // itself is read without an encoding, so it takes GetFoValue's plain path.
            Encoding thaiEncoding = !string.IsNullOrWhiteSpace(specificCharset) && specificCharset.Contains("192")
                ? Encoding.UTF8
                : Encoding.GetEncoding(874);

            // This local helper shares dicomFile, thaiEncoding and sb, so every tag line is
            // decoded with the encoding chosen above.
            void AppendTag(string code, string name, DicomTag tag)
            {
                string val = GetFoValue(dicomFile, tag, thaiEncoding);
                sb.AppendLine($"{code} {name} : {val}");
            }

            AppendTag("(0008,0005)", "SpecificCharacterSet", DicomTag.SpecificCharacterSet);
            AppendTag("(0008,0016)", "SOPClassUID", DicomTag.SOPClassUID);
            AppendTag("(0008,0018)", "SOPInstanceUID", DicomTag.SOPInstanceUID);
            AppendTag("(0008,0020)", "StudyDate", DicomTag.StudyDate);
            AppendTag("(0008,0021)", "SeriesDate", DicomTag.SeriesDate);
            AppendTag("(0008,0030)", "StudyTime", DicomTag.StudyTime);
            AppendTag("(0008,0031)", "SeriesTime", DicomTag.SeriesTime);
            AppendTag("(0008,0050)", "AccessionNumber", DicomTag.AccessionNumber);
            AppendTag("(0008,0060)", "Modality", DicomTag.Modality);
            AppendTag("(0008,0064)", "ConversionType", DicomTag.ConversionType);
            AppendTag("(0008,0080)", "InstitutionName", DicomTag.InstitutionName);
            AppendTag("(0008,0090)", "ReferringPhysicianName", DicomTag.ReferringPhysicianName);
            AppendTag("(0008,1010)", "StationName", DicomTag.StationName);
            AppendTag("(0008,1030)", "StudyDescription", DicomTag.StudyDescription);
            AppendTag("(0010,0010)", "PatientName", DicomTag.PatientName);
            AppendTag("(0010,0020)", "PatientID", DicomTag.PatientID);
            AppendTag("(0010,0030)", "PatientBirthDate", DicomTag.PatientBirthDate);
            AppendTag("(0010,0040)", "PatientSex", DicomTag.PatientSex);
            AppendTag("(0010,1010)", "PatientAge", DicomTag.PatientAge);
            AppendTag("(0020,000D)", "StudyInstanceUID", DicomTag.StudyInstanceUID);
            AppendTag("(0020,000E)", "SeriesInstanceUID", DicomTag.SeriesInstanceUID);
            AppendTag("(0020,0010)", "StudyID", DicomTag.StudyID);
            AppendTag("(0020,0011)", "SeriesNumber", DicomTag.SeriesNumber);
            AppendTag("(0028,0002)", "SamplesPerPixel", DicomTag.SamplesPerPixel);
            AppendTag("(0028,0004)", "PhotometricInterpretation", DicomTag.PhotometricInterpretation);
            AppendTag("(0028,0006)", "PlanarConfiguration", DicomTag.PlanarConfiguration);
            AppendTag("(0028,0008)", "NumberOfFrames", DicomTag.NumberOfFrames);
            AppendTag("(0028,0010)", "Rows", DicomTag.Rows);
            AppendTag("(0028,0011)", "Columns", DicomTag.Columns);
            AppendTag("(0028,0100)", "BitsAllocated", DicomTag.BitsAllocated);
            AppendTag("(0028,0101)", "BitsStored", DicomTag.BitsStored);
            AppendTag("(0028,0102)", "HighBit", DicomTag.HighBit);
            AppendTag("(0028,0103)", "PixelRepresentation", DicomTag.PixelRepresentation);

            return sb.ToString();
        }

        /// <summary>
        /// Returns a tag's value as text, or an empty string when the tag is absent. The meta
        /// header wins when it holds the tag; otherwise the dataset is used. With an encoding
        /// given, the five listed text tags are decoded from their raw bytes. Every other case
        /// joins all values with backslashes, so values "A" and "B" give "A\B".
        /// </summary>
        private static string GetFoValue(DicomFile file, DicomTag tag, Encoding thaiEncoding = null)
        {
            var ds = file.FileMetaInfo.Contains(tag) ? file.FileMetaInfo : file.Dataset;
            if (ds == null || !ds.Contains(tag)) return string.Empty;

            if (thaiEncoding != null)
            {
                // ดึงข้อมูล Binary Buffer ตรงๆ ตามเทคนิคของ FoDicomWorklistScu.cs เพื่อแก้ปัญหาภาษาไทยโดนบิดเบี้ยวหรือเหลือตัวเดียว
                bool isPersonName = tag == DicomTag.PatientName || 
                                    tag == DicomTag.ReferringPhysicianName || 
                                    tag == DicomTag.InstitutionName || 
                                    tag == DicomTag.StationName || 
                                    tag == DicomTag.StudyDescription;

                // Raw bytes are used only when the element has a non-empty buffer; an empty one
                // falls through to the library's string conversion below.
                if (isPersonName)
                {
                    var element = ds.GetDicomItem<DicomElement>(tag);
                    if (element != null && element.Buffer != null && element.Buffer.Size > 0)
                    {
                        byte[] bytes = element.Buffer.Data;
                        // Trailing NUL and space padding, which DICOM uses to reach even value
                        // lengths, is cut from every result.
                        return thaiEncoding.GetString(bytes).TrimEnd('\0', ' ');
                    }
                }
            }

            try
            {
                return string.Join("\\", ds.GetValues<string>(tag)).TrimEnd('\0', ' ');
            }
            catch
            {
                // If reading all values throws, a single value is tried instead; an exception from
                // this call reaches the caller.
                return ds.GetSingleValueOrDefault(tag, string.Empty).TrimEnd('\0', ' ');
            }
        }
    }

	#endregion <------------------------------------------------------------------------------}
}
