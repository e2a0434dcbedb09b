// Stand-in for Microsoft SQL Server: TDS byte reading/writing and the data types (TYPE_INFO and values) as MS-TDS 7.4 defines them.
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
	/// <summary>Builds a TDS message (tokens) in memory; Send splits it into packets.</summary>
	sealed class TdsWriter
	{
		readonly MemoryStream m_buf = new MemoryStream();

		public long Length => m_buf.Length;
		public void Byte(int b) => m_buf.WriteByte((byte)b);
		public void Bytes(byte[] b) => m_buf.Write(b, 0, b.Length);
		public void UShort(int v) { Byte(v); Byte(v >> 8); }
		public void Int(int v) { UShort(v); UShort(v >> 16); }
		public void Long(long v) { Int((int)v); Int((int)(v >> 32)); }
		public void Append(TdsWriter other) => other.m_buf.WriteTo(m_buf);
		public void Patch(long pos, int v) { byte[] b = m_buf.GetBuffer(); b[pos] = (byte)v; b[pos + 1] = (byte)(v >> 8); }
		public void UnicodeRaw(string s) => Bytes(Encoding.Unicode.GetBytes(s ?? ""));
		public void BVarChar(string s) { s = s ?? ""; if (s.Length > 255) s = s.Substring(0, 255); Byte(s.Length); UnicodeRaw(s); }
		public void UsVarChar(string s) { s = s ?? ""; if (s.Length > 65535) s = s.Substring(0, 65535); UShort(s.Length); UnicodeRaw(s); }

		/// <summary>Writes the message as packets of at most packetSize bytes (header included).</summary>
		public void Send(Stream stream, byte type, int packetSize, int spid)
		{
			byte[] data = m_buf.ToArray();
			int chunk = packetSize - 8, pos = 0, id = 1;
			var output = new MemoryStream();
			do
			{
				int n = Math.Min(chunk, data.Length - pos);
				bool last = pos + n >= data.Length;
				output.WriteByte(type);
				output.WriteByte((byte)(last ? 1 : 0));
				output.WriteByte((byte)((n + 8) >> 8));
				output.WriteByte((byte)(n + 8));
				output.WriteByte((byte)(spid >> 8));
				output.WriteByte((byte)spid);
				output.WriteByte((byte)id++);
				output.WriteByte(0);
				output.Write(data, pos, n);
				pos += n;
			}
			while (pos < data.Length);
			output.Position = 0;
			output.CopyTo(stream);
			stream.Flush();
		}
	}

	/// <summary>Reads a received TDS message.</summary>
	sealed class TdsReader
	{
		readonly byte[] m_data;
		public int Pos;

		public TdsReader(byte[] data, int pos) { m_data = data; Pos = pos; }
		public int Remaining => m_data.Length - Pos;
		public int Peek() => m_data[Pos];
		public byte Byte() => m_data[Pos++];
		public int UShort() { int v = BitConverter.ToUInt16(m_data, Pos); Pos += 2; return v; }
		public int Int() { int v = BitConverter.ToInt32(m_data, Pos); Pos += 4; return v; }
		public long Long() { long v = BitConverter.ToInt64(m_data, Pos); Pos += 8; return v; }
		public byte[] Bytes(int n)
		{
			if (n < 0 || Pos + n > m_data.Length) throw new SqlErrorException(8009, 16, "The incoming tabular data stream (TDS) is incorrect: a value runs past the end of the message.");
			var b = new byte[n]; Buffer.BlockCopy(m_data, Pos, b, 0, n); Pos += n; return b;
		}
		public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
		public string BVarChar() => Unicode(Byte());

		/// <summary>ALL_HEADERS before a batch, an RPC or a transaction manager request.</summary>
		public void SkipAllHeaders()
		{
			int total = BitConverter.ToInt32(m_data, Pos);
			Pos += total;
		}
	}

	/// <summary>SQL Server data types on the wire.</summary>
	static class TdsTypes
	{
		// Thai_CI_AS (LCID 0x041E, ignore case, kana and width; code page 874), the server's default collation.
		public static readonly byte[] Collation = { 0x1E, 0x04, 0xD0, 0x00, 0x00 };
		public static readonly Encoding Ansi;
		static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

		static TdsTypes()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			Ansi = Encoding.GetEncoding(874);
		}

		const byte INTN = 0x26, BITN = 0x68, FLTN = 0x6D, DECIMALN = 0x6A, NUMERICN = 0x6C, MONEYN = 0x6E, DATETIMN = 0x6F,
			DATEN = 0x28, TIMEN = 0x29, DATETIME2N = 0x2A, DATETIMEOFFSETN = 0x2B, GUID = 0x24,
			NVARCHAR = 0xE7, BIGVARCHAR = 0xA7, NCHAR = 0xEF, BIGCHAR = 0xAF, NTEXT = 0x63, TEXT = 0x23, IMAGE = 0x22,
			BIGVARBINARY = 0xA5, BIGBINARY = 0xAD;

		static bool IsUnicode(SqlKind k) => k == SqlKind.NVarChar || k == SqlKind.NChar || k == SqlKind.NText;
		static bool IsChars(SqlKind k) => k >= SqlKind.NVarChar && k <= SqlKind.Text;
		static bool IsLong(SqlKind k) => k == SqlKind.NText || k == SqlKind.Text || k == SqlKind.Image;

		/// <summary>Whether a column or parameter of this kind and length travels as PLP ((max) types).</summary>
		public static bool IsPlp(SqlKind k, int maxLength)
		{
			if (k == SqlKind.NVarChar) return maxLength < 0 || maxLength > 4000;
			if (k == SqlKind.VarChar || k == SqlKind.VarBinary) return maxLength < 0 || maxLength > 8000;
			return false;
		}

		/// <summary>The length a value needs, for widening a column to (max) when its declared length is too small.</summary>
		public static int ValueLength(SqlKind k, object v)
		{
			if (v == null || v is DBNull) return 0;
			if (v is byte[] b) return b.Length;
			if (IsChars(k)) return Convert.ToString(v, CultureInfo.InvariantCulture).Length;
			return 0;
		}

		/// <summary>TYPE_INFO of a column (COLMETADATA) or a returned parameter (RETURNVALUE).</summary>
		public static void WriteTypeInfo(TdsWriter w, SqlKind k, int maxLength, byte precision, byte scale, bool withTableName)
		{
			switch (k)
			{
				case SqlKind.Int: w.Byte(INTN); w.Byte(4); break;
				case SqlKind.BigInt: w.Byte(INTN); w.Byte(8); break;
				case SqlKind.SmallInt: w.Byte(INTN); w.Byte(2); break;
				case SqlKind.TinyInt: w.Byte(INTN); w.Byte(1); break;
				case SqlKind.Bit: w.Byte(BITN); w.Byte(1); break;
				case SqlKind.Float: w.Byte(FLTN); w.Byte(8); break;
				case SqlKind.Real: w.Byte(FLTN); w.Byte(4); break;
				// The length byte is always 17 here, and WriteValue also always sends 17; SQL
				// Server sizes a decimal from its precision (5 bytes up to 9 digits, 9 up to 19,
				// 13 up to 28, 17 up to 38).
				case SqlKind.Decimal: w.Byte(DECIMALN); w.Byte(17); w.Byte(precision == 0 ? 18 : precision); w.Byte(scale); break;
				case SqlKind.Money: w.Byte(MONEYN); w.Byte(8); break;
				case SqlKind.DateTime: w.Byte(DATETIMN); w.Byte(8); break;
				case SqlKind.SmallDateTime: w.Byte(DATETIMN); w.Byte(4); break;
				case SqlKind.Date: w.Byte(DATEN); break;
				case SqlKind.UniqueIdentifier: w.Byte(GUID); w.Byte(16); break;
				case SqlKind.NVarChar: case SqlKind.NChar: case SqlKind.VarChar: case SqlKind.Char:
				case SqlKind.VarBinary: case SqlKind.Binary:
					w.Byte(k == SqlKind.NVarChar ? NVARCHAR : k == SqlKind.NChar ? NCHAR : k == SqlKind.VarChar ? BIGVARCHAR
						: k == SqlKind.Char ? BIGCHAR : k == SqlKind.VarBinary ? BIGVARBINARY : BIGBINARY);
					if (IsPlp(k, maxLength))
						w.UShort(0xFFFF);
					else
					{
						int bytes = maxLength <= 0 ? 8000 : IsUnicode(k) ? maxLength * 2 : maxLength;
						w.UShort(Math.Min(bytes, 8000));
					}
					if (IsChars(k)) w.Bytes(Collation);
					break;
				case SqlKind.NText: case SqlKind.Text: case SqlKind.Image:
					w.Byte(k == SqlKind.NText ? NTEXT : k == SqlKind.Text ? TEXT : IMAGE);
					w.Int(k == SqlKind.NText ? 0x7FFFFFFE : 0x7FFFFFFF);
					if (k != SqlKind.Image) w.Bytes(Collation);
					// The table name of a text, ntext or image column is always the one part "T"
					// in this stub; SQL Server sends the name of the column's real table.
					if (withTableName) { w.Byte(1); w.UsVarChar("T"); }
					break;
				default: throw new SqlErrorException(8009, 16, "Unsupported column type " + k + ".");
			}
		}

		/// <summary>A value in the form its TYPE_INFO announced.</summary>
		public static void WriteValue(TdsWriter w, SqlKind k, int maxLength, byte scale, object v)
		{
			bool isNull = v == null || v is DBNull;
			var inv = CultureInfo.InvariantCulture;
			if (IsPlp(k, maxLength))
			{
				if (isNull) { w.Long(-1); return; }
				byte[] data = ToBytes(k, v);
				w.Long(data.Length);
				if (data.Length > 0) { w.Int(data.Length); w.Bytes(data); }
				w.Int(0);
				return;
			}
			if (IsLong(k))
			{
				if (isNull) { w.Byte(0); return; }
				byte[] data = ToBytes(k, v);
				// The text pointer and timestamp are zero-filled in this stub; SQL Server sends
				// real ones.
				w.Byte(16); w.Bytes(new byte[16]); w.Bytes(new byte[8]);
				w.Int(data.Length); w.Bytes(data);
				return;
			}
			switch (k)
			{
				case SqlKind.NVarChar: case SqlKind.NChar: case SqlKind.VarChar: case SqlKind.Char:
				case SqlKind.VarBinary: case SqlKind.Binary:
					if (isNull) { w.UShort(0xFFFF); return; }
					byte[] data = ToBytes(k, v);
					w.UShort(data.Length); w.Bytes(data);
					return;
			}
			if (isNull) { w.Byte(0); return; }
			switch (k)
			{
				case SqlKind.Int: w.Byte(4); w.Int(Convert.ToInt32(v, inv)); break;
				case SqlKind.BigInt: w.Byte(8); w.Long(Convert.ToInt64(v, inv)); break;
				case SqlKind.SmallInt: w.Byte(2); w.UShort(Convert.ToInt16(v, inv)); break;
				case SqlKind.TinyInt: w.Byte(1); w.Byte(Convert.ToByte(v, inv)); break;
				case SqlKind.Bit: w.Byte(1); w.Byte(ToBool(v) ? 1 : 0); break;
				case SqlKind.Float: w.Byte(8); w.Long(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v, inv))); break;
				case SqlKind.Real: w.Byte(4); w.Int(BitConverter.SingleToInt32Bits(Convert.ToSingle(v, inv))); break;
				case SqlKind.Decimal:
				{
					decimal d = Math.Round(Convert.ToDecimal(v, inv), scale, MidpointRounding.AwayFromZero);
					int[] bits = decimal.GetBits(d);
					var mag = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
					mag *= BigInteger.Pow(10, scale - ((bits[3] >> 16) & 0xFF));
					byte[] m = new byte[16];
					byte[] mb = mag.ToByteArray();
					Buffer.BlockCopy(mb, 0, m, 0, Math.Min(16, mb.Length));
					w.Byte(17); w.Byte(bits[3] < 0 ? 0 : 1); w.Bytes(m);
					break;
				}
				case SqlKind.Money:
				{
					long m = (long)Math.Round(Convert.ToDecimal(v, inv) * 10000m, MidpointRounding.AwayFromZero);
					w.Byte(8); w.Int((int)(m >> 32)); w.Int((int)m);
					break;
				}
				case SqlKind.DateTime:
				{
					DateTime t = ToDateTime(v);
					int days = (int)Math.Floor((t - Base1900).TotalDays);
					long ticks = (long)Math.Round((t - Base1900.AddDays(days)).Ticks * 300.0 / TimeSpan.TicksPerSecond);
					if (ticks >= 300L * 86400) { days++; ticks = 0; }
					w.Byte(8); w.Int(days); w.Int((int)ticks);
					break;
				}
				case SqlKind.SmallDateTime:
				{
					DateTime t = ToDateTime(v);
					int days = (int)Math.Floor((t - Base1900).TotalDays);
					int minutes = (int)Math.Round((t - Base1900.AddDays(days)).TotalMinutes);
					if (minutes >= 1440) { days++; minutes = 0; }
					w.Byte(4); w.UShort(days); w.UShort(minutes);
					break;
				}
				case SqlKind.Date:
				{
					int days = (int)(ToDateTime(v).Date - DateTime.MinValue).TotalDays;
					w.Byte(3); w.Byte(days); w.Byte(days >> 8); w.Byte(days >> 16);
					break;
				}
				case SqlKind.UniqueIdentifier:
					w.Byte(16); w.Bytes(v is Guid g ? g.ToByteArray() : v is byte[] gb ? gb : Guid.Parse(v.ToString()).ToByteArray());
					break;
				default: throw new SqlErrorException(8009, 16, "Unsupported column type " + k + ".");
			}
		}

		static bool ToBool(object v)
		{
			if (v is string s) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
			return Convert.ToBoolean(v, CultureInfo.InvariantCulture);
		}

		static DateTime ToDateTime(object v)
		{
			if (v is DateTime t) return t;
			if (v is DateTimeOffset o) return o.DateTime;
			return DateTime.Parse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		}

		static byte[] ToBytes(SqlKind k, object v)
		{
			if (k == SqlKind.VarBinary || k == SqlKind.Binary || k == SqlKind.Image)
			{
				if (v is byte[] b) return b;
				if (v is Guid g) return g.ToByteArray();
				return Encoding.UTF8.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
			}
			string s = v is byte[] raw ? Encoding.UTF8.GetString(raw)
				: v is DateTime t ? t.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)
				: v is bool bo ? (bo ? "1" : "0")
				: Convert.ToString(v, CultureInfo.InvariantCulture);
			return IsUnicode(k) ? Encoding.Unicode.GetBytes(s) : Ansi.GetBytes(s);
		}

		/// <summary>Reads a parameter's TYPE_INFO and value (RPC request) into p.</summary>
		public static void ReadParameter(TdsReader r, RpcParameter p)
		{
			byte type = r.Byte();
			switch (type)
			{
				case INTN:
				{
					int max = r.Byte();
					p.Kind = max == 1 ? SqlKind.TinyInt : max == 2 ? SqlKind.SmallInt : max == 8 ? SqlKind.BigInt : SqlKind.Int;
					int len = r.Byte();
					p.Value = len == 0 ? null : len == 1 ? r.Byte() : len == 2 ? (short)r.UShort() : len == 4 ? r.Int() : (object)r.Long();
					return;
				}
				case BITN:
					r.Byte(); p.Kind = SqlKind.Bit;
					p.Value = r.Byte() == 0 ? null : (object)(r.Byte() != 0);
					return;
				case FLTN:
				{
					int max = r.Byte(); p.Kind = max == 4 ? SqlKind.Real : SqlKind.Float;
					int len = r.Byte();
					p.Value = len == 0 ? null : len == 4 ? BitConverter.Int32BitsToSingle(r.Int()) : (object)BitConverter.Int64BitsToDouble(r.Long());
					return;
				}
				case DECIMALN: case NUMERICN:
				{
					r.Byte(); p.Precision = r.Byte(); p.Scale = r.Byte(); p.Kind = SqlKind.Decimal;
					int len = r.Byte();
					if (len == 0) { p.Value = null; return; }
					bool positive = r.Byte() == 1;
					byte[] m = r.Bytes(len - 1);
					var mag = new BigInteger(m.Concat(new byte[] { 0 }).ToArray());
					// A magnitude beyond the range of System.Decimal throws OverflowException
					// here, so a decimal parameter of more than 28 or 29 digits fails in this
					// stub, while SQL Server accepts up to 38 digits.
					decimal d = (decimal)mag;
					for (int i = 0; i < p.Scale; i++) d /= 10m;
					p.Value = positive ? d : -d;
					return;
				}
				case MONEYN:
				{
					r.Byte(); p.Kind = SqlKind.Money;
					int len = r.Byte();
					if (len == 0) p.Value = null;
					else if (len == 4) p.Value = r.Int() / 10000m;
					else { long hi = r.Int(); long lo = (uint)r.Int(); p.Value = ((hi << 32) | lo) / 10000m; }
					return;
				}
				case DATETIMN:
				{
					int max = r.Byte(); p.Kind = max == 4 ? SqlKind.SmallDateTime : SqlKind.DateTime;
					int len = r.Byte();
					if (len == 0) p.Value = null;
					else if (len == 4) { int days = r.UShort(); p.Value = Base1900.AddDays(days).AddMinutes(r.UShort()); }
					else { int days = r.Int(); uint ticks = (uint)r.Int(); p.Value = Base1900.AddDays(days).AddMilliseconds((int)(ticks * 10 / 3.0 + 0.5)); }
					return;
				}
				case DATEN:
				{
					p.Kind = SqlKind.Date;
					int len = r.Byte();
					p.Value = len == 0 ? null : (object)DateTime.MinValue.AddDays(r.Byte() | r.Byte() << 8 | r.Byte() << 16);
					return;
				}
				case TIMEN: case DATETIME2N: case DATETIMEOFFSETN:
				{
					// Time, datetime2 and datetimeoffset parameters all become SqlKind.DateTime
					// here, so writing one back rounds it to datetime's 1/300 second, and a
					// datetimeoffset loses its offset once it has been added to the time; SQL
					// Server keeps each of these types as it is.
					int sc = r.Byte(); p.Kind = SqlKind.DateTime;
					int len = r.Byte();
					if (len == 0) { p.Value = null; return; }
					int timeLen = sc <= 2 ? 3 : sc <= 4 ? 4 : 5;
					byte[] tb = r.Bytes(timeLen);
					long units = 0;
					for (int i = timeLen - 1; i >= 0; i--) units = units << 8 | tb[i];
					long ticks = units * (long)Math.Pow(10, 7 - sc);
					DateTime day = type == TIMEN ? Base1900 : DateTime.MinValue.AddDays(r.Byte() | r.Byte() << 8 | r.Byte() << 16);
					DateTime t = day.AddTicks(ticks);
					if (type == DATETIMEOFFSETN) t = t.AddMinutes((short)r.UShort());
					p.Value = t;
					return;
				}
				case GUID:
				{
					r.Byte(); p.Kind = SqlKind.UniqueIdentifier;
					int len = r.Byte();
					p.Value = len == 0 ? null : (object)new Guid(r.Bytes(16));
					return;
				}
				case NVARCHAR: case BIGVARCHAR: case NCHAR: case BIGCHAR: case BIGVARBINARY: case BIGBINARY:
				{
					p.Kind = type == NVARCHAR ? SqlKind.NVarChar : type == BIGVARCHAR ? SqlKind.VarChar : type == NCHAR ? SqlKind.NChar
						: type == BIGCHAR ? SqlKind.Char : type == BIGVARBINARY ? SqlKind.VarBinary : SqlKind.Binary;
					int max = r.UShort();
					// The five collation bytes are skipped, and FromBytes decodes non-Unicode text
					// with code page 874 whatever collation the client sent; SQL Server uses the
					// code page of that collation.
					if (IsChars(p.Kind)) r.Bytes(5);
					p.MaxLength = max == 0xFFFF ? -1 : IsUnicode(p.Kind) ? max / 2 : max;
					byte[] data;
					if (max == 0xFFFF)
						data = ReadPlp(r);
					else
					{
						int len = r.UShort();
						data = len == 0xFFFF ? null : r.Bytes(len);
					}
					p.Value = FromBytes(p.Kind, data);
					return;
				}
				case NTEXT: case TEXT: case IMAGE:
				{
					p.Kind = type == NTEXT ? SqlKind.NText : type == TEXT ? SqlKind.Text : SqlKind.Image;
					r.Int(); p.MaxLength = -1;
					if (type != IMAGE) r.Bytes(5);
					int len = r.Int();
					p.Value = FromBytes(p.Kind, len == -1 ? null : r.Bytes(len));
					return;
				}
				default:
					throw new SqlErrorException(8009, 16, string.Format("The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Parameter \"{0}\": data type 0x{1:X2} is unknown.", p.Name, type));
			}
		}

		static byte[] ReadPlp(TdsReader r)
		{
			long total = r.Long();
			if (total == -1) return null;
			var ms = new MemoryStream();
			for (int n = r.Int(); n != 0; n = r.Int())
			{
				byte[] chunk = r.Bytes(n);
				ms.Write(chunk, 0, n);
			}
			return ms.ToArray();
		}

		static object FromBytes(SqlKind k, byte[] data)
		{
			if (data == null) return null;
			if (k == SqlKind.VarBinary || k == SqlKind.Binary || k == SqlKind.Image) return data;
			return IsUnicode(k) ? Encoding.Unicode.GetString(data) : Ansi.GetString(data);
		}
	}
}
