// Stand-in for fo-dicom: Part 10 files (preamble, DICM, file meta group, dataset) written and read in explicit or implicit VR little endian.
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Dicom.IO.Buffer;

namespace Dicom
{
	public class DicomFileMetaInformation : DicomDataset
	{
		internal const string ImplementationClass = "2.25.296943276064791804819205367934463255102";
		internal const string ImplementationVersion = "NV_STANDIN_1";

		internal DicomFileMetaInformation() : base(DicomTransferSyntax.ExplicitVRLittleEndian) { }

		/// <summary>Meta built from the dataset: its SOP class and instance (both must be there) and its transfer syntax.</summary>
		internal DicomFileMetaInformation(DicomDataset dataset) : this()
		{
			AddOrUpdate(new DicomOtherByte(DicomTag.FileMetaInformationVersion, new MemoryByteBuffer(new byte[] { 0, 1 })));
			MediaStorageSOPClassUID = Required(dataset, DicomTag.SOPClassUID);
			MediaStorageSOPInstanceUID = Required(dataset, DicomTag.SOPInstanceUID);
			TransferSyntax = dataset.InternalTransferSyntax ?? DicomTransferSyntax.ExplicitVRLittleEndian;
			// Every meta built here carries these fixed implementation values, whereas fo-dicom
			// writes its own implementation class UID and version name.
			AddOrUpdate(DicomTag.ImplementationClassUID, ImplementationClass);
			AddOrUpdate(DicomTag.ImplementationVersionName, ImplementationVersion);
		}

		static DicomUID Required(DicomDataset dataset, DicomTag tag)
		{
			var uid = dataset.GetSingleValueOrDefault<DicomUID>(tag, null);
			if (uid == null || uid.UID.Length == 0)
				throw new InvalidOperationException($"Tag {tag} has no value in the dataset; the file meta needs it.");
			return uid;
		}

		public DicomUID MediaStorageSOPClassUID
		{
			get => GetSingleValueOrDefault<DicomUID>(DicomTag.MediaStorageSOPClassUID, null);
			set => AddOrUpdate(DicomTag.MediaStorageSOPClassUID, value);
		}

		public DicomUID MediaStorageSOPInstanceUID
		{
			get => GetSingleValueOrDefault<DicomUID>(DicomTag.MediaStorageSOPInstanceUID, null);
			set => AddOrUpdate(DicomTag.MediaStorageSOPInstanceUID, value);
		}

		public DicomTransferSyntax TransferSyntax
		{
			get
			{
				string uid = GetSingleValueOrDefault<string>(DicomTag.TransferSyntaxUID, null);
				return uid == null ? null : DicomTransferSyntax.Lookup(uid);
			}
			set => AddOrUpdate(DicomTag.TransferSyntaxUID, value.UID);
		}
	}

	public class DicomFile
	{
		DicomFile() { }

		public DicomFile(DicomDataset dataset)
		{
			Dataset = dataset;
			FileMetaInfo = new DicomFileMetaInformation(dataset);
		}

		public DicomDataset Dataset { get; private set; }

		public DicomFileMetaInformation FileMetaInfo { get; private set; }

		/// <summary>Reads the whole file into memory whatever the option, so the file is closed on return.</summary>
		public static DicomFile Open(string fileName, FileReadOption readOption = FileReadOption.Default)
		{
			var reader = new DicomReader(File.ReadAllBytes(fileName));
			var file = new DicomFile();
			file.FileMetaInfo = reader.ReadMeta(fileName);
			var ts = file.FileMetaInfo.TransferSyntax ?? DicomTransferSyntax.ExplicitVRLittleEndian;
			file.Dataset = new DicomDataset(ts);
			// Only the explicit or implicit VR form is taken from the transfer syntax, so the
			// dataset is always read as little endian; fo-dicom also reads Explicit VR Big Endian
			// in that byte order and inflates deflated datasets.
			reader.ReadItems(file.Dataset, long.MaxValue, ts.IsExplicitVR, false);
			return file;
		}

		public static Task<DicomFile> OpenAsync(string fileName, FileReadOption readOption = FileReadOption.Default)
		{
			return Task.Run(() => Open(fileName, readOption));
		}

