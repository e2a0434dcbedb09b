/*
 * Maps an optional engine choice to an IDicomEngine: null resolves to FoDicom, which is the only
 * type CreateEngine builds, and any other value makes it throw NotSupportedException.
 */
using System;

namespace NorneVan.Dicom
{
    public static class DicomEngineFactory
    {
        public static DicomEngineType ResolveEngineType(DicomEngineType? engineType = null)
        {
            return engineType ?? DicomEngineType.FoDicom;
        }

        public static IDicomEngine CreateEngine(DicomEngineType? engineType = null)
        {
            var resolved = ResolveEngineType(engineType);

            if (resolved == DicomEngineType.FoDicom)
            {
                return new FoDicomEngine();
            }

            throw new NotSupportedException($"Unsupported DICOM engine in NorneVan.Dicom: {resolved}");
        }
    }
}
