// Stand-in for fo-dicom: datasets, elements, sequences and encapsulated fragments, values encoded by the tag's VR.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Dicom.IO.Buffer;

namespace Dicom
{
	public abstract class DicomItem
	{
		protected DicomItem(DicomTag tag) { Tag = tag; }

		public DicomTag Tag { get; }

		public abstract DicomVR ValueRepresentation { get; }
	}

	public abstract class DicomElement : DicomItem
	{
		readonly DicomVR _vr;

		protected DicomElement(DicomTag tag, DicomVR vr, Encoding encoding, IByteBuffer data) : base(tag)
		{
			_vr = vr;
			TextEncoding = encoding ?? Encoding.ASCII;
			Buffer = data ?? new MemoryByteBuffer(null);
		}

		public override DicomVR ValueRepresentation => _vr;

		public IByteBuffer Buffer { get; }

		internal Encoding TextEncoding { get; }

		/// <summary>
		/// Only these seven VRs get their own element classes here. Every other VR, such as US, CS
		/// or UI, becomes the internal DicomValueElement, whereas fo-dicom has one element class
		/// per VR, such as DicomUnsignedShort or DicomCodeString.
		/// </summary>
		internal static DicomElement Create(DicomTag tag, DicomVR vr, Encoding encoding, IByteBuffer data)
		{
			switch (vr.Code)
			{
				case "PN": return new DicomPersonName(tag, encoding, data);
				case "LO": return new DicomLongString(tag, encoding, data);
				case "SH": return new DicomShortString(tag, encoding, data);
				case "LT": return new DicomLongText(tag, encoding, data);
				case "ST": return new DicomShortText(tag, encoding, data);
				case "UT": return new DicomUnlimitedText(tag, encoding, data);
				case "OB": return new DicomOtherByte(tag, data);
				default: return new DicomValueElement(tag, vr, data);
			}
		}

		/// <summary>The values as text: numbers of binary VRs in invariant form, strings split on '\' with their padding trimmed.</summary>
		internal string[] GetStrings()
		{
			byte[] bytes = Buffer.Data;
			int size = _vr.NumberSize;
			if (size > 0)
			{
				var list = new List<string>();
				for (int i = 0; i + size <= bytes.Length; i += size)
				{
					switch (_vr.Code)
					{
						case "US": list.Add(BitConverter.ToUInt16(bytes, i).ToString(CultureInfo.InvariantCulture)); break;
						case "SS": list.Add(BitConverter.ToInt16(bytes, i).ToString(CultureInfo.InvariantCulture)); break;
						case "UL": list.Add(BitConverter.ToUInt32(bytes, i).ToString(CultureInfo.InvariantCulture)); break;
						case "SL": list.Add(BitConverter.ToInt32(bytes, i).ToString(CultureInfo.InvariantCulture)); break;
						case "FL": list.Add(BitConverter.ToSingle(bytes, i).ToString(CultureInfo.InvariantCulture)); break;
						case "FD": list.Add(BitConverter.ToDouble(bytes, i).ToString(CultureInfo.InvariantCulture)); break;
						case "SV": list.Add(BitConverter.ToInt64(bytes, i).ToString(CultureInfo.InvariantCulture)); break;
						default: list.Add(BitConverter.ToUInt64(bytes, i).ToString(CultureInfo.InvariantCulture)); break;
					}
				}
				return list.ToArray();
			}
			if (_vr.IsBinary)
			{
				throw new InvalidOperationException($"Element {Tag} ({_vr}) holds binary data, not values.");
			}

			string text = TextEncoding.GetString(bytes).TrimEnd('\0', ' ');
			if (text.Length == 0) return new string[0];
			if (_vr.IsSingleValued) return new[] { text };
			return text.Split('\\').Select(v => v.Trim()).ToArray();
		}
	}

	sealed class DicomValueElement : DicomElement
	{
		internal DicomValueElement(DicomTag tag, DicomVR vr, IByteBuffer data) : base(tag, vr, Encoding.ASCII, data) { }
	}

	public sealed class DicomPersonName : DicomElement
	{
		public DicomPersonName(DicomTag tag, Encoding encoding, IByteBuffer data) : base(tag, DicomVR.PN, encoding, data) { }
	}

	public sealed class DicomLongString : DicomElement
	{
		public DicomLongString(DicomTag tag, Encoding encoding, IByteBuffer data) : base(tag, DicomVR.LO, encoding, data) { }
	}

