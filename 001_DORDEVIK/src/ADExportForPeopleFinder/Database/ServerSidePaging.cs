using System;
using System.Collections.Generic;

namespace CaltaFen.Database
{
    /// <summary>
    /// Runs a count query and, if any rows match, one page of the given query, both in the
    /// constructor. ResultDataset stays null when the count is zero.
    /// </summary>
    public class ServerSidePaging
    {
        private int totalRecordCount = 0;
        private System.Data.DataSet resultDataset = null;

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
        public System.Data.DataSet ResultDataset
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

        /// <summary>
        /// The final query construction as following:
        /// with PagedDataset as (
        ///     select ROW_NUMBER() over([Order By Column]) as RowNumber, * from tableX where [Where condition...] order by [Order by column]
        /// )select * from PagedDataset where RowNumber between 1 and 20 order by RowNumber
        /// </summary>
        /// <param name="sqlTxt">Orginal SQL string.</param>
        /// <param name="PageSize">Page Size, like 15.</param>
        /// <param name="PageNumber">Page Number, like 1.</param>
        public ServerSidePaging(string sqlTxt, int PageSize, int PageNumber)
        {
            SQL db = new SQL();

            // sqlTxt must begin with "select " and contain " from " and "order by". For "select
            // a,b from t where x=1 order by a" the count query is "select count(*) from t where
            // x=1 ".
            string totalCountSql = sqlTxt.Remove(sqlTxt.ToLower().LastIndexOf("order by"));
            totalCountSql = totalCountSql.Substring(0, 7) + "count(*)" + totalCountSql.Substring(totalCountSql.ToLower().IndexOf(" from "));
            totalRecordCount = db.ExecuteCount(totalCountSql);

            if (totalRecordCount > 0)
            {
                // PageSize 20, PageNumber 3 gives rows 41 to 60; with 50 rows End drops to 50. A
                // Start past the total yields an empty table.
                int End = PageNumber * PageSize;
                int Start = End - PageSize + 1;

                if (End > totalRecordCount)
                {
                    End = totalRecordCount;
                }

                // An empty char array trims whitespace, so offset 7 lands just after "select ".
                sqlTxt = sqlTxt.TrimStart(new char[] { }).TrimEnd(new char[] { });

                //replace 'select' with 'select ROW_NUMBER() over([Order By]) as RowNumber, '
                int byPosition = sqlTxt.ToLower().LastIndexOf("order by");
                // SQL Server rejects ORDER BY inside a CTE here, so the clause moves into OVER()
                // and the outer query orders by RowNumber.
                string order = sqlTxt.Substring(byPosition, sqlTxt.Length - byPosition);

                //remove 'order by'
                sqlTxt = sqlTxt.Remove(byPosition);

                //add 'row number'
                sqlTxt = sqlTxt.Insert(7, "row_number() over (" + order + ") as RowNumber,");

                sqlTxt = "with PagedDataset as (" + sqlTxt + ") select * from PagedDataset where RowNumber between " + Start.ToString() + " and " + End + " order by RowNumber ASC";
                resultDataset = db.ExecuteDataSet(sqlTxt);
            }
        }
    }
}
