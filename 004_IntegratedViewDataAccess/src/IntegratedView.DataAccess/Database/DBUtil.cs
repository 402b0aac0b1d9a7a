using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;

namespace WELTADOR.AppFramework.Sys.Database {

    /// <summary>
    /// Helper functions for reading database values and building SQL strings.
    /// </summary>
    public class DBUtil {

        #region DB return type casting
        /// <summary>
        /// Return DateTime for dbnull
        /// </summary>
        /// <param name="DBValue"></param>
        /// <returns></returns>	
        public static DateTime DBRtnDateTime (object DBValue) {
            DateTime ReturnValue = DateTime.MinValue;
            // Both null and DBNull give DateTime.MinValue.
            if (DBValue != null && DBValue != DBNull.Value) {
                ReturnValue = Convert.ToDateTime(DBValue);
            }
            return ReturnValue;
        }

        /// <summary>
        /// Return Datetime string for dbnull
        /// </summary>
        /// <param name="DBValue"></param>
        /// <returns></returns>	
        public static string DBRtnDateTimeString (object DBValue) {
            // DBNull.ToString() is empty, so null and DBNull both give "".
            if (DBValue != null) {
                return DBValue.ToString();
            } else {
                return string.Empty;
            }
        }

        /// <summary>
        /// Return String for dbnull
        /// </summary>
        /// <param name="DBValue"></param>
        /// <returns></returns>	
        public static string DBRtnString (object DBValue) {
            string ReturnValue = string.Empty;
            if (DBValue != null) {
                ReturnValue = DBValue.ToString ();
            }
            return  ReturnValue;
        }

        /// <summary>
        /// Return Boolean for dbnull
        /// </summary>
        /// <param name="DBValue"></param>
        /// <returns></returns>	
        public static bool DBRtnBool (object DBValue) {
            bool ReturnValue = false;
            if (DBValue != null && DBValue != DBNull.Value) {
                // A direct unbox, so the value must be a boxed bool; an int 0 or 1 throws
                // InvalidCastException.
                ReturnValue = (bool) DBValue;
            }
            return  ReturnValue;
        }

        /// <summary>
        /// Return Int for dbnull
        /// </summary>
        /// <param name="DBValue"></param>
        /// <returns></returns>	
        public static int DBRtnInt (object DBValue) {
           int ReturnValue = 0;
           if (DBValue != null && DBValue != DBNull.Value) {
                  ReturnValue = Convert.ToInt32(DBValue);
           }
           return ReturnValue;
        }
        #endregion

        #region DB Format/Chk Functions

