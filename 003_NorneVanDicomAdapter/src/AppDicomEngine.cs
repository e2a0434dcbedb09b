namespace NorneVan.Dicom.Adapter
{
    /// <summary>
    /// DICOM engine picked by the <c>DicomEngine</c> setting (<c>FODICOM</c> or <c>RZDCX</c>, read with
    /// Enum.Parse ignoring case); FoDicom, the first value, is the default.
    /// </summary>
    public enum AppDicomEngine
    {
        FoDicom,
        Rzdcx
    }
}
