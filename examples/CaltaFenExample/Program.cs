/*
 * Runs one of three demonstrations, chosen by the first argument. The first reads a filtered,
 * ordered page of a database table. The second encrypts text with a password and decrypts it
 * again. The third looks up a directory account and prints its attributes. Any other first
 * argument, or none at all, prints the usage line. Only the user command reads settings from a
 * file here: it takes the directory server, container and binding account from example.xml.
 */
using System;
using System.Data;
using System.DirectoryServices.AccountManagement;
using CaltaFen;
using CaltaFen.App.ActiveDirectory;
using CaltaFen.Database;
using CaltaFen.Security.Cryptography;

namespace CaltaFenExample
{
    /// <summary>
    /// Calls part 001's library as a caller would. Run from the output folder (database.config, example.xml):
    ///   page TABLE FIELD VALUE ORDERBY PAGESIZE PAGENUMBER   a page of a table (DBQuery, SQL, ServerSidePaging)
    ///   encrypt TEXT PASSWORD                                EncDec encryption and decryption
    ///   user SAMACCOUNTNAME                                  User.FindByIdentity on the directory
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // With no arguments the switch value is the empty string, which falls through to the
            // usage message.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "page":
                    DBQuery query = new DBQuery();
                    // The FIELD = VALUE condition is built by DBQuery, and its OutputString
                    // becomes the where clause below.
                    query.AddParameter(args[2], "=", args[3]);
                    // The statement is assembled as text. For example, "page Orders Status Open Id
                    // 10 2" gives "select * from Orders where <condition> order by Id" with a page
                    // size of 10 and page number 2.
                    var paging = new ServerSidePaging("select * from " + args[1] + " where " + query.OutputString + " order by " + args[4],
                        Utility.ToInt(args[5]), Utility.ToInt(args[6]));
                    Console.WriteLine("Total: " + paging.TotalRecordCount);
                    // ResultDataset is checked for null before its rows are read. Only its first
                    // table is printed, one comma-separated line per row.
                    if (paging.ResultDataset != null)
                        foreach (DataRow row in paging.ResultDataset.Tables[0].Rows)
                            Console.WriteLine(string.Join(", ", row.ItemArray));
                    break;
                case "encrypt":
                    string cipher = EncDec.Encrypt(args[1], args[2]);
                    Console.WriteLine("Encrypted: " + cipher);
                    // Decrypting the cipher with the same password shows the round trip next to
                    // the encrypted form.
                    Console.WriteLine("Decrypted: " + EncDec.Decrypt(cipher, args[2]));
                    break;
                case "user":
                    string settings = Utility.AppSettingFileContentToString("example.xml");
                    // The context is disposed when the using block ends, including through the
                    // early return when no user is found.
                    using (var ctx = new PrincipalContext(ContextType.Domain, Utility.xmlTagValue(settings, "DomainController"),
                        Utility.xmlTagValue(settings, "Container"), Utility.xmlTagValue(settings, "uid"), Utility.xmlTagValue(settings, "pwd")))
                    {
                        User user = User.FindByIdentity(ctx, args[1]);
                        if (user == null) { Console.WriteLine("Not found"); return; }
                        Console.WriteLine("Department: " + user.Department);
                        Console.WriteLine("JobTitle: " + user.JobTitle);
                        Console.WriteLine("Manager: " + user.Manager);
                        Console.WriteLine("MobilePhone: " + user.MobilePhone);
                        // DirectReports is joined into one line, with entries separated by "; ".
                        Console.WriteLine("DirectReports: " + string.Join("; ", user.DirectReports));
                        Console.WriteLine("WhenCreated: " + user.WhenCreated);
                        Console.WriteLine("LogonCount: " + user.LogonCount);
                    }
                    break;
                default:
                    Console.WriteLine("Usage: page TABLE FIELD VALUE ORDERBY PAGESIZE PAGENUMBER | encrypt TEXT PASSWORD | user SAMACCOUNTNAME");
                    break;
            }
        }
    }
}
