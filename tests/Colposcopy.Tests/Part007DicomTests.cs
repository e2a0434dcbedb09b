/*
 * Exercises the DICOM engine, the worklist client and the store clients against dcmtk peers
 * provided by DicomPeersFixture, checking the results by searching dcmdump's text output. Helpers
 * build node configs, a fixed patient context whose character set varies per test, and input PDF,
 * MP4 and bitmap files in a per-instance temp folder that Dispose removes. Uid pulls a UID out of
 * a dump, so a file the PACS peer stored can be found by its SOP Instance UID. Tests in the
 * "dicom" collection run one at a time against the same peers.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NorneVan.Dicom;
using Xunit;

namespace Colposcopy.Tests
{
	// 007 NorneVan.Dicom: JOBS.md X1-X9 through FoDicomEngine, FoDicomWorklistScu and the Store*Scu classes,
	// against the dcmtk peers of DicomPeersFixture; files are read back with dcmtk (dcmdump, dcm2pdf).
	[Collection("dicom")]
	public class Part007DicomTests : IDisposable
	{
		/// <summary>
		/// The name contains a caret component separator and non-ASCII text. It checks that names
		/// survive both ISO_IR 192 and the ISO_IR 166 used when no character set is given.
		/// </summary>
		const string ThaiName = "สมหญิง^ใจดี";
		readonly DicomPeersFixture _peers;
		readonly FoDicomEngine _engine = new FoDicomEngine();
		/// <summary>
		/// Each test instance gets its own GUID-named folder, so parallel runs of other classes
		/// can't collide.
		/// </summary>
		readonly string _dir = Path.Combine(Path.GetTempPath(), "nv007" + Guid.NewGuid().ToString("N"));

		public Part007DicomTests(DicomPeersFixture peers)
		{
			_peers = peers;
			Directory.CreateDirectory(_dir);
		}

		public void Dispose()
		{
			// A failed cleanup is swallowed so it can't fail a test that already passed.
			try { Directory.Delete(_dir, true); } catch (IOException) { }
		}

		/// <summary>
		/// The port selects the peer. The called AE defaults to the PACS title, and X2 overrides it
		/// to force a rejection.
		/// </summary>
		DicomNodeConfig Node(int port, string calledAe = DicomPeersFixture.PacsAe) =>
			new DicomNodeConfig { CallingAeTitle = "NORNEVAN_SCU", CalledAeTitle = calledAe, Host = DicomPeersFixture.Host, Port = port };

		/// <summary>
		/// Values are chosen to test conversion: the 20-character accession number is cut to 16,
		/// and "35 years 6 months" becomes the age string 035Y. A null charSet falls back to ISO_IR
		/// 166, as X4 and X9 show.
		/// </summary>
		static DicomPatientContext Context(string charSet) => new DicomPatientContext
		{
			AccessionNumber = "ACC-1234567890123456", PatientName = ThaiName, PatientId = "HN000123", PatientAge = "35 years 6 months",
			PatientBirthDate = new DateTime(1985, 3, 15), Modality = "OT", ReferringPhysicianName = "Dr^Ref", InstitutionName = "คลินิก",
			StudyInstanceUid = "2.25.1", SeriesInstanceUid = "2.25.2", StudyDate = new DateTime(2026, 1, 1, 9, 30, 0),
			SeriesDateTime = new DateTime(2026, 1, 1, 9, 45, 0), SpecificCharacterSet = charSet,
		};

		/// <summary>
		/// Returns dcmdump's text listing of the file, which the asserts search line by line.
		/// </summary>
		static string Dump(string path) => DicomPeersFixture.Run("dcmdump", $"\"{path}\"");

		/// <summary>
		/// Matches a line such as "(0008,0018) UI [2.25.7]" and captures the digits and dots. A
		/// missing tag yields an empty string, not null.
		/// </summary>
		static string Uid(string dump, string tag) => Regex.Match(dump, @"\(" + tag + @"\) UI \[([0-9.]+)\]").Groups[1].Value;

		string Pdf(string charSet, string name = "report.pdf")
		{
			string pdf = Path.Combine(_dir, name);
			File.WriteAllText(pdf, "%PDF-1.4\n1 0 obj<<>>endobj\ntrailer<<>>\n%%EOF\n"); // 45 bytes: odd, so padded
			// No output path is given, so the engine picks where the DICOM file goes and returns
			// that path.
			return _engine.CreateDcmFromPdf(pdf, 3, Context(charSet));
		}

		string Mp4(int size)
		{
			string mp4 = Path.Combine(_dir, "clip" + size + ".mp4");
			// The cast keeps the low byte: i = 40 gives 280, stored as 24. The varying pattern
			// makes a byte-for-byte fragment comparison meaningful.
			File.WriteAllBytes(mp4, Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray());
			return mp4;
		}

		string Bmp(string name, Color color, int width = 4)
		{
			string path = Path.Combine(_dir, name);
			// Height is fixed at 3 while width varies, so X4 can feed frames of unequal size.
			using (var bmp = new Bitmap(width, 3, PixelFormat.Format24bppRgb))
			{
				for (int x = 0; x < width; x++)
					for (int y = 0; y < 3; y++) bmp.SetPixel(x, y, color);
				bmp.Save(path, ImageFormat.Bmp);
			}
			return path;
		}

		[Fact]
		public void X1_CreateUid_gives_fresh_2_25_uids()
		{
			// Each UID kind gets its own value from a separate CreateUid call.
			var uids = new[] { DicomUidKind.Study, DicomUidKind.Series, DicomUidKind.Instance }.Select(_engine.CreateUid).ToList();
			// This is the 2.25 root followed by a decimal with no leading zero, within the
			// 64-character limit of the UI value representation.
			Assert.All(uids, u => Assert.Matches(@"^2\.25\.[1-9][0-9]*$", u));
			Assert.All(uids, u => Assert.True(u.Length <= 64));
			Assert.Equal(3, uids.Distinct().Count());
		}

		[Fact]
		public void X2_Echo_succeeds_and_reports_refused_and_rejected_associations()
		{
			// The message doubles as the failure text, so a broken echo shows its reason.
			Assert.True(_engine.TestEcho(Node(_peers.PacsPort), out string message), message);
			Assert.Equal("C-ECHO status: Success", message);

			// Nothing listens on ClosedPort, so the TCP connect is refused.
			Assert.False(_engine.TestEcho(Node(_peers.ClosedPort), out message));
			Assert.StartsWith("C-ECHO failed: ", message);
			Assert.Contains("refused", message);

			// The worklist peer doesn't recognise WRONGAE and rejects the association.
			Assert.False(_engine.TestEcho(Node(_peers.WorklistPort, "WRONGAE"), out message));
			Assert.Contains("Called AE Title Not Recognized", message);

			// A null node returns false without throwing; its message is not checked.
			Assert.False(_engine.TestEcho(null, out message));
		}

		[Fact]
		public void X3_Pdf_becomes_encapsulated_pdf_with_utf8_thai_and_copy()
		{
			string pdf = Path.Combine(_dir, "report.pdf");
			string output = Path.Combine(_dir, "out", "copy.dcm");
			File.WriteAllText(pdf, "%PDF-1.4\n1 0 obj<<>>endobj\ntrailer<<>>\n%%EOF\n");

			// The explicit output path is returned, and a copy is also written beside the source
			// as pdf + ".dcm".
			Assert.Equal(output, _engine.CreateDcmFromPdf(pdf, 3, Context("ISO_IR 192"), output));
			Assert.True(File.Exists(pdf + ".dcm"));
			string dump = Dump(output);
			Assert.Contains("=EncapsulatedPDFStorage", dump);
			Assert.Contains("Little Endian Explicit", dump);
			Assert.Contains("(0008,0005) CS [ISO_IR 192]", dump);
			Assert.Contains("(0010,0010) PN [" + ThaiName + "]", dump);
			Assert.Contains("(0008,0050) SH [ACC-123456789012]", dump);   // cut to 16
			// Only the years are kept, zero-padded to three digits with the Y unit.
			Assert.Contains("(0010,1010) AS [035Y]", dump);
			Assert.Contains("(0010,0030) DA [19850315]", dump);
			Assert.Contains("(0008,0080) LO [คลินิก]", dump);

			string back = Path.Combine(_dir, "back.pdf");
			// dcm2pdf extracts the encapsulated document, which must match the source byte for
			// byte.
			DicomPeersFixture.Run("dcm2pdf", $"\"{output}\" \"{back}\"");
			Assert.Equal(File.ReadAllBytes(pdf), File.ReadAllBytes(back));

			// A missing source throws before the null context is used.
			Assert.Throws<FileNotFoundException>(() => _engine.CreateDcmFromPdf(pdf + ".missing", 1, null));
		}

		[Fact]
		public void X4_Bmp_gives_secondary_capture_or_multi_frame_true_colour()
		{
			string red = Bmp("red.bmp", Color.FromArgb(200, 10, 20)), blue = Bmp("blue.bmp", Color.FromArgb(1, 2, 250));

			// One frame gives plain secondary capture without Number of Frames. The missing "img"
			// folder is created, and the null character set becomes ISO_IR 166.
			string single = _engine.CreateDcmFromBmp(Path.Combine(_dir, "img", "single.dcm"), 1, new[] { red }, Context(null));
			string dump = Dump(single);
			Assert.Contains("=SecondaryCaptureImageStorage", dump);
			Assert.DoesNotContain("(0028,0008)", dump);
			Assert.Contains("(0008,0005) CS [ISO_IR 166]", dump);

			// The empty entry is skipped, so three paths give two frames.
			string multi = _engine.CreateDcmFromBmp(Path.Combine(_dir, "multi.dcm"), 2, new[] { red, "", blue }, Context(null));
			dump = Dump(multi);
			Assert.Contains("=MultiframeTrueColorSecondaryCaptureImageStorage", dump);
			Assert.Contains("(0028,0008) IS [2]", dump);
			Assert.Contains("(0028,0010) US 3", dump);
			Assert.Contains("(0028,0011) US 4", dump);
			Assert.Contains("(0028,0004) CS [RGB]", dump);
			byte[] pixels = Dicom.DicomFile.Open(multi).Dataset.GetDicomItem<Dicom.DicomElement>(Dicom.DicomTag.PixelData).Buffer.Data;
			// 2 frames × 4 columns × 3 rows × 3 samples = 72 bytes. The second frame starts at 4 ×
			// 3 × 3 = 36, and pixels are in RGB order (200,10,20), not the BGR order of the bitmap
			// file.
			Assert.Equal(2 * 4 * 3 * 3, pixels.Length);
			Assert.Equal(new byte[] { 200, 10, 20 }, pixels.Take(3).ToArray());
			Assert.Equal(new byte[] { 1, 2, 250 }, pixels.Skip(36).Take(3).ToArray());

			string wide = Bmp("wide.bmp", Color.Red, 5);
			// A 5-wide frame next to a 4-wide one is refused. A whitespace-only path, the sole
			// entry, leaves no frame and is an argument error.
			Assert.Throws<InvalidOperationException>(() => _engine.CreateDcmFromBmp(Path.Combine(_dir, "bad.dcm"), 1, new[] { red, wide }, null));
			Assert.Throws<ArgumentException>(() => _engine.CreateDcmFromBmp(Path.Combine(_dir, "none.dcm"), 1, new[] { " " }, null));
		}

		[Fact]
		public void X5_Mp4_becomes_mpeg4_video_object_1920_by_1080()
		{
			// 2001 bytes is odd, so the video fragment is padded with one zero byte, checked
			// below.
			string mp4 = Mp4(2001);
			string dcm = _engine.CreateDcmFromMp4(mp4, null, 1, Context("ISO_IR 192"));
			Assert.Equal(mp4 + ".dcm", dcm);
			string dump = Dump(dcm);
			Assert.Contains("MPEG-4 AVC/H.264 High Profile / Level 4.1", dump);
			Assert.Contains("(0028,0010) US 1080", dump);
			Assert.Contains("(0028,0011) US 1920", dump);
			// Frame time in milliseconds, about 30 frames per second.
			Assert.Contains("(0018,1063) DS [33.33]", dump);
			Assert.Contains("(7fe0,0010) OB (PixelSequence #=2)", dump);

			// +W writes each pixel item to a raw file in _dir; the ".1.raw" file holds the video
			// fragment.
			DicomPeersFixture.Run("dcmdump", $"+W \"{_dir}\" \"{dcm}\"");
			byte[] fragment = File.ReadAllBytes(dcm + ".1.raw");
			Assert.Equal(File.ReadAllBytes(mp4).Concat(new byte[] { 0 }), fragment);
		}

		[Fact]
		public void X6_Store_lands_in_pacs_and_reports_missing_file_refused_rejected_and_timeout()
		{
			string dcm = Pdf("ISO_IR 192");
			Assert.True(_engine.SendToPacs(dcm, Node(_peers.PacsPort), out string message), message);
			Assert.Equal("C-STORE succeeded.", message);
			// StoredFile looks the instance up in the PACS peer's storage by SOP Instance UID;
			// null would mean it never arrived.
			string stored = _peers.StoredFile(Uid(Dump(dcm), "0008,0018"));
			Assert.NotNull(stored);
			Assert.Contains("(0010,0010) PN [" + ThaiName + "]", Dump(stored));

			Assert.False(_engine.SendToPacs(dcm + ".missing", Node(_peers.PacsPort), out message));
			Assert.StartsWith("DICOM file not found", message);
			Assert.False(_engine.SendToPacs(dcm, Node(_peers.ClosedPort), out message));
			Assert.StartsWith("C-STORE failed: ", message);
			Assert.Contains("refused", message);

			// The worklist server takes no storage, so it rejects the association.
			Assert.False(_engine.SendToPacs(dcm, Node(_peers.WorklistPort, DicomPeersFixture.WorklistAe), out message));
			Assert.StartsWith("C-STORE failed: ", message);
			Assert.Contains("Rejected", message);

			// A listener that never answers: the association request times out after the code's 5 s.
			var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			silent.Start();
			try
			{
				Assert.False(_engine.SendToPacs(dcm, Node(((System.Net.IPEndPoint)silent.LocalEndpoint).Port), out message));
				Assert.StartsWith("C-STORE failed: ", message);
				Assert.Contains("timeout", message);
			}
			finally
			{
				// Stopping in finally frees the port even when an assert fails.
				silent.Stop();
			}
		}

		[Fact]
		public void X6_Store_video_refuses_small_files_and_sends_mpeg4()
		{
			// The 2000-byte video is refused with a warning and false, while the 20000-byte one
			// below is sent.
			string small = _engine.CreateDcmFromMp4(Mp4(2000), null, 1, null);
			Assert.False(_engine.SendToPacs(small, Node(_peers.PacsPort), out string message));
			Assert.StartsWith("C-STORE warning: ", message);

			string video = _engine.CreateDcmFromMp4(Mp4(20000), null, 1, null);
			Assert.True(_engine.SendToPacs(video, Node(_peers.PacsPort), out message), message);
			Assert.StartsWith("C-STORE sent (MPEG-4 AVC/H.264)", message);
			Assert.Contains("MPEG-4 AVC/H.264 High Profile / Level 4.1", Dump(_peers.StoredFile(Uid(Dump(video), "0008,0018"))));
		}

		[Fact]
		public async Task Video_resend_reports_success_and_rejected_association()
		{
			string video = _engine.CreateDcmFromMp4(Mp4(20000), null, 1, null);
			var ok = await new StoreVideoScu("NORNEVAN_SCU", DicomPeersFixture.PacsAe, DicomPeersFixture.Host, _peers.PacsPort).SendMp4DcmAsync(video);
			Assert.True(ok.IsSuccess, ok.Message);
			// "0" is the DICOM Success status.
			Assert.Equal("0", ok.StatusCode);

			// The worklist server takes no storage: the association is rejected.
			var rejected = await new StoreVideoScu("NORNEVAN_SCU", DicomPeersFixture.WorklistAe, DicomPeersFixture.Host, _peers.WorklistPort).SendMp4DcmAsync(video);
			Assert.False(rejected.IsSuccess);
			// An association rejection also sets IsTransferSyntaxRejected.
			Assert.True(rejected.IsTransferSyntaxRejected);
			Assert.StartsWith("DicomServer ปฏิเสธการเชื่อมต่อ/Transfer Syntax", rejected.Message);
		}

		[Fact]
		public async Task Jpeg_send_saves_and_stores_secondary_capture()
		{
			string jpeg = Path.Combine(_dir, "photo.jpg"), saved = Path.Combine(_dir, "photo.dcm");
			// A 6×4 bitmap becomes 6 columns (0028,0011) and 4 rows (0028,0010).
			using (var bmp = new Bitmap(6, 4)) bmp.Save(jpeg, ImageFormat.Jpeg);
			await new StoreImageScu("NORNEVAN_SCU", DicomPeersFixture.Host, _peers.PacsPort).SendJpegAsync(jpeg, "HN000123", "Test^Patient", saved);
			string dump = Dump(saved);
			Assert.Contains("(0028,0010) US 4", dump);
			Assert.Contains("(0028,0011) US 6", dump);
			Assert.NotNull(_peers.StoredFile(Uid(dump, "0008,0018")));
		}

		[Fact]
		public void X10_Engine_factory_gives_fo_dicom_only()
		{
			// The parameterless factory call gives the fo-dicom engine; asking for Rzdcx throws
			// instead of falling back.
			Assert.IsType<FoDicomEngine>(DicomEngineFactory.CreateEngine());
			Assert.Equal(DicomEngineType.FoDicom, DicomEngineFactory.CreateEngine(DicomEngineType.FoDicom).EngineType);
			Assert.Throws<NotSupportedException>(() => DicomEngineFactory.CreateEngine(DicomEngineType.Rzdcx));
		}

		[Fact]
		public async Task X7_Worklist_query_by_date_and_modality_decodes_thai()
		{
			var scu = new FoDicomWorklistScu(DicomPeersFixture.Host, _peers.WorklistPort, "NORNEVAN_SCU", DicomPeersFixture.WorklistAe);
			// Modality US on the exact date 2026-01-01 matches one peer entry, whose Thai fields
			// decode intact.
			var items = await scu.QueryAsync(new WorklistQueryCriteria { Modality = "US", ExactDateEnabled = true, ExactDate = new DateTime(2026, 1, 1) });
			var item = Assert.Single(items);
			Assert.Equal(ThaiName, item.PatientName);
			Assert.Equal("ตรวจภายใน", item.ScheduledStepDescription);
			Assert.Equal("HN000123", item.PatientId);
			Assert.Equal("ACC0001", item.AccessionNumber);
			Assert.Equal("US", item.Modality);
			Assert.Equal("NVSTATION", item.ScheduledStationAeTitle);
			Assert.Equal("20260101", item.ProcedurStartDate);
			Assert.Equal("Dr^Req", item.PerformingPhysician);
			Assert.Equal("19850315", item.PatientBirthDate);

			// A start date selects entries on or after it, leaving HN000456. Empty criteria return
			// both entries, and modality CT returns none.
			items = await scu.QueryAsync(new WorklistQueryCriteria { StartDateEnabled = true, StartDate = new DateTime(2026, 1, 2) });
			Assert.Equal("HN000456", Assert.Single(items).PatientId);
			Assert.Equal(2, (await scu.QueryAsync(new WorklistQueryCriteria())).Count);
			Assert.Empty(await scu.QueryAsync(new WorklistQueryCriteria { Modality = "CT" }));

			var wrongAe = new FoDicomWorklistScu(DicomPeersFixture.Host, _peers.WorklistPort, "NORNEVAN_SCU", "WRONGAE");
			// A wrong called AE surfaces as an exception, not as an empty result.
			await Assert.ThrowsAsync<Dicom.Network.DicomAssociationRejectedException>(() => wrongAe.QueryAsync(new WorklistQueryCriteria()));
		}

		[Fact]
		public void X8_Local_copy_keeps_the_dataset_with_a_new_header()
		{
			string pdf = Path.Combine(_dir, "dcmtk.pdf"), dcm = Path.Combine(_dir, "dcmtk.dcm");
			File.WriteAllText(pdf, "%PDF-1.4\n%%EOF\n");
			// pdf2dcm gives a file whose meta header names the dcmtk implementation, which the
			// copy must replace.
			DicomPeersFixture.Run("pdf2dcm", $"\"{pdf}\" \"{dcm}\"");

			// The copy keeps the source file name inside the target folder.
			string copy = _engine.SaveLocalDcm(dcm, Path.Combine(_dir, "local"));
			Assert.Equal(Path.Combine(_dir, "local", "dcmtk.dcm"), copy);
			string source = Dump(dcm), copied = Dump(copy);
			// The elements and values, whatever length form (defined or undefined) each sequence is written in.
			Func<string, string[]> dataset = d => d.Substring(d.IndexOf("# Dicom-Data-Set", StringComparison.Ordinal)).Split('\n')
				.Where(l => l.StartsWith("(") && !l.StartsWith("(fffe")).Select(l => Regex.Replace(l.Split('#')[0], "(explicit|undefined) length| +", " ")).ToArray();
			// Only dataset lines after "# Dicom-Data-Set" are compared. Item and delimiter (fffe)
			// lines are dropped, trailing "#" remarks are cut, and length-form words and runs of
			// spaces are collapsed.
			Assert.Equal(dataset(source), dataset(copied));
			Assert.Contains("OFFIS_DCMTK", source);
			Assert.DoesNotContain("OFFIS_DCMTK", copied);
			// The header is rewritten, but the Media Storage SOP Instance UID stays the same.
			Assert.Equal(Uid(source, "0002,0003"), Uid(copied, "0002,0003"));

			Assert.Throws<FileNotFoundException>(() => _engine.SaveLocalDcm(dcm + ".missing", _dir));
			// A whitespace-only folder is an argument error.
			Assert.Throws<ArgumentException>(() => _engine.SaveLocalDcm(dcm, " "));
		}

		[Fact]
		public async Task X9_Tag_summary_decodes_thai_by_character_set()
		{
			// No character set was given, so the summary shows ISO_IR 166 and decodes the Thai
			// values with it. 1.2.840.10008.5.1.4.1.1.104.1 is the Encapsulated PDF Storage class.
			string summary = await _engine.ReadDicomTagsSummaryAsync(Pdf(null, "tis.pdf"));
			Assert.StartsWith("[Engine: FoDicom]", summary);
			Assert.Contains("(0008,0005) SpecificCharacterSet : ISO_IR 166", summary);
			Assert.Contains("(0010,0010) PatientName : " + ThaiName, summary);
			Assert.Contains("(0008,0080) InstitutionName : คลินิก", summary);
			Assert.Contains("(0008,0016) SOPClassUID : 1.2.840.10008.5.1.4.1.1.104.1", summary);
			Assert.Contains("(0020,0011) SeriesNumber : 1", summary);

			// Only the summary is read here, so the small 2000-byte video is enough; the 1920×1080
			// RGB attributes appear in it.
			summary = await _engine.ReadDicomTagsSummaryAsync(_engine.CreateDcmFromMp4(Mp4(2000), null, 1, null));
			Assert.Contains("(0028,0010) Rows : 1080", summary);
			Assert.Contains("(0028,0002) SamplesPerPixel : 3", summary);

			string pdf = Path.Combine(_dir, "dcmtk.pdf"), dcm = Path.Combine(_dir, "dcmtk.dcm");
			File.WriteAllText(pdf, "%PDF-1.4\n%%EOF\n");
			DicomPeersFixture.Run("pdf2dcm", $"\"{pdf}\" \"{dcm}\"");
			summary = await _engine.ReadDicomTagsSummaryAsync(dcm);
			// The summary includes file meta (0002) elements as well as the dataset.
			Assert.Contains("(0002,0013) ImplementationVersionName : OFFIS_DCMTK", summary);
			Assert.Contains("(0008,0016) SOPClassUID : 1.2.840.10008.5.1.4.1.1.104.1", summary);
		}
	}
}
