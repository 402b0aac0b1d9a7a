/*
 * Fetches one page of a SELECT through an SQL instance built from the default config. The
 * constructor first counts every matching row, then numbers the rows by the query's ORDER BY and
 * returns only the requested page. The count and the page are stored in the two properties, which
 * callers may also overwrite.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Database
{
	public class ServerSidePaging
	{
		private int totalRecordCount = 0;
		private DataSet resultDataset = null;

		public int TotalRecordCount
		{
			get
			{
				return totalRecordCount;
			}
			set
			{
				totalRecordCount = value;
			}
		}

		public DataSet ResultDataset
		{
			get
			{
				return resultDataset;
			}
			set
			{
				resultDataset = value;
			}
		}

		public ServerSidePaging(string sqlTxt, int PageSize, int PageNumber)
		{
			SQL sql = new SQL();

            // The query must contain "order by" and start with "SELECT ": "SELECT Id, Name FROM T
            // WHERE x=1 ORDER BY Name" becomes "SELECT count(*) FROM T WHERE x=1 ".
            string strCount = sqlTxt.Remove(sqlTxt.ToLower().LastIndexOf("order by"));
            strCount = strCount.Substring(0, 7) + "count(*)" + strCount.Substring(strCount.ToLower().IndexOf(" from "));

            
            totalRecordCount = sql.ExecuteCount(strCount);

            if (totalRecordCount > 0)
            {
                // Pages count from 1: page 3 of size 10 covers rows 21 to 30, and with 25 rows in
                // total EndRow is cut to 25.
                int EndRow = PageNumber * PageSize;
                int StartRow = EndRow - PageSize + 1;
                if (EndRow > totalRecordCount) EndRow = totalRecordCount;

                // Trimming makes index 7 fall right after "SELECT " even when the text starts with
                // whitespace.
                sqlTxt = sqlTxt.TrimStart().TrimEnd();
                int orderByStartPoint = sqlTxt.ToLower().LastIndexOf("order by");
                string orderBySubstring = sqlTxt.Substring(orderByStartPoint, sqlTxt.Length - orderByStartPoint);
                sqlTxt = sqlTxt.Remove(orderByStartPoint);
                sqlTxt = sqlTxt.Insert(7, "row_number() over (" + orderBySubstring + ") as RowNumber,");
                sqlTxt = "with PagedDataset as (" + sqlTxt + ") select * from PagedDataset where RowNumber between " + StartRow.ToString() + " and " + EndRow + " order by RowNumber ASC";


                resultDataset = sql.ExecuteDataSet(sqlTxt);
            }
		}
	}
}
