using System;
using System.IO;
using System.Text;

namespace Colposcopy
{
    public static class ClassLogManager
    {
        /// <summary>
        /// Rotation starts once the file reaches 5 MB (5 * 1024 * 1024 = 5,242,880 bytes). It is
        /// checked before each write, so a file can end a little over this size.
        /// </summary>
        private const long MaxFileSize = 5 * 1024 * 1024; // 5MB
        /// <summary>
        /// Any file matching the log's name prefix that was last written more than this many days
        /// ago is deleted, whether it is the live log or a rotated copy.
        /// </summary>
        private const int CleanupDays = 30;

        public static void Write(string logFilePath, string message)
        {
            try
            {
                // Runs before rotation and cleanup because both read or enumerate the directory
                // and would throw if it did not exist yet.
                EnsureDirectory(logFilePath);
                // Rotation runs before the append. After a rename, AppendAllText starts a fresh
                // file at the original path.
                RotateIfNeeded(logFilePath);
                // Cleanup runs on every write, so old files are removed without any scheduled job.
                // Each call lists the whole directory.
                CleanupOldLogs(logFilePath);

                // Sample line: "2024-01-05 14:03:07 : message". The timestamp is local time.
                string entry = string.Format("{0:yyyy-MM-dd HH:mm:ss} : {1}", DateTime.Now, message);
                File.AppendAllText(logFilePath, entry + Environment.NewLine, Encoding.UTF8);
            }
            catch
            {
                // logging should never crash application
            }
        }

        public static void WritePerformance(string logFilePath, string dbVersion, string operation, long timeMs)
        {
            try
            {
                EnsureDirectory(logFilePath);
                RotateIfNeeded(logFilePath);
                CleanupOldLogs(logFilePath);

                // Sample line: "2024-01-05 14:03:07, DBVersion=x, Operation=y, TimeLap=120ms".
                // Fields are joined without escaping, so commas in the arguments change how the
                // line splits.
                string entry =
                    string.Format("{0:yyyy-MM-dd HH:mm:ss}, ", DateTime.Now) +
                    "DBVersion=" + dbVersion + ", " +
                    "Operation=" + operation + ", " +
                    string.Format("TimeLap={0}ms", timeMs);

                File.AppendAllText(logFilePath, entry + Environment.NewLine, Encoding.UTF8);
            }
            catch
            {
                // logging should never crash application
            }
        }

        private static void EnsureDirectory(string filePath)
        {
            // A bare file name gives an empty directory here, and CreateDirectory throws on it.
            // The caller's catch swallows that, so the entry is lost.
            string directory = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        private static void RotateIfNeeded(string logFilePath)
        {
            if (!File.Exists(logFilePath)) return;

            FileInfo fi = new FileInfo(logFilePath);

            if (fi.Length < MaxFileSize) return;

            string folder = Path.GetDirectoryName(logFilePath);
            string nameWithoutExt = Path.GetFileNameWithoutExtension(logFilePath);
            string ext = Path.GetExtension(logFilePath);

            // A rotated copy is named like "log_20240105_140307.txt". It keeps the base name as a
            // prefix so CleanupOldLogs still matches it.
            string newName = string.Format(
                "{0}_{1:yyyyMMdd_HHmmss}{2}",
                nameWithoutExt,
                DateTime.Now,
                ext
            );

            string newPath = Path.Combine(folder, newName);

            // กันชื่อซ้ำ (rare แต่ safe)
            if (File.Exists(newPath))
            {
                // Adds milliseconds for a second rotation within the same second. If that name
                // also exists, File.Move throws and the entry is dropped.
                newName = string.Format(
                    "{0}_{1:yyyyMMdd_HHmmss_fff}{2}",
                    nameWithoutExt,
                    DateTime.Now,
                    ext
                );

                newPath = Path.Combine(folder, newName);
            }

            File.Move(logFilePath, newPath);
        }

        private static void CleanupOldLogs(string logFilePath)
        {
            string directory = Path.GetDirectoryName(logFilePath);
            string prefix = Path.GetFileNameWithoutExtension(logFilePath);

            // Only ".txt" files are matched. A log path with another extension is rotated but its
            // copies are never cleaned up.
            string[] files = Directory.GetFiles(directory, prefix + "*.txt");

            foreach (string file in files)
            {
                try
                {
                    FileInfo fi = new FileInfo(file);

                    // Compares the last write, so a live log still written to stays, and a rotated
                    // copy ages from its last entry, not from when the log was first created.
                    if (fi.LastWriteTime < DateTime.Now.AddDays(-CleanupDays))
                    {
                        fi.Delete();
                    }
                }
                catch
                {
                }
            }
        }
    }
}
