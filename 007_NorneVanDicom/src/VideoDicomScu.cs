/*
 * Wraps MP4 video into Secondary Capture datasets with the MPEG-4 AVC/H.264 transfer syntax and
 * sends them by C-STORE. SendMp4Async builds a minimal dataset, saves it locally, then sends it.
 * SendMp4DcmAsync reopens an existing .dcm file and sends that. Both pass through
 * SendDatasetWithVerificationAsync, which turns the C-STORE response, a missing response or an
 * exception into a VideoSendResult. CreateDcmFromMp4 builds a fuller dataset with patient, study
 * and series fields and only writes it to disk. Host, port and AE titles come from the
 * StoreScuBase base class.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Dicom;
using Dicom.IO.Buffer;
using Dicom.Network;

namespace NorneVan.Dicom
{
    /// <summary>
    /// Outcome of one send. StatusCode and StatusDescription are filled only when a C-STORE
    /// response arrives and stay empty otherwise. IsTransferSyntaxRejected is set on every failure
    /// path of an MPEG-4 send except the small-payload check, so it does not prove the server
    /// refused the syntax.
    /// </summary>
    public class VideoSendResult
    {
        public bool IsSuccess { get; set; }
        public bool IsTransferSyntaxRejected { get; set; }
        public string StatusCode { get; set; } = string.Empty;
        public string StatusDescription { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;
    }

    public class StoreVideoScu : StoreScuBase
    {
        /// <summary>
        /// Both constructors only forward to StoreScuBase, which supplies the Host, Port, CallingAe
        /// and CalledAe used when sending.
        /// </summary>
        public StoreVideoScu(string callingAe, string calledAe, string host, int port)
            : base(callingAe, calledAe, host, port)
        {
        }

        public StoreVideoScu(string ae, string host, int port)
            : base(ae, host, port)
        {
        }

        /// <summary>
        /// Study and series UIDs are generated fresh on every call, so two sends of the same clip
        /// land in separate studies.
        /// </summary>
        public async Task<VideoSendResult> SendMp4Async(
            string mp4Path,
            string patientId,
            string patientName,
            string saveDcmPath,
            string dcmCharSet = "ISO_IR 192")
        {
            string newSopUid = DicomUID.Generate().UID;

            // A blank or whitespace charset falls back to ISO_IR 166, and any other value is
            // trimmed. isThai is true whenever the value contains "192", as the default ISO_IR 192
            // does, and it is passed on to AddThaiString.
            string normalizedCharset = string.IsNullOrWhiteSpace(dcmCharSet) ? "ISO_IR 166" : dcmCharSet.Trim();
            bool isThai = normalizedCharset.Contains("192");

            // AutoValidate false lets values be added without fo-dicom checking each one against
            // its VR.
            var dataset = new DicomDataset(DicomTransferSyntax.MPEG4AVCH264HighProfileLevel41)
            {
                AutoValidate = false
            };

            dataset.AddOrUpdate(DicomTag.SpecificCharacterSet, normalizedCharset);

            // The SOP class is Secondary Capture even though the transfer syntax is video.
            // LossyImageCompression "01" marks the pixel data as lossy.
            dataset.AddOrUpdate(DicomTag.SOPClassUID, DicomUID.SecondaryCaptureImageStorage);
            dataset.AddOrUpdate(DicomTag.LossyImageCompression, "01");
            dataset.AddOrUpdate(DicomTag.LossyImageCompressionMethod, "MPEG Stream");

            dataset.AddOrUpdate(DicomTag.SOPInstanceUID, newSopUid);
            dataset.AddOrUpdate(DicomTag.PatientID, (patientId ?? string.Empty).Trim());
            AddThaiString(dataset, DicomTag.PatientName, patientName, isThai);

            dataset.AddOrUpdate(DicomTag.StudyInstanceUID, DicomUID.Generate());
            dataset.AddOrUpdate(DicomTag.SeriesInstanceUID, DicomUID.Generate());
            dataset.AddOrUpdate(DicomTag.Modality, "OT");

            // These image attributes are fixed values, not read from the MP4: 1920x1080, 3
            // samples, YBR_PARTIAL_420, 8 bits. CreateDcmFromMp4 takes width and height as
            // parameters instead.
            dataset.AddOrUpdate(DicomTag.Rows, (ushort)1080);
            dataset.AddOrUpdate(DicomTag.Columns, (ushort)1920);
            dataset.AddOrUpdate(DicomTag.SamplesPerPixel, (ushort)3);
            dataset.AddOrUpdate(DicomTag.PhotometricInterpretation, "YBR_PARTIAL_420");
            dataset.AddOrUpdate(DicomTag.PlanarConfiguration, (ushort)0);
            dataset.AddOrUpdate(DicomTag.BitsAllocated, (ushort)8);
            dataset.AddOrUpdate(DicomTag.BitsStored, (ushort)8);
            dataset.AddOrUpdate(DicomTag.HighBit, (ushort)7);
            dataset.AddOrUpdate(DicomTag.PixelRepresentation, (ushort)0);

            dataset.AddOrUpdate(DicomTag.CineRate, "30");
            // 33.33 ms is 1000 divided by the cine rate of 30, rounded to two places.
            dataset.AddOrUpdate(DicomTag.FrameTime, "33.33");

            // The whole file is read into memory. DICOM values must have even length, so an
            // odd-sized file gets one zero byte appended: 1001 bytes becomes 1002. The padded
            // length is what the size check later receives.
            byte[] pixelData = File.ReadAllBytes(mp4Path);
            if (pixelData.Length % 2 != 0)
            {
                Array.Resize(ref pixelData, pixelData.Length + 1);
            }

            // The MP4 goes in as a single fragment of encapsulated pixel data, which an
            // encapsulated transfer syntax requires in place of a native PixelData value.
            var fragment = new DicomOtherByteFragment(DicomTag.PixelData);
            fragment.Fragments.Add(new MemoryByteBuffer(pixelData));
            dataset.AddOrUpdate(fragment);

            // The dataset is saved before any network send is attempted.
            FoDicomLocalSaver.Save(dataset, saveDcmPath);

            return await SendDatasetWithVerificationAsync(
                dataset,
                DicomUID.SecondaryCaptureImageStorage.UID,
                newSopUid,
                DicomTransferSyntax.MPEG4AVCH264HighProfileLevel41,
                pixelData.Length);
        }

        public async Task<VideoSendResult> SendMp4DcmAsync(string dcmFilePath)
        {
            // A blank or missing path returns a failed result instead of throwing.
            if (string.IsNullOrWhiteSpace(dcmFilePath) || !File.Exists(dcmFilePath))
            {
                return new VideoSendResult { IsSuccess = false, Message = "ไม่พบไฟล์ DICOM วิดีโอสำหรับส่ง: " + dcmFilePath };
            }

            var fileInfo = new FileInfo(dcmFilePath);
            var file = await DicomFile.OpenAsync(dcmFilePath);
            var dataset = file.Dataset;

            // If a tag is absent, the SOP class falls back to Secondary Capture and the SOP
            // instance UID to a new UID, which appears only in failure text.
            string sopClassUid = dataset.GetSingleValueOrDefault(DicomTag.SOPClassUID, DicomUID.SecondaryCaptureImageStorage.UID);
            string sopInstanceUid = dataset.GetSingleValueOrDefault(DicomTag.SOPInstanceUID, DicomUID.Generate().UID);
            // The transfer syntax is taken from the file meta first, then from the dataset's
            // internal syntax, then defaults to MPEG-4.
            var transferSyntax = file.FileMetaInfo?.TransferSyntax ?? dataset.InternalTransferSyntax ?? DicomTransferSyntax.MPEG4AVCH264HighProfileLevel41;

            // The payload size passed here is the whole file length including the header, not just
            // the pixel bytes.
            return await SendDatasetWithVerificationAsync(
                dataset,
                sopClassUid,
                sopInstanceUid,
                transferSyntax,
                fileInfo.Length);
        }

        /// <summary>
        /// sopClassUid and sopInstanceUid are used only in the exception message.
        /// expectedTransferSyntax only decides isMpeg4Video, and sourcePayloadBytes only feeds the
        /// size check.
        /// </summary>
        private async Task<VideoSendResult> SendDatasetWithVerificationAsync(
            DicomDataset dataset,
            string sopClassUid,
            string sopInstanceUid,
            DicomTransferSyntax expectedTransferSyntax,
            long sourcePayloadBytes)
        {
            // The result starts as a failure with a no-confirmation message, so any path that
            // never updates it reports failure.
            var result = new VideoSendResult
            {
                IsSuccess = false,
                IsTransferSyntaxRejected = false,
                StatusCode = string.Empty,
                StatusDescription = string.Empty,
                Message = "ไม่ได้รับการยืนยันผลลัพธ์ C-STORE จาก DicomServer"
            };

            bool responseReceived = false;
            // Matching by UID string as well as by object means a syntax instance parsed from a
            // file still counts as MPEG-4.
            bool isMpeg4Video = expectedTransferSyntax == DicomTransferSyntax.MPEG4AVCH264HighProfileLevel41
                || string.Equals(expectedTransferSyntax?.UID?.UID, "1.2.840.10008.1.2.4.102", StringComparison.OrdinalIgnoreCase);

            var request = new DicomCStoreRequest(new DicomFile(dataset));
            // The handler writes into result and responseReceived through the closure, and the
            // code after SendAsync reads both.
            request.OnResponseReceived += (req, res) =>
            {
                responseReceived = true;
                // The numeric code is rendered with the invariant culture. A null status leaves
                // both fields empty.
                result.StatusCode = res.Status?.Code.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
                result.StatusDescription = res.Status?.Description ?? string.Empty;

                // Only an exact Success counts. Any other status, including warnings, takes the
                // else branch.
                if (res.Status == DicomStatus.Success)
                {
                    // A Success status is still reported as failure when the payload is under
                    // 10240 bytes. For example, 2000 or 5000 bytes fail, while 20000 bytes pass.
                    // Only MPEG-4 sends are checked.
                    if (isMpeg4Video && sourcePayloadBytes < 10240)
                    {
                        // Suspiciously small payload for a video file
                        result.IsSuccess = false;
                        result.Message = string.Format("DicomServer ตอบรับ C-STORE แต่ข้อมูลมีขนาดเล็กผิดปกติ ({0} bytes) อาจไม่ได้บันทึกไฟล์วิดีโอครบถ้วน",
                            sourcePayloadBytes);
                        // Returning here leaves IsTransferSyntaxRejected false, which separates
                        // this case from a refused syntax.
                        return;
                    }

                    result.IsSuccess = true;
                    result.Message = "ส่งไฟล์ DICOM สำเร็จ (Status: " + result.StatusCode + " - " + result.StatusDescription + ")";
                }
                else
                {
                    result.IsSuccess = false;
                    // For MPEG-4, any non-success status is flagged as a syntax rejection,
                    // whatever the code.
                    result.IsTransferSyntaxRejected = isMpeg4Video;

                    if (isMpeg4Video)
                    {
                        result.Message = "DicomServer ไม่รองรับวิดีโอ Transfer Syntax MPEG-4 AVC/H.264 (1.2.840.10008.1.2.4.102) [Status: " + result.StatusCode + " - " + result.StatusDescription + "]";
                    }
                    else
                    {
                        result.Message = "DicomServer ปฏิเสธการรับไฟล์ [Status: " + result.StatusCode + " - " + result.StatusDescription + "]";
                    }
                }
            };

            try
            {
                // A new client is used for each send. The false argument turns off TLS, and 5000
                // is the timeout in milliseconds.
                var client = new DicomClient();
                client.AddRequest(request);
                await client.SendAsync(Host, Port, false, CallingAe, CalledAe, 5000).ConfigureAwait(false);

                // No response means the handler never ran, and the result is then rewritten as a
                // failure.
                if (!responseReceived)
                {
                    result.IsSuccess = false;
                    result.IsTransferSyntaxRejected = isMpeg4Video;
                    result.Message = isMpeg4Video
                        ? "DicomServer ไม่ยอมรับ Transfer Syntax วิดีโอ MPEG-4 AVC/H.264 หรือไม่ได้ตอบรับ C-STORE"
                        : "ไม่ได้รับการตอบรับ C-STORE จาก DicomServer";
                }
            }
            catch (DicomAssociationRejectedException ex)
            {
                result.IsSuccess = false;
                result.IsTransferSyntaxRejected = isMpeg4Video;
                result.Message = isMpeg4Video
                    ? "DicomServer ปฏิเสธการเชื่อมต่อ/Transfer Syntax วิดีโอ MPEG-4 AVC/H.264: " + ex.Message
                    : "DicomServer ปฏิเสธการเชื่อมต่อ: " + ex.Message;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.IsTransferSyntaxRejected = isMpeg4Video;
                result.Message = "ส่งไฟล์ไปยัง DicomServer ไม่สำเร็จ (SOPInstanceUID: " + sopInstanceUid + ", SOPClass: " + sopClassUid + "): " + ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Writes the dataset to mp4FileName plus ".dcm" (for example "exam.mp4" becomes
        /// "exam.mp4.dcm"), sends nothing and returns nothing. The caller supplies study and series
        /// UIDs so several instances can share them; only the SOP instance UID is generated here.
        /// </summary>
        public void CreateDcmFromMp4(
            string mp4FileName,
            int instanceNum,
            string accessNum,
            DateTime seriesDateTime,
            string modality,
            string patientName,
            string hn,
            DateTime patientBirthDate,
            string ageVisit,
            string physician,
            string institutionName,
            string stationName,
            string studyInstanceUID,
            DateTime studyDate,
            string seriesInstanceUID,
            string dcmCharSet = "ISO_IR 192",
            int width = 1920,
            int height = 1080,
            int numberOfFrames = 1,
            int fps = 30)
        {
            string outputDcmName = mp4FileName + ".dcm";

            string normalizedCharset = string.IsNullOrWhiteSpace(dcmCharSet) ? "ISO_IR 166" : dcmCharSet.Trim();
            bool isThai = normalizedCharset.Contains("192");
            // The accession is clipped to 16 characters and reused for both StudyID and
            // AccessionNumber. A non-positive fps becomes 30. The frame time is 1000/fps rounded
            // to two places: 30 gives 33.33 and 25 gives 40.
            string shortAccession = SafeShortString(accessNum, 16);
            string safePhysician = SafePersonName(physician, 64);
            int safeFps = fps > 0 ? fps : 30;
            double frameTimeMs = Math.Round(1000.0 / safeFps, 2);

            var dataset = new DicomDataset(DicomTransferSyntax.MPEG4AVCH264HighProfileLevel41)
            {
                AutoValidate = false
            };

            dataset.AddOrUpdate(DicomTag.SpecificCharacterSet, normalizedCharset);
            dataset.AddOrUpdate(DicomTag.SOPClassUID, DicomUID.SecondaryCaptureImageStorage);
            dataset.AddOrUpdate(DicomTag.LossyImageCompression, "01");
            dataset.AddOrUpdate(DicomTag.LossyImageCompressionMethod, "MPEG Stream");
            dataset.AddOrUpdate(DicomTag.SOPInstanceUID, DicomUID.Generate());

            dataset.AddOrUpdate(DicomTag.Manufacturer, "NorneVan");
            dataset.AddOrUpdate(DicomTag.ManufacturerModelName, "NorneVan DICOM");
            dataset.AddOrUpdate(DicomTag.InstanceNumber, instanceNum.ToString(CultureInfo.InvariantCulture));
            // Dates pass through ToAD. Times are HHmmss in the invariant culture, so 14:05:09
            // becomes "140509".
            dataset.AddOrUpdate(DicomTag.InstanceCreationDate, ToAD(seriesDateTime));
            dataset.AddOrUpdate(DicomTag.InstanceCreationTime, seriesDateTime.ToString("HHmmss", CultureInfo.InvariantCulture));

            AddThaiString(dataset, DicomTag.PatientName, patientName, isThai);
            dataset.AddOrUpdate(DicomTag.PatientID, (hn ?? string.Empty).Trim());
            // PatientSex is always "F", whatever patient is passed.
            dataset.AddOrUpdate(DicomTag.PatientSex, "F");
            dataset.AddOrUpdate(DicomTag.PatientBirthDate, ToAD(patientBirthDate));

            string formattedAge = FormatDicomAge(ageVisit);
            // PatientAge is written only when FormatDicomAge returns text; otherwise the tag is
            // left out.
            if (!string.IsNullOrEmpty(formattedAge))
            {
                dataset.AddOrUpdate(DicomTag.PatientAge, formattedAge);
            }

            AddThaiString(dataset, DicomTag.ReferringPhysicianName, safePhysician, isThai);

            AddThaiString(dataset, DicomTag.InstitutionName, institutionName, isThai);
            AddThaiString(dataset, DicomTag.StationName, stationName, isThai);

            dataset.AddOrUpdate(DicomTag.StudyInstanceUID, studyInstanceUID);
            dataset.AddOrUpdate(DicomTag.StudyDate, ToAD(studyDate));
            dataset.AddOrUpdate(DicomTag.StudyTime, studyDate.ToString("HHmmss", CultureInfo.InvariantCulture));
            // StudyDescription is always "Colposcopy".
            dataset.AddOrUpdate(DicomTag.StudyDescription, "Colposcopy");
            dataset.AddOrUpdate(DicomTag.StudyID, shortAccession);
            dataset.AddOrUpdate(DicomTag.AccessionNumber, shortAccession);

            dataset.AddOrUpdate(DicomTag.SeriesInstanceUID, seriesInstanceUID);
            dataset.AddOrUpdate(DicomTag.Modality, modality);
            dataset.AddOrUpdate(DicomTag.SeriesNumber, "1");
            dataset.AddOrUpdate(DicomTag.SeriesDate, ToAD(seriesDateTime));
            dataset.AddOrUpdate(DicomTag.SeriesTime, seriesDateTime.ToString("HHmmss", CultureInfo.InvariantCulture));

            // A width or height of zero or less falls back to 1920 or 1080.
            dataset.AddOrUpdate(DicomTag.Rows, (ushort)(height > 0 ? height : 1080));
            dataset.AddOrUpdate(DicomTag.Columns, (ushort)(width > 0 ? width : 1920));
            dataset.AddOrUpdate(DicomTag.SamplesPerPixel, (ushort)3);
            dataset.AddOrUpdate(DicomTag.PhotometricInterpretation, "YBR_PARTIAL_420");
            dataset.AddOrUpdate(DicomTag.PlanarConfiguration, (ushort)0);
            dataset.AddOrUpdate(DicomTag.BitsAllocated, (ushort)8);
            dataset.AddOrUpdate(DicomTag.BitsStored, (ushort)8);
            dataset.AddOrUpdate(DicomTag.HighBit, (ushort)7);
            dataset.AddOrUpdate(DicomTag.PixelRepresentation, (ushort)0);
            // NumberOfFrames is written only for values above 1; otherwise the tag is left out.
            if (numberOfFrames > 1)
            {
                dataset.AddOrUpdate(DicomTag.NumberOfFrames, numberOfFrames.ToString(CultureInfo.InvariantCulture));
            }
            dataset.AddOrUpdate(DicomTag.CineRate, safeFps.ToString(CultureInfo.InvariantCulture));
            dataset.AddOrUpdate(DicomTag.FrameTime, frameTimeMs.ToString("0.##", CultureInfo.InvariantCulture));

            byte[] mp4Bytes = File.ReadAllBytes(mp4FileName);
            // The same even-length padding as in SendMp4Async.
            if (mp4Bytes.Length % 2 != 0)
            {
                Array.Resize(ref mp4Bytes, mp4Bytes.Length + 1);
            }

            var fragment = new DicomOtherByteFragment(DicomTag.PixelData);
            fragment.Fragments.Add(new MemoryByteBuffer(mp4Bytes));
            dataset.AddOrUpdate(fragment);

            // The transfer syntax is set on the file meta explicitly so the saved file declares
            // MPEG-4.
            var file = new DicomFile(dataset)
            {
                FileMetaInfo = { TransferSyntax = DicomTransferSyntax.MPEG4AVCH264HighProfileLevel41 }
            };

            file.Save(outputDcmName);
        }
    }
}
