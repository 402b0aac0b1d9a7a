/*
 * Runs one paged read of a SELECT statement when constructed. It first counts every matching row,
 * then, if there are any, rewrites the statement as a row_number() query limited to the requested
 * page and loads it. Both results are exposed through properties, and queries go through an SQL
 * instance built with its default provider.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace WELTADOR.AppFramework.Sys.Database
{
    /// <summary>
    /// Server Side Paging for Grid
    /// </summary>
    public class ServerSidePaging
    {
        private int totalRecordCount = 0;
        private DataSet  resultDataset = null;

        public int TotalRecordCount
        {
            get { return totalRecordCount; }
            set { totalRecordCount = value; }
        }

        public DataSet ResultDataset
        {
            get { return resultDataset; }
            set { resultDataset = value; }
        }

        /// <summary>
        /// sqlTxt must start with the seven characters "SELECT " and contain "order by" in any
        /// case. Without it, Remove gets -1 and throws.
        /// </summary>
        public ServerSidePaging(string sqlTxt, int PageSize, int PageNumber)
        {
            SQL sql = new SQL();
            int Startrow;
            int EndRow;

            //Get Count
            // need to get from count(*)
            string countSql = sqlTxt.Remove(sqlTxt.ToLower().LastIndexOf ("order by"));            
            // "SELECT a, b FROM T WHERE x=1 ORDER BY a" yields "SELECT count(*) FROM T WHERE x=1
            // ".
            countSql = countSql.Substring(0, 7) + "count(*)" + countSql.Substring(countSql.ToLower().IndexOf(" from "));
            totalRecordCount = sql.ExecuteCount(countSql);
            
            // With no rows, ResultDataset stays null.
            if (totalRecordCount > 0)
            {


                //Calculate Start Row and End Row
                EndRow = PageNumber * PageSize;
                // Page 3 of size 10 gives rows 21 to 30; with 25 records EndRow is clipped to 25.
                Startrow = (EndRow - PageSize) + 1;

                //Ensure End Row is Always Less or equal too total record count
                if (EndRow > totalRecordCount) EndRow = totalRecordCount;

                // An empty trim array removes white space.
                sqlTxt = sqlTxt.TrimStart(new char[] { }).TrimEnd(new char[] { });
                int ob = sqlTxt.ToLower().LastIndexOf("order by");
                string obClause = sqlTxt.Substring(ob, sqlTxt.Length - ob);
                sqlTxt = sqlTxt.Remove(ob);
                // Gives "SELECT row_number() over (ORDER BY a) as RowNumber,a, b FROM T WHERE x=1
                // ".
                sqlTxt = sqlTxt.Insert(7, "row_number() over (" + obClause + ") as RowNumber,");

                // BETWEEN includes both ends of the range.
                sqlTxt = "with PagedDataset as (" + sqlTxt + ") select * from PagedDataset where RowNumber between " + Startrow + " and " + EndRow + " order by RowNumber ASC";           
            //Execute and Load Dataset
                resultDataset = sql.ExecuteDataSet(sqlTxt);
            }

        }
    }
}