		public void Save(string fileName)
		{
			File.WriteAllBytes(fileName, DicomWriter.Part10(FileMetaInfo, Dataset));
		}
	}

	static class DicomWriter
	{
		const uint Undefined = 0xFFFFFFFF;

		internal static byte[] Part10(DicomFileMetaInformation meta, DicomDataset dataset)
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(new byte[128]);
			w.Write(Encoding.ASCII.GetBytes("DICM"));

			var metaBody = new MemoryStream();
			WriteDataset(new BinaryWriter(metaBody), meta, true);
			Header(w, new DicomTag(0x0002, 0x0000), DicomVR.UL, 4, true);
			w.Write((uint)metaBody.Length);
			w.Write(metaBody.ToArray());

			// As on reading, only the VR form comes from the meta's transfer syntax and the bytes
			// are always little endian; fo-dicom's Save writes big-endian or deflated syntaxes as
			// they name.
			WriteDataset(w, dataset, (meta.TransferSyntax ?? DicomTransferSyntax.ExplicitVRLittleEndian).IsExplicitVR);
			w.Flush();
			return ms.ToArray();
		}

		static void WriteDataset(BinaryWriter w, DicomDataset ds, bool explicitVR)
		{
			foreach (var item in ds)
			{
				if (item.Tag.Group == 0x0002 && item.Tag.Element == 0x0000) continue;
				if (item is DicomElement e)
				{
					byte[] data = Even(e.Buffer.Data, e.ValueRepresentation.PaddingByte);
					Header(w, e.Tag, e.ValueRepresentation, (uint)data.Length, explicitVR);
					w.Write(data);
				}
				else if (item is DicomSequence sq)
				{
					Header(w, sq.Tag, DicomVR.SQ, Undefined, explicitVR);
					foreach (var child in sq.Items)
					{
						Marker(w, 0xE000, Undefined);
						WriteDataset(w, child, explicitVR);
						Marker(w, 0xE00D, 0);
					}
					Marker(w, 0xE0DD, 0);
				}
				else if (item is DicomOtherByteFragment f)
				{
					Header(w, f.Tag, DicomVR.OB, Undefined, explicitVR);
					Marker(w, 0xE000, (uint)(4 * f.OffsetTable.Count));
					foreach (uint offset in f.OffsetTable) w.Write(offset);
					foreach (var fragment in f.Fragments)
					{
						byte[] data = Even(fragment.Data, 0);
						Marker(w, 0xE000, (uint)data.Length);
						w.Write(data);
					}
					Marker(w, 0xE0DD, 0);
				}
			}
		}

		static byte[] Even(byte[] data, byte pad)
		{
			if (data.Length % 2 == 0) return data;
			byte[] padded = new byte[data.Length + 1];
			Array.Copy(data, padded, data.Length);
			padded[data.Length] = pad;
			return padded;
		}

		static void Marker(BinaryWriter w, ushort element, uint length)
		{
			w.Write((ushort)0xFFFE);
			w.Write(element);
			w.Write(length);
		}

