/*
 * Wraps a dataset in a new DicomFile and writes it to the given path.
 */
using Dicom;

namespace NorneVan.Dicom
{
    public static class FoDicomLocalSaver
    {
        public static void Save(DicomDataset dataset, string path)
        {
            DicomFile file = new DicomFile(dataset);
            file.Save(path);
        }
    }
}
