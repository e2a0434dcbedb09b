/*
 * Plain data holders for modality worklist queries. WorklistQueryCriteria carries the filters
 * given to IWorklistScu.QueryAsync, and WorklistItem is one returned entry, with dates and names
 * kept as strings.
 */
using System;
using Dicom;
using Dicom.Network;

namespace NorneVan.Dicom
{
    public class WorklistItem
    {
        public string PatientId { get; set; }
        public string PatientName { get; set; }
        public string PatientBirthDate { get; set; }
        public string PatientSex { get; set; }
        public string AccessionNumber { get; set; }
        public string StudyInstanceUid { get; set; }
        public string ProcedureDescription { get; set; }
        public string PerformingPhysician { get; set; }
        public string ReferringPhysician { get; set; }
        public string ScheduledStepDescription { get; set; }
        public string ScheduledStationAeTitle { get; set; }
        public string ProcedurStartDate { get; set; }
        public string Modality { get; set; }
    }

    public class WorklistQueryCriteria
    {
        public string StationAETitle { get; set; }
        public string Modality { get; set; }
        /// <summary>
        /// Each date filter pairs an Enabled flag with a nullable value, so the flag and the date
        /// are set separately.
        /// </summary>
        public bool ExactDateEnabled { get; set; }
        public DateTime? ExactDate { get; set; }
        public bool StartDateEnabled { get; set; }
        public DateTime? StartDate { get; set; }
        public bool EndDateEnabled { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Culture defaults to "en-US" when not set.
        /// </summary>
        public string Culture { get; set; } = "en-US";
    }
}
