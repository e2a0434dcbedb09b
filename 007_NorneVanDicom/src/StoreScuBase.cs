/*
 * Holds the settings and helpers shared by the store SCUs: the peer address and AE titles, a
 * per-send timeout, and helpers that encode Thai text, pad byte arrays, convert Buddhist-era dates
 * and clip strings to DICOM value limits. SendFileAsync and SendAsync both build a DicomFile and
 * pass it to SendDicomFileInternalAsync. That method runs one C-STORE association and throws
 * unless the peer answers with Success. The derived classes fill datasets using the helpers, then
 * call SendAsync.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dicom;
using Dicom.IO.Buffer;
using Dicom.Network;

namespace NorneVan.Dicom
{
    public abstract class StoreScuBase
    {
        /// <summary>
        /// Set once by the constructors and read on every send.
        /// </summary>
        protected string CallingAe;
        protected string CalledAe;
        protected string Host;
        protected int Port;

        /// <summary>
        /// เวลา timeout ขั้นต้นสำหรับเปิด Association + ส่ง CStore + รอ response ต่อหนึ่งครั้ง (วินาที)
        /// </summary>
        protected int SendTimeoutSeconds = 30;

        protected StoreScuBase(string callingAe, string calledAe, string host, int port)
        {
            CallingAe = callingAe;
            // A null, empty or whitespace called AE falls back to "PACS_SCP".
            CalledAe = string.IsNullOrWhiteSpace(calledAe) ? "PACS_SCP" : calledAe;
            Host = host;
            Port = port;
        }

        protected StoreScuBase(string callingAe, string host, int port)
            : this(callingAe, "PACS_SCP", host, port)
        {
        }

        public async Task SendFileAsync(string dcmFilePath, CancellationToken cancellationToken = default(CancellationToken))
        {
            DicomFile file = DicomFile.Open(dcmFilePath); // Reads from disk.
            await SendDicomFileInternalAsync(file, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// DicomUID.Parse turns sopClassUid and sopInstanceUid into the file meta values, so both
        /// must be UID strings. The callers pass the same values they put in the dataset's SOP
        /// tags.
        /// </summary>
        public async Task SendAsync(DicomDataset dataset, string sopClassUid, string sopInstanceUid, CancellationToken cancellationToken = default(CancellationToken))
        {
            DicomFile file = new DicomFile(dataset);
            file.FileMetaInfo.MediaStorageSOPClassUID = DicomUID.Parse(sopClassUid);
            file.FileMetaInfo.MediaStorageSOPInstanceUID = DicomUID.Parse(sopInstanceUid);
            // The meta transfer syntax is taken from the dataset; for the datasets the derived
            // classes build, it is Explicit VR Little Endian.
            file.FileMetaInfo.TransferSyntax = dataset.InternalTransferSyntax;

            await SendDicomFileInternalAsync(file, cancellationToken).ConfigureAwait(false);
        }

        // Helper function for FO-DICOM object sending
        private async Task SendDicomFileInternalAsync(DicomFile file, CancellationToken cancellationToken)
        {
            // The linked source is cancelled either when the caller's token is cancelled or after
            // SendTimeoutSeconds.
            using (var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                timeoutCts.CancelAfter(TimeSpan.FromSeconds(SendTimeoutSeconds));

                DicomStatus lastStatus = null;
                DicomClient client = new DicomClient();
                DicomCStoreRequest request = new DicomCStoreRequest(file);
                // The handler only records the C-STORE response status; the status is checked
                // after the association has finished.
                request.OnResponseReceived += (req, rsp) =>
                {
                    lastStatus = rsp.Status; // แจ้งกลับ SendAsync หลัง response เท่านั้น
                };

                client.AddRequest(request);
                var sendTask = client.SendAsync(Host, Port, false, CallingAe, CalledAe, 5000);
                // This delay never finishes on its own and ends only when timeoutCts is cancelled.
                // As a result, a cancel from the caller is reported as the same TimeoutException
                // as the timer.
                var timeoutTask = Task.Delay(Timeout.Infinite, timeoutCts.Token);
                var completed = await Task.WhenAny(sendTask, timeoutTask).ConfigureAwait(false);

                if (!ReferenceEquals(completed, sendTask))
                {
                    throw new TimeoutException(
                        $"ส่งไฟล์ DICOM ไปยัง {Host}:{Port} (CalledAE: {CalledAe}) เกินเวลา {SendTimeoutSeconds} วินาที");
                }

                // sendTask has already completed, and awaiting it rethrows any network or
                // association error.
                await sendTask.ConfigureAwait(false);

                // A status that is not Success throws, and so does an association that ended with
                // no C-STORE response (lastStatus still null): the store was never confirmed.
                if (lastStatus == null || lastStatus != DicomStatus.Success)
                {
                    throw new InvalidOperationException($"PACS ตอบกลับสถานะไม่สำเร็จ: {(object)lastStatus ?? "no C-STORE response"}");
                }
            }
        }

        protected void AddThaiString(DicomDataset ds, DicomTag tag, string text, bool useUtf8)
        {
            if (string.IsNullOrEmpty(text))
            {
                // Null or empty text is stored as an empty value through the normal AddOrUpdate,
                // without choosing an encoding.
                ds.AddOrUpdate(tag, string.Empty);
                return;
            }

            Encoding encoding = useUtf8 ? Encoding.UTF8 : Encoding.GetEncoding("TIS-620");
            byte[] data = encoding.GetBytes(text);
            // Text values must have an even length, so odd ones get a trailing space (0x20). For
            // example, a five-letter Thai name is 5 bytes in TIS-620, padded to 6, or 15 bytes in
            // UTF-8, padded to 16.
            if (data.Length % 2 != 0)
            {
                byte[] padded = new byte[data.Length + 1];
                System.Buffer.BlockCopy(data, 0, padded, 0, data.Length);
                padded[padded.Length - 1] = 0x20;
                data = padded;
            }

            MemoryByteBuffer buffer = new MemoryByteBuffer(data);
            // The element class follows the tag's first dictionary VR; any VR not listed below
            // becomes UT.
            DicomVR vr = tag.DictionaryEntry.ValueRepresentations[0];

            DicomElement element;
            if (vr == DicomVR.PN)
                element = new DicomPersonName(tag, encoding, buffer);
            else if (vr == DicomVR.LO)
                element = new DicomLongString(tag, encoding, buffer);
            else if (vr == DicomVR.SH)
                element = new DicomShortString(tag, encoding, buffer);
            else if (vr == DicomVR.LT)
                element = new DicomLongText(tag, encoding, buffer);
            else if (vr == DicomVR.ST)
                element = new DicomShortText(tag, encoding, buffer);
            else
                element = new DicomUnlimitedText(tag, encoding, buffer);

            ds.AddOrUpdate(element);
        }

        protected byte[] PadEvenBytes(byte[] data, byte padByte = 0x00)
        {
            if (data == null || data.Length % 2 == 0)
            {
                // An array that is already even in length comes back as the same instance, and
                // null comes back as null.
                return data;
            }

            byte[] padded = new byte[data.Length + 1];
            System.Buffer.BlockCopy(data, 0, padded, 0, data.Length);
            padded[padded.Length - 1] = padByte;
            return padded;
        }

        protected string ToAD(DateTime d)
        {
            // Years above 2400 are treated as Buddhist era, so 2567 becomes 2024; smaller years
            // pass through unchanged. The time of day is dropped.
            int adYear = d.Year > 2400 ? d.Year - 543 : d.Year;
            DateTime ad = new DateTime(adYear, d.Month, d.Day, 0, 0, 0, DateTimeKind.Unspecified);
            return ad.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        protected string FormatDicomAge(string ageVisit)
        {
            if (string.IsNullOrWhiteSpace(ageVisit))
            {
                return string.Empty;
            }

            // The first run of digits is the years, so "35 years" and "35 years 6 months" give
            // "035Y". No digits, a number too long for int, or a value over 999 gives an empty
            // string.
            string digits = new string(ageVisit.SkipWhile(c => !char.IsDigit(c)).TakeWhile(char.IsDigit).ToArray());
            int years;
            if (int.TryParse(digits, out years) && years >= 0 && years <= 999)
            {
                return $"{years:000}Y";
            }

            return string.Empty;
        }

        protected string SafeShortString(string value, int maxLen = 16)
        {
            // Null becomes empty, and the value is trimmed before the length check, so a
            // 20-character input keeps only its first 16 characters.
            string v = (value ?? string.Empty).Trim();
            if (v.Length <= maxLen)
            {
                return v;
            }

            return v.Substring(0, maxLen);
        }

        protected string SafePersonName(string value, int maxLen = 64)
        {
            // In PN values '^' and '=' separate name components and groups, so replacing them with
            // spaces keeps the input as one plain name; for example, "Smith^John" becomes "Smith
            // John".
            string v = (value ?? string.Empty).Replace("^", " ").Replace("=", " ").Trim();
            if (v.Length <= maxLen)
            {
                return v;
            }

            return v.Substring(0, maxLen);
        }
    }
}