	public sealed class DicomShortString : DicomElement
	{
		public DicomShortString(DicomTag tag, Encoding encoding, IByteBuffer data) : base(tag, DicomVR.SH, encoding, data) { }
	}

	public sealed class DicomLongText : DicomElement
	{
		public DicomLongText(DicomTag tag, Encoding encoding, IByteBuffer data) : base(tag, DicomVR.LT, encoding, data) { }
	}

	public sealed class DicomShortText : DicomElement
	{
		public DicomShortText(DicomTag tag, Encoding encoding, IByteBuffer data) : base(tag, DicomVR.ST, encoding, data) { }
	}

	public sealed class DicomUnlimitedText : DicomElement
	{
		public DicomUnlimitedText(DicomTag tag, Encoding encoding, IByteBuffer data) : base(tag, DicomVR.UT, encoding, data) { }
	}

	public sealed class DicomOtherByte : DicomElement
	{
		public DicomOtherByte(DicomTag tag, IByteBuffer data) : base(tag, DicomVR.OB, Encoding.ASCII, data) { }
	}

	/// <summary>Encapsulated (undefined length) OB: a basic offset table, then one item per fragment.</summary>
	public sealed class DicomOtherByteFragment : DicomItem
	{
		public DicomOtherByteFragment(DicomTag tag) : base(tag) { }

		public override DicomVR ValueRepresentation => DicomVR.OB;

		public IList<IByteBuffer> Fragments { get; } = new List<IByteBuffer>();

		internal List<uint> OffsetTable { get; } = new List<uint>();
	}

	public sealed class DicomSequence : DicomItem
	{
		public DicomSequence(DicomTag tag, params DicomDataset[] items) : base(tag)
		{
			Items = new List<DicomDataset>(items ?? new DicomDataset[0]);
		}

		public override DicomVR ValueRepresentation => DicomVR.SQ;

		public IList<DicomDataset> Items { get; }
	}

	public class DicomDataset : IEnumerable<DicomItem>
	{
		readonly SortedDictionary<uint, DicomItem> _items = new SortedDictionary<uint, DicomItem>();

		public DicomDataset() : this(DicomTransferSyntax.ExplicitVRLittleEndian) { }

		public DicomDataset(DicomTransferSyntax internalTransferSyntax)
		{
			InternalTransferSyntax = internalTransferSyntax;
		}

		public DicomTransferSyntax InternalTransferSyntax { get; internal set; }

		/// <summary>Kept for the callers; this stand-in validates nothing.</summary>
		public bool AutoValidate { get; set; } = true;

		/// <summary>Character set of an enclosing dataset, for sequence items that name none.</summary>
		internal Encoding ParentEncoding { get; set; }

		/// <summary>The encoding named by this dataset's SpecificCharacterSet (ISO_IR 192, 166, 100), else the parent's, else ASCII.</summary>
		internal Encoding TextEncoding
		{
			get
			{
				var e = GetDicomItem<DicomElement>(DicomTag.SpecificCharacterSet);
				string cs = e == null ? null : string.Join("\\", e.GetStrings());
				if (string.IsNullOrEmpty(cs)) return ParentEncoding ?? Encoding.ASCII;
				if (cs.Contains("192")) return new UTF8Encoding(false);
				if (cs.Contains("166")) return Encoding.GetEncoding(874);
				if (cs.Contains("100")) return Encoding.GetEncoding(28591);
				// Only three character sets are recognised, by a substring of the joined value.
				// Any other defined term falls back to ASCII in this stub, whereas fo-dicom maps
				// the other standard character sets to their own encodings.
				return Encoding.ASCII;
			}
		}

		public DicomDataset Add<T>(DicomTag tag, params T[] values) => Add(MakeElement(tag, values));

		public DicomDataset Add(params DicomItem[] items)
		{
			foreach (var item in items)
			{
				if (_items.ContainsKey(item.Tag.Key))
					throw new InvalidOperationException($"A DICOM item with tag {item.Tag} already exists in the dataset.");
				Put(item);
			}
			return this;
		}

		public DicomDataset AddOrUpdate<T>(DicomTag tag, params T[] values) => AddOrUpdate(MakeElement(tag, values));

		public DicomDataset AddOrUpdate(params DicomItem[] items)
		{
			foreach (var item in items) Put(item);
			return this;
		}

