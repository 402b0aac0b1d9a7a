using System;
using System.Data;

namespace Database
{

	/// <summary>
	/// Summary description for DBQuery.
	/// </summary>
	public class DBQuery
	{
		#region Member Variables

		/// <summary>
		/// Holds one row per filter condition. OutputString renders the rows in the order they were
		/// added.
		/// </summary>
		private DataTable dt; //datatable
		private DataRow dr; //datarow
		private string outputstring;
		
		#endregion

		#region Constructor
		
		/// <summary>
		/// Constructor
		/// </summary>
		public DBQuery()
		{
			// Cached text of the last OutputString read. The getter always rebuilds it.
			outputstring = string.Empty;
			
			//Instantiate datatable object
			dt = new DataTable();

			//Add 4 columns for query parameters
			dt.Columns.Add(new DataColumn("FieldName",typeof(string))); //Field Name
			dt.Columns.Add(new DataColumn("Operator",typeof(string))); //Operator (eg : =,<=,>=,<>, etc.)
			dt.Columns.Add(new DataColumn("FieldValue",typeof(string))); //Filter Value
			dt.Columns.Add(new DataColumn("UnionOperator",typeof(string))); //Union Operator (either "AND" or "OR")
		}

		#endregion

		#region My Methods (framework) 

		/// <summary>
		/// Add query parameter
		/// </summary>
		/// <param name="FieldName">Field Name to filter</param>
		/// <param name="Opr">Operator ("=",">=","<=","<>">,"<"), or "IN"</param>
		/// <param name="FieldValue">Value to filter, if Operator is "IN" then this should be string "(1,2,3,...)"</param>
		/// <param name="UnionOperator">Union operator</param>
		public void AddParameter(string FieldName, string Opr, System.Object FieldValue, string UnionOperator)
		{
            // For "IN" the value is used as text unchanged, so the caller must pass the
            // parenthesised list, e.g. "(1,2,3)".
            string outputvalue = Utility.ToStr(FieldValue);
            if (Opr.ToLower() != "in")
            {
                outputvalue = QueryChkInput(FieldValue);
            }

			// An empty rendered value adds no condition at all. This covers null, an empty string
			// and a type QueryChkInput does not list.
			if (outputvalue != "")
			{
				//Add row
				dr = dt.NewRow();
                dr["FieldName"] = FieldName;

                // An empty IN list "()" and the match-anything pattern "'%%'" count as no filter,
                // so the row is never added to the table.
                if (outputvalue != "()" && outputvalue != "'%%'")
                {
                    // A string "null" in any case becomes "IS NULL" instead of a comparison with
                    // the text.
                    if (outputvalue.ToLower() == "'null'" || outputvalue.ToLower() == "n'null'")
                    {
                        Opr = "IS";
                        outputvalue = "NULL";
                    }

                    dr["Operator"] = Opr;
                    dr["FieldValue"] = outputvalue;
                    dt.Rows.Add(dr);
                }
                // add union operator for just this row that have to be updated
                dr["UnionOperator"] = UnionOperator;
			}
		}
		
		/// <summary>
		/// Add query parameter (with default value AND union operator)
		/// </summary>
		/// <param name="FieldName">Field Name to filter</param>
		/// <param name="Opr">Operator ("=",">=","<=","<>">,"<"), or "IN"</param>
		/// <param name="FieldValue">Value to filter, if Operator is "IN" then this should be string "(1,2,3,...)"</param>
		public void AddParameter(string FieldName, string Opr, System.Object FieldValue)
		{
			AddParameter(FieldName, Opr, FieldValue, "AND");
		}
		
		/// <summary>
		/// Add query parameter with AND union opr and equal "=" operator
		/// </summary>
		/// <param name="FieldName">Field Name to filter</param>
		/// <param name="FieldValue">Value to filter</param>
		public void AddParameter(string FieldName, string FieldValue)
		{
			AddParameter(FieldName,"=",FieldValue);
		}

