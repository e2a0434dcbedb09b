// Stand-in for Microsoft SQL Server: the T-SQL engine (databases as SQLite files, master's registry, RPC entry).
using System.Runtime.CompilerServices;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	public sealed partial class SqlEngine : ISqlEngine
	{
		readonly string m_dataDir, m_user, m_password;
		readonly object m_lock = new object();
		readonly Dictionary<string, SqliteConnection> m_open = new Dictionary<string, SqliteConnection>(StringComparer.OrdinalIgnoreCase);
		readonly SqliteConnection m_master;
		readonly ConditionalWeakTable<Session, SessionState> m_states = new ConditionalWeakTable<Session, SessionState>();

		sealed class SessionState
		{
			public string DateFormat = "mdy";
			public object Identity;
			public bool XactAbort;
			/// <summary>The database whose SQLite savepoint holds the open transaction, if any.</summary>
			public SqliteConnection Tran;
		}

		public SqlEngine(string dataDir, string user, string password)
		{
			m_dataDir = Path.GetFullPath(dataDir);
			m_user = user;
			m_password = password;
			Directory.CreateDirectory(m_dataDir);
			m_master = OpenFile(Path.Combine(m_dataDir, "master.sqlite"));
			Run(m_master, "CREATE TABLE IF NOT EXISTS __ss_databases(name TEXT COLLATE NOCASE PRIMARY KEY, filename TEXT NOT NULL)");
		}

		/// <summary>Creates the SQLite file of a database by running a T-SQL script (GO-separated batches), and registers it in master.</summary>
		public static void CreateDatabase(string dataDir, string name, string dataFile, string scriptPath)
		{
			var engine = new SqlEngine(dataDir, null, null);
			string file = Path.GetFullPath(dataFile);
			if (File.Exists(file)) throw new SqlErrorException(5170, 16, "Cannot create file '" + file + "' because it already exists.");
			if (engine.DatabaseExists(name)) throw new SqlErrorException(1801, 16, "Database '" + name + "' already exists. Choose a different database name.");
			engine.Register(name, file);
			engine.m_open[name] = engine.OpenFile(file);
			Run(engine.m_open[name], "PRAGMA synchronous = OFF; PRAGMA journal_mode = MEMORY;");
			var session = new Session { Database = name, User = "sa" };
			var sink = new ScriptSink();
			int n = 0;
			foreach (var batch in Lexer.SplitGo(File.ReadAllText(scriptPath)))
			{
				n++;
				engine.ExecuteBatch(session, batch, sink);
				if (sink.Failure != null)
				{
					engine.CloseAll();
					throw new SqlErrorException(sink.Number, 16, "Batch " + n + " of " + scriptPath + ": " + sink.Failure);
				}
			}
			engine.CloseAll();
		}

		sealed class ScriptSink : IResultSink
		{
			public string Failure;
			public int Number;
			public void Results(ResultSet rs) { }
			public void RowsAffected(long count) { }
			public void Message(string text) => Console.WriteLine(text);
			public void Error(int number, int severity, string text) { if (Failure == null) { Failure = text; Number = number; } }
		}

		public void CloseAll()
		{
			lock (m_lock)
			{
				foreach (var c in m_open.Values) c.Dispose();
				m_open.Clear();
				m_master.Dispose();
			}
		}

		public bool CheckLogin(string user, string password) =>
			string.Equals(user, m_user, StringComparison.OrdinalIgnoreCase) && password == m_password;

		public bool DatabaseExists(string name)
		{
			lock (m_lock) return IsMaster(name) || FileOf(name) != null;
		}

		public void ExecuteBatch(Session session, string sql, IResultSink sink)
		{
			// This one lock serializes every session's batches and RPCs, so unlike SQL Server no
			// two clients' statements ever run at the same time.
			lock (m_lock)
			{
				var ctx = NewContext(session, sink);
				try
				{
					foreach (var batch in Lexer.SplitGo(sql))
						RunNodes(ctx, Lexer.Parse(Lexer.Tokenize(batch)));
				}
				catch (ReturnSignal) { }
				catch (SqlErrorException e) { Failed(session); sink.Error(e.Number, e.Severity, e.Message); }
				catch (Exception e) when (e is not SqlErrorException)
				{
					Failed(session);
					sink.Error(50000, 16, "The SQL Server stand-in failed on this batch: " + e.Message);
				}
				finally { EndTransaction(State(session), true); }
			}
		}

		public int ExecuteRpc(Session session, string procName, IList<RpcParameter> parameters, IResultSink sink)
		{
			lock (m_lock)
			{
				var ctx = NewContext(session, sink);
				try
				{
					string name = StripSchema(procName);
					if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) return ExecuteSql(ctx, parameters);
					var args = parameters.Select(p => new Arg { Name = p.Name, Value = ToDb(p.Value, true, ctx), Output = p.IsOutput }).ToList();
					int rc = CallProcedure(ctx, name, args);
					for (int i = 0; i < args.Count; i++)
						if (parameters[i].IsOutput) parameters[i].Value = FromDb(args[i].Value, parameters[i].Kind, ctx);
					return rc;
				}
				catch (SqlErrorException e) { Failed(session); sink.Error(e.Number, e.Severity, e.Message); return -6; }
				catch (Exception e) when (e is not SqlErrorException)
				{
					Failed(session);
					sink.Error(50000, 16, "The SQL Server stand-in failed on " + procName + ": " + e.Message);
					return -6;
				}
				finally { EndTransaction(State(session), true); }
			}
		}

		/// <summary>BEGIN TRAN opens a savepoint on the current database; COMMIT releases it, ROLLBACK undoes it.
		/// A transaction lasts at most one batch or RPC: what is still open at its end is committed.</summary>
		void Transaction(Ctx ctx, string word)
		{
			var st = State(ctx.Session);
			// A BEGIN inside an open transaction does nothing, the first COMMIT or ROLLBACK ends
			// it, and COMMIT or ROLLBACK with none open is silently accepted. SQL Server instead
			// counts nested BEGINs in @@TRANCOUNT, raises an error for COMMIT or ROLLBACK without
			// a transaction, and keeps a transaction open across batches.
			if (word != "BEGIN") EndTransaction(st, word == "COMMIT");
			else if (st.Tran == null) { st.Tran = Db(ctx.Session.Database); Run(st.Tran, "SAVEPOINT ss_tran"); }
		}

		/// <summary>An error ends the batch; with XACT_ABORT ON it also rolls the open transaction back.</summary>
		void Failed(Session session)
		{
			var st = State(session);
			// Every error stops the whole batch here, because ExecuteBatch catches outside its
			// statement loop. SQL Server with XACT_ABORT OFF goes on after many statement-level
			// errors, such as a constraint violation.
			if (st.XactAbort) EndTransaction(st, false);
		}

		static void EndTransaction(SessionState st, bool commit)
		{
			if (st.Tran == null) return;
			if (!commit) Run(st.Tran, "ROLLBACK TO ss_tran");
			Run(st.Tran, "RELEASE ss_tran");
			st.Tran = null;
		}

		/// <summary>sp_executesql: @stmt, @params (declarations), then the values.</summary>
		int ExecuteSql(Ctx ctx, IList<RpcParameter> ps)
		{
			if (ps.Count == 0) throw new SqlErrorException(201, 16, "Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.");
			string stmt = Convert.ToString(ps[0].Value);
			var inner = new Ctx(ctx.Session, ctx.Sink) { NoCount = ctx.NoCount };
			var decls = new List<ProcParam>();
			if (ps.Count > 1 && ps[1].Value is string d && d.Trim().Length > 0) decls = ParseParams(Lexer.Tokenize(d), 0, out _);
			for (int i = 0; i < decls.Count; i++)
			{
				var rp = ps.Skip(2).FirstOrDefault(p => string.Equals(p.Name, decls[i].Name, StringComparison.OrdinalIgnoreCase))
					?? (i + 2 < ps.Count && string.IsNullOrEmpty(ps[i + 2].Name) ? ps[i + 2] : null);
				object v = rp != null ? ToDb(rp.Value, true, ctx) : null;
				inner.Vars[decls[i].Name] = new Variable { Type = decls[i].Type, Value = Coerce(v, decls[i].Type, ctx), FromClientText = true };
			}
			try { RunNodes(inner, Lexer.Parse(Lexer.Tokenize(stmt))); }
			catch (ReturnSignal) { }
			foreach (var rp in ps.Skip(2).Where(p => p.IsOutput))
				if (inner.Vars.TryGetValue(rp.Name, out var v)) rp.Value = FromDb(v.Value, rp.Kind, ctx);
			return 0;
		}

		Ctx NewContext(Session session, IResultSink sink) => new Ctx(session, sink);

		SessionState State(Session s) => m_states.GetValue(s, _ => new SessionState());

		// ---- databases ----

		static bool IsMaster(string name) => string.Equals(name, "master", StringComparison.OrdinalIgnoreCase);

		string FileOf(string name)
		{
			using var cmd = m_master.CreateCommand();
			cmd.CommandText = "SELECT filename FROM __ss_databases WHERE name = @n";
			cmd.Parameters.AddWithValue("@n", name ?? "");
			return cmd.ExecuteScalar() as string;
		}

		void Register(string name, string file)
		{
			using var cmd = m_master.CreateCommand();
			cmd.CommandText = "INSERT INTO __ss_databases(name, filename) VALUES (@n, @f)";
			cmd.Parameters.AddWithValue("@n", name);
			cmd.Parameters.AddWithValue("@f", file);
			cmd.ExecuteNonQuery();
		}

		SqliteConnection Db(string name)
		{
			if (IsMaster(name)) return m_master;
			if (m_open.TryGetValue(name, out var c)) return c;
			string file = FileOf(name);
			if (file == null) throw new SqlErrorException(911, 16, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
			if (!File.Exists(file)) throw new SqlErrorException(5120, 16, "Unable to open the physical file \"" + file + "\" of database '" + name + "'.");
			c = OpenFile(file);
			m_open[name] = c;
			return c;
		}

		SqliteConnection OpenFile(string file)
		{
			var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString());
			c.Open();
			Run(c, "PRAGMA legacy_alter_table = ON; PRAGMA synchronous = NORMAL;");
			Run(c, "CREATE TABLE IF NOT EXISTS __ss_modules(name TEXT COLLATE NOCASE PRIMARY KEY, type TEXT, definition TEXT);" +
				"CREATE TABLE IF NOT EXISTS __ss_ident(tbl TEXT COLLATE NOCASE PRIMARY KEY, col TEXT, seed INTEGER, incr INTEGER, last INTEGER);" +
				"CREATE TABLE IF NOT EXISTS __ss_constraints(name TEXT COLLATE NOCASE PRIMARY KEY, tbl TEXT COLLATE NOCASE, type TEXT, ref TEXT COLLATE NOCASE, definition TEXT);" +
				"PRAGMA foreign_keys = ON;");
			RegisterFunctions(c);
			Run(c, CatalogViews);
			return c;
		}

		static void Run(SqliteConnection c, string sql)
		{
			using var cmd = c.CreateCommand();
			cmd.CommandText = sql;
			cmd.ExecuteNonQuery();
		}

		/// <summary>Maps a client path (Windows backslashes, any case of the file name) to a file here.</summary>
		static string MapPath(string path)
		{
			string p = (path ?? "").Replace('\\', '/');
			if (File.Exists(p)) return Path.GetFullPath(p);
			string dir = Path.GetDirectoryName(p);
			// Only the file name's case is matched loosely; the directory must exist with the case
			// given. SQL Server on Windows matches every part of a path without regard to case.
			if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
			{
				var match = Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), Path.GetFileName(p), StringComparison.OrdinalIgnoreCase));
				if (match != null) return Path.GetFullPath(match);
			}
			return Path.GetFullPath(p);
		}

		int SystemProcedure(Ctx ctx, string name, List<Arg> args)
		{
			string Str(params string[] names)
			{
				foreach (var n in names)
				{
					var a = args.FirstOrDefault(x => string.Equals(x.Name, n, StringComparison.OrdinalIgnoreCase));
					if (a != null) return Convert.ToString(a.Value);
				}
				int pos = Array.IndexOf(SysParamOrder(name), names[0]);
				return pos >= 0 && pos < args.Count && string.IsNullOrEmpty(args[pos].Name) ? Convert.ToString(args[pos].Value) : null;
			}
			switch (name.ToLowerInvariant())
			{
				case "sp_attach_db":
				case "sp_attach_single_file_db":
				{
					string db = Str("@dbname"), file = MapPath(Str("@filename1", "@physname"));
					if (string.IsNullOrEmpty(db)) throw new SqlErrorException(201, 16, "Procedure or function '" + name + "' expects parameter '@dbname', which was not supplied.");
					if (IsMaster(db) || FileOf(db) != null) throw new SqlErrorException(1801, 16, "Database '" + db + "' already exists. Choose a different database name.");
					if (!File.Exists(file)) throw new SqlErrorException(5120, 16, "Unable to open the physical file \"" + file + "\". Operating system error 2: \"2(The system cannot find the file specified.)\".");
					Register(db, file);
					try { Db(db); }
					catch (Exception e) when (e is SqliteException || e is SqlErrorException)
					{
						Detach(db);
						throw new SqlErrorException(5172, 16, "The header for file '" + file + "' is not a valid database file header (" + e.Message + ").");
					}
					return 0;
				}
				case "sp_detach_db":
				{
					string db = Str("@dbname");
					if (IsMaster(db)) throw new SqlErrorException(3701, 16, "Cannot detach the master database.");
					if (FileOf(db) == null) throw new SqlErrorException(15010, 16, "The database '" + db + "' does not exist. Supply a valid database name.");
					Detach(db);
					return 0;
				}
				case "sp_rename":
					Rename(ctx, Str("@objname"), Str("@newname"), Str("@objtype"));
					return 0;
				case "sp_refreshview":
					// Does nothing and reports success, even for a view that does not exist,
					// whereas SQL Server refreshes the view's metadata and fails on an unknown
					// name.
					return 0;
				case "sp_executesql":
				{
					var ps = args.Select(a => new RpcParameter { Name = a.Name, Value = a.Value, IsOutput = a.Output, Kind = SqlKind.NVarChar }).ToList();
					ExecuteSql(ctx, ps);
					for (int i = 0; i < args.Count; i++) if (args[i].Output) args[i].Value = ToDb(ps[i].Value, false, ctx);
					return 0;
				}
				case "sp_configure":
					throw Refused("EXEC sp_configure (server settings)");
			}
			return -1;
		}

		static string[] SysParamOrder(string name) => name.ToLowerInvariant() switch
		{
			"sp_attach_db" => new[] { "@dbname", "@filename1", "@filename2" },
			"sp_attach_single_file_db" => new[] { "@dbname", "@physname" },
			"sp_detach_db" => new[] { "@dbname", "@skipchecks" },
			"sp_rename" => new[] { "@objname", "@newname", "@objtype" },
			_ => new string[0]
		};

		void Detach(string db)
		{
			if (m_open.TryGetValue(db, out var c)) { c.Dispose(); m_open.Remove(db); }
			using var cmd = m_master.CreateCommand();
			cmd.CommandText = "DELETE FROM __ss_databases WHERE name = @n";
			cmd.Parameters.AddWithValue("@n", db);
			cmd.ExecuteNonQuery();
		}

		static SqlErrorException Refused(string what) =>
			new SqlErrorException(40000, 16, "The SQL Server stand-in cannot run this statement: " + what + ".");
	}
}
