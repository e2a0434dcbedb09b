// Stand-in for Microsoft SQL Server: the statement interpreter (variables, IF/WHILE, procedures, DML, queries).
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	/// <summary>
	/// Runs parsed T-SQL against SQLite. ExecNode walks block, IF and WHILE nodes, and ExecSimple
	/// dispatches each statement by its first word. Statements are reworked as tokens and handed to
	/// Translate, so SQLite runs them with variables bound as parameters. Procedure text is looked
	/// up per call, parsed once per distinct text into a cached ProcDef, and run in a fresh Ctx.
	/// RETURN, BREAK and CONTINUE travel as exceptions, and SqliteException errors are turned into
	/// SQL Server error numbers by MapError.
	/// </summary>
	sealed class Variable { public TypeSpec Type; public object Value; public bool FromClientText; }
	sealed class Arg { public string Name; public object Value; public bool Output; public string Target; public bool Default; }
	sealed class ProcParam { public string Name; public TypeSpec Type; public List<Tok> Default; public bool Output; }
	sealed class ProcDef { public string Name; public List<ProcParam> Params; public List<Node> Body; }

	sealed class Ctx
	{
		public readonly Session Session;
		public readonly IResultSink Sink;
		public readonly Dictionary<string, Variable> Vars = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
		public bool NoCount;
		public object ScopeIdentity;
		public long RowCount;
		public int Depth;
		public Ctx(Session s, IResultSink sink) { Session = s; Sink = sink; }
	}

	sealed class ReturnSignal : Exception { public int Value; }
	sealed class BreakSignal : Exception { }
	sealed class ContinueSignal : Exception { }

	public sealed partial class SqlEngine
	{
		readonly Dictionary<string, ProcDef> m_procCache = new Dictionary<string, ProcDef>();

		void RunNodes(Ctx ctx, List<Node> nodes)
		{
			foreach (var n in nodes) Exec(ctx, n);
		}

		void Exec(Ctx ctx, Node node)
		{
			try { ExecNode(ctx, node); }
			catch (SqliteException e) { throw MapError(e, node is SimpleNode sn ? sn.T : node is IfNode i ? i.Cond : ((WhileNode)node).Cond); }
		}

		void ExecNode(Ctx ctx, Node node)
		{
			switch (node)
			{
				case BlockNode b:
					RunNodes(ctx, b.Body);
					break;
				case IfNode i:
					if (Truth(ctx, i.Cond)) Exec(ctx, i.Then);
					else if (i.Else != null) Exec(ctx, i.Else);
					break;
				case WhileNode w:
					for (int guard = 0; Truth(ctx, w.Cond); guard++)
					{
						// This stops any WHILE after about a million passes with error 50000,
						// whereas SQL Server puts no cap on loop iterations and would keep going.
						if (guard > 1000000) throw new SqlErrorException(50000, 16, "WHILE loop did not end.");
						try { Exec(ctx, w.Body); }
						catch (BreakSignal) { break; }
						catch (ContinueSignal) { }
					}
					break;
				case SimpleNode s:
					ExecSimple(ctx, s.T);
					break;
			}
		}

		bool Truth(Ctx ctx, List<Tok> cond) =>
			Convert.ToInt64(Scalar(ctx, "SELECT CASE WHEN " + Translate(ctx, cond, out var b) + " THEN 1 ELSE 0 END", b) ?? 0L) == 1;

		void ExecSimple(Ctx ctx, List<Tok> t)
		{
			m_dateFormat = State(ctx.Session).DateFormat;
			var w = t[0].V.ToUpperInvariant();
			if (t[0].K != TK.Ident) throw Syntax(t[0]);
			switch (w)
			{
				case "SELECT": Select(ctx, t); break;
				case "INSERT": case "UPDATE": case "DELETE": case "TRUNCATE": Dml(ctx, t); break;
				case "DECLARE": Declare(ctx, t); break;
				case "SET": Set(ctx, t); break;
				case "PRINT": ctx.Sink.Message(Convert.ToString(FromDb(Eval(ctx, t.GetRange(1, t.Count - 1)), SqlKind.NVarChar, ctx))); break;
				case "RAISERROR": RaisError(ctx, t); break;
				case "RETURN":
					throw new ReturnSignal { Value = t.Count > 1 ? Convert.ToInt32(Eval(ctx, t.GetRange(1, t.Count - 1)) ?? 0L) : 0 };
				case "EXEC": case "EXECUTE": ExecStatement(ctx, t); break;
				case "USE":
				{
					string db = t.Count > 1 ? t[1].V : "";
					if (!IsMaster(db)) Db(db);
					ctx.Session.Database = db;
					ctx.Sink.Message("Changed database context to '" + db + "'.");
					break;
				}
				case "CREATE": case "ALTER": case "DROP": Ddl(ctx, t); break;
				case "BEGIN": case "COMMIT": case "ROLLBACK": Transaction(ctx, w); break;
				case "BREAK": throw new BreakSignal();
				case "CONTINUE": throw new ContinueSignal();
				// Cursor statements are refused here, as are DECLARE ... CURSOR and DECLARE ...
				// TABLE in Declare, while SQL Server supports cursors and table variables.
				case "OPEN": case "FETCH": case "CLOSE": case "DEALLOCATE": throw Refused(w + " (cursors)");
				// These statements are refused outright, whereas SQL Server runs them when the
				// caller has the needed permissions.
				case "RECONFIGURE": case "DBCC": case "BACKUP": case "RESTORE": case "GRANT": throw Refused(w);
				default: throw Syntax(t[0]);
			}
		}

		static SqlErrorException Syntax(Tok t) => new SqlErrorException(102, 15, "Incorrect syntax near '" + t + "'.");

		// ---- queries ----

		void Select(Ctx ctx, List<Tok> t)
		{
			int i = 1;
			if (i < t.Count && (t[i].Is("DISTINCT") || t[i].Is("ALL"))) i++;
			int top = -1;
			if (i < t.Count && t[i].Is("TOP")) { top = i; i += t[i + 1].IsOp("(") ? Close(t, i + 1) - i + 1 : 2; }
			if (i + 1 < t.Count && t[i].K == TK.Var && (t[i + 1].IsOp("=") || t[i + 1].IsOp("+=")))
			{
				// SELECT @a = expr, @b = expr FROM ...: the last row wins.
				var targets = new List<(string, bool)>();
				var rewritten = new List<Tok>(t.GetRange(0, i));
				int depth = 0;
				bool expectVar = true;
				for (; i < t.Count; i++)
				{
					var k = t[i];
					if (depth == 0 && expectVar && k.K == TK.Var && i + 1 < t.Count && (t[i + 1].IsOp("=") || t[i + 1].IsOp("+=")))
					{
						targets.Add((k.V, t[i + 1].IsOp("+=")));
						if (t[i + 1].IsOp("+=")) { rewritten.Add(k); rewritten.Add(new Tok(TK.Op, "+")); }
						i++;
						expectVar = false;
						continue;
					}
					if (k.IsOp("(")) depth++;
					if (k.IsOp(")")) depth--;
					if (depth == 0 && k.IsOp(",")) expectVar = true;
					rewritten.Add(k);
				}
				var rs = Query(ctx, rewritten);
				if (rs.Count > 0)
				{
					var row = rs[rs.Count - 1];
					for (int j = 0; j < targets.Count; j++) Assign(ctx, targets[j].Item1, row[j]);
				}
				ctx.RowCount = rs.Count;
				return;
			}
			var result = QueryResult(ctx, t);
			ctx.RowCount = result.Rows.Count;
			ctx.Sink.Results(result);
		}

		static int Close(List<Tok> t, int open)
		{
			int depth = 0;
			for (int i = open; i < t.Count; i++)
			{
				if (t[i].IsOp("(")) depth++;
				else if (t[i].IsOp(")") && --depth == 0) return i;
			}
			throw new SqlErrorException(102, 15, "Incorrect syntax: missing ')'.");
		}

		List<object[]> Query(Ctx ctx, List<Tok> t)
		{
			string sql = Translate(ctx, t, out var binds);
			using var cmd = Command(ctx, sql, binds);
			using var r = cmd.ExecuteReader();
			var rows = new List<object[]>();
			while (r.Read())
			{
				var row = new object[r.FieldCount];
				for (int i = 0; i < row.Length; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
				rows.Add(row);
			}
			return rows;
		}

		ResultSet QueryResult(Ctx ctx, List<Tok> t)
		{
			string sql = Translate(ctx, t, out var binds);
			using var cmd = Command(ctx, sql, binds);
			using var r = cmd.ExecuteReader();
			var rs = new ResultSet();
			var raw = new List<object[]>();
			var types = new string[r.FieldCount];
			bool first = true;
			while (r.Read())
			{
				var row = new object[r.FieldCount];
				for (int i = 0; i < row.Length; i++)
				{
					row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
					if (first) types[i] = r.GetDataTypeName(i);
				}
				first = false;
				raw.Add(row);
			}
			if (first)
				for (int i = 0; i < types.Length; i++) types[i] = r.GetDataTypeName(i);
			var items = SelectItems(t);
			for (int i = 0; i < r.FieldCount; i++)
			{
				var declared = TypeSpec.Decode(types[i]) ?? (items.Count == r.FieldCount ? ItemType(ctx, items[i]) : null);
				var col = declared != null ? declared.Column() : ColumnOf(types[i], raw.Select(x => x[i]));
				col.Name = UnnamedExpression(r.GetName(i)) ? "" : r.GetName(i);
				rs.Columns.Add(col);
			}
			foreach (var row in raw)
			{
				var outRow = new object[row.Length];
				for (int i = 0; i < row.Length; i++)
				{
					outRow[i] = FromDb(row[i], rs.Columns[i].Kind, ctx);
					if (outRow[i] is decimal m) outRow[i] = Math.Round(m, rs.Columns[i].Kind == SqlKind.Money ? 4 : rs.Columns[i].Scale, MidpointRounding.AwayFromZero);
				}
				rs.Rows.Add(outRow);
			}
			return rs;
		}

		/// <summary>The items of the first select list of a query (empty when it holds a *).</summary>
		static List<List<Tok>> SelectItems(List<Tok> t)
		{
			int i = 1;
			if (i < t.Count && (t[i].Is("DISTINCT") || t[i].Is("ALL"))) i++;
			if (i < t.Count && t[i].Is("TOP")) { i += t[i + 1].IsOp("(") ? Close(t, i + 1) - i + 1 : 2; if (i < t.Count && t[i].Is("PERCENT")) i++; }
			int depth = 0, end = i;
			for (; end < t.Count; end++)
			{
				if (t[end].IsOp("(")) depth++;
				else if (t[end].IsOp(")")) depth--;
				else if (depth == 0 && (t[end].Is("FROM") || t[end].Is("INTO") || t[end].Is("WHERE") || t[end].Is("UNION") || t[end].Is("ORDER") || t[end].Is("GROUP"))) break;
			}
			var items = SplitArgs(t, i, end);
			return items.Any(x => x.Any(k => k.IsOp("*") && x.Count <= 3)) ? new List<List<Tok>>() : items;
		}

		/// <summary>The type of a select item that is a variable or a CAST/CONVERT, as SQL Server types it.</summary>
		static TypeSpec ItemType(Ctx ctx, List<Tok> item)
		{
			int n = item.Count;
			if (n >= 3 && item[n - 2].Is("AS")) n -= 2;
			else if (n >= 2 && (item[n - 1].IsName || item[n - 1].K == TK.Str) && !item[n - 2].IsOp(".")) n -= 1;
			if (n == 1 && item[0].K == TK.Var && ctx.Vars.TryGetValue(item[0].V, out var v)) return v.Type;
			if (n > 3 && (item[0].Is("CONVERT") || item[0].Is("CAST")) && item[1].IsOp("(") && Close(item, 1) == n - 1)
			{
				try
				{
					int p = 2;
					if (item[0].Is("CAST")) { int depth = 0; for (p = 2; p < n; p++) { if (item[p].IsOp("(")) depth++; if (item[p].IsOp(")")) depth--; if (depth == 0 && item[p].Is("AS")) { p++; break; } } }
					return TypeSpec.Parse(item, ref p);
				}
				catch (SqlErrorException) { return null; }
			}
			return null;
		}

		/// <summary>SQL Server gives an expression without an alias no column name; SQLite names it by its text.</summary>
		static bool UnnamedExpression(string name) =>
			name.IndexOfAny(new[] { '(', '+', '*', '|', '\'', '@', '=' }) >= 0 || double.TryParse(name, out _);

		SqliteCommand Command(Ctx ctx, string sql, Dictionary<string, object> binds)
		{
			var cmd = Db(ctx.Session.Database).CreateCommand();
			cmd.CommandText = sql;
			foreach (var b in binds) cmd.Parameters.AddWithValue(b.Key, b.Value ?? DBNull.Value);
			return cmd;
		}

		object Scalar(Ctx ctx, string sql, Dictionary<string, object> binds)
		{
			using var cmd = Command(ctx, sql, binds);
			var v = cmd.ExecuteScalar();
			return v is DBNull ? null : v;
		}

		object Eval(Ctx ctx, List<Tok> expr) => Scalar(ctx, "SELECT " + Translate(ctx, expr, out var b), b);

		// ---- DML ----

		void Dml(Ctx ctx, List<Tok> t)
		{
			var w = t[0].V.ToUpperInvariant();
			string table = null;
			if (w == "TRUNCATE")
			{
				table = StripSchema(Lexer.Text(t.Skip(2)));
				t = Lexer.Tokenize("DELETE FROM [" + table + "]");
				Run(Db(ctx.Session.Database), "UPDATE __ss_ident SET last = seed - incr WHERE tbl = '" + table.Replace("'", "''") + "'");
			}
			if (w == "INSERT")
			{
				int i = 1;
				if (!t[i].Is("INTO")) t.Insert(i, new Tok(TK.Ident, "INTO"));
				i++;
				table = NameAt(t, ref i);
			}
			if (w == "DELETE" && !t[1].Is("FROM")) t.Insert(1, new Tok(TK.Ident, "FROM"));
			if (w == "UPDATE") t = RewriteUpdate(t);
			string sql = Translate(ctx, t, out var binds);
			using var cmd = Command(ctx, sql, binds);
			int n = cmd.ExecuteNonQuery();
			ctx.RowCount = n;
			if (table != null && n > 0 && w == "INSERT")
			{
				var c = Db(ctx.Session.Database);
				using var q = c.CreateCommand();
				q.CommandText = "SELECT col FROM __ss_ident WHERE tbl = @t";
				q.Parameters.AddWithValue("@t", table);
				if (q.ExecuteScalar() is string col)
				{
					q.CommandText = "SELECT \"" + col + "\" FROM \"" + table + "\" WHERE rowid = last_insert_rowid()";
					var id = q.ExecuteScalar();
					ctx.ScopeIdentity = id;
					State(ctx.Session).Identity = id;
				}
			}
			if (!ctx.NoCount) ctx.Sink.RowsAffected(n);
		}

		/// <summary>Reads a (possibly qualified) object name at t[i]; returns the last part.</summary>
		static string NameAt(List<Tok> t, ref int i)
		{
			string name = t[i].V;
			i++;
			while (i + 1 < t.Count && t[i].IsOp(".") && (t[i + 1].IsName || t[i + 1].IsOp(".")))
			{
				if (t[i + 1].IsName) { name = t[i + 1].V; i += 2; }
				else i++;
			}
			return name;
		}

		/// <summary>UPDATE t SET t.c = x FROM t a JOIN u ON ... → SQLite's UPDATE t AS a SET c = x FROM u WHERE ...;
		/// qualified SET targets lose their qualifier.</summary>
		static List<Tok> RewriteUpdate(List<Tok> t)
		{
			int i = 1;
			string target = NameAt(t, ref i);
			var res = new List<Tok> { t[0], new Tok(TK.QIdent, target) };
			int depth = 0, from = -1;
			for (int j = i; j < t.Count; j++)
			{
				if (t[j].IsOp("(")) depth++;
				if (t[j].IsOp(")")) depth--;
				if (depth == 0 && t[j].Is("FROM")) { from = j; break; }
			}
			int setEnd = from < 0 ? t.Count : from;
			int whereAt = -1;
			depth = 0;
			for (int j = i; j < t.Count; j++)
			{
				if (t[j].IsOp("(")) depth++;
				if (t[j].IsOp(")")) depth--;
				if (depth == 0 && t[j].Is("WHERE")) { whereAt = j; if (from < 0) setEnd = j; break; }
			}
			// SET list, dropping qualifiers of the assigned columns
			depth = 0;
			bool start = true;
			var sets = new List<Tok>();
			for (int j = i; j < setEnd; j++)
			{
				var k = t[j];
				if (k.IsOp("(")) depth++;
				if (k.IsOp(")")) depth--;
				if (depth == 0 && start && k.IsName && !k.Is("SET") && j + 2 < setEnd && t[j + 1].IsOp("."))
				{
					int m = j;
					while (m + 2 < setEnd && t[m + 1].IsOp(".")) m += 2;
					sets.Add(t[m]);
					j = m;
					start = false;
					continue;
				}
				if (k.IsName && !k.Is("SET") && depth == 0 && start) start = false;
				if (depth == 0 && k.IsOp(",")) start = true;
				sets.Add(k);
			}
			if (from < 0)
			{
				res.AddRange(sets);
				if (whereAt >= 0) res.AddRange(t.Skip(whereAt));
				return res;
			}
			// FROM clause: if it names the target again (with an alias), make that the alias of the target.
			// As in SQL Server, UPDATE a ... FROM t a updates t, while UPDATE t ... FROM t a joins a second t.
			int f = from + 1;
			int fi = f;
			string first = NameAt(t, ref fi);
			int ai = fi < t.Count && t[fi].Is("AS") ? fi + 1 : fi;
			string firstAlias = ai < t.Count && t[ai].IsName && !IsJoinWord(t[ai]) && !t[ai].Is("WHERE") ? t[ai].V : null;
			if (string.Equals(firstAlias, target, StringComparison.OrdinalIgnoreCase)) res[1] = new Tok(TK.QIdent, target = first);
			else if (firstAlias != null) first = null;
			var rest = new List<Tok>();
			string alias = null;
			if (string.Equals(first, target, StringComparison.OrdinalIgnoreCase))
			{
				if (fi < t.Count && t[fi].Is("AS")) fi++;
				if (fi < t.Count && t[fi].IsName && !IsJoinWord(t[fi]) && !t[fi].Is("WHERE")) alias = t[fi++].V;
				var cond = new List<Tok>();
				// first join: "[INNER] JOIN x ON cond" becomes FROM x WHERE cond
				int j = fi;
				while (j < t.Count && (t[j].Is("INNER") || t[j].Is("JOIN"))) j++;
				depth = 0;
				int onAt = -1, end = whereAt < 0 ? t.Count : whereAt;
				for (int m = j; m < end; m++)
				{
					if (t[m].IsOp("(")) depth++;
					if (t[m].IsOp(")")) depth--;
					if (depth == 0 && t[m].Is("ON") && onAt < 0) onAt = m;
					else if (depth == 0 && onAt >= 0 && IsJoinWord(t[m])) { end = m; break; }
				}
				if (j > fi && onAt > 0)
				{
					rest.Add(new Tok(TK.Ident, "FROM"));
					rest.AddRange(t.GetRange(j, onAt - j));
					rest.AddRange(t.GetRange(end, (whereAt < 0 ? t.Count : whereAt) - end));
					rest.Add(new Tok(TK.Ident, "WHERE"));
					rest.Add(new Tok(TK.Op, "("));
					rest.AddRange(t.GetRange(onAt + 1, end - onAt - 1));
					rest.Add(new Tok(TK.Op, ")"));
					if (whereAt >= 0) { rest.Add(new Tok(TK.Ident, "AND")); rest.Add(new Tok(TK.Op, "(")); rest.AddRange(t.Skip(whereAt + 1)); rest.Add(new Tok(TK.Op, ")")); }
				}
				else if (whereAt >= 0) rest.AddRange(t.Skip(whereAt));
			}
			else rest.AddRange(t.Skip(from));
			if (alias != null) { res.Add(new Tok(TK.Ident, "AS")); res.Add(new Tok(TK.QIdent, alias)); }
			res.AddRange(sets);
			res.AddRange(rest);
			return res;
		}

		static bool IsJoinWord(Tok t) => t.Is("JOIN") || t.Is("INNER") || t.Is("LEFT") || t.Is("RIGHT") || t.Is("FULL") || t.Is("CROSS") || t.Is("OUTER");

		// ---- variables ----

		void Declare(Ctx ctx, List<Tok> t)
		{
			int i = 1;
			while (i < t.Count)
			{
				if (t[i].K != TK.Var)
				{
					if (i + 1 < t.Count && (t[i + 1].Is("CURSOR") || t[i + 1].Is("INSENSITIVE") || t[i + 1].Is("SCROLL")))
						throw Refused("DECLARE " + t[i].V + " CURSOR (cursors)");
					throw Syntax(t[i]);
				}
				string name = t[i++].V;
				if (i < t.Count && t[i].Is("AS")) i++;
				if (i < t.Count && t[i].Is("CURSOR")) throw Refused("DECLARE " + name + " CURSOR (cursors)");
				if (i < t.Count && t[i].Is("TABLE")) throw Refused("DECLARE " + name + " TABLE (table variables)");
				var type = TypeSpec.Parse(t, ref i);
				object value = null;
				if (i < t.Count && t[i].IsOp("="))
				{
					int start = ++i, depth = 0;
					while (i < t.Count && !(depth == 0 && t[i].IsOp(",")))
					{
						if (t[i].IsOp("(")) depth++;
						if (t[i].IsOp(")")) depth--;
						i++;
					}
					value = Coerce(Eval(ctx, t.GetRange(start, i - start)), type, ctx);
				}
				ctx.Vars[name] = new Variable { Type = type, Value = value };
				if (i < t.Count && t[i].IsOp(",")) i++;
			}
		}

		void Assign(Ctx ctx, string name, object value)
		{
			if (!ctx.Vars.TryGetValue(name, out var v)) throw new SqlErrorException(137, 15, "Must declare the scalar variable \"" + name + "\".");
			v.Value = Coerce(value, v.Type, ctx);
		}

		void Set(Ctx ctx, List<Tok> t)
		{
			if (t.Count > 2 && t[1].K == TK.Var)
			{
				var expr = t.GetRange(3, t.Count - 3);
				if (t[2].IsOp("+=")) { expr.Insert(0, new Tok(TK.Op, "+")); expr.Insert(0, t[1]); }
				else if (!t[2].IsOp("=")) throw Syntax(t[2]);
				Assign(ctx, t[1].V, Eval(ctx, expr));
				return;
			}
			string opt = t.Count > 1 ? t[1].V.ToUpperInvariant() : "";
			string val = t.Count > 2 ? t[t.Count - 1].V : "";
			switch (opt)
			{
				case "NOCOUNT": ctx.NoCount = val.Equals("ON", StringComparison.OrdinalIgnoreCase); break;
				case "DATEFORMAT": State(ctx.Session).DateFormat = m_dateFormat = val.ToLowerInvariant(); break;
				case "XACT_ABORT": State(ctx.Session).XactAbort = val.Equals("ON", StringComparison.OrdinalIgnoreCase); break;
				// Every option listed here is accepted and then not recorded. In SQL Server, by
				// contrast, SET ROWCOUNT caps the rows a statement touches, DATEFIRST shifts
				// weekday numbering and LANGUAGE changes message and date names.
				case "ANSI_NULLS": case "QUOTED_IDENTIFIER": case "ANSI_PADDING": case "ANSI_WARNINGS": case "ARITHABORT":
				case "IDENTITY_INSERT": case "LANGUAGE": case "TRANSACTION": case "CONCAT_NULL_YIELDS_NULL":
				case "NUMERIC_ROUNDABORT": case "LOCK_TIMEOUT": case "DEADLOCK_PRIORITY": case "ROWCOUNT": case "TEXTSIZE":
				case "IMPLICIT_TRANSACTIONS": case "CURSOR_CLOSE_ON_COMMIT": case "ANSI_NULL_DFLT_ON": case "ANSI_DEFAULTS": case "DATEFIRST":
				case "STATISTICS": case "FMTONLY": case "NO_BROWSETABLE": case "SHOWPLAN_ALL":
					break;
				default: throw Syntax(t[1]);
			}
		}

		void RaisError(Ctx ctx, List<Tok> t)
		{
			int i = 1;
			if (t[i].IsOp("(")) i++;
			var args = SplitArgs(t, i, t[1].IsOp("(") ? Close(t, 1) : t.Count);
			var vals = args.Select(a => Eval(ctx, a)).ToList();
			string msg = Convert.ToString(vals[0]);
			int sev = vals.Count > 1 ? Convert.ToInt32(vals[1]) : 16;
			int k = 3;
			// Placeholders take the plain text of the arguments from the fourth one on. The flags
			// and width that SQL Server applies are dropped, so %5d is not padded.
			msg = System.Text.RegularExpressions.Regex.Replace(msg, "%[-+ 0#]*[0-9]*[disuxXo]", m => k < vals.Count ? Convert.ToString(vals[k++]) : m.Value);
			if (sev > 10) ctx.Sink.Error(50000, sev, msg);
			else ctx.Sink.Message(msg);
		}

		/// <summary>Comma-separated ranges at depth 0 within t[from..to).</summary>
		static List<List<Tok>> SplitArgs(List<Tok> t, int from, int to)
		{
			var res = new List<List<Tok>>();
			var cur = new List<Tok>();
			int depth = 0;
			for (int i = from; i < to; i++)
			{
				if (t[i].IsOp("(")) depth++;
				if (t[i].IsOp(")")) depth--;
				if (depth == 0 && t[i].IsOp(",")) { res.Add(cur); cur = new List<Tok>(); continue; }
				cur.Add(t[i]);
			}
			if (cur.Count > 0 || res.Count > 0) res.Add(cur);
			return res;
		}

		// ---- EXEC and procedures ----

		void ExecStatement(Ctx ctx, List<Tok> t)
		{
			int i = 1;
			if (t.Count > 1 && t[1].IsOp("("))
			{
				// EXEC (string expression): dynamic SQL, in its own scope
				string sql = Convert.ToString(Eval(ctx, t.GetRange(2, Close(t, 1) - 2)));
				var inner = new Ctx(ctx.Session, ctx.Sink) { NoCount = ctx.NoCount, Depth = ctx.Depth + 1 };
				try { RunNodes(inner, Lexer.Parse(Lexer.Tokenize(sql))); }
				catch (ReturnSignal) { }
				ctx.RowCount = inner.RowCount;
				return;
			}
			string rcVar = null;
			if (t.Count > 2 && t[1].K == TK.Var && t[2].IsOp("=")) { rcVar = t[1].V; i = 3; }
			// A procedure name held in a variable is refused, while SQL Server runs EXEC @name
			// with the procedure that the variable names.
			if (t[i].K == TK.Var) throw Refused("EXEC " + t[i].V + " (procedure name in a variable)");
			string name = NameAt(t, ref i);
			var args = new List<Arg>();
			foreach (var a in SplitArgs(t, i, t.Count))
			{
				if (a.Count == 0) continue;
				var arg = new Arg();
				int s = 0, e = a.Count;
				if (a.Count > 2 && a[0].K == TK.Var && a[1].IsOp("=")) { arg.Name = a[0].V; s = 2; }
				if (e - 1 > s && (a[e - 1].Is("OUTPUT") || a[e - 1].Is("OUT"))) { arg.Output = true; e--; }
				var expr = a.GetRange(s, e - s);
				if (arg.Output && expr.Count == 1 && expr[0].K == TK.Var) arg.Target = expr[0].V;
				if (expr.Count == 1 && expr[0].Is("DEFAULT")) arg.Default = true;
				else if (expr.Count == 1 && expr[0].K == TK.Ident && !expr[0].Is("NULL")) arg.Value = expr[0].V;
				else arg.Value = Eval(ctx, expr);
				args.Add(arg);
			}
			int rc = CallProcedure(ctx, name, args);
			foreach (var a in args.Where(x => x.Target != null)) Assign(ctx, a.Target, a.Value);
			if (rcVar != null) Assign(ctx, rcVar, (long)rc);
		}

		int CallProcedure(Ctx ctx, string name, List<Arg> args)
		{
			if (ctx.Depth > 32) throw new SqlErrorException(217, 16, "Maximum stored procedure nesting level exceeded (limit 32).");
			if (name.StartsWith("sp_", StringComparison.OrdinalIgnoreCase) || name.StartsWith("xp_", StringComparison.OrdinalIgnoreCase))
			{
				int r = SystemProcedure(ctx, name, args);
				if (r >= 0) return r;
			}
			var def = Procedure(ctx, name);
			var inner = new Ctx(ctx.Session, ctx.Sink) { NoCount = ctx.NoCount, Depth = ctx.Depth + 1 };
			for (int i = 0; i < args.Count; i++)
			{
				var a = args[i];
				ProcParam p;
				if (!string.IsNullOrEmpty(a.Name))
				{
					p = def.Params.FirstOrDefault(x => string.Equals(x.Name, a.Name, StringComparison.OrdinalIgnoreCase));
					if (p == null) throw new SqlErrorException(8145, 16, a.Name + " is not a parameter for procedure " + def.Name + ".");
				}
				else
				{
					if (i >= def.Params.Count) throw new SqlErrorException(8144, 16, "Procedure or function " + def.Name + " has too many arguments specified.");
					p = def.Params[i];
				}
				if (a.Output && !p.Output)
					throw new SqlErrorException(8162, 16, "The formal parameter \"" + p.Name + "\" was not declared as an OUTPUT parameter, but the actual parameter passed in requested output.");
				if (!a.Default) inner.Vars[p.Name] = new Variable { Type = p.Type, Value = Coerce(a.Value, p.Type, ctx) };
			}
			foreach (var p in def.Params.Where(x => !inner.Vars.ContainsKey(x.Name)))
			{
				if (p.Default == null)
					throw new SqlErrorException(201, 16, "Procedure or function '" + def.Name + "' expects parameter '" + p.Name + "', which was not supplied.");
				inner.Vars[p.Name] = new Variable { Type = p.Type, Value = Coerce(Eval(inner, p.Default), p.Type, ctx) };
			}
			int rc = 0;
			try { RunNodes(inner, def.Body); }
			catch (ReturnSignal r) { rc = r.Value; }
			for (int i = 0; i < args.Count; i++)
			{
				if (!args[i].Output) continue;
				var p = !string.IsNullOrEmpty(args[i].Name)
					? def.Params.First(x => string.Equals(x.Name, args[i].Name, StringComparison.OrdinalIgnoreCase)) : def.Params[i];
				args[i].Value = inner.Vars[p.Name].Value;
			}
			ctx.RowCount = inner.RowCount;
			return rc;
		}

		ProcDef Procedure(Ctx ctx, string name)
		{
			var c = Db(ctx.Session.Database);
			using var cmd = c.CreateCommand();
			cmd.CommandText = "SELECT definition FROM __ss_modules WHERE name = @n AND type = 'P'";
			cmd.Parameters.AddWithValue("@n", name);
			if (cmd.ExecuteScalar() is not string text) throw new SqlErrorException(2812, 16, "Could not find stored procedure '" + name + "'.");
			if (!m_procCache.TryGetValue(text, out var def)) m_procCache[text] = def = ParseProcedure(Lexer.Tokenize(text));
			return def;
		}

		/// <summary>CREATE|ALTER PROC[EDURE] name [(] params [)] [WITH ...] AS body</summary>
		static ProcDef ParseProcedure(List<Tok> t)
		{
			int i = 2;
			var def = new ProcDef { Name = NameAt(t, ref i) };
			if (i < t.Count && t[i].IsOp(";")) i += 2;
			bool paren = i < t.Count && t[i].IsOp("(");
			if (paren) i++;
			def.Params = ParseParams(t, i, out i);
			if (paren && i < t.Count && t[i].IsOp(")")) i++;
			// WITH options such as RECOMPILE or EXECUTE AS are skipped, so none of them takes
			// effect, unlike in SQL Server.
			if (i < t.Count && t[i].Is("WITH")) { i++; while (i < t.Count && !t[i].Is("AS")) i++; }
			if (i >= t.Count || !t[i].Is("AS")) throw new SqlErrorException(102, 15, "Incorrect syntax in procedure " + def.Name + ": AS expected.");
			def.Body = Lexer.Parse(t.GetRange(i + 1, t.Count - i - 1));
			return def;
		}

		static List<ProcParam> ParseParams(List<Tok> t, int i, out int end)
		{
			var list = new List<ProcParam>();
			while (i < t.Count && t[i].K == TK.Var)
			{
				var p = new ProcParam { Name = t[i++].V };
				if (i < t.Count && t[i].Is("AS")) i++;
				p.Type = TypeSpec.Parse(t, ref i);
				if (i < t.Count && t[i].Is("VARYING")) i++;
				if (i < t.Count && t[i].IsOp("="))
				{
					int s = ++i;
					if (i < t.Count && t[i].IsOp("-")) i++;
					i++;
					p.Default = t.GetRange(s, i - s);
				}
				while (i < t.Count && (t[i].Is("OUT") || t[i].Is("OUTPUT") || t[i].Is("READONLY")))
				{
					if (!t[i].Is("READONLY")) p.Output = true;
					i++;
				}
				list.Add(p);
				if (i < t.Count && t[i].IsOp(",")) i++;
			}
			end = i;
			return list;
		}

		static string StripSchema(string name)
		{
			var parts = (name ?? "").Split('.');
			return parts[parts.Length - 1].Trim().Trim('[', ']', '"').Trim();
		}

		static SqlErrorException MapError(SqliteException e, List<Tok> stmt)
		{
			string m = e.Message;
			int k = m.IndexOf("'", StringComparison.Ordinal);
			string detail = k >= 0 ? m.Substring(k + 1).TrimEnd('.', '\'') : m;
			if (detail.StartsWith("no such table: ")) return new SqlErrorException(208, 16, "Invalid object name '" + detail.Substring(15).Replace("main.", "") + "'.");
			if (detail.StartsWith("no such column: ")) return new SqlErrorException(207, 16, "Invalid column name '" + detail.Substring(16) + "'.");
			if (detail.StartsWith("no such function: ")) return new SqlErrorException(195, 15, "'" + detail.Substring(18) + "' is not a recognized built-in function name.");
			if (detail.StartsWith("UNIQUE constraint failed: "))
			{
				string cols = detail.Substring(26);
				string tbl = cols.Split('.')[0];
				// SQL Server's message names the constraint, the real schema and the duplicate key
				// value. This one lists SQLite's table.column text, always says UNIQUE KEY, even
				// for a primary key, and always says dbo.
				return new SqlErrorException(2627, 14, "Violation of UNIQUE KEY constraint on " + cols + ". Cannot insert duplicate key in object 'dbo." + tbl + "'.\r\nThe statement has been terminated.");
			}
			if (detail.StartsWith("NOT NULL constraint failed: "))
			{
				var parts = detail.Substring(28).Split('.');
				return new SqlErrorException(515, 16, "Cannot insert the value NULL into column '" + parts[parts.Length - 1] + "', table 'dbo." + parts[0] + "'; column does not allow nulls. INSERT fails.\r\nThe statement has been terminated.");
			}
			if (detail.StartsWith("FOREIGN KEY constraint failed"))
				return new SqlErrorException(547, 16, "The " + stmt[0].V.ToUpperInvariant() + " statement conflicted with a FOREIGN KEY constraint.\r\nThe statement has been terminated.");
			if (detail.Contains("syntax error"))
			{
				int n = detail.IndexOf("near \"", StringComparison.Ordinal);
				string near = n >= 0 ? detail.Substring(n + 6).Split('"')[0] : Lexer.Text(stmt.Take(3));
				return new SqlErrorException(102, 15, "Incorrect syntax near '" + near + "'.");
			}
			if (detail.Contains("values were supplied")) return new SqlErrorException(213, 16, "Column name or number of supplied values does not match table definition.");
			if (e.InnerException is SqlErrorException inner) return inner;
			// Failures with no mapping come back as number 50000, carrying SQLite's text and the
			// statement's first tokens. SQL Server would raise its own error number and message
			// for the same failure.
			return new SqlErrorException(50000, 16, detail + " (in: " + Lexer.Text(stmt.Take(12)) + ")");
		}
	}
}
