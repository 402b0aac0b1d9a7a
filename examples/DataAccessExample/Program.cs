using System;
using System.Data;
using WELTADOR.AppFramework.Sys.Database;

namespace DataAccessExample
{
    /// <summary>
    /// Part 004: DataImporter.ParseCSV of a file, loaded into an existing table with SQL.ExecuteBulkCopy, then a page
    /// read back through ServerSidePaging (AppSettings/database.config under the program's folder).
    ///   mono DataAccessExample.exe FILE.csv TABLE ORDERBY PAGESIZE
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("Usage: DataAccessExample FILE.csv TABLE ORDERBY PAGESIZE");
                return;
            }
            DataTable data = new DataImporter().ParseCSV(args[0]);
            new SQL().ExecuteBulkCopy(data, args[1]);
            Console.WriteLine("Loaded " + data.Rows.Count + " rows into " + args[1]);
            var paging = new ServerSidePaging("select * from " + args[1] + " order by " + args[2], Utility.ToInt(args[3]), 1);
            Console.WriteLine("Total: " + paging.TotalRecordCount);
            foreach (DataRow row in paging.ResultDataset.Tables[0].Rows)
                Console.WriteLine(string.Join(", ", row.ItemArray));
        }
    }
}