        /// <summary>
        /// Format value to be used in SQL Query
        /// It should be wrapped with quotes if it is a char/datetime and quotes should be repalced with double quotes (SQL Quote syntax)
        /// Otherwise write the number as it is.
        /// Add N if data to be stored in unicode format
        /// </summary>
        /// <param name="InputValue">Value to be written into SQL string</param>
        /// <returns></returns>
        public static string DBChkInput(object InputValue) {
            string returnValue = "";
            if (InputValue != null) {
                switch (InputValue.GetType().ToString()) {
                    case "System.Single":
                    case "System.Float":
                    case "System.Decimal":
                    case "System.Double":
                    case "System.Int32":
                        // Invariant culture keeps '.' as the decimal separator: 1.5 stays "1.5" in
                        // every locale.
                        returnValue = Convert.ToString(InputValue, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "System.String":
                        if (InputValue.ToString() != null)
                        {
                            // The N prefix marks a Unicode literal, and quotes are doubled:
                            // O'Brien becomes N'O''Brien'.
                            returnValue = "N'" + InputValue.ToString().Replace("'", "''") + "'";
                        }
                        break;
                    case "System.Boolean":
                        if (Convert.ToBoolean(InputValue)) {
                            returnValue = "1";
						} else {
							returnValue = "0";
						}
                        break;
                    case "System.DateTime":
                        DateTime dt = System.Convert.ToDateTime ("1/1/0001 12:00:00 AM");
                        
                        if(DateTime.Compare(System.Convert.ToDateTime(InputValue), dt) != 0) {
                            returnValue = "'" + Convert.ToDateTime(InputValue).ToString("s") + "'";
                        } else {
                            returnValue = "''";
                        }
                        break;
                    default:
                        returnValue = "N'" + InputValue.ToString().Replace("'", "''") + "'";
                        break;
                }
            }
            return returnValue;
        }

        #endregion

        #region Query String Builder
		/// <summary>
        /// To Build Query String to use in Insert or Update SQL Statements With Parameters Provided in Hashtable
        /// </summary>
        /// <param name="parameterHashTable"></param>
        /// <param name="queryType"></param>
        /// <returns></returns>
 		public static string QueryStringBuilder(Hashtable parameterHashTable, string queryType) {
            StringBuilder FieldsValuePair = new StringBuilder();
            string returnValue = string.Empty;
            StringBuilder FieldsString = new StringBuilder();
            StringBuilder ValuesString = new StringBuilder();
            char[] TrimChars = {','};

            if (parameterHashTable.Count > 0) {
                switch (queryType.ToLower()) {
                    case "update":
                        foreach (DictionaryEntry oneParameter in parameterHashTable) {
                            // Null values are left out of the SET list. The text "null" in any
                            // case is written as the SQL keyword.
                            if (oneParameter.Value != null) {
                                //if the value is null, insert null(no quotes) else insert the value in quotes
								if(oneParameter.Value.ToString().ToLower() == "null")
                                    FieldsValuePair.Append("," + oneParameter.Key.ToString() + "=null");
                                else
                                    FieldsValuePair.Append("," + oneParameter.Key.ToString() + "=" + DBUtil.DBChkInput(oneParameter.Value));
                            }
                        }
                        if (FieldsValuePair.Length > 0) {
                            // Drops the leading comma: ",A=1,B=N'x'" becomes "A=1,B=N'x'".
                            returnValue = FieldsValuePair.ToString().TrimStart(TrimChars);
                        }
                        break;
                    case "insert":
                        foreach (DictionaryEntry oneParameter in parameterHashTable) {
                            // Null and empty values are skipped, so their columns take the table
                            // default.
                            if(oneParameter.Value == null || oneParameter.Value.ToString() == "") {
                            continue;
                            }
                            else {
                            FieldsString.Append(oneParameter.Key.ToString() + ",");
                            //if the value is null, insert null(no quotes) else insert the value in quotes
                            if(oneParameter.Value.ToString().ToLower() == "null")
                                ValuesString.Append("NULL" + ",");
                            else
                                ValuesString.Append(DBUtil.DBChkInput(oneParameter.Value) + ",");
                            }
                        }
                        if (FieldsString.Length > 0) {
						    // Gives e.g. "(A,B) VALUES (1,N'x')".
						    returnValue = "(" + FieldsString.ToString().TrimEnd(TrimChars) + ") VALUES (" + ValuesString.ToString().TrimEnd(TrimChars) + ")";
                        }
                        break;
					case "storedproc":
                        foreach (DictionaryEntry oneParameter in parameterHashTable)
                        {
                            if (oneParameter.Value != null)
                            {
                                FieldsValuePair.Append("@" + oneParameter.Key.ToString() + "=" + DBUtil.DBChkInput(oneParameter.Value) + ",");
                            }
                        }
                        // Gives e.g. "@A=1,@B=N'x'".
                        returnValue = FieldsValuePair.ToString().Trim(TrimChars);
                        break;
                }
            }
            return returnValue ;
 		}

		/// <summary>
        /// To Build Query String to use in Insert or Update SQL Statements With Parameters Provided in NameValueCollection
        /// </summary>
        /// <param name="parameterNVC"></param>
        /// <param name="queryType"></param>
        /// <returns></returns>
 		public static string QueryStringBuilder(NameValueCollection parameterNVC, string queryType) {
            StringBuilder FieldsValuePair = new StringBuilder();
            string returnValue = string.Empty;
            StringBuilder FieldsString = new StringBuilder();
            StringBuilder ValuesString = new StringBuilder();
            char[] TrimChars = {','};

            if (parameterNVC.Count > 0) {
                switch (queryType.ToLower()) {
                    case "update":
                        foreach (string oneParameter in parameterNVC.AllKeys) {
                            // Null and empty values are skipped here, in every mode.
                            if (!string.IsNullOrEmpty(parameterNVC[oneParameter])) {
                                //if the value is null, insert null(no quotes) else insert the value in quotes
								if(parameterNVC[oneParameter].ToLower() == "null")
									FieldsValuePair.Append("," + oneParameter + "=null");
								else
									FieldsValuePair.Append("," + oneParameter + "=" + DBUtil.DBChkInput(parameterNVC[oneParameter]));
                            }
                        }
                        if (FieldsValuePair.Length > 0) {
                            returnValue = FieldsValuePair.ToString().TrimStart(TrimChars);
                        }
                        break;
                    case "insert":
                        foreach (string oneParameter in parameterNVC.AllKeys) {
                            if(string.IsNullOrEmpty(parameterNVC[oneParameter])) {
                                continue;
                            } else {
                                FieldsString.Append(oneParameter + ",");
                                //if the value is null, insert null(no quotes) else insert the value in quotes
                                if(parameterNVC[oneParameter].ToLower() == "null")
                                    ValuesString.Append("NULL" + ",");
                                else
                                    ValuesString.Append(DBUtil.DBChkInput(parameterNVC[oneParameter]) + ",");
                            }
                        }
                        if (FieldsString.Length > 0) {
						    returnValue = "(" + FieldsString.ToString().TrimEnd(TrimChars) + ") VALUES (" + ValuesString.ToString().TrimEnd(TrimChars) + ")";
                        }
                        break;
					case "storedproc":
                        foreach (string oneParameter in parameterNVC.AllKeys)
                        {
                            if (!string.IsNullOrEmpty(parameterNVC[oneParameter]))
                            {
                                FieldsValuePair.Append("@" + oneParameter + "=" + DBUtil.DBChkInput(parameterNVC[oneParameter]) + ",");
                            }
                        }
                        returnValue = FieldsValuePair.ToString().Trim(TrimChars);
                        break;
                }
            }
            return returnValue ;
 		}

		/// <summary>
		/// To build query string which is to use in Search result SQL
		/// </summary>
		/// <param name="searchHashTable"></param>
		/// <param name="SortByText"></param>
		/// <returns></returns>
        public static string SearchQueryBuilder(Hashtable searchHashTable, string SortByText) {
            StringBuilder searchString = new StringBuilder();
            string FieldName = string.Empty;
            string FieldValue = string.Empty;
            string FieldOPR = string.Empty;
            string FieldKeyValue = string.Empty;
            if (searchHashTable.Count > 0) {

                foreach (DictionaryEntry searchInput in searchHashTable) {
                    FieldKeyValue = Utility.ToStr(searchInput.Key);
                    FieldValue = Utility.ToStr(searchInput.Value);
                    if (FieldKeyValue != "" && FieldValue != "") {
                    string[] outputKeyValue = FieldKeyValue.Split(',');
                        FieldName = outputKeyValue[0].Trim();
                        FieldOPR = outputKeyValue[1].Trim();
                        // The value goes through Utility.ToStr first, so it is always quoted as
                        // N'...' text.
                        searchString.Append(" AND " + FieldName + " " + FieldOPR + " " + DBUtil.DBChkInput(FieldValue));
                    }
                }
                if (searchString.Length > 0) {
                    // Removing the first four characters drops " AND": "WHERE  NAME = N'x'". With
                    // no conditions, "" is returned and no ORDER BY is added either.
                    string whereClause = "WHERE " + searchString.ToString().Remove(0, 4);
                    searchString.Clear();
                    searchString.Append(whereClause);
                    if (SortByText != "") {
                        searchString.Append(" ORDER BY " + SortByText);
                    }
                }

            }
            return searchString.ToString();
        }

		#endregion
    }
}
