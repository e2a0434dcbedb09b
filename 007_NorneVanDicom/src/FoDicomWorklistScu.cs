/*
 * Queries a Modality Worklist server with a C-FIND and turns each match into a WorklistItem.
 * QueryAsync builds one identifier from WorklistQueryCriteria, with BuildDateRange supplying the
 * scheduled date match, and maps every pending response through Map while the client call runs.
 * Map reads the first scheduled step and passes free-text fields through DecodeThai, which picks
 * TIS-620 or UTF-8 from the response's SpecificCharacterSet and, when that names neither, from
 * IsValidThaiUtf8Bytes. ParseToGregorianDate is a separate static helper that turns date strings,
 * including Buddhist Era years, into DateTime values.
 */
using Dicom;
using Dicom.Network;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace NorneVan.Dicom
{
    public class FoDicomWorklistScu : IWorklistScu
    {
        private readonly string _host;
        private readonly int _port;
        private readonly string _callingAe;
        private readonly string _calledAe;
        /// <summary>
        /// Sent as SpecificCharacterSet with every query; blank input becomes ISO_IR 192, and other
        /// values are trimmed.
        /// </summary>
        private readonly string _charSet;

        public FoDicomWorklistScu(
            string host,
            int port,
            string callingAe,
            string calledAe,
            string charSet = "ISO_IR 192")
        {
            _host = host;
            _port = port;
            _callingAe = callingAe;
            _calledAe = calledAe;
            _charSet = string.IsNullOrWhiteSpace(charSet) ? "ISO_IR 192" : charSet.Trim();
        }

        /// <summary>
        /// Sends one C-FIND and returns the matches once the association ends; exceptions from
        /// SendAsync are not caught and reach the caller. c must not be null.
        /// </summary>
        public async Task<IList<WorklistItem>> QueryAsync(WorklistQueryCriteria c)
        {
            var results = new List<WorklistItem>();

            var request = new DicomDataset();
            // Empty values are return keys: they ask the server to send these attributes back
            // without filtering on them.
            request.Add(DicomTag.RequestedProcedureID, "");
            request.Add(DicomTag.RequestedProcedureDescription, "");
            request.Add(DicomTag.StudyInstanceUID, "");
            request.Add(DicomTag.AccessionNumber, "");
            request.Add(DicomTag.PatientName, "");
            request.Add(DicomTag.PatientID, "");
            request.Add(DicomTag.PatientBirthDate, "");
            request.Add(DicomTag.PatientSex, "");
            request.Add(DicomTag.ReferringPhysicianName, "");
            request.Add(DicomTag.RequestingPhysician, "");
            request.Add(DicomTag.SpecificCharacterSet, this._charSet);

            var wl = new DicomDataset();
            // Blank criteria are sent as empty values, which in DICOM matching accept any station
            // or modality.
            wl.Add(DicomTag.ScheduledStationAETitle, !string.IsNullOrWhiteSpace(c.StationAETitle) ? c.StationAETitle : "");
            wl.Add(DicomTag.Modality, !string.IsNullOrWhiteSpace(c.Modality) ? c.Modality : "");
            wl.Add(DicomTag.ScheduledProcedureStepDescription, "");

            string dateRange = this.BuildDateRange(c);
            // An empty range likewise accepts any start date.
            wl.Add(DicomTag.ScheduledProcedureStepStartDate, !string.IsNullOrEmpty(dateRange) ? dateRange : "");

            request.Add(new DicomSequence(DicomTag.ScheduledProcedureStepSequence, wl));

            // The Modality Worklist FIND SOP class is built from its UID here; worklist queries
            // have no query/retrieve level, hence NotApplicable.
            var cfind = new DicomCFindRequest(
                new DicomUID(
                    "1.2.840.10008.5.1.4.31",
                    "ModalityWorklistInformationModelFIND",
                    DicomUidType.SOPClass),
                DicomQueryRetrieveLevel.NotApplicable)
            {
                Dataset = request
            };

            // Only Pending responses carry a match; the final Success response adds nothing. This
            // callback fills the list while SendAsync runs.
            cfind.OnResponseReceived += (req, resp) =>
            {
                if (resp.Status == DicomStatus.Pending && resp.Dataset != null)
                {
                    results.Add(this.Map(resp.Dataset));
                }
            };

            var client = new DicomClient();
            client.AddRequest(cfind);

            // false means no TLS, and 5000 is the timeout in milliseconds.
            await client.SendAsync(
                _host,
                _port,
                false,
                _callingAe,
                _calledAe,
                5000);

            return results;
        }

        /// <summary>
        /// Priority runs exact date, then both ends, then start only, then end only. A filter that
        /// is enabled but has no value is skipped, so an enabled null ExactDate with a start of 5
        /// Jan 2024 gives "20240105-". Start 5 Jan and end 10 Jan 2024 give "20240105-20240110",
        /// and an end only gives "-20240110". Nothing usable gives "".
        /// </summary>
        private string BuildDateRange(WorklistQueryCriteria c)
        {
            if (!c.ExactDateEnabled && !c.StartDateEnabled && !c.EndDateEnabled)
            {
                return "";
            }

            // DICOM dates are Gregorian, so they are written in the invariant culture: c.Culture's
            // calendar (th-TH: Buddhist Era years, 2567 for 2024) would match nothing.
            var culture = CultureInfo.InvariantCulture;

            if (c.ExactDateEnabled && c.ExactDate.HasValue)
            {
                return c.ExactDate.Value.ToString("yyyyMMdd", culture);
            }

            if (c.StartDateEnabled && c.EndDateEnabled && c.StartDate.HasValue && c.EndDate.HasValue)
            {
                return c.StartDate.Value.ToString("yyyyMMdd", culture) + "-" + c.EndDate.Value.ToString("yyyyMMdd", culture);
            }

            if (c.StartDateEnabled && c.StartDate.HasValue)
            {
                return c.StartDate.Value.ToString("yyyyMMdd", culture) + "-";
            }

            if (c.EndDateEnabled && c.EndDate.HasValue)
            {
                return "-" + c.EndDate.Value.ToString("yyyyMMdd", culture);
            }

            return "";
        }

        /// <summary>
        /// Non-digits are removed and the first eight digits are read as year, month and day. So
        /// "2567-03-15" becomes 25670315; since 2567 is over 2400 it drops by 543 to 2024, giving
        /// 15 March 2024. Fewer than eight digits or an impossible date such as month 13 gives
        /// null. char.IsDigit also keeps non-ASCII digits such as Thai ones, which int.TryParse
        /// rejects, so those inputs give null too.
        /// </summary>
        public static DateTime? ParseToGregorianDate(string rawDate)
        {
            if (string.IsNullOrWhiteSpace(rawDate))
            {
                return null;
            }

            string digits = new string(rawDate.Where(char.IsDigit).ToArray());

            if (digits.Length < 8)
            {
                return null;
            }

            if (!int.TryParse(digits.Substring(0, 4), out int y) ||
                !int.TryParse(digits.Substring(4, 2), out int m) ||
                !int.TryParse(digits.Substring(6, 2), out int d))
            {
                return null;
            }

            // Adjust Buddhist Era (BE) to Christian Era (AD) if year is > 2400
            if (y > 2400)
            {
                y -= 543;
            }

            try
            {
                return new DateTime(y, m, d);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Scheduled-step fields come from the first ScheduledProcedureStepSequence item and are
        /// empty when there is none. Modality falls back to the top-level value only when that item
        /// is missing; an item without Modality gives an empty string. Text fields go through
        /// DecodeThai with the response's own character set, and the other fields are trimmed.
        /// </summary>
        private WorklistItem Map(DicomDataset ds)
        {
            DicomDataset procedureStep = null;

            if (ds.TryGetSequence(DicomTag.ScheduledProcedureStepSequence, out var sq) && sq.Items.Count > 0)
            {
                procedureStep = sq.Items[0];
            }

            string charset = ds.GetSingleValueOrDefault(DicomTag.SpecificCharacterSet, string.Empty);

            return new WorklistItem
            {
                // 1. PatientName (Thai Text - DecodeThai)
                PatientName = DecodeThai(ds, DicomTag.PatientName, charset),

                 // 2. PatientId (ASCII Only - string)
                PatientId = ds.GetSingleValueOrDefault(DicomTag.PatientID, string.Empty).Trim(),

                // 3. AccessionNumber (ASCII Only - string)
                AccessionNumber = ds.GetSingleValueOrDefault(DicomTag.AccessionNumber, string.Empty).Trim(),

                // 4. ProcedureDescription (Thai Text - DecodeThai)
                ProcedureDescription = DecodeThai(ds, DicomTag.RequestedProcedureDescription, charset),
               
                // 5. PerformingPhysician (Thai Text - DecodeThai)
                PerformingPhysician = DecodeThai(ds, DicomTag.RequestingPhysician, charset),
             
               // 6. ReferringPhysician (Thai Text - DecodeThai)
                ReferringPhysician = DecodeThai(ds, DicomTag.ReferringPhysicianName, charset),
                
               // 7. Modality (ASCII Only - string)
                Modality = (procedureStep?.GetSingleValueOrDefault(DicomTag.Modality, string.Empty) ?? ds.GetSingleValueOrDefault(DicomTag.Modality, string.Empty)).Trim(),
                
               // 8. ScheduledStationAeTitle (ASCII Only - string)
                ScheduledStationAeTitle = (procedureStep?.GetSingleValueOrDefault(DicomTag.ScheduledStationAETitle, string.Empty) ?? string.Empty).Trim(),
                
                // 9. ScheduledStepDescription (Thai Text - DecodeThai)
                ScheduledStepDescription = procedureStep != null
                    ? DecodeThai(procedureStep, DicomTag.ScheduledProcedureStepDescription, charset)
                    : string.Empty,

               // 10. ProcedurStartDate (ASCII Only - string)
                ProcedurStartDate = (procedureStep?.GetSingleValueOrDefault(DicomTag.ScheduledProcedureStepStartDate, string.Empty) ?? string.Empty).Trim(),

                  // 11. StudyInstanceUid (ASCII Only - string)
                StudyInstanceUid = ds.GetSingleValueOrDefault(DicomTag.StudyInstanceUID, string.Empty).Trim(),
               
                // 12. PatientBirthDate (ASCII Only - string)
                PatientBirthDate = ds.GetSingleValueOrDefault(DicomTag.PatientBirthDate, string.Empty).Trim(),

                // 13. PatientSex (ASCII Only - string)
                PatientSex = ds.GetSingleValueOrDefault(DicomTag.PatientSex, string.Empty).Trim()
            };
        }

        /// <summary>
        /// Returns an empty string for a missing or empty element. A charset containing "166"
        /// always means TIS-620. Otherwise, a charset containing "192" or bytes that pass
        /// IsValidThaiUtf8Bytes mean UTF-8, and anything else falls back to TIS-620. So UTF-8 Thai
        /// sent without a character set is still read as UTF-8.
        /// </summary>
        private string DecodeThai(DicomDataset ds, DicomTag tag, string charset)
        {
            var element = ds.GetDicomItem<DicomElement>(tag);
            if (element == null || element.Buffer == null)
            {
                return string.Empty;
            }

            byte[] bytes = element.Buffer.Data;
            if (bytes == null || bytes.Length == 0)
            {
                return string.Empty;
            }

            // ตรวจสอบ Specific Character Set ของ DICOM Worklist
            if (!string.IsNullOrWhiteSpace(charset) && charset.Contains("166"))
            {
                // ตั้งค่า Specific Character Set ใน DICOM Worklist (ISO_IR 166 / TIS-620)
                return Encoding.GetEncoding("TIS-620").GetString(bytes).TrimEnd('\0', ' ');
            }
            if ((!string.IsNullOrWhiteSpace(charset) && charset.Contains("192")) ||
                IsValidThaiUtf8Bytes(bytes))
            {
                // ตั้งค่า Specific Character Set ใน DICOM Worklist (ISO_IR 192 / UTF-8)
                return Encoding.UTF8.GetString(bytes).TrimEnd('\0', ' ');
            }
            // ไม่มีการตั้งค่า Specific Character Set ใน DICOM Worklist
            return Encoding.GetEncoding("TIS-620").GetString(bytes).TrimEnd('\0', ' ');
        }

        /// <summary>
        /// True only when the bytes hold at least one Thai UTF-8 character and every non-ASCII byte
        /// belongs to one: E0 B8 or E0 B9 followed by a byte from 80 to BF. "ก" in UTF-8, E0 B8 81,
        /// passes, while its TIS-620 byte A1 fails at once. Pure ASCII returns false, and inputs
        /// under three bytes are rejected without scanning.
        /// </summary>
        private bool IsValidThaiUtf8Bytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 3)
            {
                return false;
            }

            bool foundThaiPattern = false;
            int i = 0;
            while (i < bytes.Length)
            {
                if (bytes[i] < 0x80)
                {
                    i++;
                    continue;
                }

                // Thai UTF-8 three-byte signature starts with 0xE0
                if (i + 2 < bytes.Length && bytes[i] == 0xE0)
                {
                    // Second byte must be 0xB8 (E0 B8) or 0xB9 (E0 B9) for Thai in UTF-8
                    if (bytes[i + 1] == 0xB8 || bytes[i + 1] == 0xB9)
                    {
                        // Third byte must be valid continuation (0x80–0xBF)
                        if (bytes[i + 2] >= 0x80 && bytes[i + 2] <= 0xBF)
                        {
                            foundThaiPattern = true;
                            i += 3;
                            continue;
                        }
                    }
                }

                return false; // Binary malformed or not a valid Thai UTF-8 character
            }

            return foundThaiPattern;
        }
    }
}
