/*
 * Runs RzdcxEngine and DicomFactory end to end against the DICOM peers that DicomPeersFixture
 * holds. The areas covered are UID generation, C-ECHO, encapsulated PDF, secondary capture and
 * MPEG-4 video creation, C-STORE, worklist queries, local copies, tag summaries and engine
 * selection. Each test builds its inputs in a temporary folder owned by the test instance and has
 * the engine write a DICOM file. It then checks that file by dumping it with dcmdump, or by
 * pulling the payload out with dcm2pdf or dcmdump +W and comparing bytes. The engine is built once
 * per instance with the PACS peer as its default node, so calls that pass a null node are expected
 * to reach that peer. Failures are checked through the exact message prefixes the engine returns,
 * which tell a refused association from a local exception.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NorneVan.Dicom;
using NorneVan.Dicom.Adapter;
using Xunit;

namespace Colposcopy.Tests
{
	// 003 NorneVan.Dicom.Adapter: JOBS.md X1-X10 through DicomFactory and RzdcxEngine (on the rzdcxLib stand-in),
	// against the dcmtk peers of DicomPeersFixture; files are read back with dcmtk (dcmdump +U8: text shown as UTF-8; dcm2pdf).
	[Collection("dicom")]
	public class Part003DicomAdapterTests : IDisposable
	{
		/// <summary>
		/// The patient name is expected back unchanged in dumps, stored files and summaries, so it
		/// shows any loss in the Thai character set handling.
		/// </summary>
		const string ThaiName = "สมหญิง^ใจดี";
		readonly DicomPeersFixture _peers;
		readonly RzdcxEngine _engine;
		/// <summary>
		/// A GUID without hyphens gives each test instance its own folder, so runs never share
		/// files; Dispose removes it.
		/// </summary>
		readonly string _dir = Path.Combine(Path.GetTempPath(), "nv003" + Guid.NewGuid().ToString("N"));

		public Part003DicomAdapterTests(DicomPeersFixture peers)
		{
			_peers = peers;
			// The PACS peer becomes the engine's default node; tests that pass null as the node
			// rely on this.
			_engine = new RzdcxEngine(Node(peers.PacsPort));
			Directory.CreateDirectory(_dir);
		}

		public void Dispose()
		{
			// Only IOException is swallowed, so a file still held open cannot fail the run, while
			// any other exception still surfaces.
			try { Directory.Delete(_dir, true); } catch (IOException) { }
		}

		/// <summary>
		/// The calling AE is fixed and the called AE defaults to the PACS AE; tests pass WRONGAE or
		/// the worklist AE to provoke a rejection.
		/// </summary>
		static DicomNodeConfig Node(int port, string calledAe = DicomPeersFixture.PacsAe) =>
			new DicomNodeConfig { CallingAeTitle = "NORNEVAN_SCU", CalledAeTitle = calledAe, Host = DicomPeersFixture.Host, Port = port };

		// No character set: the RZDCX engine writes ISO_IR 166, Thai text in code page 874.
		static DicomPatientContext Context() => new DicomPatientContext
		{
			AccessionNumber = "ACC-1234567890123456", PatientName = ThaiName, PatientId = "HN000123", PatientAge = "35",
			PatientBirthDate = new DateTime(1985, 3, 15), Modality = "OT", ReferringPhysicianName = "Dr^Ref", InstitutionName = "คลินิก",
			StudyInstanceUid = "2.25.1", StudyDate = new DateTime(2026, 1, 1, 9, 30, 0), SeriesDateTime = new DateTime(2026, 1, 1, 9, 45, 0),
		};

		/// <summary>
		/// The path is quoted so folder names with spaces survive, and dcmdump's whole output is
		/// returned as the text the asserts search.
		/// </summary>
		static string Dump(string path) => DicomPeersFixture.Run("dcmdump", $"+U8 \"{path}\"");

		/// <summary>
		/// The tag is inserted into the pattern as given, so it must be written as "gggg,eeee" in
		/// the form dcmdump prints; Groups[1].Value is an empty string when the element is absent.
		/// </summary>
		static string Uid(string dump, string tag) => Regex.Match(dump, @"\(" + tag + @"\) UI \[([0-9.]+)\]").Groups[1].Value;

		string Pdf(string name = "report.pdf")
		{
			// X3 and X8 compare bytes extracted from the DICOM file with this file, so its exact
			// content matters.
			string pdf = Path.Combine(_dir, name);
			File.WriteAllText(pdf, "%PDF-1.4\n1 0 obj<<>>endobj\ntrailer<<>>\n%%EOF\n"); // 45 bytes: odd, so padded
			return pdf;
		}

		string Image(string name, Color color, ImageFormat format, int width = 4)
		{
			string path = Path.Combine(_dir, name);
			// The bitmap is width columns by 3 rows, all one colour, so the first pixel of any
			// frame shows which input file it came from.
			using (var bmp = new Bitmap(width, 3, PixelFormat.Format24bppRgb))
			{
				for (int x = 0; x < width; x++)
					for (int y = 0; y < 3; y++) bmp.SetPixel(x, y, color);
				// The chosen format decides which input path of CreateDcmFromBmp is exercised: BMP
				// directly, PNG or JPEG through conversion.
				bmp.Save(path, format);
			}
			return path;
		}

		string Mp4()
		{
			string mp4 = Path.Combine(_dir, "clip.mp4");
			// These bytes follow (i * 7) mod 256 and are not a real video; the odd length of 20001
			// lets X5 see one padding byte.
			File.WriteAllBytes(mp4, Enumerable.Range(0, 20001).Select(i => (byte)(i * 7)).ToArray());
			return mp4;
		}

		[Fact]
		public void X1_Uids_of_both_engines_are_fresh_2_25_uids()
		{
			// UIDs of all three kinds come from the factory for both engines and from the engine
			// directly; each must be 2.25 followed by a number with no leading zero.
			var uids = new[]
			{
				DicomFactory.GenerateStudyInstanceUid(AppDicomEngine.Rzdcx), DicomFactory.GenerateSeriesInstanceUid(AppDicomEngine.Rzdcx),
				DicomFactory.GenerateStudyInstanceUid(AppDicomEngine.FoDicom), DicomFactory.GenerateSeriesInstanceUid(AppDicomEngine.FoDicom),
				_engine.CreateUid(DicomUidKind.Study), _engine.CreateUid(DicomUidKind.Series), _engine.CreateUid(DicomUidKind.Instance),
			};
			Assert.All(uids, u => Assert.Matches(@"^2\.25\.[1-9][0-9]*$", u));
			// 64 characters is the most a UI value may hold.
			Assert.All(uids, u => Assert.True(u.Length <= 64));
			// The distinct count equals the array length only if no two of the seven UIDs collide.
			Assert.Equal(uids.Length, uids.Distinct().Count());
		}

		[Fact]
		public void X2_Echo_succeeds_and_reports_refused_rejected_and_bad_port()
		{
			// A null node uses the default PACS node; message is passed as the assert message so a
			// failure shows the reason.
			Assert.True(_engine.TestEcho(null, out string message), message);
			Assert.Equal("RZDCX C-ECHO succeeded.", message);

			// A closed port refuses the TCP connection, which is reported under the "failed:"
			// prefix.
			Assert.False(_engine.TestEcho(Node(_peers.ClosedPort), out message));
			Assert.StartsWith("RZDCX C-ECHO failed: ", message);
			// The worklist peer rejects an unknown called AE, and the rejection reason is carried
			// into the message.
			Assert.False(_engine.TestEcho(Node(_peers.WorklistPort, "WRONGAE"), out message));
			Assert.StartsWith("RZDCX C-ECHO failed: ", message);
			Assert.Contains("Called AE Title Not Recognized", message);

			// Port 70000 is above 65535, so the call fails locally and is reported with "error:"
			// instead of "failed:".
			Assert.False(_engine.TestEcho(Node(70000), out message));
			Assert.StartsWith("RZDCX C-ECHO error: ", message);
		}

		[Fact]
		public void X3_Pdf_becomes_encapsulated_pdf_with_tis620_thai()
		{
			string pdf = Pdf();
			// The output path is the input path with ".dcm" appended.
			string dcm = _engine.CreateDcmFromPdf(pdf, 3, Context());
			Assert.Equal(pdf + ".dcm", dcm);
			string dump = Dump(dcm);
			Assert.Contains("=EncapsulatedPDFStorage", dump);
			// The patient name and the institution name come back identical after the round trip
			// through ISO_IR 166.
			Assert.Contains("(0010,0010) PN [" + ThaiName + "]", dump);
			Assert.Contains("(0008,0080) LO [คลินิก]", dump);
			Assert.Contains("(0008,0090) PN [Dr Ref]", dump);
			Assert.Contains("(0008,0050) SH [ACC-123456789012]", dump);   // cut to 16
			// The age "35" is written as an AS value of three digits plus the unit Y, which gives
			// "035Y".
			Assert.Contains("(0010,1010) AS [035Y]", dump);
			Assert.Contains("(0010,0030) DA [19850315]", dump);
			// The series date and time come from SeriesDateTime (09:45), not from StudyDate
			// (09:30).
			Assert.Contains("(0008,0021) DA [20260101]", dump);
			Assert.Contains("(0008,0031) TM [094500]", dump);
			Assert.Contains("(0020,000d) UI [2.25.1]", dump);
			Assert.DoesNotContain("(0020,000e)", dump);                     // no series UID given
			Assert.Contains("(0020,0011) IS [1]", dump);
			Assert.Contains("(0008,0064) CS [WSD]", dump);

			string back = Path.Combine(_dir, "back.pdf");
			DicomPeersFixture.Run("dcm2pdf", $"\"{dcm}\" \"{back}\"");
			// The PDF that dcm2pdf extracts must match the input byte for byte.
			Assert.Equal(File.ReadAllBytes(pdf), File.ReadAllBytes(back));

			// A missing input throws FileNotFoundException even when the context is null.
			Assert.Throws<FileNotFoundException>(() => _engine.CreateDcmFromPdf(pdf + ".missing", 1, null));
		}

		[Fact]
		public void X4_Images_become_secondary_capture_frames()
		{
			string red = Image("red.bmp", Color.FromArgb(200, 10, 20), ImageFormat.Bmp);
			string blue = Image("blue.png", Color.FromArgb(1, 2, 250), ImageFormat.Png);   // re-saved as a temporary BMP

			// One entry may hold several paths separated by ';'; the "img" subfolder does not
			// exist before this call.
			string multi = _engine.CreateDcmFromBmp(Path.Combine(_dir, "img", "multi.dcm"), 2, new[] { red + ";" + blue }, Context());
			string dump = Dump(multi);
			Assert.Contains("=MultiframeTrueColorSecondaryCaptureImageStorage", dump);
			// Two frames give NumberOfFrames 2 and the multiframe class; Rows 3 and Columns 4 come
			// from the bitmap size.
			Assert.Contains("(0028,0008) IS [2]", dump);
			Assert.Contains("(0028,0010) US 3", dump);
			Assert.Contains("(0028,0011) US 4", dump);
			Assert.Contains("(0028,0004) CS [RGB]", dump);
			Assert.Contains("(0008,0064) CS [DRW]", dump);
			byte[] pixels = Dicom.DicomFile.Open(multi).Dataset.GetDicomItem<Dicom.DicomElement>(Dicom.DicomTag.PixelData).Buffer.Data;
			// 2 frames × 4 columns × 3 rows × 3 bytes = 72 bytes, and frame 2 starts at byte 4 × 3
			// × 3 = 36. The first bytes read R, G, B (200, 10, 20) even though GDI+ keeps 24bpp
			// pixels as BGR.
			Assert.Equal(2 * 4 * 3 * 3, pixels.Length);
			Assert.Equal(new byte[] { 200, 10, 20 }, pixels.Take(3).ToArray());
			Assert.Equal(new byte[] { 1, 2, 250 }, pixels.Skip(36).Take(3).ToArray());

			string jpg = Image("one.jpg", Color.Gray, ImageFormat.Jpeg);
			// A single JPEG with a null context gives the single-frame class, with no
			// NumberOfFrames element.
			dump = Dump(_engine.CreateDcmFromBmp(Path.Combine(_dir, "jpg.dcm"), 1, new[] { jpg }, null));
			Assert.Contains("=SecondaryCaptureImageStorage", dump);
			Assert.DoesNotContain("(0028,0008)", dump);

			string wide = Image("wide.bmp", Color.Red, ImageFormat.Bmp, 5);
			// Frames of different widths (4 and 5) are refused. ',' is not a separator, so
			// "red.bmp,x.bmp" is one missing path. An entry of only blanks and ';' leaves no path
			// at all.
			Assert.Throws<InvalidOperationException>(() => _engine.CreateDcmFromBmp(Path.Combine(_dir, "bad.dcm"), 1, new[] { red, wide }, null));
			Assert.Throws<FileNotFoundException>(() => _engine.CreateDcmFromBmp(Path.Combine(_dir, "bad.dcm"), 1, new[] { red + ",x.bmp" }, null));
			Assert.Throws<ArgumentException>(() => _engine.CreateDcmFromBmp(Path.Combine(_dir, "none.dcm"), 1, new[] { " ; " }, null));
		}

		[Fact]
		public void X5_Mp4_becomes_mpeg4_video_object()
		{
			string mp4 = Mp4();
			// The output path is the MP4 path plus ".dcm"; the second argument is left null.
			string dcm = _engine.CreateDcmFromMp4(mp4, null, 1, null);
			Assert.Equal(mp4 + ".dcm", dcm);
			string dump = Dump(dcm);
			// Although the input is not a real video, the file declares H.264, 1920×1080 and a 33
			// ms frame time.
			Assert.Contains("MPEG-4 AVC/H.264 High Profile / Level 4.1", dump);
			Assert.Contains("(0028,0010) US 1080", dump);
			Assert.Contains("(0028,0011) US 1920", dump);
			Assert.Contains("(0018,1063) DS [33]", dump);
			Assert.Contains("(0008,0064) CS [DV]", dump);
			// The encapsulated pixel data holds two items: the basic offset table, then one
			// fragment with the whole input.
			Assert.Contains("(7fe0,0010) OB (PixelSequence #=2)", dump);

			// +W writes each pixel item's value to a file in _dir, and the fragment after the
			// offset table is read back as dcm + ".1.raw".
			DicomPeersFixture.Run("dcmdump", $"+W \"{_dir}\" \"{dcm}\"");
			// The 20001 input bytes are stored padded with one zero to an even 20002.
			Assert.Equal(File.ReadAllBytes(mp4).Concat(new byte[] { 0 }), File.ReadAllBytes(dcm + ".1.raw"));
		}

		[Fact]
		public void X6_Store_lands_in_pacs_and_reports_each_failure()
		{
			string dcm = _engine.CreateDcmFromPdf(Pdf(), 1, Context());
			Assert.True(_engine.SendToPacs(dcm, null, out string message), message);
			Assert.Equal("RZDCX C-STORE succeeded. Sent: " + dcm, message);
			// The stored copy is found by its SOP Instance UID (0008,0018), which proves the Thai
			// name survived the network transfer.
			Assert.Contains("(0010,0010) PN [" + ThaiName + "]", Dump(_peers.StoredFile(Uid(Dump(dcm), "0008,0018"))));

			string video = _engine.CreateDcmFromMp4(Mp4(), null, 1, null);
			Assert.True(_engine.SendToPacs(video, null, out message), message);
			// Video files are also accepted by the PACS peer.
			Assert.NotNull(_peers.StoredFile(Uid(Dump(video), "0008,0018")));

			// A missing file is reported before any connection, with the prefix "DICOM file not
			// found: ".
			Assert.False(_engine.SendToPacs(dcm + ".missing", null, out message));
			Assert.StartsWith("DICOM file not found: ", message);
			string notDicom = Pdf("plain.pdf");
			Assert.False(_engine.SendToPacs(notDicom, null, out message));
			// A non-DICOM file reaches the send stage and is listed under Failed; the Sent list is
			// empty, hence the two spaces.
			Assert.Equal("RZDCX C-STORE partial/failed. Sent:  | Failed: " + notDicom, message);
			Assert.False(_engine.SendToPacs(dcm, Node(_peers.ClosedPort), out message));
			Assert.StartsWith("RZDCX C-STORE failed: ", message);
			// The worklist peer, addressed by its own AE, does not take the store, and this too is
			// reported as failed.
			Assert.False(_engine.SendToPacs(dcm, Node(_peers.WorklistPort, DicomPeersFixture.WorklistAe), out message));
			Assert.StartsWith("RZDCX C-STORE failed: ", message);

			// A peer that takes the connection and never answers: the association times out.
			var silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			try
			{
				Assert.False(_engine.SendToPacs(dcm, Node(((IPEndPoint)silent.LocalEndpoint).Port), out message));
				Assert.StartsWith("RZDCX C-STORE failed: ", message);
			}
			finally
			{
				silent.Stop();
			}
		}

		[Theory]
		[InlineData(AppDicomEngine.Rzdcx)]
		[InlineData(AppDicomEngine.FoDicom)]
		public async Task X7_Worklist_table_by_date_and_modality(AppDicomEngine engine)
		{
			// The template's column names are the keys the query fills, so they must match
			// exactly.
			var template = new DataTable();
			foreach (string c in new[] { "Patient Name", "Requested Procedure Description", "Requesting Physicians Name", "Referring Physicians Name",
				"Patient ID", "Accession Number", "Scheduled Procedure Step Description", "Modality", "Scheduled Station AE Title",
				"ProcedureStartDate", "Study Instance ID", "Patient BirthDate", "Patient Sex" })
				template.Columns.Add(c, typeof(string));
			var conn = new MwlConnectionConfig
			{
				CallingAe = "NORNEVAN_SCU", CalledAe = DicomPeersFixture.WorklistAe, Host = DicomPeersFixture.Host,
				Port = (ushort)_peers.WorklistPort, Culture = "en-US",
			};
			// An exact date of 2026-01-01 together with modality "US" selects one of the two
			// worklist items.
			var exact = new WorklistQueryCriteria { ExactDateEnabled = true, ExactDate = new DateTime(2026, 1, 1) };

			DataTable dt = await DicomFactory.QueryWorklistToDataTableAsync(engine, conn, template, exact, "US");
			// The template stays empty, so the query fills a separate table.
			Assert.Empty(template.Rows);
			DataRow row = Assert.Single(dt.Rows.Cast<DataRow>());
			Assert.Equal("HN000123", row["Patient ID"]);
			Assert.Equal("ACC0001", row["Accession Number"]);
			Assert.Equal("Colposcopy exam", row["Requested Procedure Description"]);
			Assert.Equal("Dr^Req", row["Requesting Physicians Name"]);
			Assert.Equal("Dr^Ref", row["Referring Physicians Name"]);
			Assert.Equal("US", row["Modality"]);
			Assert.Equal("NVSTATION", row["Scheduled Station AE Title"]);
			Assert.Equal("20260101", row["ProcedureStartDate"]);
			Assert.Equal("19850315", row["Patient BirthDate"]);
			Assert.Equal("F", row["Patient Sex"]);
			Assert.Matches(@"^2\.25\.\d+$", (string)row["Study Instance ID"]);
			// The Thai patient name and step description are compared only for FoDicom.
			if (engine == AppDicomEngine.FoDicom)
			{
				// Under Mono, code page 874 loses bytes 0x80-0x9F, so the RZDCX branch cannot carry this UTF-8 Thai name.
				Assert.Equal(ThaiName, row["Patient Name"]);
				Assert.Equal("ตรวจภายใน", row["Scheduled Procedure Step Description"]);
			}

			// A start date of 2026-01-02 with a null modality leaves only the other item.
			var from = new WorklistQueryCriteria { StartDateEnabled = true, StartDate = new DateTime(2026, 1, 2) };
			row = Assert.Single((await DicomFactory.QueryWorklistToDataTableAsync(engine, conn, template, from, null)).Rows.Cast<DataRow>());
			Assert.Equal("Somsri^Test", row["Patient Name"]);
			Assert.Equal("Follow up", row["Scheduled Procedure Step Description"]);
			// No criteria with an empty modality returns both items, while "CT" returns none, so
			// an empty modality applies no filter.
			Assert.Equal(2, (await DicomFactory.QueryWorklistToDataTableAsync(engine, conn, template, new WorklistQueryCriteria(), "")).Rows.Count);
			Assert.Empty((await DicomFactory.QueryWorklistToDataTableAsync(engine, conn, template, new WorklistQueryCriteria(), "CT")).Rows);

			if (engine == AppDicomEngine.Rzdcx)
			{
				// The default th-TH culture still sends Gregorian dates.
				conn.Culture = "th-TH";
				Assert.Single((await DicomFactory.QueryWorklistToDataTableAsync(engine, conn, template, exact, "US")).Rows);
			}

			// With an unknown AE, RZDCX surfaces a COMException and FoDicom a
			// DicomAssociationRejectedException; the exact type is checked.
			conn.CalledAe = "WRONGAE";
			var ex = await Record.ExceptionAsync(() => DicomFactory.QueryWorklistToDataTableAsync(engine, conn, template, exact, null));
			Assert.IsType(engine == AppDicomEngine.Rzdcx ? typeof(COMException) : typeof(Dicom.Network.DicomAssociationRejectedException), ex);
		}

		[Fact]
		public void X8_Local_copy_keeps_the_dataset_with_a_new_header()
		{
			string pdf = Path.Combine(_dir, "dcmtk.pdf"), dcm = Path.Combine(_dir, "dcmtk.dcm");
			File.WriteAllText(pdf, "%PDF-1.4\n%%EOF\n");
			// pdf2dcm writes a file whose header carries the dcmtk implementation marker that the
			// copy is expected to drop.
			DicomPeersFixture.Run("pdf2dcm", $"\"{pdf}\" \"{dcm}\"");

			// The copy keeps the source file name inside the target folder, which does not exist
			// before the call.
			string copy = _engine.SaveLocalDcm(dcm, Path.Combine(_dir, "local"));
			Assert.Equal(Path.Combine(_dir, "local", "dcmtk.dcm"), copy);
			string source = Dump(dcm), copied = Dump(copy);
			// The SOP Instance UID is the same but the dcmtk marker is gone, so the meta header is
			// rewritten while the dataset is kept.
			Assert.Equal(Uid(source, "0008,0018"), Uid(copied, "0008,0018"));
			Assert.Contains("OFFIS_DCMTK", source);
			Assert.DoesNotContain("OFFIS_DCMTK", copied);
			string back = Path.Combine(_dir, "copy.pdf");
			DicomPeersFixture.Run("dcm2pdf", $"\"{copy}\" \"{back}\"");
			Assert.Equal(File.ReadAllBytes(pdf), File.ReadAllBytes(back));

			Assert.Throws<FileNotFoundException>(() => _engine.SaveLocalDcm(dcm + ".missing", _dir));
			// A blank target folder throws ArgumentException.
			Assert.Throws<ArgumentException>(() => _engine.SaveLocalDcm(dcm, " "));
		}

		[Fact]
		public async Task X9_Tag_summary_reads_meta_and_tis620_thai()
		{
			string dcm = _engine.CreateDcmFromPdf(Pdf(), 4, Context());
			// Summary lines read "(gggg,eeee) Keyword : value" with uppercase hex.
			// 1.2.840.10008.5.1.4.1.1.104.1 is the Encapsulated PDF Storage class.
			string summary = await DicomFactory.ReadDicomTagsSummaryAsync(AppDicomEngine.Rzdcx, dcm);
			Assert.StartsWith("[Engine: RZDCX]", summary);
			Assert.Contains("(0002,0013) ImplementationVersionName : NV_STANDIN_1", summary);
			Assert.Contains("(0008,0005) SpecificCharacterSet : ISO_IR 166", summary);
			Assert.Contains("(0010,0010) PatientName : " + ThaiName, summary);
			Assert.Contains("(0008,0016) SOPClassUID : 1.2.840.10008.5.1.4.1.1.104.1", summary);
			Assert.Contains("(0020,0011) SeriesNumber : 1", summary);
			// An absent series UID is still listed, with an empty value followed by the newline.
			Assert.Contains("(0020,000E) SeriesInstanceUID : " + Environment.NewLine, summary);

			// Here the summary is read through the engine instance instead of the factory.
			summary = await _engine.ReadDicomTagsSummaryAsync(_engine.CreateDcmFromMp4(Mp4(), null, 1, null));
			Assert.Contains("(0028,0010) Rows : 1080", summary);
			Assert.Contains("(0028,0008) NumberOfFrames : 1", summary);
			await Assert.ThrowsAsync<FileNotFoundException>(() => _engine.ReadDicomTagsSummaryAsync(dcm + ".missing"));
		}

		[Fact]
		public async Task X10_Engine_is_picked_by_the_DicomEngine_setting()
		{
			// "FODICOM" is parsed ignoring case and equals default(AppDicomEngine), so FoDicom is
			// the zero value.
			var setting = (AppDicomEngine)Enum.Parse(typeof(AppDicomEngine), "FODICOM", true);
			Assert.Equal(default(AppDicomEngine), setting);
			Assert.IsType<FoDicomEngine>(DicomFactory.CreateEngine(setting));
			// The undefined value 7 and a null DicomEngineType both fall back to FoDicomEngine.
			Assert.IsType<FoDicomEngine>(DicomFactory.CreateEngine((AppDicomEngine)7));
			Assert.IsType<FoDicomEngine>(DicomFactory.CreateEngine((DicomEngineType?)null));

			IDicomEngine rzdcx = DicomFactory.CreateEngine((AppDicomEngine)Enum.Parse(typeof(AppDicomEngine), "RZDCX", true), Node(_peers.PacsPort));
			Assert.IsType<RzdcxEngine>(rzdcx);
			Assert.True(rzdcx.TestEcho(null, out string message), message);   // the default node reaches the engine

			string dcm = _engine.CreateDcmFromPdf(Pdf(), 1, Context());
			// Both engines read the same file, and the summary header names the engine that read
			// it.
			Assert.StartsWith("[Engine: FoDicom]", await DicomFactory.ReadDicomTagsSummaryAsync(setting, dcm));
			Assert.StartsWith("[Engine: RZDCX]", await DicomFactory.ReadDicomTagsSummaryAsync(AppDicomEngine.Rzdcx, dcm));
		}
	}
}
