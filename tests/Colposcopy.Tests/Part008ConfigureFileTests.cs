/*
 * Exercises the LibConfigureFile classes on a throwaway XML settings file that each test gets from
 * NewConf, reading values by XPath, editing them, and backing up and restoring the file. Fresh
 * ClassConfigureFile instances reread the file, so the checks only pass once changes have reached
 * disk.
 */
using System.IO;
using LibConfigureFile;
using Xunit;

namespace Colposcopy.Tests
{
	// 008 LibConfigureFile: JOBS.md L1-L3 through the library's own classes.
	public class Part008ConfigureFileTests
	{
		static string NewConf()
		{
			// A random folder per call keeps tests that run in parallel from sharing one settings
			// file.
			string dir = Path.Combine(Path.GetTempPath(), "conf" + Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, "colposcopy.conf");
			File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><db><server>127.0.0.1,1433</server><login>sa</login></db></configuration>");
			return path;
		}

		[Fact]
		public void Read_setting_by_xpath_and_missing_node_reports_failure()
		{
			string path = NewConf();
			var conf = new ClassConfigureFile(path);
			Assert.Equal("127.0.0.1,1433", conf.read("/configuration/db/server"));
			Assert.True(conf.accessSucceeded);

			conf.read("/configuration/db/nothing");
			Assert.False(conf.accessSucceeded);

			var reader = new CConfigureReader();
			Assert.True(reader.Load(path));
			Assert.Equal("sa", reader.Read("/configuration/db/login"));
			Assert.Null(reader.Read("/configuration/db/nothing"));
			Assert.False(new CConfigureReader().Load(path + ".missing"));
		}

		[Fact]
		public void Update_create_delete_setting()
		{
			string path = NewConf();
			var conf = new ClassConfigureFile(path);
			Assert.True(conf.update("/configuration/db/login", "admin"));
			Assert.True(conf.create("/configuration/db", "password", "secret"));
			Assert.Equal("admin", new ClassConfigureFile(path).read("/configuration/db/login"));
			Assert.Equal("secret", new ClassConfigureFile(path).read("/configuration/db/password"));
			Assert.True(conf.delete("/configuration/db/password"));
			// For a missing node, ClassConfigureFile.read returns an empty string, while
			// CConfigureReader.Read returns null.
			Assert.Equal("", new ClassConfigureFile(path).read("/configuration/db/password"));

			Assert.False(conf.update("/configuration/db/nothing", "x"));
			Assert.False(conf.create("/configuration/nothing", "x", "y"));
			Assert.False(conf.delete("/configuration/db/nothing"));
			Assert.False(new ClassConfigureFile(path + ".missing").update("/configuration/db/login", "x"));
		}

		[Fact]
		public void Backup_and_restore_settings_file()
		{
			string path = NewConf();
			var conf = new ClassConfigureFile(path);
			Assert.True(conf.BackupConfigFile(path + ".bak"));
			// With the original deleted, the file checked below can only have come from the
			// restore.
			File.Delete(path);

			Assert.True(conf.CreateConfigFileFromBackup(path + ".bak"));
			Assert.True(File.Exists(path));
			Assert.Equal("sa", new ClassConfigureFile(path).read("/configuration/db/login"));
			Assert.False(conf.CreateConfigFileFromBackup(path + ".nothing.bak"));
		}
	}
}
