/*
 * Implements the DICOM engine interface on top of the rzdcx COM library. It builds .dcm files that
 * wrap a PDF, a set of still image frames or an MP4 stream, tests and sends to a remote node with
 * C-ECHO and C-STORE, copies files locally and prints a text summary of selected tags. The three
 * create methods validate their inputs and then call CreateDatasetAndSave, which writes a shared
 * block of patient, study and series tags and lets each caller add frames before that block and
 * format-specific tags after it. Text tags go through EncodeThaiForRzdcx when the character set is
 * ISO_IR 192, and the summary reader reverses that mapping. Each COM object is created inside a
 * method and released in a finally block before that method returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using NorneVan.Dicom;

namespace NorneVan.Dicom.Adapter
{
    /// <summary>
    /// RZDCX adapter for .dcm creation/reading/SCU send.
    /// Requires: rzdcx.dll registered via regsvr32 (COM) and referenced via COM reference.
    /// </summary>
    public sealed class RzdcxEngine : IDicomEngine
    {
        /// <summary>
        /// Node used by TestEcho and SendToPacs whenever the caller passes null; the constructor
        /// always fills it.
        /// </summary>
        private readonly DicomNodeConfig _defaultNode;

        public RzdcxEngine(DicomNodeConfig defaultNode = null)
        {
            _defaultNode = defaultNode ?? new DicomNodeConfig
            {
                CallingAeTitle = "NORNEVAN_SCU",
                CalledAeTitle = "PACS_SCP",
                Host = "127.0.0.1",
                Port = 104,
                TimeoutMs = 10000
            };
        }

        public DicomEngineType EngineType => DicomEngineType.Rzdcx;

        /// <summary>
        /// Study and Series map to their own UID types, and every other kind, including Instance,
        /// uses the instance type. The COM object is released even when CreateUID throws.
        /// </summary>
        public string CreateUid(DicomUidKind uidKind)
        {
            rzdcxLib.DCXUID uid = null;
            try
            {
                uid = new rzdcxLib.DCXUIDClass();
                var uidType = uidKind == DicomUidKind.Study
                    ? rzdcxLib.UID_TYPE.UID_TYPE_STUDY
                    : uidKind == DicomUidKind.Series
                        ? rzdcxLib.UID_TYPE.UID_TYPE_SERIES
                        : rzdcxLib.UID_TYPE.UID_TYPE_INSTANCE;

                return uid.CreateUID(uidType);
            }
            finally
            {
                ReleaseCom(uid);
            }
        }

        /// <summary>
        /// Echo(LocalAET, AET, remoteHost, remotePort)
        /// </summary>
        public bool TestEcho(DicomNodeConfig remoteNode, out string message)
        {
            message = string.Empty;
            // Falls back to the default node when the caller passes none.
            var node = remoteNode ?? _defaultNode;
            if (node == null)
            {
                message = "DICOM node configuration is null.";
                return false;
            }

            rzdcxLib.DCXREQ req = null;
            try
            {
                req = new rzdcxLib.DCXREQClass();
                // Echo throws on a failed association or response, so reaching the next line means
                // the peer answered. Convert.ToUInt16 throws OverflowException for a port below 0
                // or above 65535; that lands in the general catch and returns false with an
                // "error" message rather than a "failed" one.
                req.Echo(
                    node.CallingAeTitle,
                    node.CalledAeTitle,
                    node.Host,
                    Convert.ToUInt16(node.Port));

                message = "RZDCX C-ECHO succeeded.";
                return true;
            }
            catch (COMException ex)
            {
                message = "RZDCX C-ECHO failed: " + ex.Message;
                return false;
            }
            catch (Exception ex)
            {
                message = "RZDCX C-ECHO error: " + ex.Message;
                return false;
            }
            finally
            {
                ReleaseCom(req);
            }
        }

        /// <summary>
        /// Creates DICOM wrapper for encapsulated PDF.
        /// </summary>
        public string CreateDcmFromPdf(string pdfFileName, int instanceNumber, DicomPatientContext context, string outputDcmFileName = null)
        {
            // Fails fast with FileNotFoundException for a blank or missing path, before any output
            // folder is created.
            if (string.IsNullOrWhiteSpace(pdfFileName) || !File.Exists(pdfFileName))
            {
                throw new FileNotFoundException("PDF file not found.", pdfFileName);
            }

            var fi = new FileInfo(pdfFileName);
            // Without an explicit output name, .dcm is appended to the whole PDF name, so
            // report.pdf becomes report.pdf.dcm in the same folder.
            string outFile = string.IsNullOrWhiteSpace(outputDcmFileName) ? (pdfFileName + ".dcm") : outputDcmFileName;
            EnsureParentDirectory(outFile);

            // No frames are needed before the common tags, so beforeTags is null. The PDF-specific
            // tags are added afterwards, reusing the element object that CreateDatasetAndSave
            // passes in.
            CreateDatasetAndSave(outFile, instanceNumber, context, null, (o, e, isUtf8) =>
            {
                // After the SOP class, sets conversion type WSD, the MIME type of the encapsulated
                // document and Burned In Annotation YES.
                e.Init(0x00080016); e.Value = "1.2.840.10008.5.1.4.1.1.104.1"; o.insertElement(e); // Encapsulated PDF Storage
                e.Init(0x00080064); e.Value = "WSD"; o.insertElement(e);
                e.Init(0x00420012); e.Value = "application/pdf"; o.insertElement(e);
                e.Init(0x00280301); e.Value = "YES"; o.insertElement(e);
                // The document title goes through the same character set conversion as the patient
                // text tags.
                e.Init(0x00420010); e.Value = EncodeThaiForRzdcx("NorneVan Report", isUtf8); o.insertElement(e);
                // The whole PDF, from offset 0 for its full byte length, goes into the
                // Encapsulated Document element. fi was read before the dataset was built, so the
                // length is the file size at that moment.
                e.Init(0x00420011); e.SetValueFromFile(pdfFileName, 0, (int)fi.Length); o.insertElement(e);
            });

            return outFile;
        }

        /// <summary>
        /// Creates BMP DICOM from one or multiple BMP frames.
        /// </summary>
        public string CreateDcmFromBmp(string outputDcmFileName, int instanceNumber, IEnumerable<string> bmpFiles, DicomPatientContext context)
        {
            // The output path is required here, unlike the PDF and MP4 methods, since no single
            // source file exists to derive it from.
            if (string.IsNullOrWhiteSpace(outputDcmFileName))
            {
                throw new ArgumentException("Output DICOM file name is required.", nameof(outputDcmFileName));
            }

            // Each entry may hold several paths separated by ';' or ','. For example {
            // "a.bmp;b.jpg", " c.bmp " } becomes a.bmp, b.jpg and c.bmp in that order. Blank
            // entries and empty pieces are dropped, and frame order follows this list.
            var source = (bmpFiles ?? Enumerable.Empty<string>())
                .Where(p => !string.IsNullOrWhiteSpace(p))
                .SelectMany(p => p.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                .Select(p => p.Trim())
                .Where(p => p.Length > 0)
                .ToList();

            if (source.Count == 0)
            {
                throw new ArgumentException("bmpFiles is empty.", nameof(bmpFiles));
            }

            // Every path is checked for existence before any image is opened, so a missing file is
            // reported ahead of any size mismatch.
            foreach (var item in source)
            {
                if (!File.Exists(item))
                {
                    throw new FileNotFoundException("Image file not found.", item);
                }
            }

            // Every frame must match the first frame's width and height. Each image is opened and
            // disposed in turn, so no file stays locked. For example, 640x480 followed by 640x482
            // throws at index 1.
            int expectedWidth = 0;
            int expectedHeight = 0;
            for (int i = 0; i < source.Count; i++)
            {
                using (var image = Image.FromFile(source[i]))
                {
                    if (i == 0)
                    {
                        expectedWidth = image.Width;
                        expectedHeight = image.Height;
                    }
                    else if (image.Width != expectedWidth || image.Height != expectedHeight)
                    {
                        throw new InvalidOperationException(
                            $"Image size mismatch at '{source[i]}' (index {i}): expected {expectedWidth}x{expectedHeight}, got {image.Width}x{image.Height}.");
                    }
                }
            }

            // Extension matching ignores case, so .JPG and .Jpeg count. A single non-JPEG frame
            // sends the whole set down the BMP path.
            bool allJpeg = source.All(p =>
            {
                var ext = Path.GetExtension(p);
                return string.Equals(ext, ".jpg", StringComparison.OrdinalIgnoreCase) ||
                       string.Equals(ext, ".jpeg", StringComparison.OrdinalIgnoreCase);
            });

            // DICOM Multi-frame can only have a single encapsulation syntax.
            // If the sequence mixes BMP + JPG, all frames are normalized into BMP.
            if (allJpeg)
            {
                // SetJpegFrames takes all frames as one string joined with ';'. It runs in
                // beforeTags, so the frames are on the object before the common tags are inserted.
                string joinedJpgFiles = string.Join(";", source);
                EnsureParentDirectory(outputDcmFileName);

                CreateDatasetAndSave(outputDcmFileName, instanceNumber, context, o =>
                {
                    o.SetJpegFrames(joinedJpgFiles);
                }, (o, e, isUtf8) =>
                {
                    // Conversion type DRW is written by both the JPEG and the BMP branch.
                    e.Init(0x00080064); // ConversionType
                    e.Value = "DRW";
                    o.insertElement(e);
                });

                return outputDcmFileName;
            }

            // tempBmpFiles holds only the files created here, so the finally block deletes those
            // and leaves the caller's images alone.
            var tempBmpFiles = new List<string>();
            var normalized = new List<string>(source.Count);
            try
            {
                foreach (var file in source)
                {
                    var ext = Path.GetExtension(file);
                    // Files already ending in .bmp are passed through unchanged. Every other
                    // format, including JPEG in a mixed set, is redrawn into a new Bitmap and
                    // saved as BMP under a GUID-based name in the temp folder.
                    if (string.Equals(ext, ".bmp", StringComparison.OrdinalIgnoreCase))
                    {
                        normalized.Add(file);
                        continue;
                    }

                    string tempBmp = Path.Combine(Path.GetTempPath(), $"rendanex_{Guid.NewGuid():N}.bmp");
                    using (var image = Image.FromFile(file))
                    using (var bitmap = new Bitmap(image)) // normalize to BMP
                    {
                        bitmap.Save(tempBmp, System.Drawing.Imaging.ImageFormat.Bmp);
                    }

                    tempBmpFiles.Add(tempBmp);
                    normalized.Add(tempBmp);
                }

                // normalized keeps the source order, with each converted frame in the slot of the
                // file it came from.
                string joinedBmpFiles = string.Join(";", normalized);
                EnsureParentDirectory(outputDcmFileName);

                CreateDatasetAndSave(outputDcmFileName, instanceNumber, context, o =>
                {
                    o.SetBMPFrames(joinedBmpFiles);
                }, (o, e, isUtf8) =>
                {
                    e.Init(0x00080064); // ConversionType
                    e.Value = "DRW";
                    o.insertElement(e);
                });

                return outputDcmFileName;
            }
            finally
            {
                // Cleanup runs whether the save succeeded or an exception escaped. A temp file
                // that cannot be deleted is ignored, so cleanup neither replaces the original
                // exception nor blocks the return value.
                foreach (var temp in tempBmpFiles)
                {
                    try
                    {
                        if (File.Exists(temp))
                        {
                            File.Delete(temp);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Creates DICOM video wrapper for MP4 payload.
        /// </summary>
        public string CreateDcmFromMp4(string mp4FileName, string outputDcmFileName, int instanceNumber, DicomPatientContext context)
        {
            // Same validation and default output naming as the PDF method: clip.mp4 becomes
            // clip.mp4.dcm.
            if (string.IsNullOrWhiteSpace(mp4FileName) || !File.Exists(mp4FileName))
            {
                throw new FileNotFoundException("MP4 file not found.", mp4FileName);
            }

            string outFile = string.IsNullOrWhiteSpace(outputDcmFileName) ? (mp4FileName + ".dcm") : outputDcmFileName;
            EnsureParentDirectory(outFile);

            // These video properties are fixed values, not taken from the MP4: 1920x1080, 33 ms
            // per frame, one frame, square pixels and H.264.
            var videoProps = new rzdcxLib.ENCAPSULATED_VIDEO_PROPS
            {
                FrameDurationMiliSec = 33,
                Height = 1080,
                width = 1920,
                NumberOfFrames = 1,
                PixelAspectRatioX = 1,
                PixelAspectRatioY = 1,
                VideoFormat = rzdcxLib.VIDEO_FORMAT.MPEG_4_VIDEO_H264
            };

            CreateDatasetAndSave(outFile, instanceNumber, context, null, (o, e, isUtf8) =>
            {
                // The stream is attached after the common tags, together with conversion type DV.
                e.Init(0x00080064); e.Value = "DV"; o.insertElement(e);
                o.SetVideoStream(mp4FileName, videoProps);
            });

            return outFile;
        }

        /// <summary>
        /// Uses C-STORE SCU transfer through rzdcx DCXREQ.Send.
        /// </summary>
        public bool SendToPacs(string dcmFileName, DicomNodeConfig remoteNode, out string message)
        {
            // Unlike SaveLocalDcm, a missing file is reported through message and a false result
            // rather than thrown.
            message = string.Empty;
            if (string.IsNullOrWhiteSpace(dcmFileName) || !File.Exists(dcmFileName))
            {
                message = "DICOM file not found: " + dcmFileName;
                return false;
            }

            var node = remoteNode ?? _defaultNode;
            if (node == null)
            {
                message = "Remote DICOM node configuration is null.";
                return false;
            }

            rzdcxLib.DCXREQ req = null;
            try
            {
                req = new rzdcxLib.DCXREQClass();
                // Send reports its outcome through two out strings instead of throwing for
                // individual items.
                req.Send(
                    node.CallingAeTitle,
                    node.CalledAeTitle,
                    node.Host,
                    Convert.ToUInt16(node.Port),
                    dcmFileName,
                    out string success,
                    out string failed);

                // Any non-blank failed list makes the call return false, even when success also
                // lists sent items, so a partial send counts as failure. Both lists go into the
                // message.
                if (!string.IsNullOrWhiteSpace(failed))
                {
                    message = "RZDCX C-STORE partial/failed. Sent: " + success + " | Failed: " + failed;
                    return false;
                }

                message = "RZDCX C-STORE succeeded. Sent: " + success;
                return true;
            }
            catch (COMException ex)
            {
                // COM errors from the association or transfer are reported as "failed"; any other
                // exception, such as a port out of range, as "error".
                message = "RZDCX C-STORE failed: " + ex.Message;
                return false;
            }
            catch (Exception ex)
            {
                message = "RZDCX C-STORE error: " + ex.Message;
                return false;
            }
            finally
            {
                ReleaseCom(req);
            }
        }

        /// <summary>
        /// Copies a DICOM file into targetDirectory under its own file name by opening and
        /// re-saving it through the library rather than copying bytes. It creates the folder if
        /// needed and returns the new path. A missing source or blank target throws.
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
            string fileName = Path.GetFileName(dcmFileName);
            string outFile = Path.Combine(targetDirectory, fileName);

            rzdcxLib.DCXOBJ obj = null;
            try
            {
                obj = new rzdcxLib.DCXOBJClass();
                obj.openFile(dcmFileName);
                obj.saveFile(outFile);
                return outFile;
            }
            finally
            {
                ReleaseCom(obj);
            }
        }

        /// <summary>
        /// Builds one dataset in a fixed order: beforeTags for frame data, then the shared tags
        /// below, then afterCommonTags with the same element object and the UTF-8 flag, then
        /// saveFile. A null context is replaced by an empty one, so the unconditional tags are
        /// still written with defaults or empty text.
        /// </summary>
        private void CreateDatasetAndSave(
            string outFile,
            int instanceNumber,
            DicomPatientContext context,
            Action<rzdcxLib.DCXOBJ> beforeTags,
            Action<rzdcxLib.DCXOBJ, rzdcxLib.DCXELM, bool> afterCommonTags)
        {
            var ctx = context ?? new DicomPatientContext();
            // A blank character set defaults to ISO_IR 166. Any value containing "192", such as
            // ISO_IR 192, switches text tags to the UTF-8 conversion in EncodeThaiForRzdcx.
            string charset = string.IsNullOrWhiteSpace(ctx.SpecificCharacterSet) ? "ISO_IR 166" : ctx.SpecificCharacterSet.Trim();
            bool isUtf8 = charset.Contains("192");

            rzdcxLib.DCXOBJ obj = null;
            rzdcxLib.DCXELM elm = null;
            rzdcxLib.DCXUID uid = null;

            try
            {
                // A single DCXELM is created and reused: each tag is set by Init with its tag
                // number, then Value, then insertElement.
                obj = new rzdcxLib.DCXOBJClass();
                elm = new rzdcxLib.DCXELMClass();
                uid = new rzdcxLib.DCXUIDClass();

                // Runs before any tag is inserted, so frame setup works on an empty object.
                beforeTags?.Invoke(obj);

                // The character set is the first shared tag. Manufacturer and model name follow,
                // then a SOP instance UID that is newly generated on every call, then the instance
                // number.
                elm.Init(0x00080005); elm.Value = charset; obj.insertElement(elm);
                elm.Init(0x00080070); elm.Value = "NorneVan"; obj.insertElement(elm);
                elm.Init(0x00081090); elm.Value = "NorneVan DICOM"; obj.insertElement(elm);
                elm.Init(0x00080018); elm.Value = uid.CreateUID(rzdcxLib.UID_TYPE.UID_TYPE_INSTANCE); obj.insertElement(elm);
                elm.Init(0x00200013); elm.Value = instanceNumber; obj.insertElement(elm);

                // A default SeriesDateTime counts as unset and is replaced by the current time. An
                // unset StudyDate falls back to that reference time, so with neither set both
                // become now.
                DateTime refDate = ctx.SeriesDateTime == default(DateTime) ? DateTime.Now : ctx.SeriesDateTime;
                DateTime studyDate = ctx.StudyDate == default(DateTime) ? refDate : ctx.StudyDate;

                // Instance creation date and time come from the reference time. Dates pass through
                // ToDicomDateAD, and times are formatted HHmmss with the invariant culture.
                elm.Init(0x00080012); elm.Value = NorneVan.Dicom.Adapter.RzdcxEngine.ToDicomDateAD(refDate); obj.insertElement(elm);
                elm.Init(0x00080013); elm.Value = refDate.ToString("HHmmss", CultureInfo.InvariantCulture); obj.insertElement(elm);

                // EncodeThaiForRzdcx turns a null patient name, institution or station into an
                // empty string; a null patient ID is replaced explicitly. Patient sex is always
                // written as F.
                elm.Init(0x00100010); elm.Value = NorneVan.Dicom.Adapter.RzdcxEngine.EncodeThaiForRzdcx(ctx.PatientName, isUtf8); obj.insertElement(elm);
                elm.Init(0x00100020); elm.Value = ctx.PatientId ?? string.Empty; obj.insertElement(elm);
                elm.Init(0x00100040); elm.Value = "F"; obj.insertElement(elm);
                // Birth date and age are written only when present; a default DateTime counts as
                // absent.
                if (ctx.PatientBirthDate != default(DateTime))
                {
                    elm.Init(0x00100030); elm.Value = NorneVan.Dicom.Adapter.RzdcxEngine.ToDicomDateAD(ctx.PatientBirthDate); obj.insertElement(elm);
                }
                if (!string.IsNullOrWhiteSpace(ctx.PatientAge))
                {
                    elm.Init(0x00101010); elm.Value = NorneVan.Dicom.Adapter.RzdcxEngine.FormatDicomAge(ctx.PatientAge); obj.insertElement(elm);
                }

                // '^' and '=' are the DICOM person-name component and group separators, so
                // replacing them stores the referring name as a single component, which is then
                // cut to 64 characters. For example "Dr^Som=X" becomes "Dr Som X".
                string referring = (ctx.ReferringPhysicianName ?? string.Empty).Replace("^", " ").Replace("=", " ").Trim();
                if (referring.Length > 64) referring = referring.Substring(0, 64);
                elm.Init(0x00080090); elm.Value = NorneVan.Dicom.Adapter.RzdcxEngine.EncodeThaiForRzdcx(referring, isUtf8); obj.insertElement(elm);
                elm.Init(0x00080080); elm.Value = NorneVan.Dicom.Adapter.RzdcxEngine.EncodeThaiForRzdcx(ctx.InstitutionName, isUtf8); obj.insertElement(elm);
                elm.Init(0x00081010); elm.Value = NorneVan.Dicom.Adapter.RzdcxEngine.EncodeThaiForRzdcx(ctx.StationName, isUtf8); obj.insertElement(elm);

                // Study and series instance UIDs are inserted only when the context supplies them;
                // blank values leave the tag out rather than writing an empty UID.
                if (!string.IsNullOrWhiteSpace(ctx.StudyInstanceUid))
                {
                    elm.Init(0x0020000D); elm.Value = ctx.StudyInstanceUid.Trim(); obj.insertElement(elm);
                }

                elm.Init(0x00080020); elm.Value = NorneVan.Dicom.Adapter.RzdcxEngine.ToDicomDateAD(studyDate); obj.insertElement(elm);
                elm.Init(0x00080030); elm.Value = studyDate.ToString("HHmmss", CultureInfo.InvariantCulture); obj.insertElement(elm);

                elm.Init(0x00081030); elm.Value = "Colposcopy"; obj.insertElement(elm);

                // The accession number is trimmed and cut to 16 characters, the SH length limit,
                // and the same value is written as both Study ID and Accession Number. A
                // 20-character accession keeps its first 16.
                string accessionNumber = (ctx.AccessionNumber ?? string.Empty).Trim();
                string dicomAccession = accessionNumber.Length > 16 ? accessionNumber.Substring(0, 16) : accessionNumber;
                elm.Init(0x00200010); elm.Value = dicomAccession; obj.insertElement(elm);
                elm.Init(0x00080050); elm.Value = dicomAccession; obj.insertElement(elm);

                if (!string.IsNullOrWhiteSpace(ctx.SeriesInstanceUid))
                {
                    elm.Init(0x0020000E); elm.Value = ctx.SeriesInstanceUid.Trim(); obj.insertElement(elm);
                }

                // Modality defaults to US when blank.
                elm.Init(0x00080060); elm.Value = string.IsNullOrWhiteSpace(ctx.Modality) ? "US" : ctx.Modality.Trim(); obj.insertElement(elm);

                // Type 2 fields that can be empty in many implementations can help receiving PACS accept the object.
                elm.Init(0x00200020); elm.Value = string.Empty; obj.insertElement(elm);
                // Series number is fixed at 1. Series date and time reuse the reference time, so
                // they match the instance creation values above.
                elm.Init(0x00200011); elm.Value = 1; obj.insertElement(elm);
                elm.Init(0x00080021); elm.Value = NorneVan.Dicom.Adapter.RzdcxEngine.ToDicomDateAD(refDate); obj.insertElement(elm);
                elm.Init(0x00080031); elm.Value = refDate.ToString("HHmmss", CultureInfo.InvariantCulture); obj.insertElement(elm);

                // The caller's hook runs last, so format-specific tags and streams go into a
                // dataset that already holds all shared tags.
                afterCommonTags?.Invoke(obj, elm, isUtf8);

                // The file is written only here, after both hooks have run.
                obj.saveFile(outFile);
            }
            finally
            {
                // Released in reverse order of creation, even when saving throws. ReleaseCom skips
                // nulls, so a failure partway through creation is still cleaned up.
                ReleaseCom(uid);
                ReleaseCom(elm);
                ReleaseCom(obj);
            }
        }

        /// <summary>
        /// With a non-UTF-8 character set, the text is returned unchanged. For UTF-8, the UTF-8
        /// bytes are padded to an even count and reinterpreted through code page 874, one byte per
        /// character: 5 bytes become 6, giving a 6-character string. AddRzTag reverses this by
        /// encoding with code page 874 and decoding as UTF-8. Null or empty input returns an empty
        /// string.
        /// </summary>
        private static string EncodeThaiForRzdcx(string thaiText, bool isUtf8)
        {
            if (string.IsNullOrEmpty(thaiText))
            {
                return string.Empty;
            }

            if (!isUtf8)
            {
                return thaiText;
            }

            var utf8Bytes = Encoding.UTF8.GetBytes(thaiText);
            // An odd byte count gets one trailing space byte, the DICOM text padding character,
            // which makes the value length even.
            if (utf8Bytes.Length % 2 != 0)
            {
                var padded = new byte[utf8Bytes.Length + 1];
                Buffer.BlockCopy(utf8Bytes, 0, padded, 0, utf8Bytes.Length);
                padded[padded.Length - 1] = 0x20;
                utf8Bytes = padded;
            }

            return Encoding.GetEncoding(874).GetString(utf8Bytes);
        }

        /// <summary>
        /// Keeps only the date part and formats it as yyyyMMdd with the invariant culture. A year
        /// above 2400 has 543 subtracted; a year up to 2400 passes unchanged.
        /// </summary>
        private static string ToDicomDateAD(DateTime d)
        {
            // Convert BE year to AD year if it is in Thai buddhist format (e.g. 2568)
            int adYear = d.Year > 2400 ? d.Year - 543 : d.Year;
            var ad = new DateTime(adYear, d.Month, d.Day);
            return ad.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A whole number becomes a three-digit year age: "7" gives "007Y" and "45" gives "045Y".
        /// Anything that does not parse, such as "3M", is returned trimmed.
        /// </summary>
        private static string FormatDicomAge(string ageVisit)
        {
            if (string.IsNullOrWhiteSpace(ageVisit)) return "";
            int val;
            if (int.TryParse(ageVisit.Trim(), out val))
            {
                return string.Format("{0:000}Y", val);
            }
            return ageVisit.Trim();
        }

        /// <summary>
        /// Creates the output folder when the path has one; a bare file name has no directory part
        /// and is left to the current folder.
        /// </summary>
        private static void EnsureParentDirectory(string filePath)
        {
            var dir = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrWhiteSpace(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        /// <summary>
        /// Only real COM objects are released. FinalReleaseComObject drops every runtime reference
        /// at once, so the object must not be used afterwards.
        /// </summary>
        private static void ReleaseCom(object o)
        {
            if (o != null && Marshal.IsComObject(o))
            {
                Marshal.FinalReleaseComObject(o);
            }
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task, and a blank or missing path
        /// throws directly rather than through the task. The result has an engine header, the
        /// implementation version line and then one "tag name : value" line per listed tag.
        /// </summary>
        public Task<string> ReadDicomTagsSummaryAsync(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                throw new FileNotFoundException("DICOM file not found.", filePath);
            }

            rzdcxLib.DCXOBJ obj = null;
            try
            {
                obj = new rzdcxLib.DCXOBJClass();
                obj.openFile(filePath);

                // Determine if Thai characters are encoded in UTF-8 (ISO_IR 192) or TIS-620 (ISO_IR 166)
                bool isUtf8 = false;
                // A missing tag or any exception leaves the flag false, so later values are read
                // as plain strings.
                rzdcxLib.DCXELM charElm = null;
                try
                {
                    charElm = obj.getElementByTag(0x00080005);
                    if (charElm != null && charElm.Value != null)
                    {
                        isUtf8 = charElm.Value.ToString().Trim().Contains("192");
                    }
                }
                catch { isUtf8 = false; }
                finally
                {
                    if (charElm != null && System.Runtime.InteropServices.Marshal.IsComObject(charElm))
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(charElm);
                }

                var sb = new System.Text.StringBuilder();

                // Local helper that shares obj, isUtf8 and sb: it fetches one tag, decodes it and
                // appends a line. A missing tag or a read error gives an empty value, so each
                // listed tag always produces a line.
                void AddRzTag(string code, string name, int tagId)
                {
                    rzdcxLib.DCXELM elm = null;
                    string val = string.Empty;
                    try
                    {
                        elm = obj.getElementByTag(tagId);
                        if (elm != null && elm.Value != null)
                        {
                            // In UTF-8 mode, a byte[] value is decoded directly. A string value is
                            // first turned back into bytes with code page 874, undoing
                            // EncodeThaiForRzdcx.
                            if (isUtf8)
                            {
                                byte[] bytes = elm.Value as byte[];
                                if (bytes != null)
                                {
                                    val = System.Text.Encoding.UTF8.GetString(bytes);
                                }
                                else
                                {
                                    val = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.GetEncoding(874).GetBytes(elm.Value.ToString()));
                                }
                            }
                            else
                            {
                                val = elm.Value.ToString();
                            }
                            // Strips trailing NUL and space padding left by even-length values.
                            val = val.TrimEnd('\0', ' ');
                        }
                    }
                    catch { val = string.Empty; }
                    finally
                    {
                        // Element objects here use ReleaseComObject, which drops one reference,
                        // not the FinalReleaseComObject used by ReleaseCom.
                        if (elm != null && System.Runtime.InteropServices.Marshal.IsComObject(elm))
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(elm);
                    }
                    sb.AppendLine(code + " " + name + " : " + val);
                }

                sb.AppendLine("[Engine: RZDCX]");

                // read the implementation version name from the file meta information
                string implVer = ReadImplementationVersionFromMeta(filePath);
                sb.AppendLine("(0002,0013) ImplementationVersionName : " + implVer);

                // This fixed list alone decides which tags appear in the summary and in what
                // order.
                AddRzTag("(0008,0005)", "SpecificCharacterSet", 0x00080005);
                AddRzTag("(0008,0016)", "SOPClassUID", 0x00080016);
                AddRzTag("(0008,0018)", "SOPInstanceUID", 0x00080018);
                AddRzTag("(0008,0020)", "StudyDate", 0x00080020);
                AddRzTag("(0008,0021)", "SeriesDate", 0x00080021);
                AddRzTag("(0008,0030)", "StudyTime", 0x00080030);
                AddRzTag("(0008,0031)", "SeriesTime", 0x00080031);
                AddRzTag("(0008,0050)", "AccessionNumber", 0x00080050);
                AddRzTag("(0008,0060)", "Modality", 0x00080060);
                AddRzTag("(0008,0064)", "ConversionType", 0x00080064);
                AddRzTag("(0008,0080)", "InstitutionName", 0x00080080);
                AddRzTag("(0008,0090)", "ReferringPhysicianName", 0x00080090);
                AddRzTag("(0008,1010)", "StationName", 0x00081010);
                AddRzTag("(0008,1030)", "StudyDescription", 0x00081030);
                AddRzTag("(0010,0010)", "PatientName", 0x00100010);
                AddRzTag("(0010,0020)", "PatientID", 0x00100020);
                AddRzTag("(0010,0030)", "PatientBirthDate", 0x00100030);
                AddRzTag("(0010,0040)", "PatientSex", 0x00100040);
                AddRzTag("(0010,1010)", "PatientAge", 0x00101010);
                AddRzTag("(0020,000D)", "StudyInstanceUID", 0x0020000D);
                AddRzTag("(0020,000E)", "SeriesInstanceUID", 0x0020000E);
                AddRzTag("(0020,0010)", "StudyID", 0x00200010);
                AddRzTag("(0020,0011)", "SeriesNumber", 0x00200011);
                AddRzTag("(0028,0002)", "SamplesPerPixel", 0x00280002);
                AddRzTag("(0028,0004)", "PhotometricInterpretation", 0x00280004);
                AddRzTag("(0028,0006)", "PlanarConfiguration", 0x00280006);
                AddRzTag("(0028,0008)", "NumberOfFrames", 0x00280008);
                AddRzTag("(0028,0010)", "Rows", 0x00280010);
                AddRzTag("(0028,0011)", "Columns", 0x00280011);
                AddRzTag("(0028,0100)", "BitsAllocated", 0x00280100);
                AddRzTag("(0028,0101)", "BitsStored", 0x00280101);
                AddRzTag("(0028,0102)", "HighBit", 0x00280102);
                AddRzTag("(0028,0103)", "PixelRepresentation", 0x00280103);

                return Task.FromResult(sb.ToString());
            }
            finally
            {
                if (obj != null && System.Runtime.InteropServices.Marshal.IsComObject(obj))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
            }
        }

        /// <summary>
        /// Reads the file meta header directly: a 128-byte preamble, the "DICM" marker at offset
        /// 128, then explicit VR little-endian group 0002 elements until another group appears. Any
        /// read error or malformed layout returns an empty string.
        /// </summary>
        private static string ReadImplementationVersionFromMeta(string filePath)
        {
            try
            {
                using (var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                using (var br = new System.IO.BinaryReader(fs))
                {
                    // A file shorter than 132 bytes cannot hold both the preamble and the marker.
                    if (fs.Length < 132) return string.Empty;
                    fs.Position = 128;
                    string dicm = System.Text.Encoding.ASCII.GetString(br.ReadBytes(4));
                    if (dicm != "DICM") return string.Empty;

                    // Each pass reads a group, an element, a two-letter VR and a length, so at
                    // least 8 bytes must remain.
                    while (fs.Position + 8 <= fs.Length)
                    {
                        ushort group = br.ReadUInt16();
                        if (group != 0x0002)
                        {
                            break;
                        }
                        ushort element = br.ReadUInt16();

                        string vr = System.Text.Encoding.ASCII.GetString(br.ReadBytes(2));
                        uint length;
                        // These VRs have two reserved bytes and a 32-bit length; all others use a
                        // 16-bit length. An SH element of length 10 is read as 8 header bytes
                        // followed by 10 value bytes.
                        if (vr == "OB" || vr == "OW" || vr == "OF" || vr == "SQ" || vr == "UT" || vr == "UN")
                        {
                            br.ReadBytes(2);
                            length = br.ReadUInt32();
                        }
                        else
                        {
                            length = br.ReadUInt16();
                        }
                        // An undefined length (0xFFFFFFFF) or a value running past the end of the
                        // file ends the scan.
                        if (length == uint.MaxValue || fs.Position + length > fs.Length) break;

                        byte[] valBytes = br.ReadBytes((int)length);

                        // Element (0002,0013) is returned with NUL and spaces trimmed; any other
                        // element is skipped by reading past its value.
                        if (group == 0x0002 && element == 0x0013)
                        {
                            return System.Text.Encoding.ASCII.GetString(valBytes).TrimEnd('\0', ' ').Trim();
                        }
                    }
                }
            }
            catch { }
            return string.Empty;
        }
    }
}
