using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace EnterpriseApps.Tests
{
    /// <summary>Runs one of the project's programs with mono in a working folder, as its users do.</summary>
    public static class ProgramRunner
    {
        public static string NewFolder()
        {
            // "N" gives 32 hex digits without dashes, so every call gets a new folder. Folders are
            // never deleted.
            string dir = Path.Combine(Path.GetTempPath(), "ea-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>True when no handle of this process holds the file open: Mono refuses an exclusive open while one does.</summary>
        public static bool IsReleased(string path)
        {
            // FileShare.None fails with IOException while any other handle is open.
            try { using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) return true; }
            catch (IOException) { return false; }
        }

        /// <param name="unicode">the program sets Console.OutputEncoding to Unicode</param>
        public static string Run(string exe, string workDir, bool unicode, params string[] args)
        {
            var psi = new ProcessStartInfo("mono")
            {
                WorkingDirectory = workDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = unicode ? Encoding.Unicode : Encoding.UTF8,
            };
            // The path is quoted so a base directory with spaces stays one argument.
            psi.Arguments = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\"";
            foreach (string a in args) psi.Arguments += " \"" + a + "\"";
            using (var p = Process.Start(psi))
            {
                // Standard error is appended after standard output, not interleaved.
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                // Two minutes at most; a program still running after that is killed.
                if (!p.WaitForExit(120000)) p.Kill();
                // Drops a byte-order mark decoded at the start of Unicode output.
                return output.Trim('\uFEFF', '\uFFFE');
            }
        }
    }
}
