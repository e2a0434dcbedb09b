/*
 * Settings for one remote DICOM node; FoDicomEngine's TestEcho and SendToPacs take the AE titles,
 * host and port from it.
 */
namespace NorneVan.Dicom
{
    public sealed class DicomNodeConfig
    {
        public string CallingAeTitle { get; set; }

        public string CalledAeTitle { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public string Modality { get; set; }

        public int TimeoutMs { get; set; } = 10000;

        public bool AutoGenAccNum { get; set; } = true;
    }
}
