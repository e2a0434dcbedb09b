using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace Colposcopy.Tests
{
	/// <summary>
	/// Application.StartupPath is the folder of the test host, which dotnet test runs from the SDK,
	/// so every test run on this machine shares it (colposcopy.conf, license.xml, data\ beside the
	/// "exe"). The tests of the "WinForms" collection use it, one at a time, and the collection holds
	/// this lock (flock on a file in the temp folder, freed when the process ends) so that test runs
	/// of other processes take turns.
	/// </summary>
	public sealed class StartupPathLock : IDisposable
	{
		[DllImport("libc", SetLastError = true)]
		static extern int flock(int fd, int operation);
		const int LOCK_EX = 2;

		readonly FileStream m_file;

		public StartupPathLock()
		{
			m_file = new FileStream(Path.Combine(Path.GetTempPath(), "colposcopy-startuppath.lock"),
				FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
			if (flock(m_file.SafeFileHandle.DangerousGetHandle().ToInt32(), LOCK_EX) != 0)
			{
				m_file.Dispose();
				throw new IOException("flock failed: " + Marshal.GetLastWin32Error());
			}
		}

		public void Dispose()
		{
			m_file.Dispose();
		}
	}

	// Tests that open windows or use the files beside the test host run one at a time.
	[CollectionDefinition("WinForms", DisableParallelization = true)]
	public class WinFormsCollection : ICollectionFixture<StartupPathLock> { }
}
