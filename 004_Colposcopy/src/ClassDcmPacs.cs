/*
 * Builds DICOM files with the rzdcx library and sends them to a PACS. CreateDcmFromPdf wraps a PDF
 * as a DICOM file, and CreateDcmFileFromBmp packs bitmap frames into one, using the same patient,
 * study and series data. ConvertToBitmap saves an Image as a BMP, and SendToPacs pushes a written
 * DICOM file to a remote node. No state is shared between the methods: each call builds its own
 * objects, and file paths are the only link between steps.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using rzdcxLib;

namespace Colposcopy
{
    static class ClassDcmPacs
    {
        /// <summary>
        /// Embeds the whole PDF and writes it beside the source with ".dcm" appended, so
        /// "report.pdf" becomes "report.pdf.dcm". It gives true only when the PDF is read and the
        /// file saved; any exception in that last step shows a message and gives false. Sex is
        /// fixed to "F" and the study description to "Colposcopy".
        /// </summary>
        public static bool CreateDcmFromPdf(string pdfFileName, int instanceNum, string accessNum, DateTime seriesDateTime, string modality, string patientName, string hn, DateTime patientBirthDate, string AgeVisit, string Physician, string institutionName, string stationName, string studyInstanceUID, DateTime studyDate, string seriesInstanceUID)
        {
            DCXOBJ dcxobj1 = new DCXOBJ();
            // One element object is reused for every tag. Each block calls Init with the tag, sets
            // Value, then calls insertElement, so a new tag needs all three steps in that order.
            DCXELM dcxelm = new DCXELM();
            FileInfo fileInfo = new FileInfo(pdfFileName);
            string fileName = pdfFileName + ".dcm";
            dcxelm.Init(0x080005);
            dcxelm.Value = "ISO_IR 166";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080016);
            dcxelm.Value = "1.2.840.10008.5.1.4.1.1.104.1";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080064);
            dcxelm.Value = "WSD";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x420012);
            dcxelm.Value = "application/pdf";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x280301);
            dcxelm.Value = "YES";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x420010);
            dcxelm.Value = "NorneVan Report";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080070);
            dcxelm.Value = "NorneVan";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x081090);
            dcxelm.Value = "NorneVan DICOM";
            dcxobj1.insertElement(dcxelm);
            DCXUID dcxuid = new DCXUID();
            dcxelm.Init(0x080018);
            // A new instance UID is created on every call, so converting the same PDF twice yields
            // two distinct objects.
            dcxelm.Value = dcxuid.CreateUID(UID_TYPE.UID_SOP_INSTANCE);
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x200013);
            dcxelm.Value = instanceNum;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080012);
            dcxelm.Value = seriesDateTime;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080013);
            // The date element takes the DateTime, and the time element takes it as "HHmmss", so
            // 14:05:09 becomes "140509".
            dcxelm.Value = seriesDateTime.ToString("HHmmss");
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x100010);
            dcxelm.Value = patientName;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x100020);
            dcxelm.Value = hn;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x100040);
            dcxelm.Value = "F";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x100030);
            dcxelm.Value = patientBirthDate;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080090);
            dcxelm.Value = Physician;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080080);
            dcxelm.Value = institutionName;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x081010);
            dcxelm.Value = stationName;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x20000D);
            // The study and series UIDs passed in are used; a new one is generated only where none
            // is given, so the PDF lands in the study of the exam's images.
            dcxelm.Value = string.IsNullOrEmpty(studyInstanceUID) ? dcxuid.CreateUID(UID_TYPE.UID_STUDY) : studyInstanceUID;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080020);
            dcxelm.Value = studyDate;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080030);
            dcxelm.Value = studyDate.ToString("HHmmss");
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x081030);
            dcxelm.Value = "Colposcopy";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x200010);
            // accessNum fills two elements, here and just below, so both always carry the same
            // value.
            dcxelm.Value = accessNum;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080050);
            dcxelm.Value = accessNum;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x20000E);
            dcxelm.Value = string.IsNullOrEmpty(seriesInstanceUID) ? dcxuid.CreateUID(UID_TYPE.UID_SERIES) : seriesInstanceUID;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080060);
            dcxelm.Value = modality;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x200020);
            dcxelm.Value = "";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x200011);
            // The series number is the fixed string "1" here, while the bitmap method uses the
            // instance number.
            dcxelm.Value = "1";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080021);
            dcxelm.Value = seriesDateTime;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080031);
            dcxelm.Value = seriesDateTime.ToString("HHmmss");
            dcxobj1.insertElement(dcxelm);
            try
            {
                // Length is read inside the try, so a missing PDF lands in the catch and gives
                // false rather than throwing. Bytes are taken from offset 0 for the file's full
                // length.
                long fileLen = fileInfo.Length;
                dcxelm.Init(0x420011);
                dcxelm.SetValueFromFile(pdfFileName, 0, (int)fileLen);
                dcxobj1.insertElement(dcxelm);
                dcxobj1.saveFile(fileName);
                return true;
            }
            catch (Exception ex)
            {
                // The same text is shown for every exception, not only permission errors. The
                // caller learns of the failure only through the false result.
                System.Windows.Forms.MessageBox.Show(ex.Message + "\nYou may not have Administrator right to create file in directory:" + fileInfo.FullName + "\nPlease setup NorneVan to run as Administrator.");
                return false;
            }
        }

        /// <summary>
        /// The image is written in BMP format whatever its source format was. Errors are shown and
        /// swallowed, and nothing is returned, so the caller cannot tell that the file is missing.
        /// </summary>
        public static void ConvertToBitmap(string bmpFileName, Image img)
        {
            try
            {
                img.Save(bmpFileName, System.Drawing.Imaging.ImageFormat.Bmp);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + "\nYou may not have Administrator right to creat file in directory:" + bmpFileName + "\nPlease setup NorneVan to run as Administrator.");
            }
        }

        /// <summary>
        /// Builds a multi-frame file at dcmFileName from the bitmaps in listBmpFile. The tags match
        /// the PDF method, plus an age value from AgeVisit. The study and series UIDs are written
        /// as given, and the instance number doubles as the series number. The method returns
        /// nothing, so a failed save is known only from the message box.
        /// </summary>
        public static void CreateDcmFileFromBmp(string dcmFileName, int intanceNum, string listBmpFile, string accessNum, DateTime seriesDateTime, string modality, string patientName, string HN, DateTime patBirthDate, string AgeVisit, string Physician, string institutionName, string stationName, string studyInstanceUID, DateTime studyDate, string seriesInstanceUID)
        {
            DCXOBJ dcxobj1 = new DCXOBJ();
            DCXELM dcxelm = new DCXELM();
            FileInfo fileInfo = new FileInfo(dcmFileName);
            // The pixel frames are set before any tag is inserted. This call sits outside the try,
            // so an exception here reaches the caller instead of the message box.
            dcxobj1.SetBMPFrames(listBmpFile);
            dcxelm.Init(0x080005);
            dcxelm.Value = "ISO_IR 166";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080070);
            dcxelm.Value = "NorneVan";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x081090);
            dcxelm.Value = "NorneVan DICOM";
            dcxobj1.insertElement(dcxelm);
            DCXUID dcxuid1 = new DCXUID();
            dcxelm.Init(0x080018);
            dcxelm.Value = dcxuid1.CreateUID(UID_TYPE.UID_SOP_INSTANCE);
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x200013);
            dcxelm.Value = intanceNum;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080012);
            dcxelm.Value = seriesDateTime;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080013);
            dcxelm.Value = seriesDateTime.ToString("HHmmss");
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x100010);
            dcxelm.Value = patientName;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x100020);
            dcxelm.Value = HN;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x100040);
            dcxelm.Value = "F";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x100030);
            dcxelm.Value = patBirthDate;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x101010);
            dcxelm.Value = AgeVisit;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080090);
            dcxelm.Value = Physician;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080080);
            dcxelm.Value = institutionName;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x081010);
            dcxelm.Value = stationName;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x20000D);
            // There is no fallback UID: a null or empty studyInstanceUID is stored as passed,
            // unlike in the PDF method.
            dcxelm.Value = studyInstanceUID;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080020);
            dcxelm.Value = studyDate;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080030);
            dcxelm.Value = studyDate.ToString("HHmmss");
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x081030);
            dcxelm.Value = "Colposcopy";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x200010);
            dcxelm.Value = accessNum;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080050);
            dcxelm.Value = accessNum;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x20000E);
            dcxelm.Value = seriesInstanceUID;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080060);
            dcxelm.Value = modality;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080064);
            dcxelm.Value = "DRW";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x200020);
            dcxelm.Value = "";
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x200011);
            // intanceNum is reused as the series number, so an image with instance 3 also lands in
            // series 3.
            dcxelm.Value = intanceNum;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080021);
            dcxelm.Value = seriesDateTime;
            dcxobj1.insertElement(dcxelm);
            dcxelm.Init(0x080031);
            dcxelm.Value = seriesDateTime.ToString("HHmmss");
            dcxobj1.insertElement(dcxelm);

            try
            {
                // Only the save is guarded. An exception from any earlier call propagates to the
                // caller.
                dcxobj1.saveFile(fileInfo.FullName);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + "\nYou may not have Administrator right to create file in directory:" + fileInfo.FullName + "\nPlease setup NorneVan to run as Administrator.");
            }
        }

        /// <summary>
        /// Blocks until the send has ended and tells whether the PACS took the file, so the caller
        /// logs and flags only a finished send. A failed send (COMException) and a port that is
        /// empty, not a number or too large (ushort.Parse) are shown and logged, and give false.
        /// </summary>
        public static bool SendToPacs(string dicomFileName, string localAe, string targetAe, string pacsHost, string pacsPort, string logFilePath, string hn)
        {

            {
                // Send fills two out strings with the files that went through and the files that
                // failed. The result depends only on whether the failed list is empty.
                DCXREQ dcxReq = new DCXREQ();
                try
                {
                    string iFiles = "", fFiles = "";
                    // The port is parsed at call time: "104" passes, "70000" throws
                    // OverflowException, and "" or "abc" throws FormatException. All of these are
                    // caught below. A null port throws ArgumentNullException, which the filter
                    // does not catch.
                    dcxReq.Send(localAe, targetAe, pacsHost, ushort.Parse(pacsPort), dicomFileName, out iFiles, out fFiles);
                    System.Windows.Forms.MessageBox.Show("Send ended.\nSent files: " + iFiles);
                    if (fFiles != "")
                        System.Windows.Forms.MessageBox.Show("Failed files: " + fFiles, "C-STORE");
                    // True only when no file is listed as failed, even if the sent list is also
                    // empty.
                    return fFiles == "";
                }
                catch (Exception ex) when (ex is System.Runtime.InteropServices.COMException || ex is FormatException || ex is OverflowException)
                {
                    System.Windows.Forms.MessageBox.Show("Send file to PACS fail: " + ex.Message, "C-STORE");
                    // Write log file
                    string now = System.DateTime.Now.ToString();
                    // AppendText creates the log if it does not exist. An error opening or writing
                    // it is not caught, so it leaves the method as an exception instead of
                    // returning false.
                    using (StreamWriter objLog = File.AppendText(logFilePath))
                    {
                        // Each line reads "<local time>: [hn] [Send file to PACS fail:
                        // <message>]", with the time in the current culture's default format.
                        objLog.WriteLine(now + ": " + "[" + hn + "] [Send file to PACS fail: " + ex.Message + "]");
                        objLog.Flush();
                        objLog.Close();
                    }
                    return false;
                }
            }
        }
    }
}