		void Put(DicomItem item)
		{
			_items[item.Tag.Key] = item;
			if (item is DicomSequence sq)
				foreach (var child in sq.Items) child.ParentEncoding = TextEncoding;
		}

		/// <summary>Encodes the values by the tag's dictionary VR: binary numbers for US/UL/SS/SL/FL/FD, text joined with '\' otherwise.</summary>
		DicomItem MakeElement<T>(DicomTag tag, T[] values)
		{
			DicomVR vr = tag.DictionaryEntry.ValueRepresentations[0];
			values = values ?? new T[0];
			if (vr == DicomVR.SQ)
				return new DicomSequence(tag, values.OfType<DicomDataset>().ToArray());

			byte[] data;
			if (vr.NumberSize > 0)
			{
				var bytes = new List<byte>();
				foreach (var v in values)
				{
					object o = v is string s ? (object)s.Trim() : v;
					switch (vr.Code)
					{
						case "US": bytes.AddRange(BitConverter.GetBytes(Convert.ToUInt16(o, CultureInfo.InvariantCulture))); break;
						case "SS": bytes.AddRange(BitConverter.GetBytes(Convert.ToInt16(o, CultureInfo.InvariantCulture))); break;
						case "UL": bytes.AddRange(BitConverter.GetBytes(Convert.ToUInt32(o, CultureInfo.InvariantCulture))); break;
						case "SL": bytes.AddRange(BitConverter.GetBytes(Convert.ToInt32(o, CultureInfo.InvariantCulture))); break;
						case "FL": bytes.AddRange(BitConverter.GetBytes(Convert.ToSingle(o, CultureInfo.InvariantCulture))); break;
						case "FD": bytes.AddRange(BitConverter.GetBytes(Convert.ToDouble(o, CultureInfo.InvariantCulture))); break;
						default: throw new NotSupportedException($"Values of VR {vr} are not supported.");
					}
				}
				data = bytes.ToArray();
			}
			else if (vr.IsBinary)
			{
				data = values.OfType<byte>().ToArray();
			}
			else
			{
				string text = string.Join("\\", values.Select(v => v == null ? string.Empty
					: v is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : v.ToString()));
				data = (vr.IsText ? TextEncoding : Encoding.ASCII).GetBytes(text);
			}
			if (data.Length % 2 != 0)
			{
				Array.Resize(ref data, data.Length + 1);
				data[data.Length - 1] = vr.PaddingByte;
			}
			return DicomElement.Create(tag, vr, vr.IsText ? TextEncoding : Encoding.ASCII, new MemoryByteBuffer(data));
		}

		public bool Contains(DicomTag tag) => _items.ContainsKey(tag.Key);

		public T GetDicomItem<T>(DicomTag tag) where T : DicomItem => _items.TryGetValue(tag.Key, out var item) ? item as T : null;

		public bool TryGetSequence(DicomTag tag, out DicomSequence sequence)
		{
			sequence = GetDicomItem<DicomSequence>(tag);
			return sequence != null;
		}

		public T[] GetValues<T>(DicomTag tag)
		{
			var element = GetDicomItem<DicomElement>(tag);
			// A missing tag throws InvalidOperationException in this stub, whereas fo-dicom throws
			// DicomDataException. A catch for DicomDataException therefore does not see this case
			// here.
			if (element == null)
				throw new InvalidOperationException($"Tag {tag} not found in dataset, or not an element.");
			return element.GetStrings().Select(ConvertValue<T>).ToArray();
		}

		/// <summary>The one value of the tag; a missing tag, a non-element or a count other than one gives defaultValue.</summary>
		public T GetSingleValueOrDefault<T>(DicomTag tag, T defaultValue)
		{
			var element = GetDicomItem<DicomElement>(tag);
			if (element == null || element.ValueRepresentation.IsBinary && element.ValueRepresentation.NumberSize == 0) return defaultValue;
			string[] values = element.GetStrings();
			return values.Length == 1 ? ConvertValue<T>(values[0]) : defaultValue;
		}

		static T ConvertValue<T>(string value)
		{
			if (typeof(T) == typeof(string)) return (T)(object)value;
			if (typeof(T) == typeof(DicomUID)) return (T)(object)DicomUID.Parse(value);
			// Every other type goes through Convert.ChangeType, so reading a DA or TM string as
			// DateTime throws FormatException in this stub, whereas fo-dicom parses the DICOM date
			// and time forms.
			return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}

		public IEnumerator<DicomItem> GetEnumerator() => _items.Values.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
