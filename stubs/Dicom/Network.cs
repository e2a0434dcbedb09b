// Stand-in for fo-dicom: C-ECHO, C-STORE and worklist C-FIND requests, each run by dcmtk's echoscu, storescu or findscu.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Dicom.Network
{
	public enum DicomState { Success, Cancel, Pending, Warning, Failure }

	public enum DicomQueryRetrieveLevel { NotApplicable }

	public sealed class DicomStatus
	{
		public static readonly DicomStatus Success = new DicomStatus("0000", DicomState.Success, "Success");
		public static readonly DicomStatus Pending = new DicomStatus("FF00", DicomState.Pending, "Pending");

		static readonly DicomStatus[] Known =
		{
			Success, Pending,
			new DicomStatus("FF01", DicomState.Pending, "Pending: optional keys not supported"),
			new DicomStatus("FE00", DicomState.Cancel, "Cancel"),
			new DicomStatus("0107", DicomState.Warning, "Attribute list error"),
			new DicomStatus("0116", DicomState.Warning, "Attribute value out of range"),
			new DicomStatus("B000", DicomState.Warning, "Coercion of data elements"),
			new DicomStatus("B006", DicomState.Warning, "Elements discarded"),
			new DicomStatus("B007", DicomState.Warning, "Data set does not match SOP class"),
			new DicomStatus("0122", DicomState.Failure, "SOP class not supported"),
			new DicomStatus("0124", DicomState.Failure, "Not authorized"),
			new DicomStatus("0110", DicomState.Failure, "Processing failure"),
			new DicomStatus("0211", DicomState.Failure, "Unrecognized operation"),
			new DicomStatus("A7xx", DicomState.Failure, "Out of resources"),
			new DicomStatus("A9xx", DicomState.Failure, "Data set does not match SOP class"),
			new DicomStatus("Cxxx", DicomState.Failure, "Cannot understand"),
		};

		readonly ushort _mask;

		DicomStatus(string code, DicomState state, string description)
		{
			Code = ushort.Parse(code.Replace('x', '0'), NumberStyles.HexNumber);
			_mask = ushort.Parse(new string(code.Select(c => c == 'x' ? '0' : 'F').ToArray()), NumberStyles.HexNumber);
			State = state;
			Description = description;
		}

		public readonly ushort Code;
		public readonly DicomState State;
		public readonly string Description;

		internal static DicomStatus Lookup(ushort code)
		{
			var known = Known.FirstOrDefault(k => (code & k._mask) == k.Code);
			if (known != null && known._mask == 0xFFFF) return known;
			var state = known?.State ?? (code >= 0xB000 && code <= 0xBFFF || code == 0x0001 ? DicomState.Warning : DicomState.Failure);
			return new DicomStatus(code.ToString("X4"), state, known?.Description ?? "Unknown status");
		}

		public static bool operator ==(DicomStatus a, DicomStatus b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
			return (a.Code & b._mask) == (b.Code & a._mask);
		}

		public static bool operator !=(DicomStatus a, DicomStatus b) => !(a == b);
		public override bool Equals(object obj) => obj is DicomStatus s && this == s;
		public override int GetHashCode() => Code;

		public override string ToString() => State == DicomState.Success ? Description : $"{State} [{Code:x4}: {Description}]";
	}

	public class DicomAssociationRejectedException : Exception
	{
		/// <summary>
		/// This stub's exception carries only a message; fo-dicom's carries the reject result,
		/// source and reason.
		/// </summary>
		public DicomAssociationRejectedException(string message) : base(message) { }
	}

	public abstract class DicomResponse
	{
		internal DicomResponse(DicomStatus status) { Status = status; }

		public DicomStatus Status { get; }
	}

	public sealed class DicomCEchoResponse : DicomResponse
	{
		internal DicomCEchoResponse(DicomStatus status) : base(status) { }
	}

	public sealed class DicomCStoreResponse : DicomResponse
	{
		internal DicomCStoreResponse(DicomStatus status) : base(status) { }
	}

	public sealed class DicomCFindResponse : DicomResponse
	{
		internal DicomCFindResponse(DicomStatus status, DicomDataset dataset) : base(status) { Dataset = dataset; }

		public DicomDataset Dataset { get; }
	}

	public abstract class DicomRequest
	{
		internal abstract void Run(DcmtkPeer peer);
	}

	public sealed class DicomCEchoRequest : DicomRequest
	{
		public delegate void ResponseDelegate(DicomCEchoRequest request, DicomCEchoResponse response);

		public ResponseDelegate OnResponseReceived;

		internal override void Run(DcmtkPeer peer)
		{
			var run = peer.Run("echoscu", null, "-v");
			if (run.ExitCode != 0) throw peer.Failure("echoscu", run.Output);
			// Here an exit code of 0 always gives a Success response; fo-dicom hands over the
			// status the peer returned in its C-ECHO response.
			OnResponseReceived?.Invoke(this, new DicomCEchoResponse(DicomStatus.Success));
		}
	}

	public sealed class DicomCStoreRequest : DicomRequest
	{
		readonly DicomFile _file;

		public DicomCStoreRequest(DicomFile file) { _file = file; }

		public delegate void ResponseDelegate(DicomCStoreRequest request, DicomCStoreResponse response);

		public ResponseDelegate OnResponseReceived;

		/// <summary>The file goes to storescu as a temporary Part 10 file; MPEG-4 video is proposed in its own transfer syntax (-xn).</summary>
		internal override void Run(DcmtkPeer peer)
		{
			string dir = DcmtkPeer.TempDirectory();
			try
			{
				string path = Path.Combine(dir, "store.dcm");
				_file.Save(path);
				bool mpeg4 = _file.FileMetaInfo.TransferSyntax == DicomTransferSyntax.MPEG4AVCH264HighProfileLevel41;
				var run = mpeg4 ? peer.Run("storescu", path, "-d", "-xn") : peer.Run("storescu", path, "-d");
				var codes = DcmtkPeer.Statuses(run.Output);
				if (codes.Count > 0)
					OnResponseReceived?.Invoke(this, new DicomCStoreResponse(DicomStatus.Lookup(codes.Last())));
				else if (run.Output.Contains("No Acceptable Presentation Contexts") || run.Output.Contains("No presentation context"))
					OnResponseReceived?.Invoke(this, new DicomCStoreResponse(DicomStatus.Lookup(0x0122)));
				else
					throw peer.Failure("storescu", run.Output);
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}

	public sealed class DicomCFindRequest : DicomRequest
	{
		const string WorklistFind = "1.2.840.10008.5.1.4.31";
		readonly DicomUID _sopClass;

		public DicomCFindRequest(DicomUID affectedSopClassUid, DicomQueryRetrieveLevel level) { _sopClass = affectedSopClassUid; }

		public DicomDataset Dataset { get; set; }

		public delegate void ResponseDelegate(DicomCFindRequest request, DicomCFindResponse response);

		public ResponseDelegate OnResponseReceived;

		/// <summary>The identifier goes to findscu as a query file; each response file (findscu -X) becomes a Pending response, then the final status.</summary>
		internal override void Run(DcmtkPeer peer)
		{
			// This stub refuses every SOP class but Modality Worklist, whereas fo-dicom's C-FIND
			// request works with any query SOP class.
			if (_sopClass.UID != WorklistFind) throw new NotSupportedException("Only Modality Worklist C-FIND is supported: " + _sopClass.UID);
			string dir = DcmtkPeer.TempDirectory();
			try
			{
				var meta = new DicomFileMetaInformation();
				meta.AddOrUpdate(new DicomOtherByte(DicomTag.FileMetaInformationVersion, new IO.Buffer.MemoryByteBuffer(new byte[] { 0, 1 })));
				meta.MediaStorageSOPClassUID = _sopClass;
				meta.MediaStorageSOPInstanceUID = DicomUID.Generate();
				meta.TransferSyntax = DicomTransferSyntax.ExplicitVRLittleEndian;
				string query = Path.Combine(dir, "query.dcm");
				File.WriteAllBytes(query, DicomWriter.Part10(meta, Dataset ?? new DicomDataset()));

				var run = peer.Run("findscu", query, "-d", "-W", "-X", "-od", dir);
				var codes = DcmtkPeer.Statuses(run.Output);
				if (codes.Count == 0) throw peer.Failure("findscu", run.Output);
				var files = Directory.GetFiles(dir, "rsp*.dcm").OrderBy(f => f, StringComparer.Ordinal).ToArray();
				// All responses reach the handler only after findscu has exited, not one by one as
				// they arrive on the association as in fo-dicom.
				for (int i = 0; i < files.Length; i++)
				{
					var status = i < codes.Count - 1 ? DicomStatus.Lookup(codes[i]) : DicomStatus.Pending;
					OnResponseReceived?.Invoke(this, new DicomCFindResponse(status, DicomFile.Open(files[i]).Dataset));
				}
				OnResponseReceived?.Invoke(this, new DicomCFindResponse(DicomStatus.Lookup(codes.Last()), null));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}

	public class DicomClient
	{
		readonly List<DicomRequest> _requests = new List<DicomRequest>();

		public void AddRequest(DicomRequest request) => _requests.Add(request);

		/// <summary>Runs each queued request in turn (one dcmtk association each); the task ends after every response handler has run.</summary>
		public Task SendAsync(string host, int port, bool useTls, string callingAe, string calledAe, int millisecondsTimeout = 5000)
		{
			var requests = _requests.ToArray();
			_requests.Clear();
			return Task.Run(() =>
			{
				if (useTls) throw new NotSupportedException("TLS is not supported by this stand-in.");
				var peer = new DcmtkPeer(host, port, callingAe, calledAe, millisecondsTimeout);
				// Each request runs on an association of its own, while fo-dicom's client can
				// carry several queued requests on one association.
				foreach (var request in requests) request.Run(peer);
			});
		}
	}

	/// <summary>Runs one dcmtk tool against the peer with the caller's AE titles, host, port and timeouts.</summary>
	sealed class DcmtkPeer
	{
		readonly string _host, _callingAe, _calledAe;
		readonly int _port, _timeoutSeconds;

		internal DcmtkPeer(string host, int port, string callingAe, string calledAe, int millisecondsTimeout)
		{
			_host = host;
			_port = port;
			_callingAe = callingAe;
			_calledAe = calledAe;
			_timeoutSeconds = Math.Max(1, (millisecondsTimeout + 999) / 1000);
		}

		internal static string TempDirectory()
		{
			string dir = Path.Combine(Path.GetTempPath(), "dcmtk" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>tool [options] -aet -aec -to -ta -td host port [file]: connection, association and DIMSE timeouts all from the caller's timeout.</summary>
		internal (int ExitCode, string Output) Run(string tool, string file, params string[] options)
		{
			string t = _timeoutSeconds.ToString(CultureInfo.InvariantCulture);
			var args = new List<string>(options) { "-aet", _callingAe ?? string.Empty, "-aec", _calledAe ?? string.Empty, "-to", t, "-ta", t, "-td", t };
			args.Add(_host);
			args.Add(_port.ToString(CultureInfo.InvariantCulture));
			if (file != null) args.Add(file);

			var psi = new ProcessStartInfo(tool, string.Join(" ", args.Select(Quote)))
			{
				UseShellExecute = false,
				CreateNoWindow = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				StandardOutputEncoding = Encoding.UTF8,
				StandardErrorEncoding = Encoding.UTF8,
			};
			using (var process = Process.Start(psi))
			{
				var stdout = process.StandardOutput.ReadToEndAsync();
				var stderr = process.StandardError.ReadToEndAsync();
				// dcmtk's own timeouts end the tool; this bound only guards against a hung process.
				if (!process.WaitForExit((_timeoutSeconds * 6 + 60) * 1000))
				{
					process.Kill();
					throw new TimeoutException($"{tool} did not finish against {_host}:{_port}.");
				}
				process.WaitForExit();
				return (process.ExitCode, stdout.Result + stderr.Result);
			}
		}

		static string Quote(string arg) =>
			arg.Length > 0 && arg.All(c => !char.IsWhiteSpace(c) && c != '"' && c != '\'') ? arg : "\"" + arg.Replace("\"", "\\\"") + "\"";

		/// <summary>Every "DIMSE Status : 0xNNNN" that dcmtk's debug output shows, in order.</summary>
		internal static List<ushort> Statuses(string output) =>
			Regex.Matches(output, @"DIMSE Status\s*:\s*0x([0-9a-fA-F]{4})").Cast<Match>()
				.Select(m => ushort.Parse(m.Groups[1].Value, NumberStyles.HexNumber)).ToList();

		/// <summary>A rejected association becomes DicomAssociationRejectedException; anything else an IOException with dcmtk's error lines.</summary>
		internal Exception Failure(string tool, string output)
		{
			var lines = output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("F:") || l.StartsWith("E:")).Select(l => l.Substring(2).Trim()).ToList();
			string detail = lines.Count > 0 ? string.Join(" ", lines) : output.Trim();
			if (output.Contains("Association Rejected"))
				return new DicomAssociationRejectedException(detail);
			return new IOException($"{tool} to {_host}:{_port}: {detail}");
		}
	}
}
