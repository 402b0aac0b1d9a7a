/*
 * Builds a condition string from field, operator and value triples. Each AddParameter call formats
 * its value through QueryChkInput and stores a row in a private DataTable. OutputString joins the
 * stored rows into parenthesised conditions, and MergeQuery combines two such strings. The table
 * keeps its rows between calls until Clear empties it, so one instance can build several
 * conditions in turn.
 */
using System;
using System.Data;

namespace WELTADOR.AppFramework.Sys.Database {
    /// <summary>
    /// Create query in query format
    /// Sample Kode:
    /// DBQuery myQuery = new DBQuery();
    /// myQuery.AddParameter("ID", "=", "1");
    /// myQuery.AddParameter("STATE","<>",Utility.ToStr(""));
    /// string q1 = myQuery.OutputString;
    /// myQuery.Clear();
    /// myQuery.AddParameter("ID", ">", "10");
    /// myQuery.AddParameter("STATE","<>",Utility.ToStr("NEW"));
    /// string q2 = myQuery.OutputString;
    /// string q3 = DBQuery.MergeQuery(q1,q2,false);  => create OR clause --> result output will be : (q1 OR q2)
    /// q3 = DBQuery.MergeQuery(q1,q2,true);          => create AND clause --> result output will be : (q1 AND q2)
    /// </summary>
    public class DBQuery {
        /// <summary>
        /// One row per accepted condition, with the four text columns added in the constructor.
        /// </summary>
        DataTable dt;
        DataRow dr;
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

        /// <summary>
        /// A value that formats to an empty string, such as null, an empty string or an unlisted
        /// type, adds nothing. An "in" operator (any case) skips QueryChkInput, so its value is
        /// used exactly as Utility.ToStr returns it.
        /// </summary>
        public void AddParameter(string FieldName, string Opr, object FieldValue, string UnionOperator)
        {
            string Str_FieldValue = Utility.ToStr(FieldValue);
            if (Opr.ToLower() != "in")
            {
                Str_FieldValue = QueryChkInput(FieldValue);
            }
            if (Str_FieldValue != "")
            {
                dr = dt.NewRow();
                dr["FieldName"] = FieldName;
                // A value of "()" or "'%%'" creates a row that is never added to the table, so
                // that condition is dropped.
                if (Str_FieldValue != "()" && Str_FieldValue != "'%%'")
                {
                    // A value that formats to 'null' becomes an IS NULL test. For example,
                    // AddParameter("STATE", "=", "null") yields (STATE IS NULL).
                    if (Str_FieldValue.ToLower() == "'null'" || Str_FieldValue.ToLower() == "n'null'")
                    {
                        Opr = "IS";
                        Str_FieldValue = "NULL";
                    }
                    dr["Operator"] = Opr;
                    dr["FieldValue"] = Str_FieldValue;
                    dt.Rows.Add(dr);
                }
                // The row is already in the table at this point, so this assignment still reaches
                // the stored row. On a dropped row it has no effect.
                dr["UnionOperator"]= UnionOperator;
            }
        }

        public void AddParameter(string FieldName, string Opr, object FieldValue)
        {
            AddParameter(FieldName, Opr,FieldValue,"AND");
        }

        public void AddParameter(string FieldName, string FieldValue)
        {
            AddParameter(FieldName, "=", FieldValue);
        }

        public string OutputString
        {
            get  {
                outputstring = string.Empty;
                if (dt.Rows.Count>0) {
                    foreach (DataRow drows in dt.Rows) {
                        // Each row contributes " <union> (<field> <op> <value>)". The first row's
                        // union word is cut off below.
                        outputstring = outputstring + " " + drows["UnionOperator"].ToString() + " (" + drows["FieldName"].ToString() + " " + drows["Operator"] + " " +drows["FieldValue"].ToString() + ")";
                    }
                }

                if(outputstring != "") {
                    // Removes the first four characters. For example, " AND (ID = 1) AND (STATE <>
                    // 'NEW')" becomes " (ID = 1) AND (STATE <> 'NEW')"; a leading " OR " is
                    // removed whole.
                    outputstring = outputstring.Substring(4);    
                }
                

                return outputstring;
            }
        }

        /// <summary>
        /// True joins with AND and false with OR, wrapped in parentheses. Inputs are used
        /// unchanged, so an empty query1 gives "( AND q2)".
        /// </summary>
        public static string MergeQuery(string query1, string query2, bool Union)
        {
            if (Union)
            {
                return "(" + query1 + " AND " + query2 + ")";
            }
            else
            {
                return "(" + query1 + " OR " + query2 + ")";
            }
        }

        public void Clear()
        {
            // DataTable.Clear removes the rows but keeps the columns, so new parameters can be
            // added straight away.
            dt.Clear();
            outputstring = string.Empty;
        }

        /// <summary>
        /// Turns a value into SQL literal text. An empty result tells AddParameter to skip the
        /// condition.
        /// </summary>
        string QueryChkInput(object InputValue)
        {
            string returnValue = "";

            if (InputValue != null)
            {
                switch (InputValue.GetType().ToString())
                {
                    case "System.Single":
                    case "System.Float":
                    case "System.Decimal":
                    case "System.Double":
                    case "System.Int16":
                    case "System.Int64":
                    case "System.Int32":
                        // Numbers use the invariant culture, so 1.5 is written "1.5" whatever the
                        // current culture's separator.
                        returnValue = Convert.ToString(InputValue, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "System.Guid":
                    case "System.String":
                        // An empty string returns empty. Otherwise single quotes are doubled, e.g.
                        // O'Brien becomes 'O''Brien'.
                        if (InputValue.ToString() != null && InputValue.ToString() != "")
                        {
                            returnValue = "'" + InputValue.ToString().Replace("'", "''") + "'";
                        }
                        break;
                    case "System.Boolean":
                        if (Convert.ToBoolean(InputValue))
                        {
                            returnValue = "1";
                        }
                        else
                        {
                            returnValue = "0";
                        }
                        break;
                    case "System.DateTime":
                        DateTime dt = System.Convert.ToDateTime("1/1/0001 12:00:00 AM");
                        // A year-one midnight date renders as '', which still adds a condition.
                        // Other dates use the sortable "s" pattern yyyy-MM-ddTHH:mm:ss inside
                        // quotes.
                        if (DateTime.Compare(System.Convert.ToDateTime(InputValue), dt) != 0)
                        {
                            returnValue = "'" + Convert.ToDateTime(InputValue).ToString("s") + "'";
                        }
                        else
                        {
                            returnValue = "''";
                        }
                        break;
                }
            }
            // Unlisted types never set returnValue and come back empty, so their condition is not
            // added.
            return returnValue;
        }

    }
}
