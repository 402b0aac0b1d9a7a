/*
 * Reads export settings and an optional attribute mapping from the working directory, searches one
 * or more directory roots over LDAP, and writes one CSV row per returned entry, with optional JPEG
 * photos. Main builds a DataTable of fixed name columns, optional manager columns and one column
 * per mapped attribute, then fills it while iterating each root's results. For manager data it
 * reuses the same searcher to look up the manager's entry by escaped distinguished name. Photos
 * come from thumbnailPhoto, are saved under Photos and may be passed through magick.exe, and the
 * folder is finally packed into Photo.zip.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Collections.Specialized;
using System.DirectoryServices;
using System.Linq;
using CaltaFen;
using CaltaFen.Database;
using System.Diagnostics;
using System.IO.Compression;

namespace AD2PeopleFinderImport
{
    class Program
    {
        static void Main(string[] args)
        {
            string mainPath = Directory.GetCurrentDirectory();
            // Settings come from ADPeopleExportSettings.xml in the current directory. A missing
            // tag yields an empty string, which ToInt turns into 0 and ToBool into false, so an
            // absent getPhoto, PhotoSize or getManager turns that feature off.
            string xmlSettings = Utility.AppSettingFileContentToString("ADPeopleExportSettings.xml");
            string DomainController = Utility.xmlTagValue(xmlSettings, "DomainController");
            int Port = Utility.ToInt(Utility.xmlTagValue(xmlSettings, "Port"));
            string SearchPath = Utility.xmlTagValue(xmlSettings, "SearchPath");
            string LDAPFilter = Utility.xmlTagValue(xmlSettings, "LDAPFilter");
            string uid = Utility.xmlTagValue(xmlSettings, "uid");
            string pwd = Utility.xmlTagValue(xmlSettings, "pwd");
            bool getPhoto = Utility.ToBool(Utility.xmlTagValue(xmlSettings, "getPhoto"));
            int PhotoSize = Utility.ToInt(Utility.xmlTagValue(xmlSettings, "PhotoSize"));
            bool getManager = Utility.ToBool(Utility.xmlTagValue(xmlSettings, "getManager"));


            // Photos is created up front so the zip step at the end can list its files even when
            // no photo was saved in this run.
            string photoPath = Path.Combine(mainPath, "Photos");
            if (!Directory.Exists(photoPath)) Directory.CreateDirectory(photoPath);

            string magickexe = Path.Combine(mainPath, "magick.exe");
            // magick.exe is optional: when it is absent, photos are still saved, just not
            // post-processed.
            bool magick_exists = File.Exists(magickexe);
            if (getPhoto) Console.WriteLine(magickexe + " exists? " + magick_exists.ToString());
            string line = "";
            NameValueCollection additionalADFields = new NameValueCollection();
            // Each line of ldap-mapping.txt has the form ColumnName,ldapAttribute. Lines with
            // fewer than two comma-separated parts are skipped and parts after the second are
            // ignored, so the line 'Dept, department' maps column Dept to attribute department
            // after trimming.
            string mappingFile = Path.Combine(mainPath, "ldap-mapping.txt");
            if (File.Exists(mappingFile))
            {

                StreamReader reader = new StreamReader(mappingFile);
                while ((line = reader.ReadLine()) != null)
                {
                    string[] oField = line.Split(',');
                    if (oField.Length < 2) continue;
                    additionalADFields.Add(oField[0].Trim(), oField[1].Trim());
                }
                reader.Close();
            }

            // The first four columns are written by index when each row is built, so their order
            // must stay Email, LastName, FirstName, DisplayName.
            DataTable peopleTable = new DataTable();
            peopleTable.Columns.Add(new DataColumn("Email", typeof(string)));
            peopleTable.Columns.Add(new DataColumn("LastName", typeof(string)));
            peopleTable.Columns.Add(new DataColumn("FirstName", typeof(string)));
            peopleTable.Columns.Add(new DataColumn("DisplayName", typeof(string)));

            // Manager columns exist only when getManager is set; rows address them by name, and
            // those writes are guarded by the same flag.
            if (getManager)
            {
                peopleTable.Columns.Add(new DataColumn("MgrName", typeof(string)));
                peopleTable.Columns.Add(new DataColumn("MgrEmpID", typeof(string)));
                peopleTable.Columns.Add(new DataColumn("MgrEmail", typeof(string)));
            }

            // Mapped columns follow, named by the mapping file's first field; the same keys drive
            // PropertiesToLoad and the per-row copy.
            foreach (string sKey in additionalADFields.Keys)
            {
                peopleTable.Columns.Add(new DataColumn(sKey, typeof(string)));
            }


            List<string> searchList = new List<string>();
            // SearchPath may list several roots separated by semicolons. Empty segments are
            // dropped, so 'OU=A;;OU=B;' gives two roots, each searched in turn into the same
            // table.
            if (SearchPath.Contains(";"))
            {
                foreach (string s1 in SearchPath.Split(';'))
                {
                    if (!string.IsNullOrEmpty(s1)) searchList.Add(s1.Trim());
                }
            }
            else {
                searchList.Add(SearchPath);
            }
            foreach (string sPath in searchList)
            {
                DirectoryEntry entry;
                // Without a configured domain controller, a parameterless DirectoryEntry is the
                // search root; otherwise the LDAP path is DomainController/sPath.
                if (string.IsNullOrEmpty(DomainController))
                {
                    entry = new DirectoryEntry();
                }
                else {
                    // Explicit credentials are used only when both uid and pwd are non-empty;
                    // otherwise the bind uses the process's own identity.
                    if (!string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(pwd))
                        entry = new DirectoryEntry("LDAP://" + DomainController + "/" + sPath, uid, pwd);
                    else
                        entry = new DirectoryEntry("LDAP://" + DomainController + "/" + sPath);
                }
                using DirectoryEntry searchRoot = entry;
                using DirectorySearcher searcher = new DirectorySearcher(entry);

                // Only the attributes requested here come back in each result; GetProperty yields
                // an empty string for any attribute a result doesn't carry.
                searcher.PropertiesToLoad.Add("sn");
                searcher.PropertiesToLoad.Add("givenName");
                searcher.PropertiesToLoad.Add("mail");
                searcher.PropertiesToLoad.Add("displayName");
                searcher.PropertiesToLoad.Add("SAMAccountName");
                if (getManager) searcher.PropertiesToLoad.Add("manager");
                if (getManager) searcher.PropertiesToLoad.Add("employeeID"); //the manager's MgrEmpID
                if (getPhoto) searcher.PropertiesToLoad.Add("thumbnailPhoto");

                // Mapped attribute names are requested too, so each mapped column can be filled
                // from the same result.
                foreach (string sKey in additionalADFields.Keys)
                {
                    searcher.PropertiesToLoad.Add(additionalADFields[sKey]);
                }

                Console.WriteLine("Searching Active Directory ...");

                searcher.Filter = LDAPFilter;
                // A non-zero PageSize makes the searcher page through results, so roots holding
                // more entries than a single server response allows are still fully enumerated.
                searcher.PageSize = 99999;
                using SearchResultCollection searchResults = searcher.FindAll();

                // ii counts results only for the console messages, and it is incremented before
                // each record is handled.
                int ii = 1;
                if (null != searchResults)
                {
                    foreach (SearchResult searchResult in searchResults)
                    {
                        ii++;
                        // Any exception while handling one record is logged with its counter, and
                        // the rest of that record's processing is skipped while the loop
                        // continues.
                        try
                        {

                            string userMail = GetProperty(searchResult, "mail");
                            DataRow personRow = peopleTable.NewRow();
                            personRow[0] = userMail;
                            personRow[1] = GetProperty(searchResult, "sn");
                            personRow[2] = GetProperty(searchResult, "givenName");
                            personRow[3] = GetProperty(searchResult, "displayName");
                            foreach (string sKey in additionalADFields.Keys)
                            {
                                personRow[sKey] = GetProperty(searchResult, additionalADFields[sKey]);
                            }
                            if (getManager)
                            {
                                try
                                {
                                    // A missing manager attribute gives an empty DN. The escaped
                                    // DN goes into an exact distinguishedName match, and any
                                    // lookup failure is swallowed, leaving the three manager
                                    // columns empty for that row.
                                    string managerDN = GetProperty(searchResult, "manager");
                                    string managerFilter = "(&(objectClass=user)(objectClass=person)(distinguishedName=" + EscapeLdapFilterValue(managerDN) + "))";
                                    searcher.Filter = managerFilter;
                                    // FindOne runs on the same searcher, so it uses the same
                                    // search root and loaded attributes; this is why employeeID,
                                    // displayName and mail are requested for every entry.
                                    SearchResult mgrResult = searcher.FindOne();
                                    if (mgrResult != null)
                                    {
                                        personRow["MgrName"] = GetProperty(mgrResult, "displayName");
                                        personRow["MgrEmpID"] = GetProperty(mgrResult, "employeeID");
                                        personRow["MgrEmail"] = GetProperty(mgrResult, "mail");
                                    }
                                }
                                catch
                                {

                                }
                            }
                            // The row is added before photo handling, so a photo failure never
                            // drops the person from the CSV.
                            peopleTable.Rows.Add(personRow);

                            // PhotoSize acts only as a switch here: any positive value together
                            // with getPhoto enables photo export.
                            if (getPhoto && PhotoSize>0)
                            {
                                try
                                {
                                    // Indexing [0] throws when the entry has no thumbnailPhoto,
                                    // and the outer empty catch then skips the photo silently.
                                    byte[] thePhoto = (byte[])searchResult.Properties["thumbnailPhoto"][0];
                                    if (thePhoto != null)
                                    {
                                        using (MemoryStream memPhoto = new MemoryStream(thePhoto))
                                        {

                                            // The file name is the user's mail value, so an entry
                                            // without mail is saved as '.jpg' and each later entry
                                            // without mail overwrites it.
                                            string imagePath = Path.Combine(photoPath, userMail + ".jpg");
                                            // The stored bytes are decoded and re-encoded, so the
                                            // saved file is JPEG whatever format was stored.
                                            using var image = Image.FromStream(memPhoto);
                                            image.Save(imagePath, ImageFormat.Jpeg);
                                            try
                                            {
                                                if (magick_exists)
                                                {
                                                    Console.WriteLine("processing photo: " + imagePath);
                                                    Process p = new Process();
                                                    p.StartInfo.FileName = magickexe;
                                                    // Input and output paths are the same, so the tool
                                                    // rewrites the saved photo in place with -strip; the
                                                    // quotes keep paths with spaces intact.
                                                    p.StartInfo.Arguments = "\"" + imagePath + "\" -strip \"" + imagePath + "\"";
                                                    p.Start();
                                                    // Waiting processes photos one at a time and
                                                    // finishes each before the next record and before
                                                    // the zip step.
                                                    p.WaitForExit();
                                                    Console.WriteLine("Finish processing >>>>>>>>> ");
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Console.WriteLine("Photo processing error: " + ex.Message);
                                            }

                                        }

                                    }
                                }
                                catch
                                {

                                }
                            }

                            Console.WriteLine(String.Format(">>: Processing {0} >> Name: {1}", ii, personRow["DisplayName"]));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(String.Format(">> Err: {0} - {1}", ii, ex.Message));

                        }
                    }

                }

            }

            // Now output all items
            if (peopleTable.Rows.Count > 0)
            {
                Console.Write("***** Writing to file... ");
                // The CSV is written only when at least one row was collected; a run with no rows
                // leaves any earlier PeopleExport.csv untouched.
                string filePath = Path.Combine(mainPath, "PeopleExport.csv");
                DataImporter.ExportToCSV(peopleTable, filePath);
                Console.WriteLine("Done");
            }

            // Photo package
            string photo_zip_file = Path.Combine(mainPath, "Photo.zip");
            // ZipFile.CreateFromDirectory throws if the target already exists, so an earlier
            // Photo.zip is deleted first. The zip sits outside Photos and so is not packed into
            // itself.
            if (File.Exists(photo_zip_file)) File.Delete(photo_zip_file);
            // Nothing here clears Photos, so the count and the zip include photos left from
            // earlier runs. The zip also takes every file in the folder, not only the .jpg files
            // that were counted.
            int photo_counts = Directory.GetFiles(photoPath, "*.jpg").Length;
            if (photo_counts>0)
            {
                ZipFile.CreateFromDirectory(photoPath, photo_zip_file);
            }
            
        }
        /// <summary>
        /// Returns the first value of the named attribute as text, or an empty string when the
        /// result doesn't carry it, so multi-valued attributes are reduced to one value.
        /// </summary>
        static string GetProperty(SearchResult searchResult,
            string PropertyName)
        {
            if (searchResult.Properties.Contains(PropertyName))
            {
                return
                    searchResult.Properties[PropertyName][0].ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Escapes the characters that are special inside an LDAP filter value as a backslash plus
        /// two hex digits. For example, 'CN=A\, B (X)' becomes 'CN=A\5c, B \28X\29'. A null value
        /// throws during enumeration, and the caller's catch absorbs it.
        /// </summary>
        static string EscapeLdapFilterValue(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append(@"\5c"); break;
                    case '*': sb.Append(@"\2a"); break;
                    case '(': sb.Append(@"\28"); break;
                    case ')': sb.Append(@"\29"); break;
                    case '\0': sb.Append(@"\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }
    }
}
