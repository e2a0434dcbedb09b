// Stand-in for fo-dicom: tags, value representations, UIDs and transfer syntaxes, with a small dictionary of the tags the callers use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Dicom
{
	public enum DicomUidType { Unknown, TransferSyntax, SOPClass, SOPInstance }

	/// <summary>
	/// This stub has only two of fo-dicom's read options; ReadLargeOnDemand and SkipLargeTags are
	/// absent.
	/// </summary>
	public enum FileReadOption { Default, ReadAll }

	public sealed class DicomVR
	{
		// Explicit VR: these VRs carry two reserved bytes and a 4-byte length.
		static readonly string[] LongForm = { "OB", "OD", "OF", "OL", "OV", "OW", "SQ", "SV", "UC", "UN", "UR", "UT", "UV" };
		// Text affected by SpecificCharacterSet.
		static readonly string[] Text = { "LO", "LT", "PN", "SH", "ST", "UC", "UT" };
		static readonly Dictionary<string, DicomVR> All = new Dictionary<string, DicomVR>();

		public static readonly DicomVR AE = Make("AE"), AS = Make("AS"), AT = Make("AT"), CS = Make("CS"), DA = Make("DA"),
			DS = Make("DS"), DT = Make("DT"), FD = Make("FD"), FL = Make("FL"), IS = Make("IS"), LO = Make("LO"), LT = Make("LT"),
			OB = Make("OB"), OD = Make("OD"), OF = Make("OF"), OL = Make("OL"), OV = Make("OV"), OW = Make("OW"), PN = Make("PN"),
			SH = Make("SH"), SL = Make("SL"), SQ = Make("SQ"), SS = Make("SS"), ST = Make("ST"), SV = Make("SV"), TM = Make("TM"),
			UC = Make("UC"), UI = Make("UI"), UL = Make("UL"), UN = Make("UN"), UR = Make("UR"), US = Make("US"), UT = Make("UT"), UV = Make("UV");

		DicomVR(string code) { Code = code; }

		public string Code { get; }
		internal bool IsLongForm => LongForm.Contains(Code);
		internal bool IsText => Text.Contains(Code);
		internal bool IsBinary => Code[0] == 'O' || Code == "UN" || Code == "AT" || NumberSize > 0;
		internal bool IsSingleValued => Code == "LT" || Code == "ST" || Code == "UT" || Code == "UR";
		internal byte PaddingByte => Code == "UI" || IsBinary ? (byte)0 : (byte)' ';
		internal int NumberSize => Code == "US" || Code == "SS" ? 2 : Code == "UL" || Code == "SL" || Code == "FL" ? 4 : Code == "FD" || Code == "SV" || Code == "UV" ? 8 : 0;

		static DicomVR Make(string code) { var vr = new DicomVR(code); All[code] = vr; return vr; }

		internal static DicomVR Parse(string code) => All.TryGetValue(code, out var vr) ? vr : UN;

		public override string ToString() => Code;
	}

	public sealed class DicomDictionaryEntry
	{
		// group+element, VR, keyword: the tags the callers name, the file meta group and the worklist keys dcmtk returns.
		static readonly string[] Table =
		{
			"00020000 UL FileMetaInformationGroupLength", "00020001 OB FileMetaInformationVersion", "00020002 UI MediaStorageSOPClassUID",
			"00020003 UI MediaStorageSOPInstanceUID", "00020010 UI TransferSyntaxUID", "00020012 UI ImplementationClassUID",
			"00020013 SH ImplementationVersionName", "00080005 CS SpecificCharacterSet", "00080012 DA InstanceCreationDate",
			"00080013 TM InstanceCreationTime", "00080016 UI SOPClassUID", "00080018 UI SOPInstanceUID", "00080020 DA StudyDate",
			"00080021 DA SeriesDate", "00080030 TM StudyTime", "00080031 TM SeriesTime", "00080050 SH AccessionNumber", "00080060 CS Modality",
			"00080064 CS ConversionType", "00080070 LO Manufacturer", "00080080 LO InstitutionName", "00080090 PN ReferringPhysicianName",
			"00081010 SH StationName", "00081030 LO StudyDescription", "00081090 LO ManufacturerModelName", "00100010 PN PatientName",
			"00100020 LO PatientID", "00100030 DA PatientBirthDate", "00100040 CS PatientSex", "00101010 AS PatientAge", "00180040 IS CineRate",
			"00181063 DS FrameTime", "0020000D UI StudyInstanceUID", "0020000E UI SeriesInstanceUID", "00200010 SH StudyID",
			"00200011 IS SeriesNumber", "00200013 IS InstanceNumber", "00200020 CS PatientOrientation", "00280002 US SamplesPerPixel",
			"00280004 CS PhotometricInterpretation", "00280006 US PlanarConfiguration", "00280008 IS NumberOfFrames", "00280010 US Rows",
			"00280011 US Columns", "00280100 US BitsAllocated", "00280101 US BitsStored", "00280102 US HighBit", "00280103 US PixelRepresentation",
			"00280301 CS BurnedInAnnotation", "00282110 CS LossyImageCompression", "00282114 CS LossyImageCompressionMethod",
			"00321032 PN RequestingPhysician", "00321060 LO RequestedProcedureDescription", "00400001 AE ScheduledStationAETitle",
			"00400002 DA ScheduledProcedureStepStartDate", "00400003 TM ScheduledProcedureStepStartTime", "00400006 PN ScheduledPerformingPhysicianName",
			"00400007 LO ScheduledProcedureStepDescription", "00400009 SH ScheduledProcedureStepID", "00400100 SQ ScheduledProcedureStepSequence",
			"00401001 SH RequestedProcedureID", "00420010 ST DocumentTitle", "00420011 OB EncapsulatedDocument", "00420012 LO MIMETypeOfEncapsulatedDocument",
			"7FE00010 OB PixelData",
		};
		static readonly Dictionary<uint, DicomDictionaryEntry> Entries = Table.Select(l => l.Split(' '))
			.ToDictionary(p => Convert.ToUInt32(p[0], 16), p => new DicomDictionaryEntry(p[2], DicomVR.Parse(p[1])));

		/// <summary>
		/// Each entry holds exactly one VR, and MakeElement always takes the first. fo-dicom lists
		/// several VRs for some tags, such as OB and OW for PixelData.
		/// </summary>
		DicomDictionaryEntry(string keyword, DicomVR vr) { Keyword = keyword; ValueRepresentations = new[] { vr }; }

		public string Keyword { get; }
		public DicomVR[] ValueRepresentations { get; }

		/// <summary>
		/// A tag outside the table gets the keyword Unknown and VR UN, whereas fo-dicom's
		/// dictionary knows every standard tag.
		/// </summary>
		internal static DicomDictionaryEntry Lookup(DicomTag tag) =>
			Entries.TryGetValue(tag.Key, out var e) ? e : new DicomDictionaryEntry("Unknown", DicomVR.UN);
	}

	public sealed class DicomTag
	{
		public static readonly DicomTag FileMetaInformationVersion = new DicomTag(0x0002, 0x0001), MediaStorageSOPClassUID = new DicomTag(0x0002, 0x0002),
			MediaStorageSOPInstanceUID = new DicomTag(0x0002, 0x0003), TransferSyntaxUID = new DicomTag(0x0002, 0x0010),
			ImplementationClassUID = new DicomTag(0x0002, 0x0012), ImplementationVersionName = new DicomTag(0x0002, 0x0013),
			SpecificCharacterSet = new DicomTag(0x0008, 0x0005), InstanceCreationDate = new DicomTag(0x0008, 0x0012),
			InstanceCreationTime = new DicomTag(0x0008, 0x0013), SOPClassUID = new DicomTag(0x0008, 0x0016), SOPInstanceUID = new DicomTag(0x0008, 0x0018),
			StudyDate = new DicomTag(0x0008, 0x0020), SeriesDate = new DicomTag(0x0008, 0x0021), StudyTime = new DicomTag(0x0008, 0x0030),
			SeriesTime = new DicomTag(0x0008, 0x0031), AccessionNumber = new DicomTag(0x0008, 0x0050), Modality = new DicomTag(0x0008, 0x0060),
			ConversionType = new DicomTag(0x0008, 0x0064), Manufacturer = new DicomTag(0x0008, 0x0070), InstitutionName = new DicomTag(0x0008, 0x0080),
			ReferringPhysicianName = new DicomTag(0x0008, 0x0090), StationName = new DicomTag(0x0008, 0x1010), StudyDescription = new DicomTag(0x0008, 0x1030),
			ManufacturerModelName = new DicomTag(0x0008, 0x1090), PatientName = new DicomTag(0x0010, 0x0010), PatientID = new DicomTag(0x0010, 0x0020),
			PatientBirthDate = new DicomTag(0x0010, 0x0030), PatientSex = new DicomTag(0x0010, 0x0040), PatientAge = new DicomTag(0x0010, 0x1010),
			CineRate = new DicomTag(0x0018, 0x0040), FrameTime = new DicomTag(0x0018, 0x1063), StudyInstanceUID = new DicomTag(0x0020, 0x000D),
			SeriesInstanceUID = new DicomTag(0x0020, 0x000E), StudyID = new DicomTag(0x0020, 0x0010), SeriesNumber = new DicomTag(0x0020, 0x0011),
			InstanceNumber = new DicomTag(0x0020, 0x0013), PatientOrientation = new DicomTag(0x0020, 0x0020), SamplesPerPixel = new DicomTag(0x0028, 0x0002),
			PhotometricInterpretation = new DicomTag(0x0028, 0x0004), PlanarConfiguration = new DicomTag(0x0028, 0x0006),
			NumberOfFrames = new DicomTag(0x0028, 0x0008), Rows = new DicomTag(0x0028, 0x0010), Columns = new DicomTag(0x0028, 0x0011),
			BitsAllocated = new DicomTag(0x0028, 0x0100), BitsStored = new DicomTag(0x0028, 0x0101), HighBit = new DicomTag(0x0028, 0x0102),
			PixelRepresentation = new DicomTag(0x0028, 0x0103), BurnedInAnnotation = new DicomTag(0x0028, 0x0301),
			LossyImageCompression = new DicomTag(0x0028, 0x2110), LossyImageCompressionMethod = new DicomTag(0x0028, 0x2114),
			RequestingPhysician = new DicomTag(0x0032, 0x1032), RequestedProcedureDescription = new DicomTag(0x0032, 0x1060),
			ScheduledStationAETitle = new DicomTag(0x0040, 0x0001), ScheduledProcedureStepStartDate = new DicomTag(0x0040, 0x0002),
			ScheduledProcedureStepDescription = new DicomTag(0x0040, 0x0007), ScheduledProcedureStepSequence = new DicomTag(0x0040, 0x0100),
			RequestedProcedureID = new DicomTag(0x0040, 0x1001), DocumentTitle = new DicomTag(0x0042, 0x0010),
			EncapsulatedDocument = new DicomTag(0x0042, 0x0011), MIMETypeOfEncapsulatedDocument = new DicomTag(0x0042, 0x0012),
			PixelData = new DicomTag(0x7FE0, 0x0010);

		public DicomTag(ushort group, ushort element) { Group = group; Element = element; }

		public ushort Group { get; }
		public ushort Element { get; }
		internal uint Key => ((uint)Group << 16) | Element;

		public DicomDictionaryEntry DictionaryEntry => DicomDictionaryEntry.Lookup(this);

		public static bool operator ==(DicomTag a, DicomTag b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.Key == b.Key);
		public static bool operator !=(DicomTag a, DicomTag b) => !(a == b);
		public override bool Equals(object obj) => obj is DicomTag t && t.Key == Key;
		public override int GetHashCode() => (int)Key;
		public override string ToString() => $"({Group:X4},{Element:X4})";
	}

	public sealed class DicomUID
	{
		static readonly List<DicomUID> Known = new List<DicomUID>();

		public static readonly DicomUID SecondaryCaptureImageStorage = Add("1.2.840.10008.5.1.4.1.1.7", "Secondary Capture Image Storage");
		public static readonly DicomUID MultiFrameTrueColorSecondaryCaptureImageStorage = Add("1.2.840.10008.5.1.4.1.1.7.4", "Multi-frame True Color Secondary Capture Image Storage");
		public static readonly DicomUID EncapsulatedPDFStorage = Add("1.2.840.10008.5.1.4.1.1.104.1", "Encapsulated PDF Storage");

		public DicomUID(string uid, string name, DicomUidType type) { UID = uid; Name = name; Type = type; }

		public string UID { get; }
		public string Name { get; }
		public DicomUidType Type { get; }

		static DicomUID Add(string uid, string name) { var u = new DicomUID(uid, name, DicomUidType.SOPClass); Known.Add(u); return u; }

		/// <summary>"2.25." followed by a random UUID read as one unsigned decimal number.</summary>
		public static DicomUID Generate()
		{
			byte[] bytes = Guid.NewGuid().ToByteArray().Concat(new byte[] { 0 }).ToArray();
			return new DicomUID("2.25." + new BigInteger(bytes).ToString(), "Generated UID", DicomUidType.SOPInstance);
		}

		public static DicomUID Parse(string s)
		{
			string uid = (s ?? string.Empty).Trim().TrimEnd('\0');
			// Only the three SOP classes above are known. Parsing any other UID, including the
			// standard transfer syntax UIDs, gives a new UID named Unknown with type Unknown,
			// whereas fo-dicom knows every standard UID by name and type.
			return Known.FirstOrDefault(k => k.UID == uid) ?? new DicomUID(uid, "Unknown", DicomUidType.Unknown);
		}

		public static bool operator ==(DicomUID a, DicomUID b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.UID == b.UID);
		public static bool operator !=(DicomUID a, DicomUID b) => !(a == b);
		public override bool Equals(object obj) => obj is DicomUID u && u.UID == UID;
		public override int GetHashCode() => UID?.GetHashCode() ?? 0;
		public override string ToString() => UID;
	}

	public sealed class DicomTransferSyntax
	{
		public static readonly DicomTransferSyntax ExplicitVRLittleEndian = new DicomTransferSyntax("1.2.840.10008.1.2.1", "Explicit VR Little Endian", true, false);
		/// <summary>
		/// This field is internal in this stub but public in fo-dicom.
		/// </summary>
		internal static readonly DicomTransferSyntax ImplicitVRLittleEndian = new DicomTransferSyntax("1.2.840.10008.1.2", "Implicit VR Little Endian", false, false);
		public static readonly DicomTransferSyntax MPEG4AVCH264HighProfileLevel41 = new DicomTransferSyntax("1.2.840.10008.1.2.4.102", "MPEG-4 AVC/H.264 High Profile / Level 4.1", true, true);

		DicomTransferSyntax(string uid, string name, bool explicitVR, bool encapsulated)
		{
			UID = new DicomUID(uid, name, DicomUidType.TransferSyntax);
			IsExplicitVR = explicitVR;
			IsEncapsulated = encapsulated;
		}

		public DicomUID UID { get; }
		internal bool IsExplicitVR { get; }
		internal bool IsEncapsulated { get; }

		/// <summary>Every little endian syntax other than implicit VR is explicit VR; big endian is not read here.</summary>
		internal static DicomTransferSyntax Lookup(string uid)
		{
			uid = (uid ?? string.Empty).Trim().TrimEnd('\0');
			foreach (var ts in new[] { ExplicitVRLittleEndian, ImplicitVRLittleEndian, MPEG4AVCH264HighProfileLevel41 })
				if (ts.UID.UID == uid) return ts;
			// fo-dicom reads Explicit VR Big Endian, but this stub throws instead.
			if (uid == "1.2.840.10008.1.2.2") throw new NotSupportedException("Explicit VR Big Endian is not supported.");
			// Any other UID, including standard syntaxes that fo-dicom knows by name, is taken as
			// explicit VR and encapsulated and gets the name Unknown.
			return new DicomTransferSyntax(uid, "Unknown", true, true);
		}

		public static bool operator ==(DicomTransferSyntax a, DicomTransferSyntax b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.UID == b.UID);
		public static bool operator !=(DicomTransferSyntax a, DicomTransferSyntax b) => !(a == b);
		public override bool Equals(object obj) => obj is DicomTransferSyntax t && t.UID == UID;
		public override int GetHashCode() => UID.GetHashCode();
		public override string ToString() => UID.Name;
	}
}
