// Stand-in for Microsoft SQL Server: the command line (serve a data folder on a loopback port, or create a database from a script).
namespace SqlServerStandIn
{
	static class Program
	{
		const string Usage = "usage: SqlServerStandIn --port N --data DIR --user U --password P\n" +
			"       SqlServerStandIn --data DIR --create NAME --file PATH --script SQLFILE";

		static int Main(string[] args)
		{
			var opt = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				opt[args[i]] = args[i + 1];
			}
			string dataDir;
			if (args.Length % 2 != 0 || !opt.TryGetValue("--data", out dataDir))
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}
			Directory.CreateDirectory(dataDir);
			if (opt.ContainsKey("--create"))
			{
				if (!opt.ContainsKey("--file") || !opt.ContainsKey("--script"))
				{
					Console.Error.WriteLine(Usage);
					return 2;
				}
				try
				{
					SqlEngine.CreateDatabase(dataDir, opt["--create"], opt["--file"], opt["--script"]);
				}
				catch (SqlErrorException e)
				{
					Console.Error.WriteLine("Msg " + e.Number + ": " + e.Message);
					return 1;
				}
				Console.WriteLine("created database " + opt["--create"] + " in " + opt["--file"]);
				return 0;
			}
			int port;
			if (!opt.ContainsKey("--port") || !int.TryParse(opt["--port"], out port) || !opt.ContainsKey("--user") || !opt.ContainsKey("--password"))
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}
			new TdsServer(new SqlEngine(dataDir, opt["--user"], opt["--password"]), port).Run();
			return 0;
		}
	}
}
