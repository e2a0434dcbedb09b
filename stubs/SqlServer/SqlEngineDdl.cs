// Stand-in for Microsoft SQL Server: CREATE/ALTER/DROP of tables, indexes, views, procedures and databases on SQLite.
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	sealed class ColDef
	{
		public string Name;
		public TypeSpec Type;
		public bool NotNull, Identity;
		public string Default;
		public long Seed = 1, Incr = 1;
	}

	sealed class ConDef { public string Name, Type, Ref, Clause; }

	sealed class KeyDef { public string Name; public bool Unique; public List<string> Cols = new List<string>(); }

	public sealed partial class SqlEngine
	{
		void Ddl(Ctx ctx, List<Tok> t)
		{
			string verb = t[0].V.ToUpperInvariant();
			if (t.Count < 2) throw Syntax(t[0]);
			var what = t[1];
			if (verb == "CREATE" && (what.Is("UNIQUE") || what.Is("CLUSTERED") || what.Is("NONCLUSTERED") || what.Is("INDEX"))) { CreateIndex(ctx, t); return; }
			string kind = what.V.ToUpperInvariant() switch { "PROC" => "PROCEDURE", var k => k };
			switch (verb + " " + kind)
			{
				case "CREATE TABLE": CreateTable(ctx, t); return;
				case "ALTER TABLE": AlterTable(ctx, t); return;
				case "CREATE VIEW": case "ALTER VIEW": View(ctx, t, verb == "ALTER"); return;
				case "CREATE PROCEDURE": case "ALTER PROCEDURE": Proc(ctx, t, verb == "ALTER"); return;
				case "DROP TABLE": case "DROP VIEW": case "DROP PROCEDURE": case "DROP INDEX": Drop(ctx, t, kind); return;
				case "CREATE DATABASE": CreateDb(ctx, t); return;
				case "DROP DATABASE":
				{
					string db = t[2].V;
					string file = FileOf(db) ?? throw new SqlErrorException(3701, 11, "Cannot drop the database '" + db + "', because it does not exist or you do not have permission.");
					Detach(db);
					File.Delete(file);
					return;
				}
			}
			throw Refused(Lexer.Text(t.Take(4)) + " ...");
		}

		SqliteConnection Cur(Ctx ctx) => Db(ctx.Session.Database);

		string ObjectType(Ctx ctx, string name)
		{
			using var cmd = Cur(ctx).CreateCommand();
			cmd.CommandText = "SELECT type FROM \"sys.objects\" WHERE name = @n COLLATE NOCASE";
			cmd.Parameters.AddWithValue("@n", name);
			return cmd.ExecuteScalar() as string;
		}

		void MustBeNew(Ctx ctx, string name)
		{
			if (ObjectType(ctx, name) != null) throw new SqlErrorException(2714, 16, "There is already an object named '" + name + "' in the database.");
		}

		static string Q(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
		static string Lit(string s) => "'" + s.Replace("'", "''") + "'";

		void Exec(SqliteConnection c, string sql, params (string, object)[] ps)
		{
			using var cmd = c.CreateCommand();
			cmd.CommandText = sql;
			foreach (var (n, v) in ps) cmd.Parameters.AddWithValue(n, v ?? DBNull.Value);
			cmd.ExecuteNonQuery();
		}

		// ---- tables ----

		void CreateTable(Ctx ctx, List<Tok> t)
		{
			int i = 2;
			string name = NameAt(t, ref i);
			// Local temporary tables are refused with an error here, unlike SQL Server, which
			// creates a session-scoped table for a name starting with '#'.
			if (name.StartsWith("#")) throw Refused("CREATE TABLE " + name + " (temporary tables)");
			MustBeNew(ctx, name);
			if (i >= t.Count || !t[i].IsOp("(")) throw Syntax(t[Math.Min(i, t.Count - 1)]);
			var cols = new List<ColDef>();
			var keys = new List<KeyDef>();
			var cons = new List<ConDef>();
			foreach (var item in SplitArgs(t, i + 1, Close(t, i)))
			{
				if (IsConstraintStart(item)) TableConstraint(ctx, item, name, cols, keys, cons);
				else cols.Add(ColumnDef(ctx, item, name, keys, cons));
			}
			var c = Cur(ctx);
			Exec(c, "BEGIN");
			try
			{
				Exec(c, "CREATE TABLE " + Q(name) + " (" + string.Join(", ", cols.Select(ColSql).Concat(cons.Where(x => x.Clause != null).Select(x => x.Clause))) + ")");
				FinishTable(ctx, name, cols, keys, cons);
				Exec(c, "COMMIT");
			}
			catch { Exec(c, "ROLLBACK"); throw; }
		}

		void FinishTable(Ctx ctx, string table, List<ColDef> cols, List<KeyDef> keys, List<ConDef> cons)
		{
			var c = Cur(ctx);
			foreach (var k in keys) CreateKey(c, table, k);
			AddConstraints(ctx, table, cons);
			var id = cols.FirstOrDefault(x => x.Identity);
			Exec(c, "DELETE FROM __ss_ident WHERE tbl = @t", ("@t", table));
			if (id != null)
			{
				Exec(c, "INSERT INTO __ss_ident(tbl, col, seed, incr, last) VALUES (@t, @c, @s, @i, @l)",
					("@t", table), ("@c", id.Name), ("@s", id.Seed), ("@i", id.Incr), ("@l", id.Seed - id.Incr));
				IdentityTrigger(c, table, id.Name);
			}
		}

		void IdentityTrigger(SqliteConnection c, string table, string col)
		{
			Exec(c, "DROP TRIGGER IF EXISTS " + Q("__ss_ident_" + table));
			Exec(c, "CREATE TRIGGER " + Q("__ss_ident_" + table) + " AFTER INSERT ON " + Q(table) + " BEGIN " +
				"UPDATE __ss_ident SET last = CASE WHEN NEW." + Q(col) + " IS NULL THEN last + incr WHEN NEW." + Q(col) + " > last THEN NEW." + Q(col) + " ELSE last END WHERE tbl = " + Lit(table) + "; " +
				"UPDATE " + Q(table) + " SET " + Q(col) + " = (SELECT last FROM __ss_ident WHERE tbl = " + Lit(table) + ") WHERE rowid = NEW.rowid AND NEW." + Q(col) + " IS NULL; END");
		}

		void CreateKey(SqliteConnection c, string table, KeyDef k)
		{
			using (var cmd = c.CreateCommand())
			{
				cmd.CommandText = "SELECT 1 FROM sqlite_master WHERE type = 'index' AND name = @n COLLATE NOCASE";
				cmd.Parameters.AddWithValue("@n", k.Name);
				// The existing-index check searches every index in the database by name, so a
				// same-named index on another table also raises error 1913; SQL Server scopes
				// index names to their table and only rejects a duplicate on the same table.
				if (cmd.ExecuteScalar() != null) throw new SqlErrorException(1913, 16, "There is already an index on table '" + table + "' named '" + k.Name + "'.");
			}
			try { Exec(c, "CREATE " + (k.Unique ? "UNIQUE " : "") + "INDEX " + Q(k.Name) + " ON " + Q(table) + " (" + string.Join(", ", k.Cols.Select(Q)) + ")"); }
			catch (SqliteException e) when (e.Message.Contains("UNIQUE constraint failed"))
			{
				throw new SqlErrorException(1505, 16, "The CREATE UNIQUE INDEX statement terminated because a duplicate key was found for the object name 'dbo." + table + "' and the index name '" + k.Name + "'.");
			}
		}

		static string ColSql(ColDef d) =>
			Q(d.Name) + " " + d.Type.Encode() + (d.NotNull && !d.Identity ? " NOT NULL" : "") + (d.Default != null ? " DEFAULT " + d.Default : "") + (d.Type.IsString ? " COLLATE NOCASE" : "");

		static bool IsConstraintStart(List<Tok> item) =>
			item.Count > 0 && (item[0].Is("CONSTRAINT") || item[0].Is("PRIMARY") || item[0].Is("UNIQUE") || item[0].Is("FOREIGN") || item[0].Is("CHECK") || item[0].Is("DEFAULT") || item[0].Is("INDEX"));

		ColDef ColumnDef(Ctx ctx, List<Tok> d, string table, List<KeyDef> keys, List<ConDef> cons)
		{
			var col = new ColDef { Name = d[0].V };
			int i = 1;
			col.Type = TypeSpec.Parse(d, ref i);
			string cname = null;
			while (i < d.Count)
			{
				var k = d[i];
				if (k.Is("IDENTITY"))
				{
					col.Identity = true;
					i++;
					if (i < d.Count && d[i].IsOp("("))
					{
						var a = SplitArgs(d, i + 1, Close(d, i));
						col.Seed = long.Parse(Lexer.Text(a[0]).Replace(" ", ""));
						col.Incr = a.Count > 1 ? long.Parse(Lexer.Text(a[1]).Replace(" ", "")) : 1;
						i = Close(d, i) + 1;
					}
				}
				else if (k.Is("NOT") && i + 1 < d.Count && d[i + 1].Is("NULL")) { col.NotNull = true; i += 2; }
				else if (k.Is("NULL")) { col.NotNull = false; i++; }
				else if (k.Is("CONSTRAINT")) { cname = d[i + 1].V; i += 2; }
				else if (k.Is("PRIMARY") || k.Is("UNIQUE"))
				{
					bool pk = k.Is("PRIMARY");
					i += pk ? 2 : 1;
					while (i < d.Count && (d[i].Is("CLUSTERED") || d[i].Is("NONCLUSTERED") || d[i].Is("ASC") || d[i].Is("DESC"))) i++;
					var key = new KeyDef { Name = cname ?? (pk ? "PK_" : "UQ_") + table + "_" + col.Name, Unique = true };
					key.Cols.Add(col.Name);
					keys.Add(key);
					if (pk) col.NotNull = true;
					cname = null;
				}
				else if (k.Is("DEFAULT"))
				{
					i++;
					int s = i;
					if (d[i].IsOp("(")) i = Close(d, i) + 1;
					else { if (d[i].IsOp("-")) i++; i++; if (i < d.Count && d[i].IsOp("(")) i = Close(d, i) + 1; }
					col.Default = "(" + ConstExpr(ctx, d.GetRange(s, i - s)) + ")";
					if (cname != null) cons.Add(new ConDef { Name = cname, Type = "D" });
					cname = null;
				}
				else if (k.Is("REFERENCES") || k.Is("FOREIGN"))
				{
					cons.Add(ForeignKey(ctx, cname ?? "FK_" + table + "_" + col.Name, new List<string> { col.Name }, d, ref i));
					cname = null;
				}
				else if (k.Is("CHECK"))
				{
					// A column CHECK clause is skipped, with only its name kept when one is given,
					// so the condition is never enforced, unlike SQL Server, which rejects rows
					// that fail the check.
					i = Close(d, i + 1) + 1;
					if (cname != null) cons.Add(new ConDef { Name = cname, Type = "C" });
					cname = null;
				}
				else if (k.Is("COLLATE")) i += 2;
				else if (k.Is("WITH") && i + 1 < d.Count && d[i + 1].IsOp("(")) i = Close(d, i + 1) + 1;
				else if (k.Is("ON") && i + 1 < d.Count) i += 2;
				else i++;
			}
			return col;
		}

		/// <summary>REFERENCES t [(cols)] [ON DELETE|UPDATE action]... as a SQLite table constraint.</summary>
		ConDef ForeignKey(Ctx ctx, string name, List<string> cols, List<Tok> d, ref int i)
		{
			while (i < d.Count && !d[i].Is("REFERENCES")) i++;
			i++;
			string refTable = NameAt(d, ref i);
			List<string> refCols;
			if (i < d.Count && d[i].IsOp("(")) { refCols = SplitArgs(d, i + 1, Close(d, i)).Select(a => a[0].V).ToList(); i = Close(d, i) + 1; }
			else refCols = PrimaryKeyColumns(ctx, refTable);
			string clause = "CONSTRAINT " + Q(name) + " FOREIGN KEY (" + string.Join(", ", cols.Select(Q)) + ") REFERENCES " + Q(refTable) + " (" + string.Join(", ", refCols.Select(Q)) + ")";
			while (i + 1 < d.Count && d[i].Is("ON") && (d[i + 1].Is("DELETE") || d[i + 1].Is("UPDATE")))
			{
				string what = d[i + 1].V.ToUpperInvariant();
				i += 2;
				if (i < d.Count && d[i].Is("CASCADE")) { clause += " ON " + what + " CASCADE"; i++; }
				else if (i + 1 < d.Count && d[i].Is("SET")) { clause += " ON " + what + " SET " + d[i + 1].V.ToUpperInvariant(); i += 2; }
				else i += 2; // NO ACTION
			}
			while (i < d.Count && (d[i].Is("NOT") || d[i].Is("FOR") || d[i].Is("REPLICATION"))) i++;
			return new ConDef { Name = name, Type = "F", Ref = refTable, Clause = clause };
		}

		List<string> PrimaryKeyColumns(Ctx ctx, string table)
		{
			using var cmd = Cur(ctx).CreateCommand();
			cmd.CommandText = "SELECT ii.name FROM sqlite_master m JOIN pragma_index_info(m.name) ii WHERE m.type = 'index' AND m.tbl_name = @t COLLATE NOCASE AND m.name LIKE 'PK%' ORDER BY ii.seqno";
			cmd.Parameters.AddWithValue("@t", table);
			var cols = new List<string>();
			using (var r = cmd.ExecuteReader()) while (r.Read()) cols.Add(r.GetString(0));
			if (cols.Count == 0)
			{
				cmd.CommandText = "SELECT col FROM __ss_ident WHERE tbl = @t";
				if (cmd.ExecuteScalar() is string id) cols.Add(id);
			}
			if (cols.Count == 0) throw new SqlErrorException(1776, 16, "There are no primary or candidate keys in the referenced table 'dbo." + table + "' that match the referencing column list in the foreign key.");
			return cols;
		}

		void AddConstraints(Ctx ctx, string table, List<ConDef> cons)
		{
			foreach (var k in cons)
			{
				if (ObjectType(ctx, k.Name) != null) throw new SqlErrorException(2714, 16, "There is already an object named '" + k.Name + "' in the database.");
				Exec(Cur(ctx), "INSERT INTO __ss_constraints(name, tbl, type, ref, definition) VALUES (@n, @t, @y, @r, @d)",
					("@n", k.Name), ("@t", table), ("@y", k.Type), ("@r", k.Ref), ("@d", k.Clause));
			}
		}

		void TableConstraint(Ctx ctx, List<Tok> d, string table, List<ColDef> cols, List<KeyDef> keys, List<ConDef> cons)
		{
			int i = 0;
			string cname = null;
			if (d[0].Is("CONSTRAINT")) { cname = d[1].V; i = 2; }
			if (d[i].Is("PRIMARY") || d[i].Is("UNIQUE"))
			{
				bool pk = d[i].Is("PRIMARY");
				i += pk ? 2 : 1;
				while (i < d.Count && !d[i].IsOp("(")) i++;
				var key = new KeyDef { Name = cname ?? (pk ? "PK_" : "UQ_") + table, Unique = true };
				foreach (var a in SplitArgs(d, i + 1, Close(d, i))) key.Cols.Add(a[0].V);
				keys.Add(key);
				if (pk)
					foreach (var colName in key.Cols)
					{
						var cd = cols.FirstOrDefault(x => x.Name.Equals(colName, StringComparison.OrdinalIgnoreCase));
						if (cd != null) cd.NotNull = true;
					}
			}
			else if (d[i].Is("FOREIGN"))
			{
				while (i < d.Count && !d[i].IsOp("(")) i++;
				var fkCols = SplitArgs(d, i + 1, Close(d, i)).Select(a => a[0].V).ToList();
				i = Close(d, i) + 1;
				cons.Add(ForeignKey(ctx, cname ?? "FK_" + table + "_" + string.Join("_", fkCols), fkCols, d, ref i));
			}
			else if (d[i].Is("CHECK")) cons.Add(new ConDef { Name = cname ?? "CK_" + table + "_" + cons.Count, Type = "C" });
			else if (d[i].Is("DEFAULT"))
			{
				// DEFAULT expr FOR column
				int forAt = d.FindIndex(i, x => x.Is("FOR"));
				var cd = cols.FirstOrDefault(x => x.Name.Equals(d[forAt + 1].V, StringComparison.OrdinalIgnoreCase))
					?? throw new SqlErrorException(1752, 16, "Column '" + d[forAt + 1].V + "' in table '" + table + "' is invalid for creating a default constraint.");
				cd.Default = "(" + ConstExpr(ctx, d.GetRange(i + 1, forAt - i - 1)) + ")";
				if (cname != null) cons.Add(new ConDef { Name = cname, Type = "D" });
			}
			else if (d[i].Is("INDEX")) { }
		}

		string ConstExpr(Ctx ctx, List<Tok> e)
		{
			string sql = Translate(ctx, e, out var binds);
			if (binds.Count > 0) throw new SqlErrorException(128, 15, "Variables are not allowed in this context: " + Lexer.Text(e) + ".");
			return sql;
		}

		List<ColDef> ReadColumns(SqliteConnection c, string table)
		{
			var cols = new List<ColDef>();
			using var cmd = c.CreateCommand();
			cmd.CommandText = "SELECT p.name, p.type, p.\"notnull\", p.dflt_value, i.seed, i.incr FROM pragma_table_info(@t) p LEFT JOIN __ss_ident i ON i.tbl = @t AND i.col = p.name COLLATE NOCASE ORDER BY p.cid";
			cmd.Parameters.AddWithValue("@t", table);
			using var r = cmd.ExecuteReader();
			while (r.Read())
				cols.Add(new ColDef
				{
					Name = r.GetString(0), Type = TypeSpec.Decode(r.GetString(1)) ?? new TypeSpec { Name = "nvarchar", Len = -1 }, NotNull = r.GetInt64(2) != 0,
					Default = r.IsDBNull(3) ? null : "(" + r.GetString(3) + ")", Identity = !r.IsDBNull(4), Seed = r.IsDBNull(4) ? 1 : r.GetInt64(4), Incr = r.IsDBNull(5) ? 1 : r.GetInt64(5)
				});
			return cols;
		}

		string TableName(Ctx ctx, string name)
		{
			using var cmd = Cur(ctx).CreateCommand();
			cmd.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table' AND name = @n COLLATE NOCASE";
			cmd.Parameters.AddWithValue("@n", name);
			return cmd.ExecuteScalar() as string ?? throw new SqlErrorException(4902, 16, "Cannot find the object \"" + name + "\" because it does not exist or you do not have permissions.");
		}

		/// <summary>Re-creates a table with new column definitions, copying rows (source: new column name → old column name).</summary>
		void Rebuild(Ctx ctx, string table, List<ColDef> cols, Dictionary<string, string> source)
		{
			var c = Cur(ctx);
			var indexes = new List<KeyDef>();
			using (var cmd = c.CreateCommand())
			{
				cmd.CommandText = "SELECT name, sql LIKE 'CREATE UNIQUE%' FROM sqlite_master WHERE type = 'index' AND tbl_name = @t AND sql IS NOT NULL";
				cmd.Parameters.AddWithValue("@t", table);
				using var r = cmd.ExecuteReader();
				while (r.Read()) indexes.Add(new KeyDef { Name = r.GetString(0), Unique = r.GetInt64(1) != 0 });
			}
			foreach (var k in indexes)
			{
				using var cmd = c.CreateCommand();
				cmd.CommandText = "SELECT name FROM pragma_index_info(@n) ORDER BY seqno";
				cmd.Parameters.AddWithValue("@n", k.Name);
				using var r = cmd.ExecuteReader();
				while (r.Read())
				{
					string old = r.GetString(0);
					string now = source.FirstOrDefault(x => string.Equals(x.Value, old, StringComparison.OrdinalIgnoreCase)).Key
						?? throw new SqlErrorException(5074, 16, "The object '" + k.Name + "' is dependent on column '" + old + "'.");
					k.Cols.Add(now);
				}
			}
			var fks = new List<string>();
			using (var cmd = c.CreateCommand())
			{
				cmd.CommandText = "SELECT definition FROM __ss_constraints WHERE tbl = @t AND type = 'F'";
				cmd.Parameters.AddWithValue("@t", table);
				using var r = cmd.ExecuteReader();
				while (r.Read()) fks.Add(r.GetString(0));
			}
			var copied = cols.Where(x => source.TryGetValue(x.Name, out var s) && s != null).ToList();
			Exec(c, "PRAGMA foreign_keys = OFF");
			Exec(c, "BEGIN");
			try
			{
				Exec(c, "DROP TABLE IF EXISTS __ss_rebuild");
				Exec(c, "CREATE TABLE __ss_rebuild (" + string.Join(", ", cols.Select(ColSql).Concat(fks)) + ")");
				if (copied.Count > 0)
					Exec(c, "INSERT INTO __ss_rebuild (" + string.Join(", ", copied.Select(x => Q(x.Name))) + ") SELECT " +
						string.Join(", ", copied.Select(x => Q(source[x.Name]))) + " FROM " + Q(table));
				Exec(c, "DROP TABLE " + Q(table));
				Exec(c, "ALTER TABLE __ss_rebuild RENAME TO " + Q(table));
				foreach (var k in indexes) CreateKey(c, table, k);
				var id = cols.FirstOrDefault(x => x.Identity);
				if (id != null)
				{
					Exec(c, "INSERT OR IGNORE INTO __ss_ident(tbl, col, seed, incr, last) VALUES (@t, @c, @s, @i, (SELECT IFNULL(MAX(" + Q(id.Name) + "), @s - @i) FROM " + Q(table) + "))",
						("@t", table), ("@c", id.Name), ("@s", id.Seed), ("@i", id.Incr));
					Exec(c, "UPDATE __ss_ident SET col = @c WHERE tbl = @t", ("@t", table), ("@c", id.Name));
					IdentityTrigger(c, table, id.Name);
				}
				else Exec(c, "DELETE FROM __ss_ident WHERE tbl = @t", ("@t", table));
				Exec(c, "COMMIT");
			}
			catch { Exec(c, "ROLLBACK"); throw; }
			finally { Exec(c, "PRAGMA foreign_keys = ON"); }
		}

		void AlterTable(Ctx ctx, List<Tok> t)
		{
			int i = 2;
			string table = TableName(ctx, NameAt(t, ref i));
			var c = Cur(ctx);
			var cols = ReadColumns(c, table);
			var source = cols.ToDictionary(x => x.Name, x => x.Name, StringComparer.OrdinalIgnoreCase);
			ColDef Find(string n) => cols.FirstOrDefault(x => x.Name.Equals(n, StringComparison.OrdinalIgnoreCase));
			if (i < t.Count && t[i].Is("WITH")) i += 2;
			if (i >= t.Count) throw Syntax(t[t.Count - 1]);
			// ALTER TABLE ... CHECK/NOCHECK CONSTRAINT returns without changing anything, unlike
			// SQL Server, which enables or disables the named constraints.
			if (t[i].Is("CHECK") || t[i].Is("NOCHECK")) return;
			if (t[i].Is("ADD"))
			{
				var keys = new List<KeyDef>();
				var cons = new List<ConDef>();
				bool rebuild = false;
				foreach (var item in SplitArgs(t, i + 1, t.Count))
				{
					if (IsConstraintStart(item))
					{
						TableConstraint(ctx, item, table, cols, keys, cons);
						rebuild |= item.Any(x => x.Is("DEFAULT") || x.Is("FOREIGN"));
						continue;
					}
					if (item.Count > 0 && item[0].Is("COLUMN")) item.RemoveAt(0);
					var cd = ColumnDef(ctx, item, table, keys, cons);
					if (Find(cd.Name) != null)
						throw new SqlErrorException(2705, 16, "Column names in each table must be unique. Column name '" + cd.Name + "' in table '" + table + "' is specified more than once.");
					cols.Add(cd);
					source[cd.Name] = null;
					rebuild = true;
				}
				foreach (var k in keys)
					if (ObjectType(ctx, k.Name) != null && !IndexExists(c, k.Name)) throw new SqlErrorException(2714, 16, "There is already an object named '" + k.Name + "' in the database.");
				AddConstraints(ctx, table, cons);
				try { if (rebuild) Rebuild(ctx, table, cols, source); }
				catch
				{
					foreach (var k in cons) Exec(c, "DELETE FROM __ss_constraints WHERE name = @n", ("@n", k.Name));
					throw;
				}
				foreach (var k in keys) CreateKey(c, table, k);
				return;
			}
			if (t[i].Is("DROP"))
			{
				i++;
				if (i < t.Count && t[i].Is("COLUMN"))
				{
					foreach (var a in SplitArgs(t, i + 1, t.Count))
					{
						var cd = Find(a[a.Count - 1].V) ?? throw new SqlErrorException(4924, 16, "ALTER TABLE DROP COLUMN failed because column '" + a[a.Count - 1].V + "' does not exist in table '" + table + "'.");
						cols.Remove(cd);
						source.Remove(cd.Name);
					}
					Rebuild(ctx, table, cols, source);
					return;
				}
				if (i < t.Count && t[i].Is("CONSTRAINT")) i++;
				foreach (var a in SplitArgs(t, i, t.Count)) DropConstraint(ctx, a[a.Count - 1].V);
				return;
			}
			if (t[i].Is("ALTER") && i + 1 < t.Count && t[i + 1].Is("COLUMN"))
			{
				var cd = Find(t[i + 2].V) ?? throw new SqlErrorException(4924, 16, "ALTER TABLE ALTER COLUMN failed because column '" + t[i + 2].V + "' does not exist in table '" + table + "'.");
				int p = i + 3;
				cd.Type = TypeSpec.Parse(t, ref p);
				for (; p < t.Count; p++)
				{
					if (t[p].Is("NOT") && p + 1 < t.Count && t[p + 1].Is("NULL")) { cd.NotNull = true; p++; }
					else if (t[p].Is("NULL")) cd.NotNull = false;
				}
				Rebuild(ctx, table, cols, source);
				return;
			}
			throw Refused("ALTER TABLE " + table + " " + Lexer.Text(t.Skip(i).Take(3)));
		}

		static bool IndexExists(SqliteConnection c, string name)
		{
			using var cmd = c.CreateCommand();
			cmd.CommandText = "SELECT 1 FROM sqlite_master WHERE type = 'index' AND name = @n COLLATE NOCASE";
			cmd.Parameters.AddWithValue("@n", name);
			return cmd.ExecuteScalar() != null;
		}

		void DropConstraint(Ctx ctx, string name)
		{
			var c = Cur(ctx);
			if (IndexExists(c, name)) { Exec(c, "DROP INDEX " + Q(name)); return; }
			using var cmd = c.CreateCommand();
			cmd.CommandText = "SELECT tbl, type FROM __ss_constraints WHERE name = @n";
			cmd.Parameters.AddWithValue("@n", name);
			string table = null, type = null;
			using (var r = cmd.ExecuteReader()) if (r.Read()) { table = r.GetString(0); type = r.GetString(1); }
			cmd.CommandText = "DELETE FROM __ss_constraints WHERE name = @n";
			if (cmd.ExecuteNonQuery() == 0) throw new SqlErrorException(3728, 16, "'" + name + "' is not a constraint.\r\nCould not drop constraint. See previous errors.");
			if (type == "F")
			{
				var cols = ReadColumns(c, table);
				Rebuild(ctx, table, cols, cols.ToDictionary(x => x.Name, x => x.Name, StringComparer.OrdinalIgnoreCase));
			}
		}

		void CreateIndex(Ctx ctx, List<Tok> t)
		{
			int i = 1;
			bool unique = false;
			while (!t[i].Is("INDEX")) { if (t[i].Is("UNIQUE")) unique = true; i++; }
			string name = t[i + 1].V;
			i += 3;
			string table = TableName(ctx, NameAt(t, ref i));
			var key = new KeyDef { Name = name, Unique = unique };
			foreach (var a in SplitArgs(t, i + 1, Close(t, i))) key.Cols.Add(a[0].V);
			CreateKey(Cur(ctx), table, key);
		}

		void Rename(Ctx ctx, string objname, string newname, string objtype)
		{
			if (objname == null || newname == null) throw new SqlErrorException(201, 16, "Procedure or function 'sp_rename' expects parameter '@newname', which was not supplied.");
			var parts = objname.Split('.').Select(x => x.Trim().Trim('[', ']')).ToArray();
			var c = Cur(ctx);
			if (string.Equals(objtype, "COLUMN", StringComparison.OrdinalIgnoreCase))
			{
				string table = TableName(ctx, parts[parts.Length - 2]);
				var cols = ReadColumns(c, table);
				var cd = cols.FirstOrDefault(x => x.Name.Equals(parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase))
					?? throw new SqlErrorException(15248, 11, "Either the parameter @objname is ambiguous or the claimed @objtype (COLUMN) is wrong.");
				if (cols.Any(x => x != cd && x.Name.Equals(newname, StringComparison.OrdinalIgnoreCase)))
					throw new SqlErrorException(15335, 11, "Error: The new name '" + newname + "' is already in use as a COLUMN name and would cause a duplicate that is not permitted.");
				var source = cols.ToDictionary(x => x.Name, x => x.Name, StringComparer.OrdinalIgnoreCase);
				source.Remove(cd.Name);
				source[newname] = cd.Name;
				cd.Name = newname;
				Rebuild(ctx, table, cols, source);
			}
			else
			{
				string name = parts[parts.Length - 1];
				string type = ObjectType(ctx, name) ?? throw new SqlErrorException(15248, 11, "Either the parameter @objname is ambiguous or the claimed @objtype (" + objtype + ") is wrong.");
				MustBeNew(ctx, newname);
				if (type == "U")
				{
					Exec(c, "ALTER TABLE " + Q(name) + " RENAME TO " + Q(newname));
					Exec(c, "UPDATE __ss_ident SET tbl = @n WHERE tbl = @o", ("@n", newname), ("@o", name));
					Exec(c, "UPDATE __ss_constraints SET tbl = @n WHERE tbl = @o", ("@n", newname), ("@o", name));
					var id = ReadColumns(c, newname).FirstOrDefault(x => x.Identity);
					if (id != null) { Exec(c, "DROP TRIGGER IF EXISTS " + Q("__ss_ident_" + name)); IdentityTrigger(c, newname, id.Name); }
				}
				else if (type == "P") Exec(c, "UPDATE __ss_modules SET name = @n WHERE name = @o", ("@n", newname), ("@o", name));
				else throw Refused("sp_rename of " + objname);
			}
			ctx.Sink.Message("Caution: Changing any part of an object name could break scripts and stored procedures.");
		}

		// ---- views, procedures, drops, databases ----

		void View(Ctx ctx, List<Tok> t, bool alter)
		{
			int i = 2;
			string name = NameAt(t, ref i);
			string cols = "";
			if (i < t.Count && t[i].IsOp("(")) { int e = Close(t, i); cols = " (" + string.Join(", ", SplitArgs(t, i + 1, e).Select(a => Q(a[0].V))) + ")"; i = e + 1; }
			// View options after WITH, such as SCHEMABINDING, are skipped without effect, so
			// underlying tables stay unbound, unlike SQL Server.
			if (i < t.Count && t[i].Is("WITH")) { i++; while (i < t.Count && !t[i].Is("AS")) i++; }
			if (i >= t.Count || !t[i].Is("AS")) throw new SqlErrorException(102, 15, "Incorrect syntax in view " + name + ": AS expected.");
			var body = t.GetRange(i + 1, t.Count - i - 1);
			if (body.Count > 0 && body[body.Count - 1].IsOp(";")) body.RemoveAt(body.Count - 1);
			string sql = ConstExpr(ctx, body);
			var c = Cur(ctx);
			string type = ObjectType(ctx, name);
			if (alter && type != "V") throw new SqlErrorException(208, 16, "Invalid object name '" + name + "'.");
			if (!alter && type != null) throw new SqlErrorException(2714, 16, "There is already an object named '" + name + "' in the database.");
			Exec(c, "BEGIN");
			try
			{
				if (alter) Exec(c, "DROP VIEW " + Q(name));
				Exec(c, "CREATE VIEW " + Q(name) + cols + " AS " + sql);
				Exec(c, "COMMIT");
			}
			catch { Exec(c, "ROLLBACK"); throw; }
		}

		void Proc(Ctx ctx, List<Tok> t, bool alter)
		{
			var def = ParseProcedure(t);
			string type = ObjectType(ctx, def.Name);
			if (alter && type != "P") throw new SqlErrorException(208, 16, "Invalid object name '" + def.Name + "'.");
			if (!alter && type != null) throw new SqlErrorException(2714, 16, "There is already an object named '" + def.Name + "' in the database.");
			Exec(Cur(ctx), "INSERT OR REPLACE INTO __ss_modules(name, type, definition) VALUES (@n, 'P', @d)", ("@n", def.Name), ("@d", Lexer.Text(t)));
		}

		void Drop(Ctx ctx, List<Tok> t, string kind)
		{
			int i = 2;
			bool ifExists = false;
			if (i + 1 < t.Count && t[i].Is("IF") && t[i + 1].Is("EXISTS")) { ifExists = true; i += 2; }
			var c = Cur(ctx);
			foreach (var a in SplitArgs(t, i, t.Count))
			{
				int p = 0;
				string name = NameAt(a, ref p);
				if (kind == "INDEX")
				{
					// The ON table part of DROP INDEX is ignored and the index is found by name
					// across the whole database, whereas SQL Server resolves the index within the
					// named table.
					if (p < a.Count && a[p].Is("ON")) { }
					if (IndexExists(c, name)) Exec(c, "DROP INDEX " + Q(name));
					else if (!ifExists) throw new SqlErrorException(3701, 11, "Cannot drop the index '" + name + "', because it does not exist or you do not have permission.");
					continue;
				}
				string type = ObjectType(ctx, name);
				string want = kind switch { "TABLE" => "U", "VIEW" => "V", _ => "P" };
				if (type != want)
				{
					if (ifExists) continue;
					throw new SqlErrorException(3701, 11, "Cannot drop the " + kind.ToLowerInvariant() + " '" + name + "', because it does not exist or you do not have permission.");
				}
				if (want == "P") Exec(c, "DELETE FROM __ss_modules WHERE name = @n", ("@n", name));
				else if (want == "V") Exec(c, "DROP VIEW " + Q(name));
				else
				{
					using (var cmd = c.CreateCommand())
					{
						cmd.CommandText = "SELECT name FROM __ss_constraints WHERE type = 'F' AND ref = @n AND tbl <> @n";
						cmd.Parameters.AddWithValue("@n", name);
						if (cmd.ExecuteScalar() is string fk)
							throw new SqlErrorException(3726, 16, "Could not drop object '" + name + "' because it is referenced by a FOREIGN KEY constraint ('" + fk + "').");
					}
					Exec(c, "PRAGMA foreign_keys = OFF");
					try { Exec(c, "DROP TABLE " + Q(name)); }
					finally { Exec(c, "PRAGMA foreign_keys = ON"); }
					Exec(c, "DELETE FROM __ss_ident WHERE tbl = @n", ("@n", name));
					Exec(c, "DELETE FROM __ss_constraints WHERE tbl = @n", ("@n", name));
				}
			}
		}

		void CreateDb(Ctx ctx, List<Tok> t)
		{
			string name = t[2].V;
			if (IsMaster(name) || FileOf(name) != null) throw new SqlErrorException(1801, 16, "Database '" + name + "' already exists. Choose a different database name.");
			int f = t.FindIndex(x => x.Is("FILENAME"));
			string file = f > 0 && f + 2 < t.Count && t[f + 2].K == TK.Str ? MapPath(t[f + 2].V) : Path.Combine(m_dataDir, name + ".sqlite");
			if (File.Exists(file)) throw new SqlErrorException(5170, 16, "Cannot create file '" + file + "' because it already exists.");
			Register(name, file);
			m_open[name] = OpenFile(file);
		}
	}
}
