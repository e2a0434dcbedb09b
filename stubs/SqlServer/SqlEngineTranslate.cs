// Stand-in for Microsoft SQL Server: translation of one T-SQL statement into SQLite's dialect.
using System.Text;

namespace SqlServerStandIn
{
	public sealed partial class SqlEngine
	{
		const string NowSql = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";

		static readonly HashSet<string> TableHints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{ "NOLOCK", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READUNCOMMITTED", "READCOMMITTED", "TABLOCK", "TABLOCKX", "PAGLOCK", "XLOCK", "NOWAIT", "READPAST", "SERIALIZABLE", "INDEX" };

		static readonly System.Text.RegularExpressions.Regex ClientDate = new System.Text.RegularExpressions.Regex(@"^\s*\d{1,2}/\d{1,2}/\d{4}(\s+\d{1,2}:\d{2}(:\d{2}(\.\d+)?)?(\s*[AaPp][Mm])?)?\s*$");

		/// <summary>Translates a statement; variables become SQLite parameters collected in binds.</summary>
		string Translate(Ctx ctx, List<Tok> toks, out Dictionary<string, object> binds)
		{
			binds = new Dictionary<string, object>();
			var t = Preprocess(ctx, toks);
			var sb = new StringBuilder();
			Emit(ctx, t, 0, t.Count, sb, binds);
			return sb.ToString();
		}

		List<Tok> Preprocess(Ctx ctx, List<Tok> src)
		{
			var t = new List<Tok>();
			for (int i = 0; i < src.Count; i++)
			{
				var k = src[i];
				// db.dbo.name, db..name
				if (k.IsName && i + 2 < src.Count && src[i + 1].IsOp(".") && (src[i + 2].IsOp(".") || (src[i + 2].Is("dbo") && i + 3 < src.Count && src[i + 3].IsOp("."))) && !k.Is("dbo"))
				{
					// Names in another database are refused here, while SQL Server resolves
					// three-part names across databases.
					if (!string.Equals(k.V, ctx.Session.Database, StringComparison.OrdinalIgnoreCase))
						throw Refused("the name " + Lexer.Text(src.Skip(i).Take(5)) + " in another database");
					i += src[i + 2].IsOp(".") ? 2 : 3;
					continue;
				}
				if ((k.Is("dbo") || (k.K == TK.QIdent && k.V.Equals("dbo", StringComparison.OrdinalIgnoreCase))) && i + 2 < src.Count && src[i + 1].IsOp(".") && src[i + 2].IsName)
				{
					i++;
					continue;
				}
				if ((k.Is("sys") || k.Is("INFORMATION_SCHEMA")) && i + 2 < src.Count && src[i + 1].IsOp(".") && src[i + 2].IsName)
				{
					string view = (k.Is("sys") ? "sys." : "INFORMATION_SCHEMA.") + src[i + 2].V.ToLowerInvariant();
					// Only the catalog views listed in CatalogNames are known here, and any other,
					// such as sys.indexes, is refused, though SQL Server provides it.
					if (!CatalogNames.Contains(view, StringComparer.OrdinalIgnoreCase)) throw Refused("the catalog view " + view);
					t.Add(new Tok(TK.QIdent, view));
					i += 2;
					continue;
				}
				if (k.Is("WITH") && i + 2 < src.Count && src[i + 1].IsOp("(") && src[i + 2].K == TK.Ident && TableHints.Contains(src[i + 2].V))
				{
					// Table hints are dropped, so NOLOCK, UPDLOCK, READPAST and the rest change no
					// locking or reading behaviour here.
					i = Close(src, i + 1);
					continue;
				}
				t.Add(k);
			}
			// TOP n → LIMIT n at the end of that SELECT
			for (int i = t.Count - 1; i >= 0; i--)
			{
				if (!t[i].Is("SELECT")) continue;
				int j = i + 1;
				if (j < t.Count && (t[j].Is("DISTINCT") || t[j].Is("ALL"))) j++;
				if (j >= t.Count || !t[j].Is("TOP")) continue;
				List<Tok> count;
				int after;
				if (t[j + 1].IsOp("(")) { int c = Close(t, j + 1); count = t.GetRange(j + 2, c - j - 2); after = c + 1; }
				else { count = new List<Tok> { t[j + 1] }; after = j + 2; }
				bool percent = after < t.Count && t[after].Is("PERCENT");
				if (percent) after++;
				if (after < t.Count && t[after].Is("WITH") && after + 1 < t.Count && t[after + 1].Is("TIES")) after += 2;
				t.RemoveRange(j, after - j);
				// TOP n PERCENT is removed with no limit in its place, so every row comes back,
				// unlike SQL Server; WITH TIES is dropped too, so rows tied with the last one are
				// not added.
				if (percent) continue;
				int depth = 0, end = t.Count;
				for (int m = j; m < t.Count; m++)
				{
					if (t[m].IsOp("(")) depth++;
					else if (t[m].IsOp(")") && --depth < 0) { end = m; break; }
					else if (depth == 0 && (t[m].IsOp(";") || t[m].Is("UNION") || t[m].Is("EXCEPT") || t[m].Is("INTERSECT"))) { end = m; break; }
				}
				var limit = new List<Tok> { new Tok(TK.Ident, "LIMIT"), new Tok(TK.Op, "(") };
				limit.AddRange(count);
				limit.Add(new Tok(TK.Op, ")"));
				t.InsertRange(end, limit);
			}
			return NestJoins(t);
		}

		/// <summary>T-SQL's nested form "A JOIN B JOIN C ON c1 ON c2" becomes "A JOIN (B JOIN C ON c1) ON c2".</summary>
		static List<Tok> NestJoins(List<Tok> t)
		{
			for (int i = 0; i < t.Count; i++)
			{
				if (!t[i].Is("JOIN")) continue;
				int depth = 0, jn = 0, on = 0, outerOn = -1;
				for (int j = i + 1; j < t.Count; j++)
				{
					if (t[j].IsOp("(")) depth++;
					else if (t[j].IsOp(")")) { if (--depth < 0) break; }
					else if (depth == 0)
					{
						if (t[j].Is("JOIN")) jn++;
						else if (t[j].Is("ON")) { if (++on > jn) { if (jn > 0) outerOn = j; break; } }
						else if (t[j].Is("WHERE") || t[j].Is("GROUP") || t[j].Is("ORDER") || t[j].Is("HAVING") || t[j].Is("UNION") || t[j].IsOp(";")) break;
					}
				}
				if (outerOn < 0) continue;
				bool inner = !(i > 0 && (t[i - 1].Is("OUTER") || t[i - 1].Is("LEFT") || t[i - 1].Is("RIGHT") || t[i - 1].Is("FULL")));
				int lastOn = -1;
				depth = 0;
				for (int j = i + 1; j < outerOn; j++)
				{
					if (t[j].IsOp("(")) depth++;
					else if (t[j].IsOp(")")) depth--;
					else if (depth == 0 && (t[j].Is("LEFT") || t[j].Is("RIGHT") || t[j].Is("FULL") || t[j].Is("OUTER") || t[j].Is("CROSS"))) inner = false;
					else if (depth == 0 && t[j].Is("ON")) lastOn = j;
				}
				if (!inner)
				{
					// outer joins keep their nesting, in parentheses
					t.Insert(outerOn, new Tok(TK.Op, ")"));
					t.Insert(i + 1, new Tok(TK.Op, "("));
					continue;
				}
				// inner joins only: A JOIN B JOIN C ON c1 ON c2 = A JOIN B JOIN C ON (c1) AND (c2)
				int condEnd = outerOn + 1;
				depth = 0;
				for (; condEnd < t.Count; condEnd++)
				{
					var k = t[condEnd];
					if (k.IsOp("(")) depth++;
					else if (k.IsOp(")")) { if (--depth < 0) break; }
					else if (depth == 0 && (IsJoinWord(k) || k.Is("ON") || k.Is("WHERE") || k.Is("GROUP") || k.Is("ORDER") || k.Is("HAVING") || k.Is("UNION") || k.IsOp(";"))) break;
				}
				var c2 = t.GetRange(outerOn + 1, condEnd - outerOn - 1);
				var c1 = t.GetRange(lastOn + 1, outerOn - lastOn - 1);
				var merged = new List<Tok> { new Tok(TK.Op, "(") };
				merged.AddRange(c1);
				merged.Add(new Tok(TK.Op, ")"));
				merged.Add(new Tok(TK.Ident, "AND"));
				merged.Add(new Tok(TK.Op, "("));
				merged.AddRange(c2);
				merged.Add(new Tok(TK.Op, ")"));
				t.RemoveRange(lastOn + 1, condEnd - lastOn - 1);
				t.InsertRange(lastOn + 1, merged);
				i--;
			}
			// a qualified column in a select list is named by its last part, as SQL Server does
			for (int i = 0; i < t.Count; i++)
			{
				if (!t[i].Is("SELECT")) continue;
				int depth = 0, start = i + 1;
				for (int j = i + 1; j <= t.Count; j++)
				{
					var k = j < t.Count ? t[j] : null;
					if (k != null && k.IsOp("(")) depth++;
					else if (k != null && k.IsOp(")")) { if (--depth < 0) k = null; }
					bool end = k == null || (depth == 0 && (k.IsOp(",") || k.Is("FROM") || k.Is("INTO") || k.Is("WHERE") || k.Is("UNION") || k.Is("ORDER") || k.Is("GROUP") || k.IsOp(";")));
					if (!end) continue;
					int n = j - start;
					if (n >= 3 && n % 2 == 1 && Enumerable.Range(0, n).All(m => m % 2 == 0 ? t[start + m].IsName : t[start + m].IsOp(".")))
					{
						t.Insert(j, new Tok(TK.QIdent, t[j - 1].V));
						t.Insert(j, new Tok(TK.Ident, "AS"));
						j += 2;
					}
					start = j + 1;
					if (k == null || !k.IsOp(",")) break;
				}
			}
			return t;
		}

		void Emit(Ctx ctx, List<Tok> t, int from, int to, StringBuilder sb, Dictionary<string, object> binds)
		{
			for (int i = from; i < to; i++)
			{
				var k = t[i];
				sb.Append(' ');
				switch (k.K)
				{
					case TK.Str: sb.Append('\'').Append(k.V.Replace("'", "''")).Append('\''); break;
					case TK.Bin: sb.Append("X'").Append(k.V.Length % 2 == 1 ? "0" + k.V : k.V).Append('\''); break;
					case TK.Num: sb.Append(k.V); break;
					case TK.QIdent: sb.Append('"').Append(k.V.Replace("\"", "\"\"")).Append('"'); break;
					case TK.Var: sb.Append(Bind(ctx, k.V, binds)); break;
					case TK.Op:
						// + becomes || only when one side looks like text, so between two text
						// columns SQLite's + adds them as numbers, where SQL Server concatenates
						// by type.
						if (k.V == "+" && (IsStringy(ctx, t, i - 1) || IsStringy(ctx, t, i + 1))) sb.Append("||");
						else if (k.V == "!<") sb.Append(">=");
						else if (k.V == "!>") sb.Append("<=");
						else sb.Append(k.V);
						break;
					case TK.Ident:
						if (i + 1 < to && t[i + 1].IsOp("(") && !IsKeywordBeforeParen(k)) { i = Function(ctx, t, i, sb, binds); break; }
						if (k.Is("CURRENT_TIMESTAMP")) { sb.Append(NowSql); break; }
						// Every collation becomes NOCASE, so a case-sensitive collation named in
						// T-SQL still compares without regard to case here.
						if (k.Is("COLLATE") && i + 1 < to) { sb.Append("COLLATE NOCASE"); i++; break; }
						sb.Append(k.V);
						break;
				}
			}
		}

		static bool IsKeywordBeforeParen(Tok k) =>
			k.Is("IN") || k.Is("EXISTS") || k.Is("VALUES") || k.Is("AS") || k.Is("ON") || k.Is("AND") || k.Is("OR") || k.Is("NOT") ||
			k.Is("WHERE") || k.Is("SELECT") || k.Is("FROM") || k.Is("JOIN") || k.Is("INTO") || k.Is("OVER") || k.Is("THEN") || k.Is("ELSE") ||
			k.Is("WHEN") || k.Is("LIMIT") || k.Is("BY") || k.Is("IS") || k.Is("LIKE") || k.Is("SET") || k.Is("CASE") || k.Is("RETURN") ||
			k.Is("UNION") || k.Is("ALL") || k.Is("DISTINCT") || k.Is("END") || k.Is("HAVING") || k.Is("OUTER") || k.Is("INNER");

		bool IsStringy(Ctx ctx, List<Tok> t, int i)
		{
			if (i < 0 || i >= t.Count) return false;
			var k = t[i];
			if (k.K == TK.Str) return true;
			if (k.K == TK.Var && ctx.Vars.TryGetValue(k.V, out var v)) return v.Type.IsString;
			if (k.IsOp(")"))
			{
				// a call such as QUOTENAME(...) or CAST(... AS VARCHAR(n)) just before
				int depth = 0;
				for (int j = i; j >= 0; j--)
				{
					if (t[j].IsOp(")")) depth++;
					else if (t[j].IsOp("(") && --depth == 0)
					{
						if (j > 0 && (t[j - 1].Is("QUOTENAME") || t[j - 1].Is("CONCAT") || t[j - 1].Is("TRIM") || t[j - 1].Is("LTRIM") || t[j - 1].Is("RTRIM") || t[j - 1].Is("SUBSTRING") || t[j - 1].Is("REPLACE") || t[j - 1].Is("UPPER") || t[j - 1].Is("LOWER"))) return true;
						if (j > 0 && (t[j - 1].Is("CAST") || t[j - 1].Is("CONVERT")))
							return t.Skip(j).Take(i - j).Any(x => x.Is("VARCHAR") || x.Is("NVARCHAR") || x.Is("CHAR") || x.Is("NCHAR"));
						return false;
					}
				}
			}
			if (k.IsName && i + 1 < t.Count && t[i + 1].IsOp("(") && (k.Is("QUOTENAME") || k.Is("CONCAT") || k.Is("TRIM") || k.Is("LTRIM") || k.Is("RTRIM") || k.Is("CAST") || k.Is("CONVERT")))
				return true;
			return false;
		}

		string Bind(Ctx ctx, string name, Dictionary<string, object> binds)
		{
			object v;
			if (name.StartsWith("@@"))
			{
				switch (name.ToUpperInvariant())
				{
					case "@@IDENTITY": v = State(ctx.Session).Identity; break;
					case "@@ROWCOUNT": v = ctx.RowCount; break;
					// @@ERROR and @@TRANCOUNT are always 0 and @@FETCH_STATUS always -1 here,
					// unlike SQL Server, which reports the last error, the open transaction count
					// and the last fetch result.
					case "@@ERROR": case "@@TRANCOUNT": v = 0L; break;
					case "@@FETCH_STATUS": v = -1L; break;
					case "@@SPID": v = 51L; break;
					case "@@VERSION": v = "Microsoft SQL Server stand-in (SQLite)"; break;
					case "@@SERVERNAME": case "@@SERVICENAME": v = "STANDIN"; break;
					default: throw new SqlErrorException(137, 15, "Must declare the scalar variable \"" + name + "\".");
				}
			}
			else
			{
				if (!ctx.Vars.TryGetValue(name, out var var)) throw new SqlErrorException(137, 15, "Must declare the scalar variable \"" + name + "\".");
				v = var.Value;
				// a client's text parameter holding a date such as 3/1/2024 is compared and stored as a date
				if (var.FromClientText && v is string s && ClientDate.IsMatch(s) && TryDate(s, m_dateFormat, out var d)) v = Iso(d, null);
			}
			string key = "@v" + binds.Count;
			binds[key] = v;
			return key;
		}

		/// <summary>Emits a function call at t[i] (name, then its parenthesised arguments); returns the index of its ')'.</summary>
		int Function(Ctx ctx, List<Tok> t, int i, StringBuilder sb, Dictionary<string, object> binds)
		{
			int close = Close(t, i + 1);
			var args = SplitArgs(t, i + 2, close);
			string name = t[i].V.ToLowerInvariant();
			string A(int n) { var s = new StringBuilder(); Emit(ctx, args[n], 0, args[n].Count, s, binds); return s.ToString(); }
			string All(string fn) => fn + "(" + string.Join(",", Enumerable.Range(0, args.Count).Select(A)) + ")";
			string Lit(string s) => "'" + s.Replace("'", "''") + "'";
			switch (name)
			{
				case "isnull": sb.Append(All("ifnull")); break;
				case "getdate": case "sysdatetime": case "current_timestamp": sb.Append(NowSql); break;
				case "getutcdate": case "sysutcdatetime": sb.Append("strftime('%Y-%m-%d %H:%M:%f','now')"); break;
				case "len": sb.Append(All("__len")); break;
				case "substring": sb.Append(All("substr")); break;
				case "charindex": sb.Append(All("__charindex")); break;
				case "left": sb.Append("substr(" + A(0) + ",1," + A(1) + ")"); break;
				case "right": sb.Append(All("__right")); break;
				case "space": sb.Append(All("__space")); break;
				case "replicate": sb.Append(All("__replicate")); break;
				case "isnumeric": sb.Append(All("__isnumeric")); break;
				case "newid": sb.Append("__newid()"); break;
				case "ceiling": sb.Append(All("ceil")); break;
				case "ascii": sb.Append(All("unicode")); break;
				case "nchar": sb.Append(All("char")); break;
				case "datalength": sb.Append("length(CAST(" + A(0) + " AS BLOB))"); break;
				// QUOTENAME here neither doubles a ] inside the name nor takes a quote character
				// argument, both of which SQL Server does.
				case "quotename": sb.Append("('[' || " + A(0) + " || ']')"); break;
				case "scope_identity": sb.Append(BindValue(ctx.ScopeIdentity, binds)); break;
				case "ident_current": sb.Append("(SELECT last FROM __ss_ident WHERE tbl = __objname(" + A(0) + "))"); break;
				case "db_name": sb.Append(Lit(ctx.Session.Database)); break;
				// DB_ID gives only 1 for master or 5 for any other current database and ignores an
				// argument, unlike SQL Server, where the id belongs to the database named.
				case "db_id": sb.Append(IsMaster(ctx.Session.Database) ? "1" : "5"); break;
				case "suser_sname": case "suser_name": case "user_name": sb.Append(Lit(ctx.Session.User ?? "dbo")); break;
				case "object_id":
					sb.Append("(SELECT object_id FROM \"sys.objects\" WHERE name = __objname(" + A(0) + ")" + (args.Count > 1 ? " AND type = trim(" + A(1) + ")" : "") + ")");
					break;
				case "object_name": sb.Append("(SELECT name FROM \"sys.objects\" WHERE object_id = " + A(0) + ")"); break;
				case "col_length":
					sb.Append("(SELECT max_length FROM \"sys.columns\" WHERE object_id = __objid(__objname(" + A(0) + ")) AND name = " + A(1) + " COLLATE NOCASE)");
					break;
				case "year": case "month": case "day": sb.Append("__datepart('" + name + "'," + A(0) + ")"); break;
				case "dateadd": case "datediff": case "datepart": case "datename":
					sb.Append("__" + name + "(" + Lit(args[0][0].V) + "," + string.Join(",", Enumerable.Range(1, args.Count - 1).Select(A)) + ")");
					break;
				case "convert": case "try_convert":
				{
					int p = 0;
					var type = TypeSpec.Parse(args[0], ref p);
					sb.Append("__convert(" + Lit(type.Encode()) + "," + A(1) + (args.Count > 2 ? "," + A(2) : "") + ")");
					break;
				}
				case "cast": case "try_cast":
				{
					var a = args[0];
					int asAt = -1, depth = 0;
					for (int j = 0; j < a.Count; j++)
					{
						if (a[j].IsOp("(")) depth++;
						if (a[j].IsOp(")")) depth--;
						if (depth == 0 && a[j].Is("AS")) asAt = j;
					}
					if (asAt < 0) throw new SqlErrorException(102, 15, "Incorrect syntax near 'CAST'.");
					int p = asAt + 1;
					var type = TypeSpec.Parse(a, ref p);
					var s = new StringBuilder();
					Emit(ctx, a, 0, asAt, s, binds);
					sb.Append("__convert(" + Lit(type.Encode()) + "," + s + ")");
					break;
				}
				default:
					sb.Append(t[i].V).Append('(');
					var inner = new StringBuilder();
					Emit(ctx, t, i + 2, close, inner, binds);
					sb.Append(inner).Append(')');
					break;
			}
			return close;
		}

		static string BindValue(object v, Dictionary<string, object> binds)
		{
			string key = "@v" + binds.Count;
			binds[key] = v;
			return key;
		}
	}
}
