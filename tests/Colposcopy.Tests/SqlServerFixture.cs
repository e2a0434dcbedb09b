using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Colposcopy.Tests
{
	/// <summary>
	/// One SQL Server stand-in (stubs/SqlServer, built with the solution) for all tests of the "sql" collection:
	/// a fresh data folder with the Colposcopy database made from 004_Colposcopy/data/Colposcopy.sql,
	/// served on a free loopback port.
	/// </summary>
	public class SqlServerFixture : IDisposable
	{
		public readonly string Root, DataDir, DataFile, Server;
		public readonly string Login = "sa", Password = "Colpo#2024";
		readonly Process m_process;
		readonly StringBuilder m_log = new StringBuilder();

		public SqlServerFixture() : this(null)
		{
		}

		/// <summary>dataFile: where the Colposcopy database file is made (a fresh one replaces what is there);
		/// null for the data folder.</summary>
		protected SqlServerFixture(string dataFile)
		{
			Root = FindRoot();
			DataDir = Path.Combine(Path.GetTempPath(), "sqlstandin-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataDir);
			DataFile = dataFile ?? Path.Combine(DataDir, "Colposcopy_Data.MDF");
			Directory.CreateDirectory(Path.GetDirectoryName(DataFile));
			File.Delete(DataFile);
			string script = Path.Combine(Root, "004_Colposcopy", "data", "Colposcopy.sql");
			if (!File.Exists(script))
			{
				script = Path.Combine(DataDir, "empty.sql");
				File.WriteAllText(script, "");
			}
			using (Process create = Start("--data", DataDir, "--create", "Colposcopy", "--file", DataFile, "--script", script))
			{
				if (!create.WaitForExit(120000) || create.ExitCode != 0)
				{
					throw new InvalidOperationException("the stand-in did not create the database:\n" + Log());
				}
			}
			int port = FreePort();
			Server = "127.0.0.1," + port;
			m_process = Start("--port", port.ToString(), "--data", DataDir, "--user", Login, "--password", Password);
			// Also when the test host ends without disposing the fixtures.
			AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
			for (DateTime end = DateTime.Now.AddSeconds(60); ; Thread.Sleep(100))
			{
				try
				{
					using (var c = new TcpClient())
					{
						c.Connect(IPAddress.Loopback, port);
						break;
					}
				}
				catch (SocketException)
				{
					if (m_process.HasExited || DateTime.Now > end)
					{
						Stop();
						throw new InvalidOperationException("the stand-in did not start:\n" + Log());
					}
				}
			}
		}

		/// <summary>A CDbAgent on the stand-in, as the program makes one from its settings.</summary>
		public DbAgent.CDbAgent Agent(string catalog = "Colposcopy")
		{
			return new DbAgent.CDbAgent(Server, Login, Password, catalog);
		}

		/// <summary>What the stand-in wrote to its console (for failure messages).</summary>
		public string Log()
		{
			lock (m_log) return m_log.ToString();
		}

		public virtual void Dispose()
		{
			Stop();
			try { Directory.Delete(DataDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}

		void Stop()
		{
			try
			{
				if (!m_process.HasExited)
				{
					m_process.Kill();
					m_process.WaitForExit(10000);
				}
			}
			catch (Exception) { }
		}

		Process Start(params string[] args)
		{
			string dll = Path.Combine(Root, "stubs", "SqlServer", "bin", "Debug", "SqlServerStandIn.dll");
			if (!File.Exists(dll))
			{
				throw new FileNotFoundException("build the solution first: the SQL Server stand-in is missing", dll);
			}
			var sb = new StringBuilder("\"" + dll + "\"");
			foreach (string a in args)
			{
				sb.Append(" \"").Append(a).Append('"');
			}
			string host = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH");
			var psi = new ProcessStartInfo(!string.IsNullOrEmpty(host) && File.Exists(host) ? host : "dotnet", sb.ToString())
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				CreateNoWindow = true,
			};
			var p = new Process { StartInfo = psi };
			DataReceivedEventHandler keep = (s, e) => { if (e.Data != null) lock (m_log) m_log.AppendLine(e.Data); };
			p.OutputDataReceived += keep;
			p.ErrorDataReceived += keep;
			p.Start();
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
			return p;
		}

		static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		static string FindRoot()
		{
			// The runner may load a shadow copy, so the original location (CodeBase) is tried too.
			string[] starts = { AppDomain.CurrentDomain.BaseDirectory, new Uri(typeof(SqlServerFixture).Assembly.CodeBase).LocalPath, Environment.CurrentDirectory };
			foreach (string start in starts)
			{
				for (string dir = start; !string.IsNullOrEmpty(dir); dir = Path.GetDirectoryName(dir))
				{
					if (File.Exists(Path.Combine(dir, "Colposcopy.slnx")))
					{
						return dir;
					}
				}
			}
			throw new DirectoryNotFoundException("no Colposcopy.slnx above the test assembly");
		}
	}

	[CollectionDefinition("sql")]
	public class SqlCollection : ICollectionFixture<SqlServerFixture>
	{
	}
}
