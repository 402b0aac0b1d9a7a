/*
 * Console entry point that loads a people export, CSV or Excel, through Database.DataImporter. It
 * renames the headers to the target field names, blanks every cell that holds just "-", and writes
 * the table to EmpData.csv.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;

namespace PeopleDataTransform
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.OutputEncoding = Encoding.Unicode;

            // The first command-line argument overrides this default, which is resolved against
            // the working directory.
            string dataFile = @"Enabled Users.csv";
            if (args.Length > 0)
                dataFile = args[0];

            if (!File.Exists(dataFile))
            {
                Console.WriteLine("Data import file not found");
                return;
            }

            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();

            DataTable resultTable = new DataTable();
            Database.DataImporter importer = new Database.DataImporter();
            // GetExtension keeps the dot and the match is case-sensitive, so ".CSV" goes to the
            // unsupported branch.
            switch (Path.GetExtension(dataFile))
            {
                case ".csv":
                    resultTable = importer.ParseCSV(dataFile);
                    break;
                case ".xls":
                case ".xlsx":
                    resultTable = importer.ParseExcel(dataFile,true);
                    break;
                default:
                    Console.WriteLine("Unsupported File Type.  Only Excel or CSV files");
                    return;

            }

            // Renaming runs only when rows exist; each source header must be present, or the
            // indexer returns null and the rename throws.
            if (resultTable.Rows.Count > 0)
            {
                resultTable.Columns["Employee ID"].ColumnName = "EmpID";
                resultTable.Columns["Email Address"].ColumnName = "Email";
                resultTable.Columns["First Name"].ColumnName = "FirstName";
                resultTable.Columns["Last Name"].ColumnName = "LastName";
                resultTable.Columns["Display Name"].ColumnName = "DisplayName";
                resultTable.Columns["Title"].ColumnName = "JobTitle";
                resultTable.Columns["Telephone Number"].ColumnName = "Phone";
                resultTable.Columns["Office"].ColumnName = "PrimaryOfficeLocation";
                resultTable.Columns["Mobile"].ColumnName = "MobilePhone";
                resultTable.Columns["IP Phone"].ColumnName = "OtherPhone";
                resultTable.Columns["Company"].ColumnName = "Organization";

            }

            foreach (DataRow dr in resultTable.Rows)
            {
                foreach (DataColumn col in resultTable.Columns)
                {
                    //Replace "-" with ""
                    if (Utility.ToStr(dr[col.ColumnName]) == "-")
                        dr[col.ColumnName] = "";

                }

            }

            //Export to CSV file for hydrating table
            Database.DataImporter.ExportToCSV(resultTable, "EmpData.csv");



        }
    }
}