		/// <summary>
		/// Retrieve query string
		/// </summary>
		public string OutputString
		{
			get
			{
				// Rebuilt from the table on every read, so conditions added later are always
				// included.
				outputstring = string.Empty;
				//Loop through datatable
				if (dt.Rows.Count > 0)
				{
					foreach(DataRow dr in dt.Rows)
					{
                        // Each row renders as " UNION (Field Op Value)", e.g. " AND (Age >= 18)".
                        outputstring += " " + dr["UnionOperator"].ToString() + " (" + dr["FieldName"].ToString() + " " + dr["Operator"] + " " + dr["FieldValue"].ToString() + ")";
					}
				}
			
				//remove first four characters
                if (outputstring != "")
                {
                    // Drops the first row's leading union operator. " AND" and " OR " are both
                    // four characters, giving " (Age >= 18)" or "(Age >= 18)". This only holds
                    // when the first operator is AND or OR.
                    outputstring = outputstring.Substring(4);
                }
				
				return outputstring;
			}
		}

		/// <summary>
		/// Merge query string
		/// </summary>
		/// <param name="query1">Query string 1</param>
		/// <param name="query2">Query string 2</param>
		/// <param name="Union">Union boolean</param>
		/// <returns>Union String</returns>
		public static string MergeQuery(string query1, string query2, bool Union)
		{
			// Both sides become one parenthesised group. true joins them with AND, false with OR.
			if (Union)
				return "(" + query1 + " AND " + query2 +")";
			else
				return "(" + query1 + " OR " + query2 +")";
		}

		/// <summary>
		/// Clear data table (empty string)
		/// </summary>
		public void Clear()
		{
            // Removes the rows but keeps the four columns, so the same object can build a new
            // filter.
            dt.Clear();
			this.outputstring = string.Empty;
		}
		
		/// <summary>
		/// Retrieve properly formated SQL statement
		/// </summary>
		/// <param name="InputValue">Object to be inserted to SQL Statement</param>
		/// <returns></returns>
		private string QueryChkInput(Object InputValue)
		{
			string ReturnValue = "";
            if (InputValue != null)
            {
                // Matches on the full runtime type name. Types not listed here return "", and
                // AddParameter then drops the condition.
                switch (InputValue.GetType().ToString())
                {
                    case "System.Single":
                    case "System.Float":
                    case "System.Decimal":
                    case "System.Double":
                    case "System.Int16":
                    case "System.Int64":
                    case "System.Int32":
                        // InvariantCulture keeps "." as the decimal separator whatever the thread
                        // culture, so 1.5 is written as 1.5, never 1,5.
                        ReturnValue = Convert.ToString(InputValue, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "System.Guid":
                    case "System.String":
                        // Quotes are doubled, so O'Neil becomes 'O''Neil'. An empty string returns
                        // "" and the condition is dropped.
                        if (InputValue.ToString() != null && InputValue.ToString() != "") ReturnValue = "'" + InputValue.ToString().Replace("'", "''") + "'";
                        break;
                    case "System.Boolean":
                        if (Convert.ToBoolean(InputValue))
                        {
                            ReturnValue = "1";
                        }
                        else
                        {
                            ReturnValue = "0";
                        }
                        break;
                    case "System.DateTime":
                        DateTime StandardDateTime = Convert.ToDateTime("1/1/0001 12:00:00 AM");
                        // Default DateTime (MinValue) renders as '' instead of a date literal.
                        if (DateTime.Compare(Convert.ToDateTime(InputValue), StandardDateTime) != 0)
                        {
                            // The "s" format is yyyy-MM-ddTHH:mm:ss, which does not depend on the
                            // culture.
                            ReturnValue = "'" + Convert.ToDateTime(InputValue).ToString("s") + "'";
                        }
                        else
                        {
                            ReturnValue = "''";
                        }
                        break;
                    default:
                        break;
                }
            }

			return ReturnValue;
		}

		#endregion
	}
}
