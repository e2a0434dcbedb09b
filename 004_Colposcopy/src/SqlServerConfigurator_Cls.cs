/*
 * Brings SQL Server system databases and server options in line with fixed sizing rules, using a
 * shared database agent and a log file path. MasterDbTuner, MsdbTuner and TempDbTuner each load
 * one database's file list from sys.database_files. Their Tune method then resets any file growth
 * that is percent-based or off a target step, and raises any file below a minimum size.
 * TempDbTuner first adds data files until their count reaches the CPU count, capped at 8.
 * SqlServerConfigurator sets parallelism options and model file sizes, catching and logging each
 * step's errors, while the tuners let exceptions reach the caller.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

namespace Colposcopy
{
    /// <summary>
    /// Tunes the master database files to 64 MB growth steps and an 8 MB minimum size; exceptions
    /// from the agent are not caught here.
    /// </summary>
    public class MasterDbTuner
    {
        private readonly string _log;
        private readonly DbAgent.CDbAgent _db;

        public MasterDbTuner(string logFile, DbAgent.CDbAgent dbAgent)
        {
            _log = logFile;
            _db = dbAgent;
        }

        /// <summary>
        /// The file list is read once and both passes use it; a growth change does not alter file
        /// size, so the size pass still sees valid sizes.
        /// </summary>
        public void Tune()
        {
            Log("=== MasterDB Auto-Tune Started ===");

            List<DbFile> files = LoadMasterFiles();
            FixGrowthSettings(files);
            Log("Growth settings check completed.");

            FixFileSizes(files);
            Log("File size check completed.");

            Log("=== MasterDB Auto-Tune Completed ===");
        }

        private List<DbFile> LoadMasterFiles()
        {
            // size counts 8 KB pages, so size * 8 / 1024 gives whole megabytes with truncation:
            // 1024 pages is 8 MB, but 1000 pages becomes 7 MB.
            string sql = @"
SELECT 
    name,
    type,
    size * 8 / 1024 AS SizeMB,
    physical_name
FROM master.sys.database_files;
";
            List<DbFile> list = new List<DbFile>();
            using (IDataReader r = _db.ExecuteReader(sql))
            {
                while (r.Read())
                {
                    // Ordinals follow the SELECT column order; Type is 0 for data rows and 1 for
                    // log rows.
                    list.Add(new DbFile
                    {
                        Name = r.GetString(0),
                        Type = Convert.ToInt32(r.GetValue(1)),
                        SizeMB = Convert.ToInt32(r.GetValue(2)),
                        Path = r.GetString(3)
                    });
                }
            }
            return list;
        }

        private void FixGrowthSettings(List<DbFile> files)
        {
            foreach (var f in files)
            {
                // Growth is re-read live for each file rather than kept in DbFile; the name is
                // embedded as a quoted literal through SqlText.
                string check = $@"
SELECT is_percent_growth, growth 
FROM master.sys.database_files 
WHERE name = {SqlText(f.Name)};
";
                using (IDataReader r = _db.ExecuteReader(check))
                {
                    // If no row matches the name, the file is skipped without a log entry.
                    if (r.Read())
                    {
                        bool isPercent = r.GetBoolean(0);
                        int growth = Convert.ToInt32(r.GetValue(1));
                        // A percent setting always triggers the rewrite, whatever its value; for
                        // example, 10 percent is stored as growth 10 with is_percent_growth set.
                        if (isPercent || growth != 8192) // 64MB in 8 KB pages
                        {
                            string fix = $"ALTER DATABASE master MODIFY FILE (NAME = {SqlText(f.Name)}, FILEGROWTH = 64MB);";
                            _db.ExecuteNonQuery(fix);
                            Log($"Changed FILEGROWTH of {f.Name} to 64MB");
                        }
                    }
                }
            }
        }

        private void FixFileSizes(List<DbFile> files)
        {
            foreach (var f in files)
            {
                // The check uses truncated megabytes, so a 7.9 MB file reads as 7 and is resized
                // to 8 MB.
                if (f.SizeMB < 8)
                {
                    string sql = $"ALTER DATABASE master MODIFY FILE (NAME = {SqlText(f.Name)}, SIZE = 8MB);";
                    _db.ExecuteNonQuery(sql);
                    Log($"Resized {f.Name} to 8MB");
                }
            }
        }

        /// <summary>
        /// Builds an N-prefixed Unicode literal and doubles each single quote, so a'b becomes
        /// N'a''b'; the value must not be null, since Replace is called on it.
        /// </summary>
        private static string SqlText(string value) => "N'" + value.Replace("'", "''") + "'";

        private void Log(string msg) => ClassLogManager.Write(_log, msg);

        /// <summary>
        /// Holds one row of the file query, with SizeMB already truncated to whole megabytes.
        /// </summary>
        private class DbFile
        {
            public string Name { get; set; }
            public int Type { get; set; }
            public int SizeMB { get; set; }
            public string Path { get; set; }
        }
    }

    /// <summary>
    /// Tunes the msdb files with the same flow as MasterDbTuner, but with a 128 MB growth step and
    /// a 16 MB minimum size; exceptions propagate to the caller.
    /// </summary>
    public class MsdbTuner
    {
        private readonly string _log;
        private readonly DbAgent.CDbAgent _db;

        public MsdbTuner(string logFile, DbAgent.CDbAgent dbAgent)
        {
            _log = logFile;
            _db = dbAgent;
        }

        public void Tune()
        {
            Log("=== MSDB Auto-Tune Started ===");

            List<DbFile> files = LoadMsdbFiles();
            FixGrowthSettings(files);
            Log("Growth settings check completed.");

            FixFileSizes(files);
            Log("File size check completed.");

            Log("=== MSDB Auto-Tune Completed ===");
        }

        private List<DbFile> LoadMsdbFiles()
        {
            string sql = @"
SELECT 
    name,
    type,
    size * 8 / 1024 AS SizeMB,
    physical_name
FROM msdb.sys.database_files;
";
            List<DbFile> list = new List<DbFile>();
            using (IDataReader r = _db.ExecuteReader(sql))
            {
                while (r.Read())
                {
                    list.Add(new DbFile
                    {
                        Name = r.GetString(0),
                        Type = Convert.ToInt32(r.GetValue(1)),
                        SizeMB = Convert.ToInt32(r.GetValue(2)),
                        Path = r.GetString(3)
                    });
                }
            }
            return list;
        }

        private void FixGrowthSettings(List<DbFile> files)
        {
            foreach (var f in files)
            {
                string check = $@"
SELECT is_percent_growth, growth 
FROM msdb.sys.database_files 
WHERE name = {SqlText(f.Name)};
";
                using (IDataReader r = _db.ExecuteReader(check))
                {
                    if (r.Read())
                    {
                        bool isPercent = r.GetBoolean(0);
                        int growth = Convert.ToInt32(r.GetValue(1));
                        // As with master, percent growth always fails the check and is replaced by
                        // a fixed 128 MB step.
                        if (isPercent || growth != 16384) // 128MB in 8 KB pages
                        {
                            string fix = $"ALTER DATABASE msdb MODIFY FILE (NAME = {SqlText(f.Name)}, FILEGROWTH = 128MB);";
                            _db.ExecuteNonQuery(fix);
                            Log($"Changed FILEGROWTH of {f.Name} to 128MB");
                        }
                    }
                }
            }
        }

        private void FixFileSizes(List<DbFile> files)
        {
            foreach (var f in files)
            {
                // A file of 2040 pages reads as 15 MB after truncation and is raised to 16 MB.
                if (f.SizeMB < 16)
                {
                    string sql = $"ALTER DATABASE msdb MODIFY FILE (NAME = {SqlText(f.Name)}, SIZE = 16MB);";
                    _db.ExecuteNonQuery(sql);
                    Log($"Resized {f.Name} to 16MB");
                }
            }
        }

        private static string SqlText(string value) => "N'" + value.Replace("'", "''") + "'";

        private void Log(string msg) => ClassLogManager.Write(_log, msg);

        private class DbFile
        {
            public string Name { get; set; }
            public int Type { get; set; }
            public int SizeMB { get; set; }
            public string Path { get; set; }
        }
    }

    /// <summary>
    /// Applies server-wide parallelism settings and resizes the model database files.
    /// </summary>
    public class SqlServerConfigurator
    {
        private readonly DbAgent.CDbAgent _db;
        private readonly string _log;

        public SqlServerConfigurator(DbAgent.CDbAgent dbAgent, string logFile)
        {
            _db = dbAgent;
            _log = logFile;
        }

        private void Log(string msg) => ClassLogManager.Write(_log, msg);

        private static string SqlText(string value) => "N'" + value.Replace("'", "''") + "'";

        /// <summary>
        /// Each step catches its own exceptions, so a failure is logged and the next step still
        /// runs.
        /// </summary>
        public void AutoSetup()
        {
            Log("=== SQL Server Auto-Setup Started ===");

            SetupMaxDop();
            SetupCostThreshold();
            SetupModelDatabase();

            Log("=== SQL Server Auto-Setup Completed ===");
        }

        private void SetupMaxDop()
        {
            try
            {
                // The degree of parallelism is the CPU count capped at 8: 12 CPUs give 8, and 4
                // CPUs give 4. 'show advanced options' is enabled first because 'max degree of
                // parallelism' is an advanced option.
                string sql = @"
DECLARE @cpu INT = (SELECT cpu_count FROM sys.dm_os_sys_info);
DECLARE @maxdop INT = CASE WHEN @cpu > 8 THEN 8 ELSE @cpu END;

EXEC sp_configure 'show advanced options', 1;
RECONFIGURE;

EXEC sp_configure 'max degree of parallelism', @maxdop;
RECONFIGURE;

SELECT @cpu AS CpuCount, @maxdop AS MaxDopValue;
";

                DataTable dt = _db.GetDataTable(sql);

                // This reads the first row of the returned table; an empty table throws here, and
                // the exception is logged by the catch below.
                int cpu = Convert.ToInt32(dt.Rows[0]["CpuCount"]);
                int maxdop = Convert.ToInt32(dt.Rows[0]["MaxDopValue"]);

                Log($"MAXDOP configured: CPU={cpu}, Set MAXDOP={maxdop}");
            }
            catch (Exception ex)
            {
                Log("ERROR in SetupMaxDop: " + ex.Message);
            }
        }

        private void SetupCostThreshold()
        {
            try
            {
                // 'cost threshold for parallelism' is also an advanced option, so this depends on
                // SetupMaxDop having enabled advanced options earlier in AutoSetup; otherwise the
                // error is caught and logged.
                string sql = @"
EXEC sp_configure 'cost threshold for parallelism', 50;
RECONFIGURE;
";
                _db.ExecuteNonQuery(sql);

                Log("Cost Threshold configured: Set to 50");
            }
            catch (Exception ex)
            {
                Log("ERROR in SetupCostThreshold: " + ex.Message);
            }
        }

        private void SetupModelDatabase()
        {
            try
            {
                // size/128 equals size * 8 / 1024, so a 1024-page file reads as 8 MB.
                string sql = @"
SELECT 
    FileName = name,
    FileType = type,
    SizeMB = size/128
FROM model.sys.database_files;
";
                DataTable dt = _db.GetDataTable(sql);

                // First throws if there is no row of that type (0 data, 1 log); the catch below
                // logs it, and nothing is altered.
                string dataFile = dt.AsEnumerable().First(r => Convert.ToInt32(r["FileType"]) == 0)["FileName"].ToString();
                string logFile = dt.AsEnumerable().First(r => Convert.ToInt32(r["FileType"]) == 1)["FileName"].ToString();

                int dataSize = Convert.ToInt32(dt.AsEnumerable().First(r => Convert.ToInt32(r["FileType"]) == 0)["SizeMB"]);
                int logSize = Convert.ToInt32(dt.AsEnumerable().First(r => Convert.ToInt32(r["FileType"]) == 1)["SizeMB"]);

                // Only a data file under 64 MB gets the new size and growth; a larger data file
                // keeps its existing growth setting.
                if (dataSize < 64)
                {
                    _db.ExecuteNonQuery($"ALTER DATABASE model MODIFY FILE (NAME = {SqlText(dataFile)}, SIZE = 64MB, FILEGROWTH = 64MB)");
                }
                // The log file's growth is set on every run, whatever its current value.
                _db.ExecuteNonQuery($"ALTER DATABASE model MODIFY FILE (NAME = {SqlText(logFile)}, FILEGROWTH = 64MB)");

                // Refresh sizes after modification
                dt = _db.GetDataTable(sql);
                // Sizes are re-read so the log line can show before and after, for example Data
                // 8MB → 64MB.
                int newDataSize = Convert.ToInt32(dt.AsEnumerable().First(r => Convert.ToInt32(r["FileType"]) == 0)["SizeMB"]);
                int newLogSize = Convert.ToInt32(dt.AsEnumerable().First(r => Convert.ToInt32(r["FileType"]) == 1)["SizeMB"]);

                Log($"Model DB configured: Data {dataSize}MB → {newDataSize}MB, Log {logSize}MB → {newLogSize}MB, Growth=64MB");
            }
            catch (Exception ex)
            {
                Log("ERROR in SetupModelDatabase: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Adds tempdb data files to match the CPU count, then normalises growth to 256 MB and the
    /// minimum size to 512 MB.
    /// </summary>
    public class TempDbTuner
    {
        private readonly string _log;
        private readonly DbAgent.CDbAgent _db;

        public TempDbTuner(string logFile, DbAgent.CDbAgent dbAgent)
        {
            _log = logFile;
            _db = dbAgent;
        }

        /// <summary>
        /// recommended is min(cpu, 8); with 12 CPUs and 4 data files it is 8, so 4 files are added.
        /// current counts only type 0 rows, so the log file is excluded.
        /// </summary>
        public void Tune()
        {
            Log("=== TempDB Auto-Tune Started ===");

            int cpu = GetCpuCount();
            int recommended = Math.Min(cpu, 8);

            List<TempDbFile> existingFiles = LoadTempDbFiles();
            int current = existingFiles.Count(f => f.Type == 0);

            Log($"CPU Count = {cpu}, Recommended TempDB Files = {recommended}, Current = {current}");

            if (current < recommended)
            {
                int toAdd = recommended - current;
                Log($"Adding {toAdd} TempDB files...");
                AddTempDbFiles(existingFiles, toAdd);
            }
            else
            {
                Log("TempDB already optimized. No new files required.");
            }

            // existingFiles was loaded before any additions, so the growth and size passes cover
            // only pre-existing files; files added here are created with the same 512 MB size and
            // 256 MB growth targets.
            FixGrowthSettings(existingFiles);
            Log("Growth settings check completed.");

            FixFileSizes(existingFiles);
            Log("File size check completed.");

            Log("=== TempDB Auto-Tune Completed ===");
        }

        private List<TempDbFile> LoadTempDbFiles()
        {
            string sql = @"
SELECT 
    name,
    type,
    size * 8 / 1024 AS SizeMB,
    physical_name
FROM tempdb.sys.database_files;
";
            List<TempDbFile> list = new List<TempDbFile>();
            using (IDataReader r = _db.ExecuteReader(sql))
            {
                while (r.Read())
                {
                    list.Add(new TempDbFile
                    {
                        Name = r.GetString(0),
                        Type = Convert.ToInt32(r.GetValue(1)),
                        SizeMB = Convert.ToInt32(r.GetValue(2)),
                        Path = r.GetString(3)
                    });
                }
            }
            return list;
        }

        private string GetTempDbFolder()
        {
            // New files are placed in the directory of the file named tempdev.
            string sql = "SELECT TOP 1 physical_name FROM tempdb.sys.database_files WHERE name = 'tempdev';";
            string physical = (string)_db.ExecuteScalar(sql);
            return System.IO.Path.GetDirectoryName(physical);
        }

        private int GetCpuCount()
        {
            string sql = "SELECT cpu_count FROM sys.dm_os_sys_info;";
            return Convert.ToInt32(_db.ExecuteScalar(sql));
        }

        private void AddTempDbFiles(List<TempDbFile> existing, int count)
        {
            string folder = GetTempDbFolder();
            Log("TempDB folder detected: " + folder);

            // start is the highest numeric suffix among existing tempdev_auto_ files. With
            // tempdev_auto_1 and tempdev_auto_3, start is 3 and the new files are numbered 4 and
            // 5. A non-numeric suffix counts as 0, and no such files also gives 0.
            int start = existing
                .Where(f => f.Name.StartsWith("tempdev_auto_"))
                .Select(f => { int n; return int.TryParse(f.Name.Replace("tempdev_auto_", ""), out n) ? n : 0; })
                .DefaultIfEmpty(0)
                .Max();

            for (int i = 1; i <= count; i++)
            {
                int fileNumber = start + i;
                string name = $"tempdev_auto_{fileNumber}";
                string path = System.IO.Path.Combine(folder, $"tempdb_auto_{fileNumber}.ndf");

                // The logical name is tempdev_auto_N, while the physical file is tempdb_auto_N.ndf
                // beside tempdev.
                string sql = $@"
ALTER DATABASE tempdb ADD FILE (
    NAME = {name},
    FILENAME = {SqlText(path)},
    SIZE = 512MB,
    FILEGROWTH = 256MB
);";

                _db.ExecuteNonQuery(sql);
                Log("Added TempDB file: " + path);
            }
        }

        private void FixGrowthSettings(List<TempDbFile> files)
        {
            foreach (var f in files)
            {
                string check = $@"
SELECT is_percent_growth, growth 
FROM tempdb.sys.database_files 
WHERE name = {SqlText(f.Name)};
";
                using (IDataReader r = _db.ExecuteReader(check))
                {
                    if (r.Read())
                    {
                        bool isPercent = r.GetBoolean(0);
                        int growth = Convert.ToInt32(r.GetValue(1));
                        // Any percent growth, or a step other than 256 MB, is replaced by a fixed
                        // 256 MB step.
                        if (isPercent || growth != 32768) // 256 MB in 8 KB pages
                        {
                            string fix = $"ALTER DATABASE tempdb MODIFY FILE (NAME = {SqlText(f.Name)}, FILEGROWTH = 256MB);";
                            _db.ExecuteNonQuery(fix);
                            Log($"Changed FILEGROWTH of {f.Name} to 256MB");
                        }
                    }
                }
            }
        }

        private void FixFileSizes(List<TempDbFile> files)
        {
            foreach (var f in files)
            {
                // A file at 8 MB is raised to 512 MB; files at or above 512 MB are left unchanged.
                if (f.SizeMB < 512)
                {
                    string sql = $"ALTER DATABASE tempdb MODIFY FILE (NAME = {SqlText(f.Name)}, SIZE = 512MB);";
                    _db.ExecuteNonQuery(sql);
                    Log($"Resized {f.Name} to 512MB");
                }
            }
        }

        private static string SqlText(string value) => "N'" + value.Replace("'", "''") + "'";

        private void Log(string msg) => ClassLogManager.Write(_log, msg);

        private class TempDbFile
        {
            public string Name { get; set; }
            public int Type { get; set; }
            public int SizeMB { get; set; }
            public string Path { get; set; }
        }
    }
}
