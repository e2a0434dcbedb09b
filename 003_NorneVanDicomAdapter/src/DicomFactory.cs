/*
 * Selects between the FO-DICOM and RZDCX engines and runs Modality Worklist C-FIND queries through
 * either one, turning each response into a row of a caller-supplied DataTable schema. The public
 * entry points dispatch on the engine enum. The FO-DICOM branch hands the criteria to a worklist
 * SCU and copies its items. The RZDCX branch builds the request dataset element by element on a
 * worker thread, reads each response and repairs Thai text whose bytes may have been decoded with
 * the wrong character set. Both branches fill the same thirteen named columns, so the template
 * must already define them. UIDs come from RZDCX when it is selected and succeeds, otherwise from
 * a random UUID under the 2.25 root.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using rzdcxLib;

namespace NorneVan.Dicom.Adapter
{
    /// <summary>Creates either the current FO-DICOM adapter or the legacy RZDCX adapter.</summary>
    public static class DicomFactory
    {
        // ---------- engine factory ----------

        /// <summary>Resolves the engine to use; defaults to FO-DICOM.</summary>
        public static DicomEngineType ResolveEngineType(DicomEngineType? engineType = null)
        {
            // A null argument means the caller has no preference, so FO-DICOM is chosen.
            return engineType ?? DicomEngineType.FoDicom;
        }

        /// <summary>Creates the engine; the default node is used by the legacy RZDCX engine.</summary>
        public static IDicomEngine CreateEngine(DicomEngineType? engineType = null, DicomNodeConfig defaultNode = null)
        {
            // Resolving first lets a null argument and an explicit FoDicom value take the same
            // path.
            var type = ResolveEngineType(engineType);
            switch (type)
            {
                case DicomEngineType.Rzdcx:
                    return new RzdcxEngine(defaultNode);
                case DicomEngineType.FoDicom:
                // Any enum value other than Rzdcx, including an undefined numeric value, falls
                // through to FO-DICOM.
                default:
                    return new FoDicomEngine();
            }
        }

        /// <summary>Convenience overload keyed by the runtime AppDicomEngine enum.</summary>
        public static IDicomEngine CreateEngine(AppDicomEngine engine, DicomNodeConfig defaultNode = null)
        {
            // Only AppDicomEngine.Rzdcx maps to the legacy engine; every other value gives
            // FO-DICOM. The default node is passed through unchanged.
            return CreateEngine(engine == AppDicomEngine.Rzdcx ? DicomEngineType.Rzdcx : DicomEngineType.FoDicom, defaultNode);
        }
        // ---------- shared helpers ----------

        private static readonly Encoding Cp874 = Encoding.GetEncoding(874);

        /// <summary>
        /// Each constant packs a DICOM tag as group in the high 16 bits and element in the low 16
        /// bits, e.g. 0x00100020 is (0010,0020).
        /// </summary>
        private static class TagIds
        {
            public const int SpecificCharacterSet = 0x00080005;
            public const int AccessionNumber = 0x00080050;
            public const int Modality = 0x00080060;
            public const int ReferringPhysicianName = 0x00080090;
            public const int PatientName = 0x00100010;
            public const int PatientId = 0x00100020;
            public const int PatientBirthDate = 0x00100030;
            public const int PatientSex = 0x00100040;
            public const int StudyInstanceUid = 0x0020000D;
            public const int RequestingPhysician = 0x00321032;
            public const int RequestedProcedureDescription = 0x00321060;
            public const int ScheduledStationAeTitle = 0x00400001;
            public const int ScheduledSpsStartDate = 0x00400002;
            public const int ScheduledStepDescription = 0x00400007;
            public const int ScheduledProcedureStepSequence = 0x00400100;
            public const int RequestedProcedureId = 0x00401001;
        }

        /// <summary>Dispatches C-FIND SCU by runtime engine; callers provide MWL filters as criteria.</summary>
        public static async Task<DataTable> QueryWorklistToDataTableAsync(
            AppDicomEngine engine,
            MwlConnectionConfig conn,
            DataTable templateSchema,
            WorklistQueryCriteria criteria,
            string modality)
        {
            // Modality is deliberately not checked: a null or blank modality just leaves that
            // filter empty in both branches.
            if (conn == null) throw new ArgumentNullException(nameof(conn));
            if (templateSchema == null) throw new ArgumentNullException(nameof(templateSchema));
            if (criteria == null) throw new ArgumentNullException(nameof(criteria));

            // Any engine other than Rzdcx is served by the FO-DICOM branch.
            if (engine == AppDicomEngine.Rzdcx)
            {
                return await QueryRzdcxToDataTableAsync(conn, templateSchema, criteria, modality);
            }
            return await QueryFoDicomToDataTableAsync(conn, templateSchema, criteria, modality);
        }
        // ---------- FO-DICOM branch ----------

        private static async Task<DataTable> QueryFoDicomToDataTableAsync(
            MwlConnectionConfig conn,
            DataTable templateSchema,
            WorklistQueryCriteria criteria,
            string modality)
        {
            // The modality and culture overrides are written into the caller's criteria object, so
            // they remain set on it after the query returns.
            if (!string.IsNullOrWhiteSpace(modality))
            {
                criteria.Modality = modality;
            }
            // The culture is trimmed before use, so a padded value such as " th-TH " is stored as
            // "th-TH".
            if (!string.IsNullOrWhiteSpace(conn.Culture))
            {
                criteria.Culture = conn.Culture.Trim();
            }

            var scu = new FoDicomWorklistScu(conn.Host, conn.Port, conn.CallingAe, conn.CalledAe, conn.CharacterSet);
            IList<WorklistItem> items = await scu.QueryAsync(criteria);

            // Clone copies only the columns and constraints of the template, so the result starts
            // empty. Each row assignment below throws if the template lacks the named column.
            var dt = templateSchema.Clone();
            foreach (WorklistItem w in items)
            {
                DataRow dr = dt.NewRow();
                // Null item fields become empty strings so every column holds a string rather than
                // DBNull.
                dr["Patient Name"] = w.PatientName ?? "";
                dr["Requested Procedure Description"] = w.ProcedureDescription ?? "";
                dr["Requesting Physicians Name"] = w.PerformingPhysician ?? "";
                dr["Referring Physicians Name"] = w.ReferringPhysician ?? "";
                dr["Patient ID"] = w.PatientId ?? "";
                dr["Accession Number"] = w.AccessionNumber ?? "";
                dr["Scheduled Procedure Step Description"] = w.ScheduledStepDescription ?? "";
                dr["Modality"] = w.Modality ?? "";
                dr["Scheduled Station AE Title"] = w.ScheduledStationAeTitle ?? "";
                dr["ProcedureStartDate"] = w.ProcedurStartDate ?? "";
                dr["Study Instance ID"] = w.StudyInstanceUid ?? "";
                dr["Patient BirthDate"] = w.PatientBirthDate ?? "";
                dr["Patient Sex"] = w.PatientSex ?? "";
                dt.Rows.Add(dr);
            }

            return dt;
        }

        // ---------- RZDCX (legacy) branch ----------

        private static Task<DataTable> QueryRzdcxToDataTableAsync(
            MwlConnectionConfig conn,
            DataTable templateSchema,
            WorklistQueryCriteria criteria,
            string modality)
        {
            // The RZDCX calls are synchronous, so the whole query runs on a thread-pool thread to
            // keep the returned Task non-blocking for the caller.
            return Task.Run(() =>
            {
                // The schema-only clone is returned as is when the server sends no matches.
                DataTable dtResult = templateSchema.Clone();
                DCXOBJIterator iterator = null;
                DCXREQ req = null;
                DCXOBJ root = null;
                DCXOBJ item = null;
                DCXELM elm = null;
                DCXOBJIterator seqIter = null;

                try
                {
                    root = new DCXOBJ();
                    item = new DCXOBJ();
                    elm = new DCXELM();

                    // A blank configured character set falls back to ISO_IR 192. Otherwise the
                    // configured value is sent trimmed.
                    var charSet = string.IsNullOrWhiteSpace(conn.CharacterSet) ? "ISO_IR 192" : conn.CharacterSet.Trim();

                    // ---- Root elements ----
                    elm.Init(TagIds.SpecificCharacterSet);
                    // The character-set text is passed through the code page 874 round trip like
                    // the other free-text values sent.
                    elm.Value = RoundTrip874(charSet);
                    root.insertElement(elm);

                    // ---- Scheduled Station AETitle ----
                    elm.Init(TagIds.ScheduledStationAeTitle);
                    // An empty value asks the server for the station AE title without filtering on
                    // it. A non-empty one filters on it.
                    if (!string.IsNullOrEmpty(criteria.StationAETitle))
                        elm.Value = RoundTrip874(criteria.StationAETitle);
                    item.insertElement(elm);

                    // ---- Scheduled Procedure Step Description ----
                    elm.Init(TagIds.ScheduledStepDescription);
                    // Inserted with no value, so it acts only as a return key.
                    item.insertElement(elm);

                    // ---- Scheduled Procedure Start Date Range ----
                    elm.Init(TagIds.ScheduledSpsStartDate);
                    // DICOM dates are Gregorian, so the dates below are formatted in the invariant
                    // culture: conn.Culture's calendar (th-TH: Buddhist years) would match nothing.
                    var cultureDate = CultureInfo.InvariantCulture;
                    // An exact date takes priority over any range. A flag that is enabled without
                    // a value falls to the next case. Typical values are "yyyyMMdd",
                    // "yyyyMMdd-yyyyMMdd", "yyyyMMdd-" (from that day on) or "-yyyyMMdd" (up to
                    // that day). When none applies, the element stays empty and matches any date.
                    if (criteria.ExactDateEnabled && criteria.ExactDate.HasValue)
                    {
                        elm.Value = criteria.ExactDate.Value.ToString("yyyyMMdd", cultureDate);
                    }
                    else if (criteria.StartDateEnabled && criteria.EndDateEnabled &&
                             criteria.StartDate.HasValue && criteria.EndDate.HasValue)
                    {
                        elm.Value = criteria.StartDate.Value.ToString("yyyyMMdd", cultureDate) + "-" +
                                    criteria.EndDate.Value.ToString("yyyyMMdd", cultureDate);
                    }
                    else if (criteria.StartDateEnabled && criteria.StartDate.HasValue)
                    {
                        elm.Value = criteria.StartDate.Value.ToString("yyyyMMdd", cultureDate) + "-";
                    }
                    else if (criteria.EndDateEnabled && criteria.EndDate.HasValue)
                    {
                        elm.Value = "-" + criteria.EndDate.Value.ToString("yyyyMMdd", cultureDate);
                    }
                    item.insertElement(elm);

                    // ---- Modality ----
                    elm.Init(TagIds.Modality);
                    // The modality filter sits inside the step item, matching where worklist
                    // servers keep Modality.
                    if (!string.IsNullOrWhiteSpace(modality))
                        elm.Value = modality;
                    item.insertElement(elm);

                    // ---- SPS Sequence ----
                    seqIter = new DCXOBJIterator();
                    // The single item built above becomes the only item of the Scheduled Procedure
                    // Step Sequence that is attached to the root.
                    seqIter.Insert(item);
                    elm.Init(TagIds.ScheduledProcedureStepSequence);
                    elm.Value = seqIter;
                    root.insertElement(elm);

                    // ---- Return keys ----
                    elm.Init(TagIds.RequestedProcedureId);
                    // The root keys below carry no values; they only ask the server to return
                    // these attributes in each match.
                    root.insertElement(elm);

                    elm.Init(TagIds.RequestedProcedureDescription);
                    root.insertElement(elm);

                    elm.Init(TagIds.StudyInstanceUid);
                    root.insertElement(elm);

                    elm.Init(TagIds.AccessionNumber);
                    root.insertElement(elm);

                    elm.Init(TagIds.PatientName);
                    root.insertElement(elm);

                    elm.Init(TagIds.PatientId);
                    root.insertElement(elm);

                    elm.Init(TagIds.PatientBirthDate);
                    root.insertElement(elm);

                    elm.Init(TagIds.PatientSex);
                    root.insertElement(elm);

                    elm.Init(TagIds.ReferringPhysicianName);
                    root.insertElement(elm);

                    elm.Init(TagIds.RequestingPhysician);
                    root.insertElement(elm);

                    // ---- Send query ----
                    req = new DCXREQ();
                    iterator = req.Query(
                        conn.CallingAe,
                        conn.CalledAe,
                        conn.Host,
                        conn.Port,
                        "1.2.840.10008.5.1.4.31", // Modality Worklist Information
                        root);

                    // A null or exhausted iterator means no matches, and the empty schema clone is
                    // returned.
                    if (iterator == null || iterator.AtEnd()) return dtResult;

                    // ---- Iterate results ----
                    while (!iterator.AtEnd())
                    {
                        // The character set is read from each response rather than from the
                        // request, because the server may answer in a different one.
                        DCXOBJ result = iterator.Get();
                        try
                        {
                            // Retrieve the response character set
                            string respCharSet = GetElementText(result, TagIds.SpecificCharacterSet);

                            // The step-level columns read from this object, which is either the
                            // first sequence item or the response itself when no sequence came
                            // back.
                            DCXOBJ sps = GetSpsItem(result);
                            DataRow dr = dtResult.NewRow();
                            // Name and description fields go through the Thai repair path.
                            // Identifiers, codes and dates are taken as plain text.
                            dr["Patient Name"] = GetThaiElementText(result, TagIds.PatientName, respCharSet);
                            dr["Requested Procedure Description"] = GetThaiElementText(result, TagIds.RequestedProcedureDescription, respCharSet);
                            dr["Requesting Physicians Name"] = GetThaiElementText(result, TagIds.RequestingPhysician, respCharSet);
                            dr["Referring Physicians Name"] = GetThaiElementText(result, TagIds.ReferringPhysicianName, respCharSet);
                            dr["Patient ID"] = GetElementText(result, TagIds.PatientId);
                            dr["Accession Number"] = GetElementText(result, TagIds.AccessionNumber);
                            dr["Scheduled Procedure Step Description"] = GetThaiElementText(sps, TagIds.ScheduledStepDescription, respCharSet);
                            dr["Modality"] = GetElementText(sps, TagIds.Modality);
                            dr["Scheduled Station AE Title"] = GetElementText(sps, TagIds.ScheduledStationAeTitle);
                            dr["ProcedureStartDate"] = GetElementText(sps, TagIds.ScheduledSpsStartDate);
                            dr["Study Instance ID"] = GetElementText(result, TagIds.StudyInstanceUid);
                            dr["Patient BirthDate"] = GetElementText(result, TagIds.PatientBirthDate);
                            dr["Patient Sex"] = GetElementText(result, TagIds.PatientSex);
                            dtResult.Rows.Add(dr);
                        }
                        finally
                        {
                            // Each response is released even when building its row throws, before
                            // the exception leaves the loop.
                            ReleaseCom(result);
                        }

                        // Next is called only after the current response has been released.
                        iterator.Next();
                    }

                    return dtResult;
                }
                finally
                {
                    // The finally block runs on the early-return path as well as on exceptions, so
                    // each object created above is released in every outcome.
                    ReleaseCom(seqIter);
                    ReleaseCom(elm);
                    ReleaseCom(item);
                    ReleaseCom(root);
                    ReleaseCom(iterator);
                    ReleaseCom(req);
                }
            });
        }

        /// <summary>
        /// Station AE, modality, step description and start date come back inside the first
        /// Scheduled Procedure Step item, as they were asked; without one the root is read.
        /// </summary>
        private static DCXOBJ GetSpsItem(DCXOBJ obj)
        {
            try
            {
                // A missing sequence element, a non-iterator value or any exception leaves the
                // caller reading from the response root instead.
                DCXOBJIterator seq = obj.getElementByTag(TagIds.ScheduledProcedureStepSequence).Value as DCXOBJIterator;
                // Only the first item is used; further scheduled steps in the same response are
                // ignored.
                return seq != null && !seq.AtEnd() ? seq.Get() : obj;
            }
            catch
            {
                return obj;
            }
        }

        private static string RoundTrip874(string text)
        {
            // Null and empty input are returned unchanged, so null stays null.
            if (string.IsNullOrEmpty(text)) return text;
            // Encoding to code page 874 and decoding back replaces any character the code page
            // cannot hold with the encoding's fallback, so only representable text reaches the
            // request.
            return Cp874.GetString(Cp874.GetBytes(text));
        }

        private static string GetElementText(DCXOBJ obj, int tagId)
        {
            // Every failure path returns an empty string, so callers can assign the result
            // straight into a DataRow without null checks.
            if (obj == null) return "";
            object raw = null;
            try
            {
                raw = obj.getElementByTag(tagId);
                DCXELM elm = raw as DCXELM;
                // A missing element and an element with no value both read as empty.
                if (elm == null || elm.Value == null) return "";
                return elm.Value.ToString();
            }
            catch
            {
                // Any exception from the COM lookup is swallowed and reported as an empty value.
                return "";
            }
            finally
            {
                // The element is released whether or not reading it succeeded; releasing null or a
                // non-COM value does nothing.
                ReleaseCom(raw);
            }
        }

        /// <summary>Returns element text tracking specificCharacterSet to decode Thai text.</summary>
        private static string GetThaiElementText(DCXOBJ obj, int tagId, string respCharSet)
        {
            // An empty result returns string.Empty immediately, before any of the decoding steps
            // below.
            string val = GetElementText(obj, tagId);
            if (string.IsNullOrEmpty(val)) return string.Empty;

            // Trim trailing nulls and spaces
            val = val.TrimEnd('\0', ' ');

            // Handle explicit ISO_IR 166 (TIS-620)
            if (!string.IsNullOrWhiteSpace(respCharSet) && respCharSet.Contains("166"))
            {
                return val; // Return string directly, RZDCX already unmarshals to Thai TIS-620 string
            }

            // Re-encoding with code page 874 turns each character back into one byte. This
            // recovers the raw bytes when RZDCX decoded UTF-8 data as if it were that code page.
            bool charsetIs192 = !string.IsNullOrWhiteSpace(respCharSet) && respCharSet.Contains("192");
            byte[] bytes = Encoding.GetEncoding(874).GetBytes(val);

            // The bytes are decoded as UTF-8 when the response declares ISO_IR 192, or when they
            // match the Thai UTF-8 pattern even without that declaration. For example, the
            // mis-decoded bytes E0 B8 81 become U+0E01.
            if (charsetIs192 || IsValidThaiUtf8Bytes(bytes))
            {
                return Encoding.UTF8.GetString(bytes);
            }

            return val;
        }

        private static bool IsValidThaiUtf8Bytes(byte[] bytes)
        {
            // Fewer than three bytes cannot hold one three-byte Thai sequence, so the check fails
            // at once.
            if (bytes == null || bytes.Length < 3) return false;

            bool hasUtf8Head = false;
            int i = 0;
            while (i < bytes.Length)
            {
                // ASCII bytes are allowed anywhere and do not count toward the result.
                if (bytes[i] < 0x80)
                {
                    i++; // ASCII
                    continue;
                }

                // UTF-8 multi-byte sequences for Thai characters:
                // Thai characters range from U+0E00 to U+0E7F.
                // In UTF-8: 3 bytes each [0xE0, 0xB8..0xB9, 0x80..0xBF]
                if (i + 2 < bytes.Length && bytes[i] == 0xE0)
                {
                    // The bounds test above guarantees both following bytes exist before they are
                    // read.
                    byte b1 = bytes[i + 1];
                    byte b2 = bytes[i + 2];

                    // Thai consonants, vowels and digits: E0 B8...B9 80..BF
                    if ((b1 == 0xB8 || b1 == 0xB9) && (b2 >= 0x80 && b2 <= 0xBF))
                    {
                        // At least one Thai triple must be seen; pure ASCII input reaches the end
                        // with this still false and is left as it was.
                        hasUtf8Head = true;
                        i += 3;
                        continue;
                    }
                }

                // Any other non-ASCII byte is not Thai UTF-8
                return false;
            }

            // True only when every non-ASCII byte belonged to an E0 B8/B9 xx triple and at least
            // one such triple occurred.
            return hasUtf8Head;
        }

        private static void ReleaseCom(object comObj)
        {
            // Objects that are not COM wrappers, and null, are skipped, so the helper can be
            // called on anything.
            if (comObj != null && Marshal.IsComObject(comObj))
            {
                // FinalReleaseComObject drops every reference held by the runtime wrapper, so the
                // object must not be used again after this call.
                Marshal.FinalReleaseComObject(comObj);
            }
        }

        /// <summary>DICOM-only diagnostic helper routed through the configured adapter engine.</summary>
        public static Task<string> ReadDicomTagsSummaryAsync(AppDicomEngine engine, string filePath)
        {
            // A new engine is created for each call, without a default node.
            return CreateEngine(engine).ReadDicomTagsSummaryAsync(filePath);
        }


        /// <summary>Generates a Study Instance UID from the active DICOM engine.</summary>
        public static string GenerateStudyInstanceUid(AppDicomEngine engine) => GenerateUidByEngine(engine);

        /// <summary>Generates a Series Instance UID from the active DICOM engine.</summary>
        public static string GenerateSeriesInstanceUid(AppDicomEngine engine) => GenerateUidByEngine(engine);

        // ---------- native UID generation ----------

        private static string GenerateUidByEngine(AppDicomEngine engine)
        {
            // Prefer RZDCX's native DCXUID.CreateUID when the RZDCX engine is selected.
            if (engine == AppDicomEngine.Rzdcx)
            {
                // On the RZDCX path, a failed or blank native UID falls through to the UUID-based
                // generator instead of surfacing an error.
                DCXUID uid = null;
                try
                {
                    uid = new DCXUID();
                    // The returned text is trimmed before use; a whitespace-only result is treated
                    // as a failure.
                    string created = uid.CreateUID(UID_TYPE.UID_TYPE_SOP_INSTANCE);
                    if (!string.IsNullOrWhiteSpace(created))
                        return created.Trim();
                }
                catch { /* fall through to UUID-derived UID */ }
                finally { ReleaseCom(uid); }
            }

            // Otherwise use a UUID-derived 2.25 UID.
            return GenerateUuidBasedDicomUid();
        }

        private static string GenerateUuidBasedDicomUid()
        {
            // Guid.ToByteArray stores its first three fields little-endian. The reordering below
            // reverses bytes 0–3, 4–5 and 6–7 so the 16 bytes read in standard big-endian UUID
            // order.
            byte[] bytes = Guid.NewGuid().ToByteArray();
            // The UID is the 2.25 root followed by the UUID read as one unsigned 128-bit decimal
            // integer.
            string decimalText = ConvertBytesToDecimalString(new[] { bytes[3], bytes[2], bytes[1], bytes[0], bytes[5], bytes[4], bytes[7], bytes[6], bytes[8], bytes[9], bytes[10], bytes[11], bytes[12], bytes[13], bytes[14], bytes[15] });
            return "2.25." + decimalText;
        }
        private static string ConvertBytesToDecimalString(byte[] bytes)
        {
            // 2^128 has 39 decimal digits, so 40 digit slots hold any 16-byte value without
            // overflow.
            int[] digits = new int[40];
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each byte is folded in as digits = digits × 256 + byte, working from the least
                // significant digit upward. For example, bytes {0x01, 0x00} give 1, then 1 × 256 +
                // 0 = 256.
                int carry = bytes[i];
                for (int j = digits.Length - 1; j >= 0; j--)
                {
                    // The largest value is 9 × 256 + 255 = 2559, so int arithmetic cannot
                    // overflow.
                    int value = digits[j] * 256 + carry;
                    digits[j] = value % 10;
                    carry = value / 10;
                }
            }

            // Leading zeros are skipped, but the final digit is always kept, so an all-zero input
            // yields "0" rather than an empty string.
            int leadingZeros = 0;
            while (leadingZeros < digits.Length - 1 && digits[leadingZeros] == 0)
            {
                leadingZeros++;
            }

            // The builder capacity equals the number of digits that remain once the leading zeros
            // are removed.
            StringBuilder builder = new StringBuilder(digits.Length - leadingZeros);
            for (int i = leadingZeros; i < digits.Length; i++)
            {
                builder.Append((char)('0' + digits[i]));
            }

            return builder.ToString();
        }
    }
}
