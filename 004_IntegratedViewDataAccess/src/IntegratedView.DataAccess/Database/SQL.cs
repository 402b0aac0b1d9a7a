using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.Xml;
using System.Data.OleDb;

/// <summary>
/// This Simple Library is designed for Retrieving or Insert, Update or Delete SQL data.
/// With emphasize on simplicity, stress on use of Stored Procedure as much as possible and following the design pattern of .Net framework class
/// </summary>
namespace WELTADOR.AppFramework.Sys.Database  {
    /// <summary>
    /// An SQL class, use in execution of SQL statements
    /// </summary>
    public sealed class SQL {
        /// <summary>
        /// Connection String
        /// </summary>
        public string DBConnectionString {get; set;}

        #region Constructors

        /// <summary>
        /// SQL Default Program
        /// </summary>
		public SQL():this("","") {
        }

        /// <summary>
        /// SQL With Specified Provider 
        /// </summary>
        /// <param name="DBProviderName"></param>
		public SQL(string DBProviderName):this(DBProviderName,"") {
        }

        /// <summary>
        /// SQL With Specified Provider and DataProviderXMLFilePath
        /// </summary>
        /// <param name="dbProviderName"></param>
        /// <param name="dataProviderXMLFilePath"></param>
        public SQL(string dbProviderName, string dataProviderXMLFilePath)
        {
            /*
             * 3 Types of connectionString:
             * 1. connectionString in the default database.config under AppSettings:
             * <Provider name="..." type="SQL" connectionString="..." />
             * 2. XmlFile method:
             * Provide a config file with Provider entries structured as above,
             * set dataProviderXMLFilePath to the file path of this file
             * 3. artifical method:
             * pass in the connection string prefixed with CONSTR##
             */
            if (dbProviderName.StartsWith("CONSTR##"))
            {
                //3. artifical method
                this.DBConnectionString = dbProviderName.Replace("CONSTR##","");
            } else {
                // A provider name beginning with CONSTR## is used as the connection string itself.
                // Otherwise it is looked up as a Provider entry in the config file.
                string filePath = dataProviderXMLFilePath; //if not supplied, use the default file below
                if (filePath == "") {
                    //If XML File Path is not supplied; use default Data Configuration file
                    filePath = Utility.GetAppPhysicalRootPath();

                    // Cuts the root path at its last separator, then adds
                    // AppSettings/database.config under what is left.
                    filePath = System.IO.Path.Combine(filePath.Substring(0, filePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar)), "AppSettings", "database.config");
                }

                //2. XmlFile method
                using System.Xml.XmlTextReader dbConfigReader = new System.Xml.XmlTextReader(filePath);
                // No external DTD or entity is fetched while reading.
                dbConfigReader.XmlResolver = null;
                string tagName;
                string dbProviderNameTemp;
                string defaultProvider = "";
                while (dbConfigReader.Read()) {
                    tagName = dbConfigReader.Name;
                    if (tagName == "DatabaseProvider") {
                        defaultProvider = dbConfigReader.GetAttribute("defaultProvider");
                    }
                    // The default is picked up from the DatabaseProvider element, so that element
                    // has to come before the Provider entries for an empty name to resolve.
                    if(dbProviderName == "") {
                        dbProviderName = defaultProvider;
                    }
                    if (dbProviderName != "") {
                        if (tagName == "Provider") {
                            if (dbConfigReader.GetAttribute("type") == "SQL") {
                                dbProviderNameTemp = dbConfigReader.GetAttribute("name");
                                // Names are matched exactly, case-sensitive. The first match wins.
                                // With no match, DBConnectionString stays null.
                                if (dbProviderNameTemp == dbProviderName) {
                                    DBConnectionString = dbConfigReader.GetAttribute("connectionString");
                                    break;
                                }
                            }
                        }
                    }
                }
                dbConfigReader.Close();
            }
        }

