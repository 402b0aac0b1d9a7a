/*
 * Wraps SQL Server access through ADO.NET behind one connection string, and builds SQL text
 * fragments from parameter collections. The constructor takes that string either straight from a
 * "CONSTR##"-prefixed argument or from a matching provider entry in an XML config file. Each
 * execute call then builds its own connection from the stored string, so no connection stays open
 * between calls. The query builders turn values into SQL literals through DBChkInput and assemble
 * SET lists, column/VALUES lists, stored-procedure argument lists and WHERE clauses. The DBRtn
 * methods turn fetched values back into .NET types, with defaults for null.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using System.Text;
using System.IO;
using System.Data.OleDb;
using Microsoft.VisualBasic.FileIO;

namespace Database
{
    /// <summary>
    /// Summary description for SQL.
    /// </summary>
    public sealed class SQL
    {
        #region Variables

        /// <summary>
        /// Stays empty unless a constructor finds a connection string; with an empty string the
        /// execute methods throw when they open a connection.
        /// </summary>
        private string DBConnectionString = "";

        #endregion

        #region Constructor Methods

        /// <summary>
        /// Default Constructor
        /// </summary>
        public SQL()
            : this("", "")
        {
        }

        /// <summary>
        /// Constructor with provider name
        /// </summary>
        /// <param name="DBProviderName"></param>
        public SQL(string DBProviderName)
            : this(DBProviderName, "")
        {
        }

        /// <summary>
        /// Constructor with provider name and XML file path
        /// </summary>
        /// <param name="DatabaseProviderName"></param>
        /// <param name="DataProviderXMLFilePath"></param>
        public SQL(string DatabaseProviderName, string DataProviderXMLFilePath)
        {
            // An argument such as "CONSTR##Server=x;Database=y" becomes the connection string
            // "Server=x;Database=y", and the config file is not read.
            if (DatabaseProviderName.StartsWith("CONSTR##"))
            {
                DBConnectionString = DatabaseProviderName.Replace("CONSTR##", "");
                return;
            }

            //Preset XML FilePath if provider file name not specify
            string XMLFilePath = DataProviderXMLFilePath;
            if (XMLFilePath == "")
            {
                // The default config path is resolved against the process's current working
                // directory.
                XMLFilePath = Path.Combine(Directory.GetCurrentDirectory(), "database.config");
            }

            using XmlTextReader reader = new XmlTextReader(XMLFilePath);
            string currentNodeName;
            string currentProviderName = "";
            string connstr = "";
            string defaultProvider = "";

            //Read the config file
            while (reader.Read())
            {
                currentNodeName = reader.Name;

                // An empty provider name only takes the defaultProvider attribute after the
                // DatabaseProvider element has been read, so that element must come before the
                // Provider entries it selects.
                if (currentNodeName == "DatabaseProvider")
                {
                    defaultProvider = reader.GetAttribute("defaultProvider");
                }

                if (DatabaseProviderName == "")
                {
                    //Set DatabaseProviderName with defaultProvider
                    DatabaseProviderName = defaultProvider;
                }

                //Read nodes if current node name is not empty
                if (DatabaseProviderName != "")
                {
                    if (currentNodeName == "Provider")
                    {
                        // Only Provider elements whose type is "SQL" are checked; the first one
                        // whose name matches supplies the connection string, and the break stops
                        // reading there.
                        if (reader.GetAttribute("type") == "SQL")
                        {
                            currentProviderName = reader.GetAttribute("name");
                            if (currentProviderName == DatabaseProviderName)
                            {
                                connstr = reader.GetAttribute("connectionString");
                                string userName = reader.GetAttribute("userName");
                                string userNameFormat = reader.GetAttribute("userNameFormat");

                                DBConnectionString = connstr;
                                break;
                            }
                        }
                    }
                }
            }

            reader.Close();

        }

        #endregion

        #region General Methods

        /// <summary>
        /// Execute any Non-Tabular SQL Statement. Use ExecuteDataSet for Tabular SQL Statment
        /// </summary>
        /// <param name="SqlTxt"></param>
        public void ExecuteNonQuery(string SqlTxt)
        {
            using SqlConnection myConnection = new SqlConnection(DBConnectionString);
            SqlCommand myCommand = new SqlCommand(SqlTxt, myConnection);
            myConnection.Open();
            myCommand.ExecuteNonQuery();
            myConnection.Close();
        }

        /// <summary>
        /// Execute any SQL Statement which return scalar value
        /// </summary>
        /// <param name="SqlTxt"></param>
        /// <returns></returns>
        public object ExecuteScalar(string SqlTxt)
        {
            object scalarValue;
            using SqlConnection myConnection = new SqlConnection(DBConnectionString);
            SqlCommand myCommand = new SqlCommand(SqlTxt, myConnection);
            myConnection.Open();
            // ExecuteScalar returns the first column of the first row, or null when the query
            // returns no rows.
            scalarValue = myCommand.ExecuteScalar();
            myConnection.Close();
            return scalarValue;
        }
        public string ExecuteScalarString(string SqlTxt)
        {
            object scalarValue;
            using SqlConnection myConnection = new SqlConnection(DBConnectionString);
            SqlCommand myCommand = new SqlCommand(SqlTxt, myConnection);
            myConnection.Open();
            scalarValue = myCommand.ExecuteScalar();
            myConnection.Close();
            string str = string.Empty;
            try
            {
                // A query with no rows leaves scalarValue null, so ToString throws and the catch
                // leaves the empty string; a DBNull value also yields "".
                str = scalarValue.ToString();
            }
            catch { }

            return str;
        }
        public string ExecuteIDStringList(string SqlTxt)
        {
            string idList = string.Empty;
            // Joins the first column of every row in the first result table, so rows 3, 7 and 9
            // give "3,7,9"; no rows give "".
            DataSet _ds = ExecuteDataSet(SqlTxt);
            if (_ds != null)
            {
                if (_ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in _ds.Tables[0].Rows)
                    {
                        idList = idList + dr[0].ToString() + ",";
                    }
                }
            }
            if (idList != string.Empty)
            {
                idList = idList.Trim(',');
            }
            return idList;
        }
        public int ExecuteScalarInt(string SqlTxt)
        {
            object scalarValue;
            using SqlConnection myConnection = new SqlConnection(DBConnectionString);
            SqlCommand myCommand = new SqlCommand(SqlTxt, myConnection);
            myConnection.Open();
            scalarValue = myCommand.ExecuteScalar();
            myConnection.Close();
            int RtnInt = 0;
            try
            {
                // A null, DBNull or non-integer result such as "3.5" fails to parse and the method
                // returns 0.
                RtnInt = Int32.Parse(scalarValue.ToString());
            }
            catch { }

            return RtnInt;
        }
        public int ExecuteCount(string SqlTxt)
        {
            /*ExecuteCount default ignore null value*/
            return ExecuteScalarInt(SqlTxt);
        }
        public int ExecuteInsert(string SqlTxt)
        {
            // SCOPE_IDENTITY runs in the same batch and scope as the insert, so it picks up the
            // identity this statement generated and not one created by a trigger.
            SqlTxt = SqlTxt + ";SELECT @ID=SCOPE_IDENTITY()";
            int LastInsertID;
            using SqlConnection myConnection = new SqlConnection(DBConnectionString);
            SqlCommand myCommand = new SqlCommand(SqlTxt, myConnection);
            myCommand.Parameters.Add("@ID", System.Data.SqlDbType.Int);
            myCommand.Parameters["@ID"].Direction = System.Data.ParameterDirection.Output;
            myConnection.Open();
            myCommand.ExecuteNonQuery();
            myConnection.Close();
            // The output parameter keeps its value after the connection closes. When no identity
            // was generated the value is DBNull, and Convert.ToInt32 throws InvalidCastException.
            LastInsertID = System.Convert.ToInt32(myCommand.Parameters["@ID"].Value);

            return LastInsertID;
        }
        
        /// <summary>
        /// Execute any Tabular SQL statement and returns a dataset object
        /// </summary>
        /// <param name="SqlTxt"></param>
        /// <returns></returns>
        public DataSet ExecuteDataSet(string SqlTxt)
        {
            DataSet dataSet = new DataSet();
            SqlConnection myConnection = new SqlConnection(DBConnectionString);
            SqlCommand myCommand = new SqlCommand(SqlTxt, myConnection);
            SqlDataAdapter myAdapter = new SqlDataAdapter();
            myAdapter.SelectCommand = myCommand;
            // Fill opens the closed connection itself and closes it again; each result set of the
            // batch becomes one DataTable.
            myAdapter.Fill(dataSet);
            myConnection.Close();

            return dataSet;
        }

        public void ExecuteBulkCopy(DataTable dt, string targetTableName)
        {
            using SqlBulkCopy myBulkCopy = new SqlBulkCopy(DBConnectionString);
            myBulkCopy.DestinationTableName = targetTableName;
            // With no ColumnMappings, SqlBulkCopy matches the DataTable's columns to the target
            // table's columns by position, not by name.
            myBulkCopy.WriteToServer(dt);
        }

        public NameValueCollection ExecuteDetail(string sqlTxt)
        {
            NameValueCollection rtnNvc = new NameValueCollection();

            using SqlConnection myConnection = new SqlConnection(DBConnectionString);
            myConnection.Open();
            SqlCommand myCommand = new SqlCommand(sqlTxt, myConnection);
            using SqlDataReader drValues = myCommand.ExecuteReader();
            int fieldCount = drValues.FieldCount;

            // NameValueCollection.Add keeps every value under the same key, so a result with rows
            // "A" and "B" in column Name gives nvc["Name"] == "A,B"; DBNull fields are stored as
            // "".
            while (drValues.Read())
            {
                for (int i = 0; i < fieldCount; i++)
                {
                    if (System.Convert.IsDBNull(drValues[i]))
                    {
                        rtnNvc.Add(drValues.GetName(i).ToString(), string.Empty);
                    }
                    else
                    {
                        rtnNvc.Add(drValues.GetName(i).ToString(), drValues[i].ToString());
                    }
                }
            }

            drValues.Close();
            myConnection.Close();
            return rtnNvc;
        }

        public DataSet ExecuteServerSidePaging(int StartRow, int EndRow, string sqlTxt)
        {
            // The last "order by" is found regardless of case; a query without one gets "order by
            // (select null)", so rows are numbered in whatever order the server returns them.
            int orderByStartPoint = sqlTxt.ToLower().LastIndexOf("order by");
            if (orderByStartPoint < 0) { orderByStartPoint = sqlTxt.Length; sqlTxt += " order by (select null)"; } //no order: rows as they come
            // The trailing ORDER BY clause is cut out and reused as the ordering inside OVER(),
            // because ROW_NUMBER needs one.
            string orderBySubstring = sqlTxt.Substring(orderByStartPoint, sqlTxt.Length - orderByStartPoint);
            sqlTxt = sqlTxt.Remove(orderByStartPoint);
            // Index 7 assumes the text starts with exactly "SELECT ": "SELECT Id, Name FROM T
            // ORDER BY Name" becomes "SELECT row_number() over (ORDER BY Name) as RowNumber,Id,
            // Name FROM T ".
            sqlTxt = sqlTxt.Insert(7, "row_number() over (" + orderBySubstring + ") as RowNumber,");
            // BETWEEN is inclusive and RowNumber starts at 1, so StartRow 11 and EndRow 20 return
            // the second page of ten.
            sqlTxt = "WITH PagedDataset AS (" + sqlTxt + ") SELECT * FROM PagedDataset WHERE RowNumber BETWEEN " + StartRow + " AND " + EndRow + " ORDER BY RowNumber ASC";

            return this.ExecuteDataSet(sqlTxt);
        }
        #endregion

        #region Stored Procedure

        /// <summary>
        /// Execute a stored procedure that returns no result
        /// </summary>
        /// <param name="storedProcedureName"></param>
        /// <param name="inputStoredProcedureParameters"></param>
        public void ExecuteNonQueryStoredProcedure(string storedProcedureName, Hashtable inputStoredProcedureParameters)
        {
            using SqlConnection myConnection = new SqlConnection(DBConnectionString);
            SqlCommand myCommand = new SqlCommand(storedProcedureName, myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            // Entries whose value is null or an empty string are not sent, which leaves those
            // parameters to the procedure's declared defaults.
            if (inputStoredProcedureParameters != null)
            {
                foreach (DictionaryEntry de in inputStoredProcedureParameters)
                {
                    if (de.Value == null || de.Value.ToString() == "")
                    {
                        continue;
                    }

                    myCommand.Parameters.AddWithValue(de.Key.ToString(), de.Value);
                }
            }

            myConnection.Open();
            myCommand.ExecuteNonQuery();
            myConnection.Close();
        }

        /// <summary>
        /// Only for get back output value from stored procedure
        /// </summary>
        /// <param name="storedProcedureName"></param>
        /// <param name="inputStoredProcedureParameters"></param>
        /// <param name="outputStoredProcedureParameters"></param>
        /// <returns>Hashtable contain output parameter and Value</returns>
        public Hashtable ExecuteOutputStoredProcedure(string storedProcedureName, Hashtable inputStoredProcedureParameters, string[] outputStoredProcedureParameters)
        {
            using SqlConnection myConnection = new SqlConnection(DBConnectionString);
            SqlCommand myCommand = new SqlCommand(storedProcedureName, myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            Hashtable resultHT;

            if (inputStoredProcedureParameters != null)
            {
                foreach (DictionaryEntry de in inputStoredProcedureParameters)
                {
                    if (de.Value == null || de.Value.ToString() == "")
                    {
                        continue;
                    }

                    myCommand.Parameters.AddWithValue(de.Key.ToString(), de.Value);
                }
            }

            // Every output parameter is declared as Int, so this method suits only procedures with
            // integer outputs.
            if (outputStoredProcedureParameters.Length > 0)
            {
                for (int i = 0; i < outputStoredProcedureParameters.Length; i++)
                {
                    myCommand.Parameters.Add(outputStoredProcedureParameters[i], System.Data.SqlDbType.Int);
                    myCommand.Parameters[outputStoredProcedureParameters[i]].Direction = System.Data.ParameterDirection.Output;
                }
            }

            myConnection.Open();
            myCommand.ExecuteNonQuery();
            // Output values are read only after ExecuteNonQuery has finished; the result table is
            // keyed by the names the caller passed.
            resultHT = new Hashtable();

            if (outputStoredProcedureParameters.Length > 0)
            {
                for (int i = 0; i < outputStoredProcedureParameters.Length; i++)
                {
                    resultHT.Add(outputStoredProcedureParameters[i], myCommand.Parameters[outputStoredProcedureParameters[i]].Value);
                }
            }

            myConnection.Close();

            return resultHT;
        }

        public string ExecuteScalarStoredProcedure(string storedProcedureName, Hashtable inputStoredProcedureParameters, string outputStoredProcedureParameter)
        {
            Hashtable resultHT = ExecuteOutputStoredProcedure(storedProcedureName, inputStoredProcedureParameters, new string[] { outputStoredProcedureParameter });
            // A DBNull output turns into "" through ToString.
            return resultHT[outputStoredProcedureParameter].ToString();
        }

        public int ExecuteScalarIntStoredProcedure(string storedProcedureName, Hashtable inputStoredProcedureParameters, string outputParameterName)
        {
            using SqlConnection myConnection = new SqlConnection(DBConnectionString);
            SqlCommand myCommand = new SqlCommand(storedProcedureName, myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            if (inputStoredProcedureParameters != null)
            {
                foreach (DictionaryEntry de in inputStoredProcedureParameters)
                {
                    if (de.Value == null || de.Value.ToString() == "")
                    {
                        continue;
                    }

                    myCommand.Parameters.AddWithValue(de.Key.ToString(), de.Value);
                }
            }

            myCommand.Parameters.Add(outputParameterName, System.Data.SqlDbType.Int);
            myCommand.Parameters[outputParameterName].Direction = System.Data.ParameterDirection.Output;

            myConnection.Open();
            myCommand.ExecuteNonQuery();

            int scalarValue = 0;
            try
            {
                // A null or DBNull output, or one that does not parse, leaves 0.
                scalarValue = int.Parse(myCommand.Parameters[outputParameterName].Value.ToString());
            }
            catch { }
            myConnection.Close();
            return scalarValue;

        }

        #endregion

        #region Extended Methods
        /// <summary>
        /// check input value and return a class value
        /// </summary>
        /// <param name="InputValue"></param>
        /// <returns></returns>
        public string DBChkInput(Object InputValue)
        {
            // Turns a value into SQL literal text. Numbers use the invariant culture, so 1.5 stays
            // "1.5" in any locale. Strings become Unicode literals with single quotes doubled, so
            // O'Brien becomes N'O''Brien'. Booleans become 1 or 0. Types not listed, such as Int64
            // or Guid, fall to the default branch and are quoted as strings, so a long 5 becomes
            // N'5'.
            string ReturnValue = "";
            if (InputValue != null)
            {
                switch (InputValue.GetType().ToString())
                {
                    case "System.Single":
                    case "System.Float":
                    case "System.Decimal":
                    case "System.Double":
                    case "System.Int32":
                        ReturnValue = Convert.ToString(InputValue, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "System.String":
                        if (InputValue.ToString() != null) ReturnValue = "N'" + InputValue.ToString().Replace("'", "''") + "'";
                        break;
                    case "System.Boolean":
                        if (System.Convert.ToBoolean(InputValue))
                        {
                            ReturnValue = "1";
                        }
                        else
                        {
                            ReturnValue = "0";
                        }
                        break;
                    case "System.DateTime":
                        // DateTime.MinValue becomes the empty literal ''; any other date is
                        // written in the sortable "s" form yyyy-MM-ddTHH:mm:ss inside quotes.
                        DateTime StandardDateTime = System.Convert.ToDateTime("1/1/0001 12:00:00 AM");
                        if (DateTime.Compare(System.Convert.ToDateTime(InputValue), StandardDateTime) != 0)
                        {
                            ReturnValue = "'" + Convert.ToDateTime(InputValue).ToString("s") + "'";
                        }
                        else
                        {
                            ReturnValue = "''";
                        }
                        break;
                    default:
                        ReturnValue = "N'" + InputValue.ToString().Replace("'", "''") + "'";
                        break;
                }
            }

            return ReturnValue;
        }

        /// <summary>
        /// check object is null and return a class value
        /// </summary>
        /// <param name="DBValue"></param>
        /// <returns></returns>
        public DateTime DBRtnDateTime(Object DBValue)
        {
            // Null and DBNull map to DateTime.MinValue, the same value that DBChkInput writes as
            // ''.
            DateTime ReturnValue = DateTime.MinValue;
            if (DBValue != null && DBValue != DBNull.Value)
            {
                ReturnValue = Convert.ToDateTime(DBValue);
            }

            return ReturnValue;
        }

        public string DBRtnDateTimeString(Object DBValue)
        {
            // DBNull.ToString returns "", so DBNull also comes back as an empty string.
            if (DBValue != null)
            {
                return DBValue.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// check object is null and return a class value
        /// </summary>
        /// <param name="DBValue"></param>
        /// <returns></returns>
        public string DBRtnString(Object DBValue)
        {
            string ReturnValue = string.Empty;
            if (DBValue != null) ReturnValue = DBValue.ToString();
            return ReturnValue;
        }

        public bool DBRtnBool(Object DBValue)
        {
            bool ReturnValue = false;
            // The direct cast needs a boxed bool; any other non-null type throws
            // InvalidCastException.
            if (DBValue != null && DBValue != DBNull.Value) ReturnValue = (bool)DBValue;
            return ReturnValue;
        }
        public int DBRtnInt(Object DBValue)
        {
            int ReturnValue = 0;
            // Convert.ToInt32 parses strings and rounds floating values to the nearest even
            // integer, so 2.5 gives 2.
            if (DBValue != null && DBValue != DBNull.Value) ReturnValue = Convert.ToInt32(DBValue);
            return ReturnValue;
        }

        #region Query Formatting
        /// <summary>
        /// Build query string from hash table
        /// </summary>
        /// <param name="parameterHashTable"></param>
        /// <param name="queryType">query type : UPDATE, INSERT, STOREDPROC</param>
        /// <returns></returns>
        public string QueryStringBuilder(Hashtable parameterHashTable, string queryType)
        {
            // Builds the text that follows SET, INSERT INTO table or EXEC proc, without those
            // keywords. Hashtable order is not defined, so the column order can vary between runs.
            // Any value whose text is "null" in any case becomes SQL NULL rather than a string. An
            // unknown queryType or an empty table returns "".
            StringBuilder s = new StringBuilder();
            string qs = string.Empty;
            StringBuilder sFields = new StringBuilder();
            StringBuilder sValues = new StringBuilder();
            char[] charTrim = { ',' };

            if (parameterHashTable.Count > 0)
            {
                switch (queryType.ToLower())
                {
                    case "update":
                        foreach (DictionaryEntry de in parameterHashTable)
                        {
                            // Update skips only null values, so an empty string is written as N''
                            // and {Name:"Ann", Age:30} gives something like "Name=N'Ann',Age=30".
                            if (de.Value != null)
                            {
                                if (de.Value.ToString().ToLower() == "null")
                                {
                                    s.Append("," + de.Key.ToString() + "=null");
                                }
                                else
                                {
                                    s.Append("," + de.Key.ToString() + "=" + DBChkInput(de.Value));
                                }
                            }
                        }
                        if (s.Length > 0)
                        {
                            qs = s.ToString().TrimStart(charTrim);
                        }
                        break;
                    case "insert":
                        foreach (DictionaryEntry de in parameterHashTable)
                        {
                            // Insert skips null and empty values, so {Name:"Ann", Age:30} gives
                            // "(Name,Age) VALUES (N'Ann',30)", in whichever order the Hashtable
                            // yields.
                            if (de.Value == null || de.Value.ToString() == "")
                            {
                                continue;
                            }

                            sFields.Append(de.Key.ToString() + ",");
                            if (de.Value.ToString().ToLower() == "null")
                            {
                                sValues.Append("NULL,");
                            }
                            else
                            {
                                sValues.Append(DBChkInput(de.Value) + ",");
                            }
                        }
                        if (sFields.Length > 0)
                        {
                            qs = "(" + sFields.ToString().TrimEnd(charTrim) + ") VALUES (" + sValues.ToString().TrimEnd(charTrim) + ")";
                        }
                        break;
                    case "storedproc":
                        foreach (DictionaryEntry de in parameterHashTable)
                        {
                            if (de.Value != null)
                            {
                                // Each entry becomes a named argument, such as
                                // "@Id=5,@Name=N'Ann'", after the trailing comma is trimmed.
                                s.Append("@" + de.Key.ToString() + "=" + DBChkInput(de.Value) + ",");
                            }
                        }
                        qs = s.ToString().Trim(charTrim);
                        break;
                }
            }
            return qs;
        }


        /// <summary>
        /// Build query string from name value collection
        /// </summary>
        /// <param name="parameterNVC"></param>
        /// <param name="queryType">query type : UPDATE, INSERT, STOREDPROC</param>
        /// <returns></returns>
        public string QueryStringBuilder(NameValueCollection parameterNVC, string queryType)
        {
            // Collection values are always strings, so DBChkInput quotes every value, numbers
            // included: "5" becomes N'5'. Unlike the Hashtable overload, the update branch here
            // also skips empty values.
            StringBuilder s = new StringBuilder();
            string qs = string.Empty;
            //Insert
            StringBuilder sFields = new StringBuilder();
            StringBuilder sValues = new StringBuilder();

            char[] charTrim = { ',' };

            if (parameterNVC.Count > 0)
            {
                switch (queryType.ToLower())
                {
                    case "update":
                        foreach (string parameter in parameterNVC.AllKeys)
                        {
                            if (!string.IsNullOrEmpty(parameterNVC[parameter]))
                            {
                                if (parameterNVC[parameter].ToLower() == "null")
                                {
                                    s.Append("," + parameter + "=null");
                                }
                                else
                                {
                                    s.Append("," + parameter + "=" + DBChkInput(parameterNVC[parameter]));
                                }
                            }
                        }
                        if (s.Length > 0)
                        {
                            qs = s.ToString().TrimStart(charTrim);
                        }
                        break;
                    case "insert":
                        foreach (string parameter in parameterNVC.AllKeys)
                        {
                            if (string.IsNullOrEmpty(parameterNVC[parameter]))
                            {
                                continue;
                            }

                            sFields.Append(parameter + ",");
                            if (parameterNVC[parameter].ToLower() == "null")
                            {
                                sValues.Append("NULL,");
                            }
                            else
                            {
                                sValues.Append(DBChkInput(parameterNVC[parameter]) + ",");
                            }

                        }
                        if (sFields.Length > 0)
                        {
                            qs = "(" + sFields.ToString().TrimEnd(charTrim) + ") VALUES (" + sValues.ToString().TrimEnd(charTrim) + ")";
                        }
                        break;
                    case "storedproc":
                        foreach (string parameter in parameterNVC.AllKeys)
                        {
                            if (!string.IsNullOrEmpty(parameterNVC[parameter]))
                            {
                                s.Append("@" + parameter + "=" + DBChkInput(parameterNVC[parameter]) + ",");
                            }
                        }
                        qs = s.ToString().Trim(charTrim);
                        break;
                }
            }

            return qs;
        }
        #endregion

        #region Search
        /// <summary>
        /// Building query string from searchHashTable
        /// </summary>
        /// <param name="searchHashTable">key is "field,operator", value is the filter value</param>
        /// <param name="SortByText">sorting expression</param>
        /// <returns></returns>
        public string SearchQueryBuilder(Hashtable searchHashTable, string SortByText)
        {
            // Each key is "field,operator" and its value is the filter. {"Age,>=":30,
            // "Name,=":"Ann"} gives "WHERE  Age >= N'30' AND Name = N'Ann'", with the clause order
            // set by the Hashtable. The value is turned into a string first, so it is always
            // quoted. A key without a comma makes split_pos[1] throw.
            StringBuilder qs = new StringBuilder();
            string key = string.Empty, value = string.Empty, field = string.Empty, queryOperator = string.Empty;

            if (searchHashTable.Count > 0)
            {
                foreach (DictionaryEntry di in searchHashTable)
                {
                    key = Utility.ToStr(di.Key);
                    value = Utility.ToStr(di.Value);

                    if (key != "" && value != "")
                    {
                        string[] split_pos = key.Split(',');
                        field = split_pos[0].Trim();
                        queryOperator = split_pos[1].Trim();
                        qs.Append(" AND " + field + " " + queryOperator + " " + DBChkInput(value));
                    }
                }

                if (qs.Length > 0)
                {
                    // Remove(0, 4) drops the leading " AND" and leaves its trailing space after
                    // WHERE.
                    string whereClause = "WHERE " + qs.ToString().Remove(0, 4);
                    qs.Clear();
                    qs.Append(whereClause);
                    // ORDER BY is added only when at least one filter applies; with no filters the
                    // result is "" even if SortByText is given.
                    if (SortByText != "")
                    {
                        qs.Append(" ORDER BY " + SortByText);
                    }
                }
            }

            return qs.ToString();
        }

        #endregion

        #endregion
    }
}
