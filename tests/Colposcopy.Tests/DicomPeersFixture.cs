/*
 * Starts two dcmtk servers as child processes on loopback ports, after building the worklist files
 * that one of them serves, and offers helpers to run other dcmtk tools and to find what the store
 * server wrote. The constructor fixes the order: directories and worklist files first, then three
 * port numbers, then each server. Each server start returns only once its port accepts a TCP
 * connection. Every process started is kept in _peers, which Dispose walks to kill them before it
 * removes the temporary Root tree. A failed start runs the same cleanup before the exception goes
 * on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Colposcopy.Tests
{
	/// <summary>
	/// Binds the fixture to the collection name "dicom", so xUnit makes one instance for all test
	/// classes in that collection and disposes it after the last one.
	/// </summary>
	[CollectionDefinition("dicom")]
	public class DicomPeersCollection : ICollectionFixture<DicomPeersFixture> { }

	/// <summary>
	/// dcmtk peers on free loopback ports, shared by every DICOM test: storescp as the PACS (any SOP class and
	/// transfer syntax, MPEG-4 included; files land in StoreDir), wlmscpfs as the worklist server (called AE
	/// WorklistAe, two entries made by dump2dcm, one with Thai names in ISO_IR 192), and ClosedPort where nothing
	/// listens. Both servers are killed on Dispose.
	/// </summary>
	public sealed class DicomPeersFixture : IDisposable
	{
		public const string PacsAe = "PACS_SCP";
		public const string WorklistAe = "NVWL";
		public const string Host = "127.0.0.1";

		readonly List<Process> _peers = new List<Process>();

		public string Root { get; }
		public string StoreDir { get; }
		public int PacsPort { get; }
		public int WorklistPort { get; }
		public int ClosedPort { get; }

		public DicomPeersFixture()
		{
			// A GUID in the folder name keeps concurrent or leftover runs from sharing files.
			Root = Path.Combine(Path.GetTempPath(), "dicompeers" + Guid.NewGuid().ToString("N"));
			StoreDir = Path.Combine(Root, "pacs");
			string worklistDir = Path.Combine(Root, "worklist");
			string aeDir = Path.Combine(worklistDir, WorklistAe);
			Directory.CreateDirectory(StoreDir);
			Directory.CreateDirectory(aeDir);
			// wlmscpfs expects a file named lockfile in each AE folder it serves; empty content is
			// enough.
			File.WriteAllText(Path.Combine(aeDir, "lockfile"), "");
			WriteWorklist(aeDir, "wl1", "ACC0001", "สมหญิง^ใจดี", "HN000123", "US", "NVSTATION", "20260101", "ตรวจภายใน", "SPS0001");
			WriteWorklist(aeDir, "wl2", "ACC0002", "Somsri^Test", "HN000456", "OT", "OTHERSTATION", "20260102", "Follow up", "SPS0002");

			PacsPort = FreePort();
			WorklistPort = FreePort();
			// ClosedPort is picked the same way, but no process is started on it, so connections
			// there are refused.
			ClosedPort = FreePort();
			try
			{
				Start("storescp", $"-aet {PacsAe} +xa -pm -od \"{StoreDir}\" {PacsPort}", PacsPort);
				Start("wlmscpfs", $"-dfp \"{worklistDir}\" -csk {WorklistPort}", WorklistPort);
			}
			catch
			{
				// Kills whichever server did start and removes Root, since a constructor that
				// throws leaves no fixture for xUnit to dispose.
				Dispose();
				throw;
			}
		}

		/// <summary>Runs a dcmtk tool and returns its stdout and stderr; a non-zero exit throws with that text.</summary>
		public static string Run(string tool, string args)
		{
			var psi = new ProcessStartInfo(tool, args)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				StandardOutputEncoding = Encoding.UTF8,
				StandardErrorEncoding = Encoding.UTF8,
			};
			using (var p = Process.Start(psi))
			{
				// Reading stderr asynchronously while stdout is read to the end keeps a full
				// stderr pipe from blocking the tool before it exits.
				var err = p.StandardError.ReadToEndAsync();
				string output = p.StandardOutput.ReadToEnd() + err.Result;
				p.WaitForExit();
				if (p.ExitCode != 0) throw new InvalidOperationException($"{tool} {args} exited {p.ExitCode}: {output}");
				return output;
			}
		}

		/// <summary>The file storescp wrote for this SOP instance UID, or null.</summary>
		public string StoredFile(string sopInstanceUid) =>
			Directory.GetFiles(StoreDir).FirstOrDefault(f => f.EndsWith("." + sopInstanceUid, StringComparison.Ordinal));

		static void WriteWorklist(string aeDir, string name, string accession, string patientName, string patientId,
			string modality, string station, string date, string stepDescription, string stepId)
		{
			// The text is dump2dcm's input: one tag per line, a sequence opened by SQ, its item
			// bracketed by (fffe,e000) and (fffe,e00d), and the sequence closed by (fffe,e0dd).
			// ISO_IR 192 declares UTF-8, so the Thai name can be written as it is. The uint cast
			// keeps the hash non-negative, so the Study Instance UID gets no minus sign.
			string dump = string.Join("\n",
				"(0008,0005) CS [ISO_IR 192]",
				$"(0008,0050) SH [{accession}]",
				"(0008,0090) PN [Dr^Ref]",
				$"(0010,0010) PN [{patientName}]",
				$"(0010,0020) LO [{patientId}]",
				"(0010,0030) DA [19850315]",
				"(0010,0040) CS [F]",
				$"(0020,000d) UI [2.25.{(uint)accession.GetHashCode()}]",
				"(0032,1032) PN [Dr^Req]",
				"(0032,1060) LO [Colposcopy exam]",
				"(0040,0100) SQ",
				"  (fffe,e000) na",
				$"    (0008,0060) CS [{modality}]",
				$"    (0040,0001) AE [{station}]",
				$"    (0040,0002) DA [{date}]",
				"    (0040,0003) TM [090000]",
				"    (0040,0006) PN [Dr^Perf]",
				$"    (0040,0007) LO [{stepDescription}]",
				$"    (0040,0009) SH [{stepId}]",
				"  (fffe,e00d) na",
				"(fffe,e0dd) na",
				"(0040,1001) SH [RP0001]") + "\n";
			string txt = Path.Combine(aeDir, name + ".txt");
			// Written without a byte-order mark, so the file starts with the first tag line.
			File.WriteAllText(txt, dump, new UTF8Encoding(false));
			// dump2dcm turns the text into the binary .wl file that wlmscpfs reads; the text file
			// is then removed, so only .wl files stay in the folder.
			Run("dump2dcm", $"\"{txt}\" \"{Path.Combine(aeDir, name + ".wl")}\"");
			File.Delete(txt);
		}

		static int FreePort()
		{
			// Port 0 lets the OS choose a free port; it is read back and the listener is stopped
			// so that a server can bind it.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		void Start(string tool, string args, int port)
		{
			var p = Process.Start(new ProcessStartInfo(tool, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
			_peers.Add(p);
			// The empty handlers, together with the Begin...ReadLine calls, keep draining the
			// redirected pipes, so a server that writes a lot does not stall on a full buffer.
			p.OutputDataReceived += (s, e) => { };
			p.ErrorDataReceived += (s, e) => { };
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
			// Polls every 50 ms for up to 15 seconds: an early exit throws with the exit code, a
			// successful connect returns, and a refused connect retries.
			for (var deadline = DateTime.UtcNow.AddSeconds(15); DateTime.UtcNow < deadline; Thread.Sleep(50))
			{
				if (p.HasExited) throw new InvalidOperationException($"{tool} exited with {p.ExitCode}.");
				try
				{
					using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, port); return; }
				}
				catch (SocketException) { }
			}
			throw new TimeoutException($"{tool} did not listen on {port}.");
		}

		public void Dispose()
		{
			foreach (var p in _peers)
			{
				// If the process is already gone, HasExited or Kill can throw
				// InvalidOperationException; it is ignored so the remaining processes are still
				// cleaned up and disposed.
				try
				{
					if (!p.HasExited)
					{
						p.Kill();
						p.WaitForExit(5000);
					}
				}
				catch (InvalidOperationException) { }
				p.Dispose();
			}
			_peers.Clear();
			// An IOException, for example from a file still held open, leaves the folder behind
			// rather than failing Dispose.
			try { Directory.Delete(Root, true); } catch (IOException) { }
		}
	}
}
