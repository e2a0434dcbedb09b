// Stand-in for Microsoft SQL Server: T-SQL types, value conversions, functions and catalog views over SQLite.
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	/// <summary>A T-SQL type; kept in SQLite as the declared type "name_[len[_scale]]" (e.g. int_, nvarchar_50, decimal_18_2, varbinary_max).</summary>
	sealed class TypeSpec
	{
		public string Name;
		public int Len;      // 0 = not given, -1 = max
		public int Prec, Scale;

		/// <summary>
		/// datetime2 keeps datetime's three fractional digits here rather than SQL Server's seven,
		/// and time and xml are held as varchar and ntext.
		/// </summary>
		static readonly Dictionary<string, SqlKind> Kinds = new Dictionary<string, SqlKind>
		{
			["int"] = SqlKind.Int, ["integer"] = SqlKind.Int, ["bigint"] = SqlKind.BigInt, ["smallint"] = SqlKind.SmallInt, ["tinyint"] = SqlKind.TinyInt,
			["bit"] = SqlKind.Bit, ["float"] = SqlKind.Float, ["real"] = SqlKind.Real, ["decimal"] = SqlKind.Decimal, ["numeric"] = SqlKind.Decimal,
			["money"] = SqlKind.Money, ["smallmoney"] = SqlKind.Money, ["datetime"] = SqlKind.DateTime, ["datetime2"] = SqlKind.DateTime,
			["smalldatetime"] = SqlKind.SmallDateTime, ["date"] = SqlKind.Date, ["char"] = SqlKind.Char, ["varchar"] = SqlKind.VarChar,
			["nchar"] = SqlKind.NChar, ["nvarchar"] = SqlKind.NVarChar, ["sysname"] = SqlKind.NVarChar, ["text"] = SqlKind.Text, ["ntext"] = SqlKind.NText,
			["varbinary"] = SqlKind.VarBinary, ["binary"] = SqlKind.Binary, ["image"] = SqlKind.Image, ["uniqueidentifier"] = SqlKind.UniqueIdentifier,
			["xml"] = SqlKind.NText, ["time"] = SqlKind.VarChar
		};

		public SqlKind Kind => Kinds[Name];
		public bool IsString => Kind is SqlKind.Char or SqlKind.VarChar or SqlKind.NChar or SqlKind.NVarChar or SqlKind.Text or SqlKind.NText;
		public bool IsDate => Kind is SqlKind.DateTime or SqlKind.SmallDateTime or SqlKind.Date;
		public bool IsBinary => Kind is SqlKind.VarBinary or SqlKind.Binary or SqlKind.Image;
		public bool IsInteger => Kind is SqlKind.Int or SqlKind.BigInt or SqlKind.SmallInt or SqlKind.TinyInt or SqlKind.Bit;

		public static TypeSpec Parse(List<Tok> t, ref int i)
		{
			if (i >= t.Count || !t[i].IsName) throw new SqlErrorException(102, 15, "Incorrect syntax: a type name is expected" + (i < t.Count ? " near '" + t[i] + "'." : "."));
			if (t[i].Is("dbo") && i + 2 < t.Count && t[i + 1].IsOp(".")) i += 2;
			var ts = new TypeSpec { Name = t[i++].V.ToLowerInvariant() };
			if (ts.Name == "double" && i < t.Count && t[i].Is("precision")) { i++; ts.Name = "float"; }
			if (!Kinds.ContainsKey(ts.Name)) throw new SqlErrorException(2715, 16, "Column, parameter, or variable: cannot find data type " + ts.Name + ".");
			if (i < t.Count && t[i].IsOp("("))
			{
				ts.Len = t[i + 1].Is("max") ? -1 : int.Parse(t[i + 1].V, CultureInfo.InvariantCulture);
				i += 2;
				if (t[i].IsOp(",")) { ts.Scale = int.Parse(t[i + 1].V, CultureInfo.InvariantCulture); i += 2; }
				i++;
				// float(n) keeps the float kind for any n, while SQL Server makes float(1) to
				// float(24) a real.
				if (ts.Name is "decimal" or "numeric" or "float") { ts.Prec = ts.Len; ts.Len = 0; }
			}
			if (ts.Name == "sysname") { ts.Name = "nvarchar"; ts.Len = 128; }
			if (ts.Name is "decimal" or "numeric" && ts.Prec == 0) ts.Prec = 18;
			return ts;
		}

		public string Encode()
		{
			if (Name is "decimal" or "numeric") return Name + "_" + Prec + "_" + Scale;
			return Len == 0 ? Name + "_" : Name + "_" + (Len < 0 ? "max" : Len.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>Decodes a SQLite declared type written by Encode; null for anything else (expressions).</summary>
		public static TypeSpec Decode(string decl)
		{
			if (string.IsNullOrEmpty(decl) || !decl.Contains('_')) return null;
			var parts = decl.ToLowerInvariant().Split('_');
			if (!Kinds.ContainsKey(parts[0])) return null;
			var ts = new TypeSpec { Name = parts[0] };
			if (ts.Name is "decimal" or "numeric") { ts.Prec = parts.Length > 1 ? int.Parse(parts[1]) : 18; ts.Scale = parts.Length > 2 ? int.Parse(parts[2]) : 0; }
			else if (parts.Length > 1 && parts[1] != "") ts.Len = parts[1] == "max" ? -1 : int.Parse(parts[1]);
			return ts;
		}

		public ColumnInfo Column()
		{
			var c = new ColumnInfo { Kind = Kind, Precision = (byte)Prec, Scale = (byte)Scale };
			// A varchar, nvarchar or varbinary with no length gets 8000 or 4000 here, while SQL
			// Server gives 1 in a declaration and 30 in CAST or CONVERT.
			c.MaxLength = Kind switch
			{
				SqlKind.Char or SqlKind.VarChar or SqlKind.NChar or SqlKind.NVarChar or SqlKind.VarBinary or SqlKind.Binary =>
					Len == 0 ? (Kind is SqlKind.Char or SqlKind.NChar or SqlKind.Binary ? 1 : (Kind == SqlKind.NVarChar ? 4000 : 8000)) : Len,
				SqlKind.Text or SqlKind.NText or SqlKind.Image => -1,
				_ => 0
			};
			return c;
		}

		public static readonly TypeSpec NVarCharMax = new TypeSpec { Name = "nvarchar", Len = -1 };
	}

	public sealed partial class SqlEngine
	{
		const string DateFormatIso = "yyyy-MM-dd HH:mm:ss.fff";
		string m_dateFormat = "mdy";
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		/// <summary>A client value (RPC parameter) as SQLite stores it.</summary>
		object ToDb(object v, bool fromClient, Ctx ctx) => v switch
		{
			null or DBNull => null,
			DateTime d => d.ToString(DateFormatIso, Inv),
			DateTimeOffset d => d.DateTime.ToString(DateFormatIso, Inv),
			bool b => b ? 1L : 0L,
			byte or sbyte or short or ushort or int or uint or long => Convert.ToInt64(v),
			float or double => Convert.ToDouble(v),
			decimal m => (double)m,
			Guid g => g.ToString().ToUpperInvariant(),
			char c => c.ToString(),
			_ => v
		};

		/// <summary>A SQLite value as the client gets it for a column or parameter of the given kind.</summary>
		object FromDb(object v, SqlKind kind, Ctx ctx)
		{
			if (v == null || v is DBNull) return null;
			try
			{
				switch (kind)
				{
					case SqlKind.Int: return Convert.ToInt32(Num(v), Inv);
					case SqlKind.BigInt: return Convert.ToInt64(Num(v), Inv);
					case SqlKind.SmallInt: return Convert.ToInt16(Num(v), Inv);
					case SqlKind.TinyInt: return Convert.ToByte(Num(v), Inv);
					case SqlKind.Bit: return v is string s ? (s.Equals("true", StringComparison.OrdinalIgnoreCase) || s == "1") : Convert.ToDouble(v, Inv) != 0;
					case SqlKind.Float: return Convert.ToDouble(v, Inv);
					case SqlKind.Real: return Convert.ToSingle(v, Inv);
					case SqlKind.Decimal: case SqlKind.Money: return Convert.ToDecimal(v, Inv);
					case SqlKind.DateTime: case SqlKind.SmallDateTime: case SqlKind.Date:
						var d = ToDate(v);
						return kind == SqlKind.Date ? d.Date : d;
					case SqlKind.VarBinary: case SqlKind.Binary: case SqlKind.Image:
						return v is byte[] ? v : System.Text.Encoding.UTF8.GetBytes(Convert.ToString(v, Inv));
					case SqlKind.UniqueIdentifier: return v is byte[] g ? new Guid(g) : Guid.Parse(Convert.ToString(v, Inv));
					default:
						return v switch { byte[] b => System.Text.Encoding.UTF8.GetString(b), double x => x.ToString("R", Inv), _ => Convert.ToString(v, Inv) };
				}
			}
			catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
			{
				throw new SqlErrorException(245, 16, "Conversion failed when converting the value '" + v + "' to data type " + kind.ToString().ToLowerInvariant() + ".");
			}
		}

		static object Num(object v) => v is string s ? (object)decimal.Parse(s.Trim(), NumberStyles.Float, Inv) : v is double d ? Math.Truncate(d) : v;

		/// <summary>Converts a SQLite value to what a variable or column of type t holds (still in SQLite form).</summary>
		object Coerce(object v, TypeSpec t, Ctx ctx)
		{
			if (v == null || t == null) return v;
			if (t.IsDate) return v is string s && TryDate(s, m_dateFormat, out var d) ? Iso(d, t) : v is long or double ? Iso(ToDate(v), t) : v is string ? throw DateError() : v;
			if (t.Kind == SqlKind.Bit) return v is string b ? (b.Equals("true", StringComparison.OrdinalIgnoreCase) || b.Trim() == "1" ? 1L : b.Equals("false", StringComparison.OrdinalIgnoreCase) || b.Trim() == "0" ? 0L : throw ConvError(v, t)) : Convert.ToDouble(v, Inv) != 0 ? 1L : 0L;
			if (t.IsInteger) { try { return Convert.ToInt64(Num(v), Inv); } catch (FormatException) { throw ConvError(v, t); } }
			// decimal and money are held as double and not rounded to the declared scale, so
			// 1.2345 cast to decimal(10,2) stays 1.2345 here, where SQL Server gives 1.23.
			if (t.Kind is SqlKind.Float or SqlKind.Real or SqlKind.Decimal or SqlKind.Money) { try { return Convert.ToDouble(v is string s2 ? s2.Trim() : v, Inv); } catch (FormatException) { throw ConvError(v, t); } }
			if (t.IsString)
			{
				string s = v switch { byte[] b2 => System.Text.Encoding.UTF8.GetString(b2), double x => x.ToString("R", Inv), _ => Convert.ToString(v, Inv) };
				// char(n) and nchar(n) values are only cut to the length, not padded with spaces
				// up to it as SQL Server pads them.
				return t.Len > 0 && s.Length > t.Len ? s.Substring(0, t.Len) : s;
			}
			if (t.IsBinary) return v is string s3 ? System.Text.Encoding.UTF8.GetBytes(s3) : v;
			return v;
		}

		static SqlErrorException ConvError(object v, TypeSpec t) =>
			new SqlErrorException(245, 16, "Conversion failed when converting the value '" + v + "' to data type " + t.Name + ".");
		static SqlErrorException DateError() => new SqlErrorException(241, 16, "Conversion failed when converting date and/or time from character string.");

		static string Iso(DateTime d, TypeSpec t) =>
			t?.Kind == SqlKind.Date ? d.ToString("yyyy-MM-dd", Inv) : t?.Kind == SqlKind.SmallDateTime ? new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0).AddMinutes(d.Second >= 30 ? 1 : 0).ToString(DateFormatIso, Inv) : d.ToString(DateFormatIso, Inv);

		DateTime ToDate(object v)
		{
			if (v is string s) return TryDate(s, m_dateFormat, out var d) ? d : throw DateError();
			if (v is long or double) return new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v, Inv));
			throw DateError();
		}

		static readonly string[] IsoForms = { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyy/MM/dd", "yyyy/MM/dd HH:mm:ss" };

		static bool TryDate(string s, string dateFormat, out DateTime d)
		{
			s = s.Trim();
			if (DateTime.TryParseExact(s, IsoForms, Inv, DateTimeStyles.None, out d)) return true;
			var m = System.Text.RegularExpressions.Regex.Match(s, @"^(\d{1,4})[/.\-](\d{1,2})[/.\-](\d{1,4})(?:\s+(.*))?$");
			if (m.Success)
			{
				int a = int.Parse(m.Groups[1].Value), b = int.Parse(m.Groups[2].Value), c = int.Parse(m.Groups[3].Value);
				int y, mo, day;
				if (m.Groups[1].Value.Length == 4) { y = a; mo = b; day = c; }
				else if (dateFormat == "dmy") { day = a; mo = b; y = c; }
				else if (dateFormat == "ymd") { y = a; mo = b; day = c; }
				else { mo = a; day = b; y = c; }
				if (y < 100) y += y < 50 ? 2000 : 1900;
				TimeSpan time = TimeSpan.Zero;
				if (m.Groups[4].Success && m.Groups[4].Value.Length > 0)
				{
					if (!DateTime.TryParse("2000-01-01 " + m.Groups[4].Value, Inv, DateTimeStyles.None, out var tt)) return false;
					time = tt.TimeOfDay;
				}
				if (mo < 1 || mo > 12 || day < 1 || day > DateTime.DaysInMonth(y, mo)) return false;
				d = new DateTime(y, mo, day) + time;
				return true;
			}
			return DateTime.TryParse(s, Inv, DateTimeStyles.None, out d);
		}

		/// <summary>Column metadata from the SQLite declared type, or from the values of an expression column.</summary>
		static ColumnInfo ColumnOf(string decl, IEnumerable<object> values)
		{
			var ts = TypeSpec.Decode(decl);
			if (ts != null) return ts.Column();
			var vals = values.Where(v => v != null).ToList();
			if (vals.Count == 0)
				return decl is "TEXT" ? TypeSpec.NVarCharMax.Column() : new ColumnInfo { Kind = SqlKind.NVarChar, MaxLength = 4000 };
			if (vals.All(v => v is long)) return new ColumnInfo { Kind = vals.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? SqlKind.Int : SqlKind.BigInt };
			if (vals.All(v => v is long or double)) return new ColumnInfo { Kind = SqlKind.Float };
			if (vals.All(v => v is byte[])) return new ColumnInfo { Kind = SqlKind.VarBinary, MaxLength = -1 };
			if (vals.All(v => v is string s && s.Length == 23 && DateTime.TryParseExact(s, DateFormatIso, Inv, DateTimeStyles.None, out _)))
				return new ColumnInfo { Kind = SqlKind.DateTime };
			int len = vals.Max(v => Convert.ToString(v, Inv).Length);
			return new ColumnInfo { Kind = SqlKind.NVarChar, MaxLength = len > 4000 ? -1 : 4000 };
		}

		// ---- functions registered on every connection ----

		void RegisterFunctions(SqliteConnection c)
		{
			c.CreateFunction("__len", (object s) => s == null ? (object)null : (long)Convert.ToString(s, Inv).TrimEnd(' ').Length, true);
			c.CreateFunction("__charindex", (string n, string h) => n == null || h == null ? (object)null : (long)h.IndexOf(n, StringComparison.OrdinalIgnoreCase) + 1, true);
			c.CreateFunction("__charindex", (string n, string h, long s) => n == null || h == null ? (object)null : (long)h.IndexOf(n, (int)Math.Max(0, Math.Min(h.Length, s - 1)), StringComparison.OrdinalIgnoreCase) + 1, true);
			c.CreateFunction("__right", (string s, long n) => s == null ? null : n >= s.Length ? s : s.Substring(s.Length - (int)n), true);
			// SPACE with a negative count throws from new string here, where SQL Server returns
			// NULL.
			c.CreateFunction("__space", (long n) => new string(' ', (int)n), true);
			c.CreateFunction("__replicate", (string s, long n) => s == null ? null : string.Concat(Enumerable.Repeat(s, (int)Math.Max(0, n))), true);
			c.CreateFunction("__isnumeric", (object v) => v is long or double || (v is string s && double.TryParse(s, NumberStyles.Float, Inv, out _)) ? 1L : 0L, true);
			c.CreateFunction("__newid", () => Guid.NewGuid().ToString().ToUpperInvariant(), false);
			c.CreateFunction("__objname", (string n) => n == null ? null : StripSchema(n), true);
			c.CreateFunction("__objid", (string n) => ObjectId(n), true);
			c.CreateFunction("__typeinfo", (string decl, string what) => TypeInfo(decl, what), true);
			c.CreateFunction("__convert", (string type, object v) => ConvertSql(type, v, null), false);
			c.CreateFunction("__convert", (string type, object v, object style) => ConvertSql(type, v, style == null ? null : Convert.ToInt32(style, Inv)), false);
			c.CreateFunction("__dateadd", (string part, long n, object d) => d == null ? null : DateAdd(part, n, ToDate(d)).ToString(DateFormatIso, Inv), false);
			c.CreateFunction("__datediff", (string part, object a, object b) => a == null || b == null ? (object)null : DateDiff(part, ToDate(a), ToDate(b)), false);
			c.CreateFunction("__datepart", (string part, object d) => d == null ? (object)null : (long)DatePart(part, ToDate(d)), false);
			c.CreateFunction("__datename", (string part, object d) => d == null ? null : part.ToLowerInvariant() is "month" or "mm" or "m" ? ToDate(d).ToString("MMMM", Inv) : part.ToLowerInvariant() is "weekday" or "dw" ? ToDate(d).DayOfWeek.ToString() : DatePart(part, ToDate(d)).ToString(Inv), false);
		}

		static long ObjectId(string name)
		{
			if (name == null) return 0;
			uint h = 2166136261;
			foreach (char ch in name.ToLowerInvariant()) { h ^= ch; h *= 16777619; }
			// Object ids come from a hash of the lower-cased name, so a given name always gets the
			// same id and a rename changes it, unlike SQL Server, which assigns an id when the
			// object is created.
			return (h & 0x3FFFFFFF) + 1000;
		}

		static object TypeInfo(string decl, string what)
		{
			var t = TypeSpec.Decode(decl);
			if (t == null) return null;
			var c = t.Column();
			bool unicode = t.Kind is SqlKind.NVarChar or SqlKind.NChar or SqlKind.NText;
			return what switch
			{
				"type" => t.Name,
				"type_id" => (long)(t.Name switch
				{
					"int" or "integer" => 56, "bigint" => 127, "smallint" => 52, "tinyint" => 48, "bit" => 104, "float" => 62, "real" => 59,
					"decimal" => 106, "numeric" => 108, "money" => 60, "datetime" => 61, "smalldatetime" => 58, "date" => 40, "char" => 175,
					"varchar" => 167, "nchar" => 239, "nvarchar" => 231, "text" => 35, "ntext" => 99, "varbinary" => 165, "binary" => 173,
					"image" => 34, "uniqueidentifier" => 36, _ => 0
				}),
				"char_length" => t.IsString || t.IsBinary ? (object)(long)(c.MaxLength == -1 ? (t.Kind is SqlKind.Text or SqlKind.NText or SqlKind.Image ? int.MaxValue : -1) : c.MaxLength) : null,
				"max_length" => (long)(c.MaxLength == -1 ? (t.Kind is SqlKind.Text or SqlKind.NText or SqlKind.Image ? 16 : -1) :
					t.IsString || t.IsBinary ? c.MaxLength * (unicode ? 2 : 1) : t.Kind switch
					{
						SqlKind.BigInt or SqlKind.Float or SqlKind.DateTime or SqlKind.Money => 8, SqlKind.SmallInt => 2, SqlKind.TinyInt or SqlKind.Bit => 1,
						SqlKind.Date => 3, SqlKind.Decimal => 9, SqlKind.UniqueIdentifier => 16, _ => 4
					}),
				"precision" => (long)(t.Kind switch { SqlKind.Int => 10, SqlKind.BigInt => 19, SqlKind.SmallInt => 5, SqlKind.TinyInt => 3, SqlKind.Bit => 1, SqlKind.Float => 53, SqlKind.Decimal => t.Prec, SqlKind.Money => 19, SqlKind.DateTime => 23, _ => 0 }),
				"scale" => (long)t.Scale,
				_ => null
			};
		}

		object ConvertSql(string type, object v, int? style)
		{
			var t = TypeSpec.Decode(type);
			if (v == null) return null;
			if (t.IsString && style != null && v is string ds && TryDate(ds, m_dateFormat, out var dd) && ds.Length >= 10)
				return Coerce(FormatDate(dd, style.Value), t, null);
			if (t.IsDate && style != null && v is string s)
			{
				int st = style.Value % 100;
				string fmt = st is 3 or 4 or 5 ? "dmy" : st is 1 ? "mdy" : st is 11 or 12 or 20 or 21 or 23 or 26 ? "ymd" : m_dateFormat;
				return TryDate(s, fmt, out var d) ? Iso(d, t) : throw DateError();
			}
			if (t.IsString && v is double x && x == Math.Floor(x) && Math.Abs(x) < 1e15) return Coerce(((long)x).ToString(Inv) + (t.Len == 0 ? "" : ""), t, null);
			return Coerce(v, t, null);
		}

		/// <summary>
		/// Styles not listed, such as 9 or 113, fall to the last format here, while SQL Server has
		/// a format of its own for each.
		/// </summary>
		static string FormatDate(DateTime d, int style) => style switch
		{
			1 => d.ToString("MM/dd/yy", Inv), 101 => d.ToString("MM/dd/yyyy", Inv),
			3 => d.ToString("dd/MM/yy", Inv), 103 => d.ToString("dd/MM/yyyy", Inv),
			4 => d.ToString("dd.MM.yy", Inv), 104 => d.ToString("dd.MM.yyyy", Inv),
			5 => d.ToString("dd-MM-yy", Inv), 105 => d.ToString("dd-MM-yyyy", Inv),
			6 => d.ToString("dd MMM yy", Inv), 106 => d.ToString("dd MMM yyyy", Inv),
			8 or 108 => d.ToString("HH:mm:ss", Inv),
			10 => d.ToString("MM-dd-yy", Inv), 110 => d.ToString("MM-dd-yyyy", Inv),
			11 => d.ToString("yy/MM/dd", Inv), 111 => d.ToString("yyyy/MM/dd", Inv),
			12 => d.ToString("yyMMdd", Inv), 112 => d.ToString("yyyyMMdd", Inv),
			20 or 120 => d.ToString("yyyy-MM-dd HH:mm:ss", Inv),
			21 or 121 => d.ToString(DateFormatIso, Inv),
			23 => d.ToString("yyyy-MM-dd", Inv),
			126 => d.ToString("yyyy-MM-ddTHH:mm:ss.fff", Inv),
			_ => d.ToString("MMM dd yyyy  h:mmtt", Inv)
		};

		static DateTime DateAdd(string part, long n, DateTime d) => part.ToLowerInvariant() switch
		{
			"year" or "yy" or "yyyy" => d.AddYears((int)n),
			"quarter" or "qq" or "q" => d.AddMonths(3 * (int)n),
			"month" or "mm" or "m" => d.AddMonths((int)n),
			"day" or "dd" or "d" or "dayofyear" or "dy" or "y" or "weekday" or "dw" => d.AddDays(n),
			"week" or "wk" or "ww" => d.AddDays(7 * n),
			"hour" or "hh" => d.AddHours(n),
			"minute" or "mi" or "n" => d.AddMinutes(n),
			"second" or "ss" or "s" => d.AddSeconds(n),
			"millisecond" or "ms" => d.AddMilliseconds(n),
			_ => throw new SqlErrorException(155, 15, "'" + part + "' is not a recognized dateadd option.")
		};

		static long DateDiff(string part, DateTime a, DateTime b) => part.ToLowerInvariant() switch
		{
			"year" or "yy" or "yyyy" => b.Year - a.Year,
			"quarter" or "qq" or "q" => (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3,
			"month" or "mm" or "m" => (b.Year - a.Year) * 12 + b.Month - a.Month,
			"day" or "dd" or "d" or "dayofyear" or "dy" or "y" => (long)(b.Date - a.Date).TotalDays,
			"week" or "wk" or "ww" => (long)((b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).TotalDays / 7),
			"hour" or "hh" => (long)(Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour,
			"minute" or "mi" or "n" => (long)(Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute,
			"second" or "ss" or "s" => (long)(Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond,
			"millisecond" or "ms" => (long)(b - a).TotalMilliseconds,
			_ => throw new SqlErrorException(155, 15, "'" + part + "' is not a recognized datediff option.")
		};

		static long Trunc(DateTime d, long unit) => d.Ticks - d.Ticks % unit;

		/// <summary>
		/// weekday always counts Sunday as 1 here; SET DATEFIRST, which shifts this in SQL Server,
		/// has no effect.
		/// </summary>
		static int DatePart(string part, DateTime d) => part.ToLowerInvariant() switch
		{
			"year" or "yy" or "yyyy" => d.Year,
			"quarter" or "qq" or "q" => (d.Month - 1) / 3 + 1,
			"month" or "mm" or "m" => d.Month,
			"day" or "dd" or "d" => d.Day,
			"dayofyear" or "dy" or "y" => d.DayOfYear,
			"weekday" or "dw" => (int)d.DayOfWeek + 1,
			"hour" or "hh" => d.Hour,
			"minute" or "mi" or "n" => d.Minute,
			"second" or "ss" or "s" => d.Second,
			"millisecond" or "ms" => d.Millisecond,
			_ => throw new SqlErrorException(155, 15, "'" + part + "' is not a recognized datepart option.")
		};

		// ---- catalog views (TEMP views on every connection) ----

		static readonly string[] CatalogNames =
		{
			"sys.objects", "sys.tables", "sys.views", "sys.procedures", "sys.columns", "sys.key_constraints", "sys.types",
			"INFORMATION_SCHEMA.TABLES", "INFORMATION_SCHEMA.COLUMNS"
		};

		static string UserOf(string p) => p + "name NOT LIKE 'sqlite!_%' ESCAPE '!' AND " + p + "name NOT LIKE '!_!_ss!_%' ESCAPE '!'";
		static readonly string UserObjects = UserOf("");

		/// <summary>
		/// schema_id is always 1, principal_id NULL and is_ms_shipped 0 in these views, and
		/// TABLE_CATALOG is NULL where SQL Server gives the current database name.
		/// </summary>
		static readonly string CatalogViews =
			"CREATE TEMP VIEW IF NOT EXISTS \"sys.objects\" AS " +
			"SELECT name COLLATE NOCASE AS name, __objid(name) AS object_id, NULL AS principal_id, 1 AS schema_id, 0 AS parent_object_id, " +
			"CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS type, CASE type WHEN 'table' THEN 'USER_TABLE' ELSE 'VIEW' END AS type_desc, 0 AS is_ms_shipped " +
			"FROM main.sqlite_master WHERE type IN ('table','view') AND " + UserObjects + " " +
			"UNION ALL SELECT name, __objid(name), NULL, 1, 0, 'P', 'SQL_STORED_PROCEDURE', 0 FROM main.__ss_modules WHERE type = 'P' " +
			"UNION ALL SELECT name, __objid(name), NULL, 1, __objid(tbl_name), CASE WHEN name LIKE 'PK%' THEN 'PK' ELSE 'UQ' END, " +
			"CASE WHEN name LIKE 'PK%' THEN 'PRIMARY_KEY_CONSTRAINT' ELSE 'UNIQUE_CONSTRAINT' END, 0 FROM main.sqlite_master " +
			"WHERE type = 'index' AND sql LIKE 'CREATE UNIQUE%' AND " + UserObjects + " " +
			"UNION ALL SELECT name, __objid(name), NULL, 1, __objid(tbl), type, CASE type WHEN 'F' THEN 'FOREIGN_KEY_CONSTRAINT' WHEN 'D' THEN 'DEFAULT_CONSTRAINT' ELSE 'CHECK_CONSTRAINT' END, 0 " +
			"FROM main.__ss_constraints;" +
			"CREATE TEMP VIEW IF NOT EXISTS \"sys.tables\" AS SELECT * FROM \"sys.objects\" WHERE type = 'U';" +
			"CREATE TEMP VIEW IF NOT EXISTS \"sys.views\" AS SELECT * FROM \"sys.objects\" WHERE type = 'V';" +
			"CREATE TEMP VIEW IF NOT EXISTS \"sys.procedures\" AS SELECT * FROM \"sys.objects\" WHERE type = 'P';" +
			"CREATE TEMP VIEW IF NOT EXISTS \"sys.key_constraints\" AS SELECT * FROM \"sys.objects\" WHERE type IN ('PK','UQ');" +
			"CREATE TEMP VIEW IF NOT EXISTS \"sys.columns\" AS " +
			"SELECT __objid(m.name) AS object_id, p.name COLLATE NOCASE AS name, p.cid + 1 AS column_id, __typeinfo(p.type,'type_id') AS system_type_id, " +
			"__typeinfo(p.type,'type_id') AS user_type_id, __typeinfo(p.type,'max_length') AS max_length, __typeinfo(p.type,'precision') AS precision, " +
			"__typeinfo(p.type,'scale') AS scale, CASE WHEN p.\"notnull\" OR i.col IS NOT NULL THEN 0 ELSE 1 END AS is_nullable, " +
			"CASE WHEN i.col IS NOT NULL THEN 1 ELSE 0 END AS is_identity " +
			"FROM main.sqlite_master m JOIN pragma_table_info(m.name, 'main') p LEFT JOIN main.__ss_ident i ON i.tbl = m.name AND i.col = p.name COLLATE NOCASE " +
			"WHERE m.type IN ('table','view') AND " + UserOf("m.") + ";" +
			"CREATE TEMP VIEW IF NOT EXISTS \"sys.types\" AS SELECT column1 AS name, column2 AS system_type_id, column2 AS user_type_id FROM (VALUES " +
			"('int',56),('bigint',127),('smallint',52),('tinyint',48),('bit',104),('float',62),('real',59),('decimal',106),('numeric',108),('money',60)," +
			"('datetime',61),('smalldatetime',58),('date',40),('char',175),('varchar',167),('nchar',239),('nvarchar',231),('text',35),('ntext',99)," +
			"('varbinary',165),('binary',173),('image',34),('uniqueidentifier',36));" +
			"CREATE TEMP VIEW IF NOT EXISTS \"INFORMATION_SCHEMA.TABLES\" AS SELECT NULL AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name COLLATE NOCASE AS TABLE_NAME, " +
			"CASE type WHEN 'table' THEN 'BASE TABLE' ELSE 'VIEW' END AS TABLE_TYPE FROM main.sqlite_master WHERE type IN ('table','view') AND " + UserObjects + ";" +
			"CREATE TEMP VIEW IF NOT EXISTS \"INFORMATION_SCHEMA.COLUMNS\" AS SELECT NULL AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, m.name COLLATE NOCASE AS TABLE_NAME, " +
			"p.name COLLATE NOCASE AS COLUMN_NAME, p.cid + 1 AS ORDINAL_POSITION, p.dflt_value AS COLUMN_DEFAULT, CASE WHEN p.\"notnull\" THEN 'NO' ELSE 'YES' END AS IS_NULLABLE, " +
			"__typeinfo(p.type,'type') COLLATE NOCASE AS DATA_TYPE, __typeinfo(p.type,'char_length') AS CHARACTER_MAXIMUM_LENGTH, " +
			"__typeinfo(p.type,'precision') AS NUMERIC_PRECISION, __typeinfo(p.type,'scale') AS NUMERIC_SCALE " +
			"FROM main.sqlite_master m JOIN pragma_table_info(m.name, 'main') p WHERE m.type IN ('table','view') AND " + UserOf("m.") + ";";
	}
}
