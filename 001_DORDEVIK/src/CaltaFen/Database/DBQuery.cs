/*
 * Collects filter conditions as rows in an in-memory DataTable and renders them as one SQL
 * condition string. AddParameter turns each value into a literal through QueryChkInput (except for
 * the "in" operator), drops empty values and rewrites a quoted null to IS NULL. OutputString then
 * joins the rows in insertion order, each as "UnionOperator (Field Operator Value)", and strips
 * the leading joiner. Clear empties the rows so the instance can be reused.
 */
using System;
using System.Data;

namespace CaltaFen.Database
{
	/// <summary>
	/// Summary description for DBQuery.
	/// </summary>
	public class DBQuery
	{
		/// <summary>
		/// One row per accepted condition, kept in insertion order; Clear removes the rows but
		/// keeps the four columns added in the constructor.
		/// </summary>
		private DataTable dt;
		private DataRow dr; 
		string outputstring;

		public DBQuery()
		{
			outputstring = string.Empty;
			dt = new DataTable();
			dt.Columns.Add(new DataColumn("FieldName", typeof(string)));
			dt.Columns.Add(new DataColumn("Operator", typeof(string)));
			dt.Columns.Add(new DataColumn("FieldValue", typeof(string)));
			dt.Columns.Add(new DataColumn("UnionOperator", typeof(string)));
		}

		public void AddParameter(string FieldName, string Opr, object FieldValue, string UnionOperator)
		{
			string tempFieldValue = Utility.ToStr(FieldValue);
			//checks to see if the operator is "in", if so ignores, else does processing on the value
			//this is use for complex queries that match one or multiple string values
			if (Opr.ToLower() != "in")   
			{
				// For "in" the value is used as Utility.ToStr returns it, so the caller writes the
				// whole list, e.g. "('a','b')"; other operators get a literal from QueryChkInput.
				tempFieldValue = QueryChkInput(FieldValue);
			}

			// An empty result means null input, an empty string or a type QueryChkInput doesn't
			// handle, and then nothing is added.
			if (tempFieldValue != "")
			{
				dr = dt.NewRow();
				// A value of "()" or "'%%'" also counts as empty: the row is built here but not
				// added to dt.
				dr["FieldName"] = FieldName;

				//ensures that all parameters have some values
				if (tempFieldValue != "()" && tempFieldValue != "'%%'")
				{
					//treatment of NULL value
					if (tempFieldValue.ToLower() == "'null'" || tempFieldValue.ToLower() == "n'null'")
					{
						// Text "null" in any case arrives quoted ('null' or N'null') and becomes
						// IS NULL, so AddParameter("Col","=","NULL") renders (Col IS NULL).
						Opr = "IS";
						tempFieldValue = "NULL";
					}

					dr["Operator"] = Opr;
					dr["FieldValue"] = tempFieldValue;
					dt.Rows.Add(dr);
				}					
				
				dr["UnionOperator"] = UnionOperator;
			}
		}
		
		public void AddParameter(string FieldName, string Opr, object FieldValue)
		{
			AddParameter(FieldName, Opr, FieldValue, "AND");
		}

		//when no operator are supply
		public void AddParameter(string FieldName, string FieldValue)
		{
			AddParameter(FieldName, "=", FieldValue);
		}

		//return an output string
		public string OutputString
		{
			get
			{
				outputstring = string.Empty;
				if(dt.Rows.Count>0)
				{
					foreach(DataRow item in dt.Rows)
					{
						// For example, rows (A,=,1,AND) and (B,>,2,OR) build " AND (A = 1) OR (B >
						// 2)".
						outputstring = outputstring + " " + item["UnionOperator"] + " (" + item["FieldName"] + " " +  item["Operator"] + " " + item["FieldValue"] + ")" ;
					}
				}

				if(outputstring!="")
				{
					// Cuts the first joiner's four characters: " AND (A = 1) OR (B > 2)" leaves "
					// (A = 1) OR (B > 2)", and a leading " OR (A = 1)" leaves "(A = 1)".
					outputstring = outputstring.Substring(4);
				}
				return outputstring;
			}
		}

		public static string MergeQuery(string query1, string query2, bool Union)
		{
			if(Union)
			{
				return "(" + query1 + " AND " + query2 +")";
			}
			else
			{
				return "(" + query1 + " OR " + query2 +")";
			}

		}

		//to clear the table
		public void Clear()
		{
			dt.Clear();
			outputstring = string.Empty;
		}

		/// <summary>
		/// Builds a literal by runtime type. Numbers use the invariant culture, so 1.5 stays "1.5".
		/// Strings and Guids are single-quoted with inner quotes doubled. Booleans become 1 or 0,
		/// and DateTime uses the sortable "s" pattern, with DateTime.MinValue giving ''. Null, an
		/// empty string and any other type give "".
		/// </summary>
		private string QueryChkInput(object InputValue) 
		{
			string tempStr="";			
			if(InputValue != null) 
			{
				switch (InputValue.GetType().ToString()) 
				{
					case "System.Single" :
						tempStr = Convert.ToString(InputValue, System.Globalization.CultureInfo.InvariantCulture);
						break;
					case "System.Float" :
						tempStr = Convert.ToString(InputValue, System.Globalization.CultureInfo.InvariantCulture);
						break;
					case "System.Decimal" :
						tempStr = Convert.ToString(InputValue, System.Globalization.CultureInfo.InvariantCulture);
						break;
					case "System.Double" :
						tempStr = Convert.ToString(InputValue, System.Globalization.CultureInfo.InvariantCulture);
						break;
					case "System.Int16" :
					case "System.Int64" :
					case "System.Int32" :
						tempStr = Convert.ToString(InputValue, System.Globalization.CultureInfo.InvariantCulture);
						break;
					case "System.Guid" :
					case "System.String" : 
						if((InputValue.ToString()!="") && (InputValue.ToString()!=null))
						{
							tempStr = "'" + InputValue.ToString().Replace("'", "''") + "'" ; 
						} 
						else
						{ 
							tempStr = "" ;
						}
						break;
					case "System.Boolean" :
						if(Convert.ToBoolean(InputValue)) 
						{
							tempStr = "1" ;
						} 
						else 
						{
							tempStr = "0" ;
						}
						break;
					case "System.DateTime" :
						DateTime MinDateTime = Convert.ToDateTime("1/1/0001 12:00:00 AM");
						if( DateTime.Compare(Convert.ToDateTime(InputValue), MinDateTime) != 0 ) 
						{
							tempStr = "'" + Convert.ToDateTime(InputValue).ToString("s") + "'";
						} 
						else 
						{
							tempStr = "''";
						}
						break; 
				}
			}
			return tempStr;
		}
	}
}