        /// <summary>
        /// Format Value to be used in SQL Query
        /// It should be wrapped with quotes if it is a char/datetime and quotes should be repalced with double quotes (SQL Quote syntax)
        /// Otherwise write the number as it is
        /// </summary>
        /// <param name="InputValue">Value to be written into SQL String</param>
        /// <returns></returns>
        public string DBChkInput(object InputValue) {
            string returnValue = "";

            if (InputValue != null) {
                switch (InputValue.GetType().ToString()) {
                    case "System.Single":
                    case "System.Float":
                    case "System.Decimal":
                    case "System.Double":
                    case "System.Int32":
                        returnValue = Convert.ToString(InputValue, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "System.String":
                        if (InputValue.ToString() != null)
                        {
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
                        DateTime dt = System.Convert.ToDateTime("1/1/0001 12:00:00 AM");
                        if (DateTime.Compare(System.Convert.ToDateTime(InputValue), dt) != 0) {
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

        #region Basic RAW SQL Execution

        /// <summary>
        /// To Execute NonQuery sql such as ADD/DELETE/UPDATE
        /// </summary>
        /// <param name="SqlTxt"></param>
        public void ExecuteNonQuery(string SqlTxt, int Timeout = 0)
        {
            using SqlConnection objConn = new SqlConnection(DBConnectionString);

            SqlCommand objCmd = new SqlCommand(SqlTxt, objConn);
            // A timeout of 0 means the command waits without limit, and 0 is the default.
            objCmd.CommandTimeout = Timeout;
            objConn.Open();
            objCmd.ExecuteNonQuery();
            objConn.Close();
        }

        /// <summary>
        /// Execute ExecuteScalar sql to return single row and single column of data
        /// </summary>
        /// <param name="SqlTxt"></param>
        /// <returns></returns>
        public object ExecuteScalar(string SqlTxt) {
            object returnValue;
            using SqlConnection objConn = new SqlConnection(DBConnectionString);
            SqlCommand objCmd = new SqlCommand(SqlTxt, objConn);
            objConn.Open();
            returnValue = objCmd.ExecuteScalar();
            objConn.Close();
            return returnValue;
        }

        /// <summary>
        /// Execute ExecuteScalar sql to return single row and single column of data and RETURN STRING VALUE
        /// </summary>
        /// <param name="SqlTxt"></param>
        /// <returns></returns>
        public string ExecuteScalarString(string SqlTxt) {
            object returnTempValue;
            using SqlConnection objConn = new SqlConnection(DBConnectionString);
            SqlCommand objCmd = new SqlCommand(SqlTxt, objConn);
            objConn.Open();
            returnTempValue = objCmd.ExecuteScalar();
            objConn.Close();
            string returnValue = string.Empty;
            try {
              // Returns "" for no row (null) or for DBNull.
              returnValue = returnTempValue.ToString();
            } catch {}
            return returnValue;

        }

		/// <summary>
        /// Get IDString List in CommaSeparated format
        /// Only For sql returning only 1 column of data
        /// </summary>
        /// <param name="SqlTxt"></param>
        /// <returns></returns>
        public string ExecuteIDStringList(string SqlTxt) {
			string returnValue = string.Empty;
			DataSet IDDataSet = ExecuteDataSet(SqlTxt);
			if(IDDataSet != null && IDDataSet.Tables[0].Rows.Count > 0) {
                foreach(DataRow  IDRow in IDDataSet.Tables[0].Rows) {
                    // Gives e.g. "1,2,3" from the first column.
                    returnValue += IDRow[0].ToString() + ",";
                }
			}
            if(returnValue != string.Empty) {
				returnValue = returnValue.Trim(new Char[] {','});
			}
			return returnValue;
        }

        /// <summary>
        /// Execute ExecuteScalar sql to return single row and single column of data and RETURN INT VALUE (DEFAULT IS 0)
        /// </summary>
        /// <param name="SqlTxt"></param>
        /// <returns></returns>
        public int ExecuteScalarInt(string SqlTxt) {
            object returnTempValue;
            using SqlConnection objConn = new SqlConnection(DBConnectionString);
            SqlCommand objCmd = new SqlCommand(SqlTxt, objConn);
            objConn.Open();
            returnTempValue = objCmd.ExecuteScalar();
            objConn.Close();
            int returnValue = 0;
            try {
              // Returns 0 for no row, DBNull or non-integer text.
              returnValue = int.Parse(returnTempValue.ToString());
            } catch {}
            return returnValue;
        }

        /// <summary>
        /// used for fast getting the count of a given condition
        /// </summary>
        /// <param name="SqlTxt"></param>
        /// <returns></returns>
        public int ExecuteCount(string SqlTxt)
        {
            return ExecuteScalarInt(SqlTxt);
        }

        /// <summary>
        /// Execute sql to Add Record with an IDENTITY(Autonumber) field defined.
        /// The last create autonumber ID is returned
        /// </summary>
        /// <param name="SqlTxt"></param>
        /// <returns></returns>
        public int ExecuteInsert(string SqlTxt) {
            // SCOPE_IDENTITY only sees identities from this batch, so the insert and the select
            // have to be sent together.
            SqlTxt = SqlTxt + ";SELECT @ID=SCOPE_IDENTITY()";
            int returnValue;
            using SqlConnection objConn = new SqlConnection(DBConnectionString);
            SqlCommand objCmd = new SqlCommand(SqlTxt, objConn);
            objCmd.Parameters.Add("@ID",SqlDbType.Int);
            objCmd.Parameters["@ID"].Direction = System.Data.ParameterDirection.Output;
            objConn.Open();
            objCmd.ExecuteNonQuery();
            objConn.Close();
            returnValue = Convert.ToInt32(objCmd.Parameters["@ID"].Value);
            return returnValue;
        }

        /// <summary>
        /// To Execute Search Based SQL and return search result in DataSet
        /// </summary>
        /// <param name="SqlTxt"></param>
        /// <returns></returns>
        public DataSet ExecuteDataSet(string SqlTxt) {
			DataSet tempDS = new DataSet();

            SqlConnection objConn = new SqlConnection(DBConnectionString);
            SqlCommand objCmd = new SqlCommand(SqlTxt, objConn);
            SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = objCmd;
                // Fill opens and closes the connection itself when it is closed.
                adapter.Fill(tempDS);
            objConn.Close();
            return tempDS;
        }

        /// <summary>
        /// Executes a bulk copy from the data table to the target db table
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="targetTableName"></param>
		public void ExecuteBulkCopy(DataTable dt, string targetTableName)
		{
		   using SqlBulkCopy bulkCopy = new SqlBulkCopy(DBConnectionString);
		   bulkCopy.DestinationTableName = targetTableName;
		   bulkCopy.WriteToServer(dt);

		}
        #endregion

        #region Query Execution

        /// <summary>
		/// Execute Query with Single Record Return to NameValueCollection
        /// </summary>
        /// <param name="sqlTxt"></param>
        /// <returns></returns>
		public NameValueCollection ExecuteDetail(string sqlTxt) {
			NameValueCollection returnValue = new NameValueCollection();

            using SqlConnection objConn = new SqlConnection(DBConnectionString);
            objConn.Open();
            SqlCommand objCmd = new SqlCommand(sqlTxt, objConn);
            using SqlDataReader objReader = objCmd.ExecuteReader();
            int fieldCount = objReader.FieldCount;
            while (objReader.Read()) {
                for (int i = 0; i < fieldCount; i++) {
                    if (Convert.IsDBNull(objReader[i])) {
						returnValue.Add(objReader.GetName(i).ToString(), string.Empty);
					} else {
                        returnValue.Add(objReader.GetName(i).ToString(), objReader[i].ToString());
				    }
                }
            }
            objReader.Close();
            objConn.Close();
            return returnValue;
        }
        #endregion

        #region DataPaging

		/// <summary>
		/// StartRow and EndRow are 1-based and inclusive. The text has to start with the 7
		/// characters "SELECT ", because the row number is put in at index 7.
		/// </summary>
		public DataSet ExecuteServerSidePaging(int StartRow, int EndRow, string sqlTxt) {
            int ob = sqlTxt.ToLower().LastIndexOf ("order by");
            // With no ORDER BY, "(select null)" satisfies row_number() without fixing any order.
            if (ob < 0) { ob = sqlTxt.Length; sqlTxt += " order by (select null)"; } //no order: rows as they come
            string obClause = sqlTxt.Substring (ob, sqlTxt.Length - ob);		
            sqlTxt = sqlTxt.Remove (ob);
            sqlTxt =  sqlTxt.Insert(7, "row_number() over (" + obClause + ") as RowNumber,");
            // Example: "SELECT a FROM t ORDER BY a" with rows 11 to 20 becomes "WITH PagedDataset
            // AS (SELECT row_number() over (ORDER BY a) as RowNumber,a FROM t ) SELECT * FROM
            // PagedDataset WHERE RowNumber BETWEEN 11 AND 20 ORDER BY RowNumber ASC".
            sqlTxt = "WITH PagedDataset AS (" + sqlTxt + ") SELECT * FROM PagedDataset WHERE RowNumber BETWEEN " + StartRow + " AND " + EndRow + " ORDER BY RowNumber ASC";
            return ExecuteDataSet(sqlTxt);
        }
        #endregion

        #region Stored Procedure Functions

        #region Non Query Based Stored Procedure Execution	
		/// <summary>
        /// Execute NonQuery Stored Procedure with input parameters in a hashtable format
        /// </summary>
        /// <param name="storedProcedureName"></param>
        /// <param name="inputStoredProcedureParameters"></param>
        public void ExecuteNonQueryStoredProcedure(string storedProcedureName, Hashtable inputStoredProcedureParameters) {
            using SqlConnection objConn = new SqlConnection(DBConnectionString);

            SqlCommand objCmd = new SqlCommand(storedProcedureName, objConn);
            objCmd.CommandType = CommandType.StoredProcedure;

            if (inputStoredProcedureParameters != null) {
                foreach (DictionaryEntry oneParameter in inputStoredProcedureParameters) {
                    //only add if parameter has a value (also needed to prevent error with empty values added to storedprocedure)
                    if(oneParameter.Value == null || oneParameter.Value.ToString() == "") {
                        continue;
                    } else {
                        objCmd.Parameters.AddWithValue(oneParameter.Key.ToString(), oneParameter.Value);
                    }
                }
             }
            objConn.Open(); 
            objCmd.ExecuteNonQuery();
            objConn.Close();
		}
       #endregion

        #region With Output Parameter Stored Procedure Execution

		/// <summary>
        /// Execute XS Based Stored Procedure with input parameters in a hashtable format
        /// Returned parameter is output parameter
        /// </summary>
        /// <param name="storedProcedureName"></param>
        /// <param name="inputStoredProcedureParameters"></param>
        /// <param name="outputStoredProcedureParameters"></param>
        /// <returns></returns>
		public Hashtable ExecuteOutputStoredProcedure(string storedProcedureName,  Hashtable inputStoredProcedureParameters, string[] outputStoredProcedureParameters) {
            using SqlConnection objConn = new SqlConnection(DBConnectionString);

            SqlCommand objCmd = new SqlCommand(storedProcedureName, objConn);
            objCmd.CommandType = CommandType.StoredProcedure;

            if (inputStoredProcedureParameters != null) {
                foreach (DictionaryEntry oneParameter in inputStoredProcedureParameters) {
                    if(oneParameter.Value == null || oneParameter.Value.ToString() == "") {
                    continue;
                    } else {
                    objCmd.Parameters.AddWithValue(oneParameter.Key.ToString(), oneParameter.Value);
                    }
                }
            }
			// All output parameters are typed as int. The array must not be null.
			if (outputStoredProcedureParameters.Length > 0) {
				for (Int32 i = 0; i < outputStoredProcedureParameters.Length; i++) {
                    objCmd.Parameters.Add(outputStoredProcedureParameters[i], SqlDbType.Int);
                    objCmd.Parameters[outputStoredProcedureParameters[i]].Direction = System.Data.ParameterDirection.Output;
				}
			}
            objConn.Open(); 
            objCmd.ExecuteNonQuery();
			Hashtable OutputValues = new Hashtable();
			if (outputStoredProcedureParameters.Length > 0) {
				for (Int32 i = 0; i < outputStoredProcedureParameters.Length; i++) {
                    // Output values can only be read after the command has run.
                    OutputValues.Add(outputStoredProcedureParameters[i], objCmd.Parameters [outputStoredProcedureParameters[i]].Value);
				}
			}
            objConn.Close();
            return OutputValues;
		}

        /// <summary>
        /// Execute XS Based Stored Procedure with input parameters in a hashtable format
        /// Return the first parameter value
        /// </summary>
        /// <param name="storedProcedureName"></param>
        /// <param name="inputStoredProcedureParameters"></param>
        /// <param name="outputStoredProcedureParameter"></param>
        /// <returns></returns>
		public string ExecuteScalarStoredProcedure(string storedProcedureName,  Hashtable inputStoredProcedureParameters, string outputStoredProcedureParameter) {
			string[] outputStoredProcedureParameters = {outputStoredProcedureParameter};
			Hashtable outputValues =  ExecuteOutputStoredProcedure(storedProcedureName, inputStoredProcedureParameters, outputStoredProcedureParameters);
			// A DBNull output reads as "".
			return outputValues[outputStoredProcedureParameter].ToString();
        }

        /// <summary>
        /// Execute XS Based Stored Procedure with input parameters in a hashtable format
        /// Return the first parameter value as INT
        /// </summary>
        /// <param name="storedProcedureName"></param>
        /// <param name="inputStoredProcedureParameters"></param>
        /// <param name="outputParameterName"></param>
        /// <returns></returns>
        public int ExecuteScalarIntStoredProcedure(string storedProcedureName, Hashtable inputStoredProcedureParameters, string outputParameterName) {
            using SqlConnection objConn = new SqlConnection(DBConnectionString);

            SqlCommand objCmd = new SqlCommand(storedProcedureName, objConn);
            objCmd.CommandType = CommandType.StoredProcedure;

            if (inputStoredProcedureParameters != null) {
                foreach (DictionaryEntry oneParameter in inputStoredProcedureParameters) {
                    if(oneParameter.Value == null || oneParameter.Value.ToString() == "") {
                        continue;
                    } else {
                        objCmd.Parameters.AddWithValue(oneParameter.Key.ToString(), oneParameter.Value);
                    }
                }
             }
            objCmd.Parameters.Add(outputParameterName, SqlDbType.Int);
            objCmd.Parameters[outputParameterName].Direction = System.Data.ParameterDirection.Output;
            objConn.Open(); 
            objCmd.ExecuteNonQuery();
            int outputValue = 0;
            try {
                // Returns 0 when the output is DBNull or not an integer.
                outputValue = int.Parse(objCmd.Parameters [outputParameterName].Value.ToString());
            } catch {}
            objConn.Close();
            return outputValue;
        }
        #endregion
        #endregion

    }
}
