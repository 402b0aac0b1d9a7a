using System;
using System.Data;

namespace DatabaseExample
{
    /// <summary>
    /// A page of a table through part 003's Database.DBQuery, SQL and ServerSidePaging (database.config in the working folder).
    ///   mono DatabaseExample.exe TABLE FIELD VALUE ORDERBY PAGESIZE PAGENUMBER
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 6)
            {
                Console.WriteLine("Usage: DatabaseExample TABLE FIELD VALUE ORDERBY PAGESIZE PAGENUMBER");
                return;
            }
            var query = new Database.DBQuery();
            query.AddParameter(args[1], "=", args[2]);
            var paging = new Database.ServerSidePaging("select * from " + args[0] + " where " + query.OutputString + " order by " + args[3],
                Utility.ToInt(args[4]), Utility.ToInt(args[5]));
            Console.WriteLine("Total: " + paging.TotalRecordCount);
            if (paging.ResultDataset != null)
                foreach (DataRow row in paging.ResultDataset.Tables[0].Rows)
                    Console.WriteLine(string.Join(", ", row.ItemArray));
        }
    }
}
