// Stand-in for Microsoft SQL Server: the TDS listener (MS-TDS 7.4, no encryption) that hands batches and RPCs to the engine.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
	public sealed class TdsServer
	{
		readonly ISqlEngine m_engine;
		readonly TcpListener m_listener;
		/// <summary>
		/// One lock serializes every engine call across all connections, so one long request holds
		/// up the others. SQL Server runs requests from separate connections concurrently.
		/// </summary>
		readonly object m_engineLock = new object();
		int m_spid = 50;

		public TdsServer(ISqlEngine engine, int port)
		{
			m_engine = engine;
			// This binds only to the loopback address, unlike SQL Server, which can accept TCP
			// connections on any interface it is configured for.
			m_listener = new TcpListener(IPAddress.Loopback, port);
		}

		public void Run()
		{
			m_listener.Start();
			Console.WriteLine("listening on 127.0.0.1:" + ((IPEndPoint)m_listener.LocalEndpoint).Port);
			while (true)
			{
				TcpClient client = m_listener.AcceptTcpClient();
				int spid = Interlocked.Increment(ref m_spid);
				var conn = new TdsConnection(m_engine, m_engineLock, client, spid);
				new Thread(conn.Serve) { IsBackground = true }.Start();
			}
		}
	}

	/// <summary>One client connection: pre-login, login, then requests until the client closes.</summary>
	sealed class TdsConnection
	{
		const byte SqlBatch = 1, Rpc = 3, Reply = 4, Attention = 6, TransactionManager = 14, Login7 = 16, PreLogin = 18;
		const int DoneMore = 0x1, DoneError = 0x2, DoneCount = 0x10, DoneAttn = 0x20;
		/// <summary>
		/// This fixed name goes into every error and info token, whereas SQL Server reports its own
		/// server or instance name.
		/// </summary>
		const string ServerName = "SQLSTANDIN";

		static readonly string[] ProcIdNames = { null, "sp_cursor", "sp_cursoropen", "sp_cursorprepare", "sp_cursorexecute",
			"sp_cursorprepexec", "sp_cursorunprepare", "sp_cursorfetch", "sp_cursoroption", "sp_cursorclose",
			"sp_executesql", "sp_prepare", "sp_execute", "sp_prepexec", "sp_prepexecrpc", "sp_unprepare" };

		readonly ISqlEngine m_engine;
		readonly object m_engineLock;
		readonly TcpClient m_client;
		readonly int m_spid;
		NetworkStream m_stream;
		int m_packetSize = 4096;
		Session m_session;
		string m_loginDatabase;
		long m_transaction;

		public TdsConnection(ISqlEngine engine, object engineLock, TcpClient client, int spid)
		{
			m_engine = engine; m_engineLock = engineLock; m_client = client; m_spid = spid;
		}

		public void Serve()
		{
			try
			{
				using (m_client)
				{
					m_client.NoDelay = true;
					m_stream = m_client.GetStream();
					while (true)
					{
						byte type, status;
						byte[] msg = ReadMessage(out type, out status);
						if (msg == null || !Handle(type, status, msg))
						{
							return;
						}
					}
				}
			}
			catch (IOException) { }
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
			catch (Exception e)
			{
				Console.Error.WriteLine("connection " + m_spid + ": " + e);
			}
		}

		/// <summary>Reads packets up to the one marked end of message; null when the client closed.</summary>
		byte[] ReadMessage(out byte type, out byte status)
		{
			var msg = new MemoryStream();
			var header = new byte[8];
			type = 0; status = 0;
			while (true)
			{
				if (!ReadFully(header, 8))
				{
					return null;
				}
				if (msg.Length == 0)
				{
					type = header[0];
					status = header[1];
				}
				int length = header[2] << 8 | header[3];
				var body = new byte[Math.Max(0, length - 8)];
				if (!ReadFully(body, body.Length))
				{
					return null;
				}
				msg.Write(body, 0, body.Length);
				if ((header[1] & 1) != 0)
				{
					return msg.ToArray();
				}
			}
		}

		bool ReadFully(byte[] buf, int count)
		{
			int pos = 0;
			while (pos < count)
			{
				int n = m_stream.Read(buf, pos, count - pos);
				if (n <= 0)
				{
					return false;
				}
				pos += n;
			}
			return true;
		}

		bool Handle(byte type, byte status, byte[] msg)
		{
			if (type == PreLogin && m_session == null)
			{
				SendPreLogin();
				return true;
			}
			if (type == Login7 && m_session == null)
			{
				return DoLogin(msg);
			}
			if (m_session == null)
			{
				return false;
			}
			if ((status & 0x18) != 0)
			{
				// RESETCONNECTION / RESETCONNECTIONSKIPTRAN: a pooled connection starts afresh, with
				// the login's database and a new session's SET options (the date format among them).
				m_session = new Session { Database = m_loginDatabase, User = m_session.User };
				m_transaction = 0;
			}
			var w = new TdsWriter();
			switch (type)
			{
				case SqlBatch:
					DoBatch(new TdsReader(msg, 0), w);
					break;
				case Rpc:
					DoRpc(new TdsReader(msg, 0), w);
					break;
				case Attention:
					Done(w, 0xFD, DoneAttn, 0, 0);
					break;
				case TransactionManager:
					DoTransactionManager(new TdsReader(msg, 0), w);
					break;
				default:
					return false;
			}
			w.Send(m_stream, Reply, m_packetSize, m_spid);
			return true;
		}

		void SendPreLogin()
		{
			// Options: VERSION, ENCRYPTION (ENCRYPT_NOT_SUP), INSTOPT, THREADID, MARS.
			byte[][] data =
			{
				new byte[] { 15, 0, 0x07, 0xD0, 0, 0 },
				new byte[] { 2 },
				new byte[] { 0 },
				new byte[] { 0, 0, 0, 0 },
				new byte[] { 0 },
			};
			var w = new TdsWriter();
			int offset = data.Length * 5 + 1;
			for (int i = 0; i < data.Length; i++)
			{
				w.Byte(i);
				w.Byte(offset >> 8); w.Byte(offset);
				w.Byte(data[i].Length >> 8); w.Byte(data[i].Length);
				offset += data[i].Length;
			}
			w.Byte(0xFF);
			foreach (byte[] d in data)
			{
				w.Bytes(d);
			}
			w.Send(m_stream, Reply, m_packetSize, m_spid);
		}

		bool DoLogin(byte[] msg)
		{
			int packetSize = BitConverter.ToInt32(msg, 8);
			bool sspi = (msg[25] & 0x80) != 0;
			string user = LoginString(msg, 40);
			string database = LoginString(msg, 68);
			int pwOffset = BitConverter.ToUInt16(msg, 44), pwLength = BitConverter.ToUInt16(msg, 46) * 2;
			var pw = new byte[pwLength];
			for (int i = 0; i < pwLength; i++)
			{
				int b = msg[pwOffset + i] ^ 0xA5;
				pw[i] = (byte)(b << 4 | b >> 4);
			}
			string password = Encoding.Unicode.GetString(pw);
			if (string.IsNullOrEmpty(database))
			{
				database = "master";
			}

			var w = new TdsWriter();
			bool ok;
			bool exists = false;
			lock (m_engineLock)
			{
				// An integrated (SSPI) login always fails in this stub, while SQL Server accepts
				// Windows authentication.
				ok = !sspi && m_engine.CheckLogin(user, password);
				if (ok)
				{
					exists = m_engine.DatabaseExists(database);
				}
			}
			if (!ok || !exists)
			{
				if (ok)
				{
					ErrorToken(w, 0xAA, 4060, 1, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed.", "");
				}
				ErrorToken(w, 0xAA, 18456, 1, 14, "Login failed for user '" + user + "'.", "");
				Done(w, 0xFD, DoneError, 0, 0);
				w.Send(m_stream, Reply, m_packetSize, m_spid);
				return false;
			}

			m_loginDatabase = database;
			m_session = new Session { Database = database, User = user };
			EnvChange(w, 1, database, "master");
			ErrorToken(w, 0xAB, 5701, 2, 0, "Changed database context to '" + database + "'.", "");
			// Collation (type 7): new value the 5 bytes, old value empty.
			int start = BeginToken(w, 0xE3);
			w.Byte(7); w.Byte(5); w.Bytes(TdsTypes.Collation); w.Byte(0);
			EndToken(w, start);
			int size = packetSize <= 0 ? 4096 : Math.Max(512, Math.Min(32767, packetSize));
			EnvChange(w, 4, size.ToString(), "4096");
			// LOGINACK: SQL interface, TDS 7.4, program name and version 15.0.2000.
			start = BeginToken(w, 0xAD);
			w.Byte(1);
			// This always acknowledges TDS 7.4, whatever version the client asked for, whereas SQL
			// Server answers with the version it settles on for that client.
			w.Byte(0x74); w.Byte(0); w.Byte(0); w.Byte(4);
			w.BVarChar("Microsoft SQL Server");
			w.Byte(15); w.Byte(0); w.Byte(0x07); w.Byte(0xD0);
			EndToken(w, start);
			Done(w, 0xFD, 0, 0, 0);
			w.Send(m_stream, Reply, m_packetSize, m_spid);
			m_packetSize = size;
			return true;
		}

		static string LoginString(byte[] msg, int pos)
		{
			int offset = BitConverter.ToUInt16(msg, pos), chars = BitConverter.ToUInt16(msg, pos + 2);
			return Encoding.Unicode.GetString(msg, offset, chars * 2);
		}

		void DoBatch(TdsReader r, TdsWriter w)
		{
			r.SkipAllHeaders();
			string sql = r.Unicode(r.Remaining / 2);
			var sink = new TokenSink(w, false, "");
			RunEngine(w, sink, () => m_engine.ExecuteBatch(m_session, sql, sink));
			Done(w, 0xFD, sink.HadError ? DoneError : 0, 0, 0);
		}

		/// <summary>
		/// Runs one request on the engine: its errors go to the sink, and a change of database (USE)
		/// is told to the client.
		/// </summary>
		void RunEngine(TdsWriter w, TokenSink sink, Action request)
		{
			string db = m_session.Database;
			try
			{
				lock (m_engineLock)
				{
					request();
				}
			}
			catch (SqlErrorException e)
			{
				sink.Error(e.Number, e.Severity, e.Message);
			}
			catch (Exception e)
			{
				sink.Error(50000, 16, e.Message);
			}
			if (!string.Equals(db, m_session.Database, StringComparison.Ordinal))
			{
				EnvChange(w, 1, m_session.Database, db);
			}
		}

		void DoRpc(TdsReader r, TdsWriter w)
		{
			r.SkipAllHeaders();
			while (true)
			{
				string name;
				int nameLength = r.UShort();
				if (nameLength == 0xFFFF)
				{
					int id = r.UShort();
					name = id < ProcIdNames.Length ? ProcIdNames[id] : "procid " + id;
				}
				else
				{
					name = r.Unicode(nameLength);
				}
				// The option flags, including the one asking to leave out result metadata, are
				// read and ignored here, while SQL Server honours them.
				r.UShort(); // option flags
				var parameters = new List<RpcParameter>();
				var sink = new TokenSink(w, true, name);
				int status = 0;
				RunEngine(w, sink, () =>
				{
					while (r.Remaining > 0 && r.Peek() != 0x80 && r.Peek() != 0xFF && r.Peek() != 0xFE)
					{
						var p = new RpcParameter { Name = r.BVarChar() };
						p.IsOutput = (r.Byte() & 1) != 0;
						TdsTypes.ReadParameter(r, p);
						parameters.Add(p);
					}
					status = m_engine.ExecuteRpc(m_session, name, parameters, sink);
				});
				// RETURNSTATUS, then a RETURNVALUE for each output parameter, then DONEPROC.
				w.Byte(0x79); w.Int(status);
				for (int i = 0; i < parameters.Count; i++)
				{
					RpcParameter p = parameters[i];
					if (!p.IsOutput)
					{
						continue;
					}
					w.Byte(0xAC);
					w.UShort(i);
					w.BVarChar(p.Name);
					w.Byte(1);
					w.Int(0);
					w.UShort(0x0009);
					TdsTypes.WriteTypeInfo(w, p.Kind, p.MaxLength, p.Precision, p.Scale, false);
					TdsTypes.WriteValue(w, p.Kind, p.MaxLength, p.Scale, p.Value);
				}
				bool more = r.Remaining > 0;
				Done(w, 0xFE, (sink.HadError ? DoneError : 0) | (more ? DoneMore : 0), 0, 0);
				if (!more)
				{
					return;
				}
				r.Byte(); // batch separator before the next RPC
			}
		}

		void DoTransactionManager(TdsReader r, TdsWriter w)
		{
			// Transactions are not isolated by the engine; the requests are acknowledged as SQL Server does.
			r.SkipAllHeaders();
			int request = r.UShort();
			byte[] descriptor = BitConverter.GetBytes(m_transaction);
			switch (request)
			{
				case 5: // TM_BEGIN_XACT
					m_transaction = Environment.TickCount64 | 1;
					EnvChangeBytes(w, 8, BitConverter.GetBytes(m_transaction), new byte[0]);
					break;
				case 7: // TM_COMMIT_XACT
				case 8: // TM_ROLLBACK_XACT
					EnvChangeBytes(w, request == 7 ? 9 : 10, new byte[0], descriptor);
					m_transaction = 0;
					break;
			}
			Done(w, 0xFD, 0, 0, 0);
		}

		static int BeginToken(TdsWriter w, int token)
		{
			w.Byte(token);
			w.UShort(0);
			return (int)w.Length;
		}

		static void EndToken(TdsWriter w, int start)
		{
			w.Patch(start - 2, (int)w.Length - start);
		}

		static void EnvChange(TdsWriter w, int type, string newValue, string oldValue)
		{
			int start = BeginToken(w, 0xE3);
			w.Byte(type); w.BVarChar(newValue); w.BVarChar(oldValue);
			EndToken(w, start);
		}

		static void EnvChangeBytes(TdsWriter w, int type, byte[] newValue, byte[] oldValue)
		{
			int start = BeginToken(w, 0xE3);
			w.Byte(type);
			w.Byte(newValue.Length); w.Bytes(newValue);
			w.Byte(oldValue.Length); w.Bytes(oldValue);
			EndToken(w, start);
		}

		internal static void ErrorToken(TdsWriter w, int token, int number, int state, int severity, string text, string proc)
		{
			int start = BeginToken(w, token);
			w.Int(number); w.Byte(state); w.Byte(severity);
			// State and line number are always 1 in this stub, while SQL Server reports the
			// error's own state and the line of the batch where it arose.
			w.UsVarChar(text); w.BVarChar(ServerName); w.BVarChar(proc); w.Int(1);
			EndToken(w, start);
		}

		internal static void Done(TdsWriter w, int token, int status, int curCmd, long count)
		{
			w.Byte(token); w.UShort(status); w.UShort(curCmd); w.Long(count);
		}

		/// <summary>Turns the engine's results, counts, messages and errors into tokens.</summary>
		sealed class TokenSink : IResultSink
		{
			readonly TdsWriter m_w;
			readonly bool m_inProc;
			readonly string m_proc;
			public bool HadError;

			public TokenSink(TdsWriter w, bool inProc, string proc) { m_w = w; m_inProc = inProc; m_proc = proc; }

			int DoneToken => m_inProc ? 0xFF : 0xFD;

			public void Results(ResultSet rs)
			{
				int n = rs.Columns.Count;
				if (n == 0)
				{
					return;
				}
				// A column whose values outgrow its declared length travels as (max).
				var lengths = new int[n];
				for (int c = 0; c < n; c++)
				{
					ColumnInfo col = rs.Columns[c];
					lengths[c] = col.MaxLength;
					if (TdsTypes.IsPlp(col.Kind, lengths[c]))
					{
						continue;
					}
					foreach (object[] row in rs.Rows)
					{
						if (TdsTypes.ValueLength(col.Kind, row[c]) > (col.Kind == SqlKind.NVarChar ? 4000 : 8000))
						{
							lengths[c] = -1;
							break;
						}
					}
				}
				// Built apart, so that a value that does not convert leaves no half token behind.
				var t = new TdsWriter();
				try
				{
					WriteResults(t, rs, lengths);
				}
				catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
				{
					throw new SqlErrorException(8114, 16, "Error converting a value of the result set: " + e.Message);
				}
				m_w.Append(t);
				Done(m_w, DoneToken, DoneMore | DoneCount, 0xC1, rs.Rows.Count);
			}

			static void WriteResults(TdsWriter m_w, ResultSet rs, int[] lengths)
			{
				int n = rs.Columns.Count;
				m_w.Byte(0x81);
				m_w.UShort(n);
				for (int c = 0; c < n; c++)
				{
					ColumnInfo col = rs.Columns[c];
					m_w.Int(0);
					m_w.UShort(col.Nullable ? 0x0009 : 0x0008);
					TdsTypes.WriteTypeInfo(m_w, col.Kind, lengths[c], col.Precision, col.Scale, true);
					m_w.BVarChar(col.Name);
				}
				foreach (object[] row in rs.Rows)
				{
					m_w.Byte(0xD1);
					for (int c = 0; c < n; c++)
					{
						TdsTypes.WriteValue(m_w, rs.Columns[c].Kind, lengths[c], rs.Columns[c].Scale, c < row.Length ? row[c] : null);
					}
				}
			}

			public void RowsAffected(long count)
			{
				Done(m_w, DoneToken, DoneMore | DoneCount, 0, count);
			}

			public void Message(string text)
			{
				ErrorToken(m_w, 0xAB, 0, 1, 0, text, m_proc);
			}

			public void Error(int number, int severity, string text)
			{
				HadError = true;
				ErrorToken(m_w, 0xAA, number, 1, severity, text, m_proc);
			}
		}
	}
}
