/*
 * Declares the shared DICOM contracts. DicomEngineType picks the backing engine and DicomUidKind
 * picks which UID CreateUid returns. IDicomEngine covers UID creation, echo tests, building DICOM
 * files from PDF, BMP or MP4, sending to PACS, local saving and tag summaries. IWorklistScu covers
 * worklist queries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dicom;
using Dicom.Network;
using Dicom.IO.Buffer;

namespace NorneVan.Dicom
{
    public enum DicomEngineType
    {
        Rzdcx,
        FoDicom
    }

    public enum DicomUidKind
    {
        Study,
        Series,
        Instance
    }

    public interface IDicomEngine
    {
        DicomEngineType EngineType { get; }

        string CreateUid(DicomUidKind uidKind);

        bool TestEcho(DicomNodeConfig remoteNode, out string message);

        /// <summary>
        /// The output file name is an optional last parameter here, the first parameter for BMP and
        /// the second for MP4, so check the order when calling the CreateDcmFrom methods.
        /// </summary>
        string CreateDcmFromPdf(
            string pdfFileName,
            int instanceNumber,
            DicomPatientContext context,
            string outputDcmFileName = null);

        string CreateDcmFromBmp(
            string outputDcmFileName,
            int instanceNumber,
            IEnumerable<string> bmpFiles,
            DicomPatientContext context);

        string CreateDcmFromMp4(
            string mp4FileName,
            string outputDcmFileName,
            int instanceNumber,
            DicomPatientContext context);

        bool SendToPacs(string dcmFileName, DicomNodeConfig remoteNode, out string message);

        string SaveLocalDcm(string dcmFileName, string targetDirectory);

        Task<string> ReadDicomTagsSummaryAsync(string filePath);
    }

    public interface IWorklistScu
    {
        Task<IList<WorklistItem>> QueryAsync(WorklistQueryCriteria criteria);
    }
}
