/*
 * Wraps PDF reports as Encapsulated PDF DICOM objects. CreateDcmFromPdf builds a full patient,
 * study and series header from its arguments, embeds the PDF bytes padded to an even length, and
 * saves the result next to the PDF without sending it. SendPdfAsync builds a minimal header with
 * fresh study and series UIDs, saves a local copy, then sends it through the base class's
 * SendAsync. Both pick the text encoding from the character set argument and fall back to ISO_IR
 * 166 when it is blank.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Dicom;
using Dicom.IO.Buffer;

namespace NorneVan.Dicom
{
    public class StorePdfScu : StoreScuBase
    {
        public StorePdfScu(string callingAe, string calledAe, string host, int port)
            : base(callingAe, calledAe, host, port) { }

        public StorePdfScu(string ae, string host, int port)
            : base(ae, host, port) { }

        public void CreateDcmFromPdf(
            string pdfFileName,
            int instanceNum,
            string accessNum,
            DateTime seriesDateTime,
            string modality,
            string patientName,
            string hn,
            DateTime patientBirthDate,
            string AgeVisit,
            string Physician,
            string institutionName,
            string stationName,
            string studyInstanceUID,
            DateTime studyDate,
            string seriesInstanceUID,
            string dcmCharSet)
        {
            // The output path is the input path with ".dcm" appended, so "r.pdf" is saved as
            // "r.pdf.dcm".
            string dcmFileName = pdfFileName + ".dcm";

            // Same charset rule as the image builder: a blank value gives ISO_IR 166 (TIS-620),
            // and any value containing "192" gives UTF-8 text.
            string safeCharSet = string.IsNullOrWhiteSpace(dcmCharSet) ? "ISO_IR 166" : dcmCharSet.Trim();
            bool useUtf8 = safeCharSet.Contains("192");
            string accessNumSafe = SafeShortString(accessNum, 16);
            string physicianSafe = SafePersonName(Physician, 64);

            var ds = new DicomDataset(DicomTransferSyntax.ExplicitVRLittleEndian)
            {
                AutoValidate = false
            };

            ds.AddOrUpdate(DicomTag.SpecificCharacterSet, safeCharSet);
            // Encapsulated PDF storage needs the MIME type and an EncapsulatedDocument element;
            // ConversionType and BurnedInAnnotation are fixed values.
            ds.AddOrUpdate(DicomTag.SOPClassUID, DicomUID.EncapsulatedPDFStorage);
            ds.AddOrUpdate(DicomTag.SOPInstanceUID, DicomUID.Generate());
            ds.AddOrUpdate(DicomTag.ConversionType, "WSD");
            ds.AddOrUpdate(DicomTag.MIMETypeOfEncapsulatedDocument, "application/pdf");
            ds.AddOrUpdate(DicomTag.BurnedInAnnotation, "YES");
            // The title is fixed, but it still goes through AddThaiString so its bytes follow the
            // chosen character set.
            AddThaiString(ds, DicomTag.DocumentTitle, "NorneVan Report", useUtf8);

            ds.AddOrUpdate(DicomTag.Manufacturer, "NorneVan");
            ds.AddOrUpdate(DicomTag.ManufacturerModelName, "NorneVan DICOM");
            ds.AddOrUpdate(DicomTag.InstanceNumber, instanceNum.ToString(CultureInfo.InvariantCulture));
            ds.AddOrUpdate(DicomTag.InstanceCreationDate, ToAD(seriesDateTime));
            ds.AddOrUpdate(DicomTag.InstanceCreationTime, seriesDateTime.ToString("HHmmss", CultureInfo.InvariantCulture));

            AddThaiString(ds, DicomTag.PatientName, patientName, useUtf8);
            ds.AddOrUpdate(DicomTag.PatientID, (hn ?? string.Empty).Trim());
            // PatientSex and StudyDescription are fixed values, as in the multi-frame image
            // builder.
            ds.AddOrUpdate(DicomTag.PatientSex, "F");
            ds.AddOrUpdate(DicomTag.PatientBirthDate, ToAD(patientBirthDate));

            string dicomAge = FormatDicomAge(AgeVisit);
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
            ds.AddOrUpdate(DicomTag.StudyID, accessNumSafe);
            ds.AddOrUpdate(DicomTag.AccessionNumber, accessNumSafe);

            ds.AddOrUpdate(DicomTag.SeriesInstanceUID, seriesInstanceUID);
            ds.AddOrUpdate(DicomTag.Modality, modality);
            ds.AddOrUpdate(DicomTag.PatientOrientation, string.Empty);
            ds.AddOrUpdate(DicomTag.SeriesNumber, "1");
            ds.AddOrUpdate(DicomTag.SeriesDate, ToAD(seriesDateTime));
            ds.AddOrUpdate(DicomTag.SeriesTime, seriesDateTime.ToString("HHmmss", CultureInfo.InvariantCulture));

            // DICOM element values must have an even length, so an odd-sized PDF gets one 0x00
            // byte appended; for example, 12345 bytes become 12346. The whole file is read into
            // memory.
            var pdfBytes = PadEvenBytes(File.ReadAllBytes(pdfFileName), (byte)0);
            ds.AddOrUpdate(new DicomOtherByte(
                DicomTag.EncapsulatedDocument,
                new MemoryByteBuffer(pdfBytes)));

            // Only writes the file; nothing is sent here.
            FoDicomLocalSaver.Save(ds, dcmFileName);
        }

        /// <summary>
        /// The default charset here is ISO_IR 192 (UTF-8), but an explicitly blank or whitespace
        /// value still falls back to ISO_IR 166.
        /// </summary>
        public async Task SendPdfAsync(string pdfPath, string patientId, string patientName, string saveDcmPath, string dcmCharSet = "ISO_IR 192")
        {
            // The UID is kept as a string so the same value goes into the dataset and into the
            // file meta that SendAsync builds.
            string sopInstanceUid = DicomUID.Generate().UID;
            string safeCharSet = string.IsNullOrWhiteSpace(dcmCharSet) ? "ISO_IR 166" : dcmCharSet.Trim();
            bool useUtf8 = safeCharSet.Contains("192");

            DicomDataset dataset = new DicomDataset(DicomTransferSyntax.ExplicitVRLittleEndian)
            {
                AutoValidate = false
            };

            dataset.AddOrUpdate(DicomTag.SpecificCharacterSet, safeCharSet);
            dataset.AddOrUpdate(DicomTag.SOPClassUID, DicomUID.EncapsulatedPDFStorage);
            dataset.AddOrUpdate(DicomTag.SOPInstanceUID, sopInstanceUid);
            dataset.AddOrUpdate(DicomTag.PatientID, patientId);
            AddThaiString(dataset, DicomTag.PatientName, patientName, useUtf8);
            // Fresh study and series UIDs on every call put each PDF sent this way into its own
            // study.
            dataset.AddOrUpdate(DicomTag.StudyInstanceUID, DicomUID.Generate());
            dataset.AddOrUpdate(DicomTag.SeriesInstanceUID, DicomUID.Generate());
            dataset.AddOrUpdate(DicomTag.Modality, "OT");
            dataset.AddOrUpdate(DicomTag.MIMETypeOfEncapsulatedDocument, "application/pdf");

            var pdfBytes = PadEvenBytes(File.ReadAllBytes(pdfPath));
            dataset.AddOrUpdate(new DicomOtherByte(
                DicomTag.EncapsulatedDocument,
                new MemoryByteBuffer(pdfBytes)));

            // Save local DICOM copy, then send.
            FoDicomLocalSaver.Save(dataset, saveDcmPath);
            // If the send fails or times out, the exception surfaces after the local copy has
            // already been written.
            await SendAsync(dataset, DicomUID.EncapsulatedPDFStorage.UID, sopInstanceUid);
        }
    }
}
