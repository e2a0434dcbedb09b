/*
 * Carries the patient, study and series values that FoDicomEngine's CreateDcmFrom methods pass,
 * field by field, to the store SCU helpers. Those methods replace a null context with an empty
 * one, and there a blank SpecificCharacterSet becomes ISO_IR 166.
 */
using System;

namespace NorneVan.Dicom
{
    public sealed class DicomPatientContext
    {
        public string AccessionNumber { get; set; }

        public DateTime SeriesDateTime { get; set; }

        public string Modality { get; set; }

        public string PatientName { get; set; }

        public string PatientId { get; set; }

        public DateTime PatientBirthDate { get; set; }

        public string PatientAge { get; set; }

        public string ReferringPhysicianName { get; set; }

        public string InstitutionName { get; set; }

        public string StationName { get; set; }

        public string StudyInstanceUid { get; set; }

        public DateTime StudyDate { get; set; }

        public string SeriesInstanceUid { get; set; }

        public string SpecificCharacterSet { get; set; }
    }
}
