/*
 * Command-line uploader: it reads a settings file (the first argument or UploadSetting.xml)
 * through Utility and takes the API key, service URL, file path and optional cleanup action from
 * its tags. A second argument can replace the file path. It then posts the file to the URL with
 * the key in the query string and prints the server's reply and the elapsed seconds.
 * ExtendedWebClient gives the upload a one-hour timeout, and any exception is caught in Main and
 * printed as a single error line.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.IO;
using CaltaFen.Framework;

namespace DataFileUpload
{
    class Program
    {
        static void Main(string[] args)
        {

            try
            {
                Console.OutputEncoding = Encoding.Unicode;

                //i.e. DataFileUpload UploadSetting.xml employees.csv

                string ExeDir = Directory.GetCurrentDirectory();

                string ConfigSettingFile = "UploadSetting.xml";
                if (args.Length > 0)
                    ConfigSettingFile = args[0];

                string ConfigSettings = Utility.AppSettingFileContentToString(ConfigSettingFile);
                string apikey = Utility.xmlTagValue(ConfigSettings, "apikey");
                string ServiceUrl = Utility.xmlTagValue(ConfigSettings, "serviceUrl");
                string FileToUpload = Utility.xmlTagValue(ConfigSettings, "fileToUpload");
                string CleanupAction = Utility.xmlTagValue(ConfigSettings, "cleanupAction");


                // The file override applies only when exactly two arguments are given; extra
                // arguments disable it.
                if (args.Length == 2)
                    FileToUpload = args[1];

                string fileName = FileToUpload;
                // A name without a backslash is treated as relative to the current directory; any
                // path containing one is used as given.
                if (!FileToUpload.Contains("\\"))
                     fileName = Path.Combine(ExeDir, FileToUpload);

                // An empty fileToUpload tag with no override shows usage; otherwise the resolved
                // path must exist before any network work starts.
                if (String.IsNullOrEmpty(FileToUpload))
                {
                    DisplayHelp();
                    return;
                }
                else
                {
                    if (!File.Exists(fileName))
                    {
                        Console.WriteLine("Data import file not found");
                        return;
                    }
                }

                Console.WriteLine(String.Format(">> Sending \"{0}\" to Url \"{1}\"", FileToUpload, ServiceUrl));

                // Accepts a server certificate only when validation reports no policy errors.
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
              delegate(Object obj, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                       System.Security.Cryptography.X509Certificates.X509Chain chain,
                          System.Net.Security.SslPolicyErrors errors)
              {
                  return errors == System.Net.Security.SslPolicyErrors.None;
              };

                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

               //send
                ExtendedWebClient wc = new ExtendedWebClient();
              
                // Appends the key with "&" when the configured URL already has a query string, and
                // with "?" otherwise.
                string s = "?";
                if (ServiceUrl.Contains("?"))
                    s = "&";

                string urlToSend = ServiceUrl + s + "key=" + apikey;
                if (!String.IsNullOrEmpty(CleanupAction))
                    urlToSend = urlToSend + "&CleanupAction=" + CleanupAction;

                DateTime StartTime = DateTime.Now;

                // Blocking multipart POST of the file; the reply bytes are decoded as UTF-8 for
                // display.
                byte[] ret = wc.UploadFile(urlToSend, fileName);
                Console.WriteLine(">> Server Response: " + Encoding.UTF8.GetString(ret));

                DateTime EndTime = DateTime.Now;
                // Uses DateDiff's "s" code, so the result is fractional total seconds.
                Console.WriteLine(">> Upload time (sec): " + Utility.DateDiff("s", StartTime, EndTime));

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + e.Message);
            }
        }

        static void Wc_UploadFileCompleted(object sender, UploadFileCompletedEventArgs e)
        {
            Console.WriteLine("Upload completed");
        }

        static void UploadProgressCallback(Object sender, UploadProgressChangedEventArgs e)
        {
            Console.WriteLine("{0}    uploaded {1} of {2} bytes. {3} % complete...",
                   (string)e.UserState,
                   e.BytesSent,
                   e.TotalBytesToSend,
                   e.ProgressPercentage);
        }



        static void DisplayHelp()
        {
            Console.WriteLine("Invalid parameters");
            Console.WriteLine("");
            Console.WriteLine("  Usage: DataFileUpload {config file} {data file - optional}");
        }
    }

    /// <summary>
    /// WebClient has no timeout property, so this subclass applies Timeout, in milliseconds, to
    /// every request it creates.
    /// </summary>
    public class ExtendedWebClient : WebClient
    {

        public int Timeout { get; set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var r = base.GetWebRequest(address);
            if (r != null) r.Timeout = Timeout;
            return r;
        }

        public ExtendedWebClient()
        {
            // 60 * 60 * 1000 = 3,600,000 ms, long enough for large uploads on slow links.
            this.Timeout = 60 * 60 * 1000; // 60 mins
        }
    }
}