		static void Header(BinaryWriter w, DicomTag tag, DicomVR vr, uint length, bool explicitVR)
		{
			w.Write(tag.Group);
			w.Write(tag.Element);
			if (!explicitVR)
			{
				w.Write(length);
				return;
			}
			w.Write(Encoding.ASCII.GetBytes(vr.Code));
			if (vr.IsLongForm)
			{
				w.Write((ushort)0);
				w.Write(length);
			}
			else
			{
				if (length > ushort.MaxValue) throw new InvalidOperationException($"Value of {tag} ({vr}) is too long: {length} bytes.");
				w.Write((ushort)length);
			}
		}
	}

	sealed class DicomReader
	{
		const uint Undefined = 0xFFFFFFFF;
		readonly byte[] _b;
		int _pos;

		internal DicomReader(byte[] bytes) { _b = bytes; }

		internal DicomFileMetaInformation ReadMeta(string fileName)
		{
			if (_b.Length < 132 || Encoding.ASCII.GetString(_b, 128, 4) != "DICM")
				throw new InvalidDataException("Not a DICOM Part 10 file (no DICM prefix): " + fileName);
			_pos = 132;
			var meta = new DicomFileMetaInformation();
			ReadItems(meta, long.MaxValue, true, true);
			return meta;
		}

		ushort U16() { ushort v = BitConverter.ToUInt16(_b, _pos); _pos += 2; return v; }

		uint U32() { uint v = BitConverter.ToUInt32(_b, _pos); _pos += 4; return v; }

		byte[] Take(uint length)
		{
			if (_pos + (long)length > _b.Length) throw new InvalidDataException("DICOM value runs past the end of the file.");
			byte[] data = new byte[length];
			Array.Copy(_b, _pos, data, 0, (int)length);
			_pos += (int)length;
			return data;
		}

		/// <summary>Reads elements up to end, an item delimiter, or (meta) the first element past group 0002.</summary>
		internal void ReadItems(DicomDataset ds, long end, bool explicitVR, bool metaOnly)
		{
			while (_pos < end && _pos + 8 <= _b.Length)
			{
				ushort group = BitConverter.ToUInt16(_b, _pos);
				if (metaOnly && group != 0x0002) return;
				_pos += 2;
				ushort element = U16();
				if (group == 0xFFFE)
				{
					U32();
					if (element == 0xE00D) return;
					throw new InvalidDataException($"Unexpected item tag (FFFE,{element:X4}) in a dataset.");
				}
				var tag = new DicomTag(group, element);
				DicomVR vr;
				uint length;
				if (explicitVR)
				{
					vr = DicomVR.Parse(Encoding.ASCII.GetString(_b, _pos, 2));
					_pos += 2;
					if (vr.IsLongForm)
					{
						_pos += 2;
						length = U32();
					}
					else length = U16();
				}
				else
				{
					length = U32();
					vr = tag.DictionaryEntry.ValueRepresentations[0];
					if (length == Undefined && tag != DicomTag.PixelData) vr = DicomVR.SQ;
				}

				if (group == 0x0002 && element == 0x0000) { Take(length); continue; }
				if (vr == DicomVR.SQ || (length == Undefined && tag != DicomTag.PixelData))
					ds.AddOrUpdate(ReadSequence(tag, length, explicitVR && vr != DicomVR.UN, ds));
				else if (length == Undefined)
					ds.AddOrUpdate(ReadFragments(tag));
				else
					ds.AddOrUpdate(DicomElement.Create(tag, vr, vr.IsText ? ds.TextEncoding : Encoding.ASCII, new MemoryByteBuffer(Take(length))));
			}
		}

		DicomSequence ReadSequence(DicomTag tag, uint length, bool explicitVR, DicomDataset parent)
		{
			var sq = new DicomSequence(tag);
			long end = length == Undefined ? long.MaxValue : _pos + (long)length;
			while (_pos < end && _pos + 8 <= _b.Length)
			{
				ushort group = U16(), element = U16();
				uint itemLength = U32();
				if (group == 0xFFFE && element == 0xE0DD) break;
				if (group != 0xFFFE || element != 0xE000) throw new InvalidDataException($"Expected a sequence item in {tag}.");
				var item = new DicomDataset(parent.InternalTransferSyntax) { ParentEncoding = parent.TextEncoding };
				ReadItems(item, itemLength == Undefined ? long.MaxValue : _pos + (long)itemLength, explicitVR, false);
				sq.Items.Add(item);
			}
			return sq;
		}

		DicomOtherByteFragment ReadFragments(DicomTag tag)
		{
			var f = new DicomOtherByteFragment(tag);
			bool first = true;
			while (_pos + 8 <= _b.Length)
			{
				ushort group = U16(), element = U16();
				uint length = U32();
				if (group == 0xFFFE && element == 0xE0DD) break;
				if (group != 0xFFFE || element != 0xE000) throw new InvalidDataException($"Expected a fragment item in {tag}.");
				byte[] data = Take(length);
				if (first)
					for (int i = 0; i + 4 <= data.Length; i += 4) f.OffsetTable.Add(BitConverter.ToUInt32(data, i));
				else
					f.Fragments.Add(new MemoryByteBuffer(data));
				first = false;
			}
			return f;
		}
	}
}
