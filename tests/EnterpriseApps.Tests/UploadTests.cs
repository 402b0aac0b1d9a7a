/*
 * Runs DataFileUpload.exe in a prepared folder that holds UploadSetting.xml and a small CSV, then
 * checks the console output for four cases: a successful upload, a rejected key, a missing data
 * file and a settings file with no file name.
 */
using System.IO;
using Xunit;

namespace EnterpriseApps.Tests
{
    /// <summary>DataFileUpload against the upload stand-in (stubs/upload-service on 127.0.0.1:8085, key demo-key).</summary>
    public class UploadTests
    {
        /// <summary>
        /// Builds a new folder whose settings carry the given key, name staff.csv as the file to
        /// upload and use Purge as the cleanup action.
        /// </summary>
        private static string Folder(string key)
        {
            string dir = ProgramRunner.NewFolder();
            File.WriteAllText(Path.Combine(dir, "UploadSetting.xml"),
                "<UploadSetting><apikey>" + key + "</apikey><serviceUrl>http://127.0.0.1:8085/upload</serviceUrl>" +
                "<fileToUpload>staff.csv</fileToUpload><cleanupAction>Purge</cleanupAction></UploadSetting>");
            File.WriteAllText(Path.Combine(dir, "staff.csv"), "id,name\n1,Ann\n");
            return dir;
        }

        [Fact]
        public void UploadsFileAndPrintsServerAnswer()
        {
            string output = ProgramRunner.Run("DataFileUpload.exe", Folder("demo-key"), true);
            Assert.Contains(">> Server Response: Received staff.csv: 14 bytes, 2 lines, CleanupAction=Purge", output);
            Assert.Contains(">> Upload time (sec):", output);
            // A negative elapsed time would print as "(sec): -", so its absence shows the timer
            // was read in the right order.
            Assert.DoesNotContain("(sec): -", output);
        }

        [Fact]
        public void WrongKeyAndMissingFileAreReported()
        {
            string dir = Folder("wrong-key");
            // The wrong key is answered with HTTP 403. Naming a file that does not exist makes the
            // program report the missing data file.
            Assert.Contains("Error: The remote server returned an error: (403)", ProgramRunner.Run("DataFileUpload.exe", dir, true));
            Assert.Contains("Data import file not found", ProgramRunner.Run("DataFileUpload.exe", dir, true, "UploadSetting.xml", "none.csv"));

            // Blanking the file name in the settings makes the program print its usage text and
            // stop before sending anything.
            File.WriteAllText(Path.Combine(dir, "UploadSetting.xml"), File.ReadAllText(Path.Combine(dir, "UploadSetting.xml")).Replace("staff.csv", ""));
            string help = ProgramRunner.Run("DataFileUpload.exe", dir, true);
            Assert.Contains("Usage: DataFileUpload", help);
            Assert.DoesNotContain(">> Sending", help);
        }
    }
}
