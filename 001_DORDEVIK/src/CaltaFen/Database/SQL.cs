/*
 * Resolves a SQL Server connection string once, in the constructor, and each Execute method opens
 * its own connection with it, runs one command and closes it. The string comes either straight
 * from an argument prefixed "CONSTR##" or from the matching SQL Provider element of an XML config
 * file, whose uid={…} and pwd={…} tokens are filled from attributes that EncDec may decrypt first.
 * The remaining members turn .NET values into SQL literals (DBChkInput), build SET, INSERT,
 * parameter and WHERE fragments from key/value collections, and map null or DBNull results to
 * defaults. DBConnectionString is the only state they share.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using System.IO;
using System.Data.SqlClient;
using System.Text;

using CaltaFen.Security.Cryptography;

namespace CaltaFen.Database
{
	/// <summary>
	/// Summary description for SQL.
	/// </summary>
	public sealed class SQL
	{
		/// <summary>
		/// Set only by the constructor; it stays null when no Provider element matches the
		/// requested name.
		/// </summary>
		private string DBConnectionString;

		/// <summary>
		/// Constructor
		/// </summary>
		public SQL() : this("", "")
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public SQL(string DBProviderName) : this(DBProviderName, "")
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public SQL(string DatabaseProviderName, string DataProviderXMLFilePath)
		{
			//================
			//Initialisation 
			//================
            //Gets XML file path + filename
            if (DatabaseProviderName.StartsWith("CONSTR##"))
            {
                // A "CONSTR##" prefix means the rest is the connection string itself and the
                // config file is never read, e.g. "CONSTR##Server=s;Database=d" gives
                // "Server=s;Database=d".
                DBConnectionString = DatabaseProviderName.Replace("CONSTR##", "");
                return;
            }

            string XMLFilePath = DataProviderXMLFilePath;
			if(XMLFilePath=="")
			{	
				// With no path given, database.config is looked up in the process's current
				// directory, which need not be the application folder.
				XMLFilePath = Path.Combine(Directory.GetCurrentDirectory(), "database.config"); //Default path
			}
			using XmlTextReader xmlreader = new XmlTextReader(XMLFilePath); //Gets file name
			// With no resolver, external DTDs or entities referenced by the file are not fetched.
			xmlreader.XmlResolver = null;

			//================
			//Gets XML text
			//================
			string ElementName;
			string ProviderName;
			string ProviderXML = ""; //Stores XML Node Value
			string DefaultProvider = "";
			//Load XML 
			while ( xmlreader.Read() ) 
			{				
				ElementName = xmlreader.Name;
				
				//Get default provider name
				if(ElementName=="DatabaseProvider")
				{
					DefaultProvider = xmlreader.GetAttribute("defaultProvider");
				}

				//If no DatabaseProviderName is provided, it will use the default provider
				if(DatabaseProviderName=="")
				{
					// The default applies only once the DatabaseProvider element has been read;
					// Provider elements that come before it are not matched when no name was
					// passed.
					DatabaseProviderName = DefaultProvider;
				}

				if(DatabaseProviderName!="")
				{
					if(ElementName=="Provider")
					{
						//Checks database type
						if(xmlreader.GetAttribute("type")=="SQL") 
						{
							// Only Provider elements with type="SQL" are considered, and the first
							// whose name equals the requested provider is used.
							ProviderName = xmlreader.GetAttribute("name");
						
							if(ProviderName==DatabaseProviderName) 
							{
								//Gets connection string
								ProviderXML = xmlreader.GetAttribute("connectionString");
								//Gets username/password/database details and optionally any decryption required
								string tempStr;
								int start;
								string userName = xmlreader.GetAttribute("userName");
								string userNameFormat = xmlreader.GetAttribute("userNameFormat");

								//=================================================================
								//Gets User ID : if User ID is Encrpt, it will be decrypt.
								//=================================================================
								if( ProviderXML.ToLower().IndexOf("uid={")>0 ) 
								{
									// Reached only when "uid={" occurs after the first character
									// of the connection string, compared case-insensitively;
									// userNameFormat="Encrypted" means the userName attribute
									// holds base64 ciphertext for EncDec.Decrypt.
									if(userNameFormat=="Encrypted")
									{
										userName = EncDec.Decrypt(userName, "");
									}
									tempStr = ProviderXML;
									// Finds the "{" of the uid={ token and cuts through the next
									// "}". For "Server=s;uid={u};pwd={p}" this yields "{u}", and
									// Replace swaps every occurrence of it for the user name.
									start = tempStr.ToLower().IndexOf("{",tempStr.ToLower().IndexOf("uid={"));
									tempStr = tempStr.Substring(start, tempStr.ToLower().IndexOf("}", start)-start + 1);
									ProviderXML = ProviderXML.Replace(tempStr, userName);
								}
								//====================================================================
								//Gets Password: if Password is Encrpt, it will be decrypt.
								//====================================================================
								if( ProviderXML.ToLower().IndexOf("pwd={")>0 ) 
								{
									// The password attributes are read only when a pwd={…} token
									// exists, and they follow the same Encrypted rule as the user
									// name.
									string password = xmlreader.GetAttribute("password");
									string passwordFormat = xmlreader.GetAttribute("passwordFormat");
									if(passwordFormat=="Encrypted")
									{
										password = EncDec.Decrypt(password, "");
									}
									tempStr = ProviderXML;
									// Same cut as for uid: in "…;pwd={p}" the token "{p}" is
									// replaced by the password.
									start = tempStr.ToLower().IndexOf("{",tempStr.ToLower().IndexOf("pwd={"));
									tempStr = tempStr.Substring(start, tempStr.ToLower().IndexOf("}", start)-start + 1) ;
									ProviderXML = ProviderXML.Replace(tempStr, password);
								} 
								//====================================================================

								DBConnectionString = ProviderXML;
								// Leaves the read loop at the first match, so later Provider
								// elements with the same name are ignored.
								break;
							}
						}
					}
				}
			}
			xmlreader.Close();
		}		

		/// <summary>
		/// Execute command without return
		/// </summary>
		public void ExecuteNonQuery(string SqlTxt)
		{
			//================
			//Create Object 
			//================
			using SqlConnection SqlConn = new SqlConnection(DBConnectionString);
			// The using declaration disposes the connection when the method ends, even if
			// execution throws; the explicit Close runs only on success.
			SqlCommand SqlComm = new SqlCommand(SqlTxt, SqlConn);
			//================
			//Run
			//================
			SqlConn.Open();
			SqlComm.ExecuteNonQuery();
			SqlConn.Close();
		}
		
		/// <summary>
		/// Execute command with return value (object)
		/// </summary>
		public object ExecuteScalar(string SqlTxt)
		{
			//================
			//Create Object 
			//================
			using SqlConnection SqlConn = new SqlConnection(DBConnectionString);
			SqlCommand SqlComm = new SqlCommand(SqlTxt, SqlConn);
			//================
			//Run
			//================
			object DBRtnValue;
			SqlConn.Open();
			// ExecuteScalar returns the first column of the first row. It gives null when there
			// are no rows and DBNull.Value when that cell is NULL.
			DBRtnValue = SqlComm.ExecuteScalar();
			SqlConn.Close();
			return DBRtnValue;
		}

        /// <summary>
        /// Execute command with return value (string)
        /// </summary>
        public string ExecuteScalarString(string SqlTxt)
        {
            //================
            //Create Object 
            //================
            using SqlConnection SqlConn = new SqlConnection(DBConnectionString);
            SqlCommand SqlComm = new SqlCommand(SqlTxt, SqlConn);
            //================
            //Run
            //================
            object DBRtnValue;
            SqlConn.Open();
            DBRtnValue = SqlComm.ExecuteScalar();
            SqlConn.Close();
            String DBRtnValueStr = String.Empty;
            try
            {
				// A null result (no rows) throws here and is swallowed, giving ""; DBNull.Value
				// also gives "" through its ToString.
				DBRtnValueStr = DBRtnValue.ToString();
            }
            catch
            {
            }
            return DBRtnValueStr;
        }


        /// <summary>
        /// Execute command with return value (id string format)
        /// </summary>
        public string ExecuteIDStringList(string SqlTxt)
        {
            //================
            //Run
            //================
            String DBRtnValueStr = String.Empty;
            // Joins the first column of every row of the first result table with commas, e.g. rows
            // 4, 7 and 9 give "4,7,9".
            DataSet DatSetNames = ExecuteDataSet(SqlTxt);
            if (DatSetNames != null && DatSetNames.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow DtrWinner in DatSetNames.Tables[0].Rows)
                {
                    DBRtnValueStr = DBRtnValueStr + DtrWinner[0].ToString() + ",";
                }
            }
            // Trim(',') removes the trailing comma, and also any commas at the outer ends of the
            // first or last value.
            if (DBRtnValueStr != String.Empty)
            { DBRtnValueStr = DBRtnValueStr.Trim(','); }

            return DBRtnValueStr;
        }



		/// <summary>
		/// Execute command with return value (int)
		/// </summary>
		public int ExecuteScalarInt(string SqlTxt)
		{
			//================
			//Create Object 
			//================
			using SqlConnection SqlConn = new SqlConnection(DBConnectionString);
			SqlCommand SqlComm = new SqlCommand(SqlTxt, SqlConn);
			//================
			//Run
			//================
			object DBRtnValue;
			SqlConn.Open();
			DBRtnValue = SqlComm.ExecuteScalar();
			SqlConn.Close();
			int DBRtnValueInt = 0;
			try
			{
				// Anything not parsable as Int32 falls back to 0: a null result, DBNull, "12.5" or
				// a value beyond the int range. A returned 0 therefore can't be told apart from
				// "no value".
				DBRtnValueInt = int.Parse(DBRtnValue.ToString());
			}
			catch
			{
			}
			return DBRtnValueInt;
		}
		
		/// <summary>
		/// Execute command with return value (int)
		/// </summary>
		public int ExecuteCount(string SqlTxt)
		{
			// Alias for ExecuteScalarInt, so a count of 0 and a failed parse both come back as 0.
			return ExecuteScalarInt(SqlTxt);
		}
		
		/// <summary>
		/// Execute command with scope indentity(return value: int)
		/// </summary>
		public int ExecuteInsert(string SqlTxt)
		{
			//Appends SQL string
			SqlTxt = SqlTxt + ";SELECT @ID=SCOPE_IDENTITY()";

			int DBRtnValue;
			//================
			//Create Object 
			//================
			using SqlConnection SqlConn = new SqlConnection(DBConnectionString);
			// The text now ends with ";SELECT @ID=SCOPE_IDENTITY()", which stores the identity
			// created in this batch's scope into @ID. For example, "INSERT INTO t(a) VALUES(1)"
			// runs as "INSERT INTO t(a) VALUES(1);SELECT @ID=SCOPE_IDENTITY()".
			SqlCommand SqlComm = new SqlCommand(SqlTxt, SqlConn);
				
			//add output parameter			
			SqlComm.Parameters.Add("@ID", SqlDbType.Int);
			// Output direction lets the server-set @ID be read back after execution.
			SqlComm.Parameters["@ID"].Direction = ParameterDirection.Output;
			
			//================
			//Run
			//================
			SqlConn.Open();
			SqlComm.ExecuteNonQuery();  //run command and return
			SqlConn.Close();
				
			// The output value is available only after ExecuteNonQuery completes; when the batch
			// created no identity it is DBNull, and Convert.ToInt32 throws on DBNull.
			DBRtnValue = Convert.ToInt32(SqlComm.Parameters["@ID"].Value);
			return DBRtnValue;
		}

		/// <summary>
		/// Execute command with return value (DataSet)
		/// </summary>
		public DataSet ExecuteDataSet(string SqlTxt)
		{
			//================
			//Create Object 
			//================
			DataSet ds = new DataSet(); //create ds variable
			// Not opened here, because SqlDataAdapter.Fill opens a closed connection itself and
			// closes it again after filling.
			SqlConnection SqlConn = new SqlConnection(DBConnectionString);
			SqlCommand SqlComm = new SqlCommand(SqlTxt, SqlConn);
			//dataadapter containing sql command
			SqlDataAdapter SqlDA = new SqlDataAdapter();
			// Each result set of the batch becomes one table in ds, in order; ExecuteIDStringList
			// reads only Tables[0].
			SqlDA.SelectCommand = SqlComm;
			
			//================
			//Run
			//================
			SqlDA.Fill(ds);
			SqlConn.Close();
			return ds;
		}


        /// <summary>
        /// Execute Bulk Copy
        /// </summary>
        public void ExecuteBulkCopy(DataTable dt, string targetTableName)
        {
            //=============================
            //Create SqlBulkCopy Object 
            //=============================
            using SqlBulkCopy bulkCopy = new SqlBulkCopy(DBConnectionString);
            
            // Without column mappings, SqlBulkCopy matches dt's columns to the target table by
            // ordinal position, so the column order must agree.
            bulkCopy.DestinationTableName = targetTableName;
            //=============================
            //Run
            //=============================
            bulkCopy.WriteToServer(dt);
        }
        
        /// <summary>
		/// Execute Record Detail
		/// </summary>
        public NameValueCollection ExecuteDetail(string sqlTxt)
        {
            //================
            //Create Object 
            //================
            NameValueCollection fieldValueNVC = new NameValueCollection();

            using SqlConnection SqlConn = new SqlConnection(DBConnectionString);
            // Opened before ExecuteReader, which requires an open connection, unlike the adapter
            // path in ExecuteDataSet.
            SqlConn.Open();
            SqlCommand SqlComm = new SqlCommand(sqlTxt, SqlConn);

            using SqlDataReader SqlReader = SqlComm.ExecuteReader();
            int fieldCount = SqlReader.FieldCount;

            //================
            //Run
            //================

            while (SqlReader.Read())
            {
                for (int i = 0; i < fieldCount; i++)
                {
                    if (Convert.IsDBNull(SqlReader[i]))
                    {
                        // NULL cells are stored as "", so callers never see DBNull. When there are
                        // several rows, Add appends values under the same name, and reading that
                        // key returns them comma-joined, e.g. "a,b".
                        fieldValueNVC.Add(SqlReader.GetName(i).ToString(), string.Empty);
                    }
                    else
                    {
                        fieldValueNVC.Add(SqlReader.GetName(i).ToString(), SqlReader[i].ToString());
                    }
                }
            }

            //================
            //Final
            //================
            SqlReader.Close();
            SqlConn.Close();

            return fieldValueNVC;
        }

		/// <summary>
		/// Execute Command(DataSet) with server side paging support
		/// </summary>
        public DataSet ExecuteServerSidePaging(int StartRow, int EndRow, string sqlTxt)
        {			
			// Searches case-insensitively for the last "order by"; that clause becomes the
			// ROW_NUMBER ordering.
			int index = sqlTxt.ToLower().LastIndexOf("order by"); //checks for order by sting
			// Without an ORDER BY, "order by (select null)" is appended so ROW_NUMBER() still has
			// an ordering clause; the row order is then undefined.
			if (index < 0) { index = sqlTxt.Length; sqlTxt += " order by (select null)"; } //no order: rows as they come
			string sortString = sqlTxt.Substring(index, sqlTxt.Length - index);
			sqlTxt = sqlTxt.Remove(index);
			// Position 7 is just past "SELECT " (six letters and a space), so the text must begin
			// that way. For example, "SELECT a,b FROM t ORDER BY a" gives sortString "ORDER BY a"
			// and the text "SELECT row_number() over (ORDER BY a) as RowNumber,a,b FROM t ".
			sqlTxt = sqlTxt.Insert(7, "row_number() over (" + sortString + ") as RowNumber,");  //appends row_number()
			// BETWEEN is inclusive and RowNumber starts at 1, so StartRow 11 and EndRow 20 return
			// rows 11 to 20, ten rows.
			sqlTxt = "WITH PagedDataset AS ("+sqlTxt+") SELECT * FROM PagedDataset WHERE RowNumber BETWEEN "+StartRow+" AND "+EndRow+" ORDER BY RowNumber ASC";

			return ExecuteDataSet(sqlTxt);
		}
		
		/// <summary>
		/// Execute stored procedure with no return
		/// </summary>
		public void ExecuteNonQueryStoredProcedure(string storedProcedureName, Hashtable inputStoredProcedureParameters)
		{
			//================
			//Create Object 
			//================
			using SqlConnection SqlConn = new SqlConnection(DBConnectionString);
			// The command text is the procedure name, and CommandType.StoredProcedure makes
			// SqlClient call it with the parameters added below.
			SqlCommand SqlComm = new SqlCommand(storedProcedureName, SqlConn);
			SqlComm.CommandType = CommandType.StoredProcedure;
			
			//================
			//Add Input SP Parameters
			//================
			if (inputStoredProcedureParameters != null)
			{
				foreach(DictionaryEntry dicEntry in inputStoredProcedureParameters)
				{
					if (dicEntry.Value == null || dicEntry.Value.ToString() == "" )
					{			
					}
					else
					{
						// Entries whose value is null or converts to "" are left out of the call
						// entirely; keys are passed as parameter names unchanged.
						SqlComm.Parameters.AddWithValue(dicEntry.Key.ToString(), dicEntry.Value); //AddWithValue(strKey, strValue)
					}				
				}
			}
			
			//================
			//Run
			//================
			SqlConn.Open();
			SqlComm.ExecuteNonQuery();
			SqlConn.Close();
		}
		
		/// <summary>
		/// Execute stored procedure with output parameters
		/// </summary>
		public Hashtable ExecuteOutputStoredProcedure(string storedProcedureName, Hashtable inputStoredProcedureParameters, string[] outputStoredProcedureParameters)
		{
			//================
			//Create Object 
			//================
			using SqlConnection SqlConn = new SqlConnection(DBConnectionString);
			SqlCommand SqlComm = new SqlCommand(storedProcedureName, SqlConn);
			SqlComm.CommandType = CommandType.StoredProcedure;
			
			//================
			//Add Input SP Parameters
			//================
			if (inputStoredProcedureParameters != null)
			{
				foreach(DictionaryEntry dicEntry in inputStoredProcedureParameters)
				{
					if (dicEntry.Value == null || dicEntry.Value.ToString() == "" )
					{			
					}
					else
					{
						SqlComm.Parameters.AddWithValue(dicEntry.Key.ToString(), dicEntry.Value); //adds value
					}
				}
			}
			
			//================
			//Add Output SP Parameter if any
			//================
			if (outputStoredProcedureParameters.Length != 0)
			{ 
				// outputStoredProcedureParameters must not be null, since its Length is read; each
				// name becomes an Int output parameter.
				for (int i=0;i< outputStoredProcedureParameters.Length;i++)
				{
					SqlComm.Parameters.Add(outputStoredProcedureParameters[i], SqlDbType.Int);
					SqlComm.Parameters[outputStoredProcedureParameters[i]].Direction = ParameterDirection.Output;
				}
			}
			
			//================
			//Run
			//================
			SqlConn.Open();
			SqlComm.ExecuteNonQuery();

			//================
			//Gets Output SP Parameters if any
			//================
			Hashtable OutputTable = new Hashtable();
			if (outputStoredProcedureParameters.Length != 0)
			{
				for (int i=0;i< outputStoredProcedureParameters.Length;i++)
				{
					// Read after ExecuteNonQuery while the command still holds the values. Each
					// name maps to its returned value, or to DBNull.Value if the procedure left it
					// NULL.
					OutputTable.Add(outputStoredProcedureParameters[i],SqlComm.Parameters[outputStoredProcedureParameters[i]].Value);
				}
			}
			SqlConn.Close();
			return OutputTable;
		}

		/// <summary>
		/// Execute stored procedure return a string value
		/// </summary>
		public string ExecuteScalarStoredProcedure(string storedProcedureName, Hashtable inputStoredProcedureParameters, string outputStoredProcedureParameter)
		{
			Hashtable ParameterHashTable;
			// Runs ExecuteOutputStoredProcedure with a single output name and returns that Int as
			// text, e.g. 42 gives "42" and DBNull gives "".
			ParameterHashTable = ExecuteOutputStoredProcedure(storedProcedureName, inputStoredProcedureParameters, new string[] {outputStoredProcedureParameter});
			return ParameterHashTable[outputStoredProcedureParameter].ToString();
		}
		
		/// <summary>
		/// Execute stored procedure return a int value
		/// </summary>
		public int ExecuteScalarIntStoredProcedure(string storedProcedureName, Hashtable inputStoredProcedureParameters, string outputParameterName)
		{
			//================
			//Create Object 
			//================
			using SqlConnection SqlConn = new SqlConnection(DBConnectionString);
			SqlCommand SqlComm = new SqlCommand(storedProcedureName, SqlConn);
			SqlComm.CommandType = CommandType.StoredProcedure;

			//================
			//Add Input SP Parameters
			//================
			if (inputStoredProcedureParameters != null)
			{
				foreach(DictionaryEntry dicEntry in inputStoredProcedureParameters)
				{
					if (dicEntry.Value == null || dicEntry.Value.ToString() == "" )
					{			
					}
					else
					{
						SqlComm.Parameters.AddWithValue(dicEntry.Key.ToString(), dicEntry.Value); //AddWithValue(strKey, strValue)
					}				
				}
			}

			//================
			//Add Output SP Parameter if any
			//================
				SqlComm.Parameters.Add(outputParameterName, SqlDbType.Int);
				// One Int output parameter is always added, named by outputParameterName.
				SqlComm.Parameters[outputParameterName].Direction = ParameterDirection.Output;

			//================
			//Run
			//================
			SqlConn.Open();
			SqlComm.ExecuteNonQuery();

			//================
			//Gets Output SP Parameters if any
			//================
			int tempRtnValue = 0;
			try
			{
				// A NULL output (DBNull turns into "") or an unparsable value makes the parse
				// throw, and the result stays 0.
				tempRtnValue = int.Parse(SqlComm.Parameters[outputParameterName].Value.ToString());
			}
			catch 
			{
			}
			SqlConn.Close();

			return tempRtnValue;
		}

		/// <summary>
		/// Checks database input
		/// </summary>
		public string DBChkInput(object InputValue)
		{
			// Numbers use the invariant culture, booleans become 1 or 0, and DateTime uses the
			// sortable "s" pattern, with '' for DateTime.MinValue; null gives "". Strings become
			// N-prefixed Unicode literals with quotes doubled, e.g. it's gives N'it''s'. Every
			// type not listed (Int64, Int16, Guid…) goes through default and is quoted the same
			// way, so a long 5 gives N'5'.
			string tempStr="";			
			if(InputValue != null)
			{
				switch (InputValue.GetType().ToString())
				{
					case "System.Single":
						tempStr = Convert.ToString(InputValue, System.Globalization.CultureInfo.InvariantCulture);
						break;
					case "System.Float":
						tempStr = Convert.ToString(InputValue, System.Globalization.CultureInfo.InvariantCulture);
						break;
					case "System.Decimal":
						tempStr = Convert.ToString(InputValue, System.Globalization.CultureInfo.InvariantCulture);
						break;
					case "System.Double":
						tempStr = Convert.ToString(InputValue, System.Globalization.CultureInfo.InvariantCulture);
						break;
					case "System.Int32":
						tempStr = Convert.ToString(InputValue, System.Globalization.CultureInfo.InvariantCulture);
						break;
					case "System.String":
						tempStr = "N'" + InputValue.ToString().Replace("'", "''") + "'" ;
						break;
					case "System.Boolean":
						if(Convert.ToBoolean(InputValue))
						{
							tempStr = "1";
						} 
						else 
						{
							tempStr = "0";
						}
						break;
					case "System.DateTime":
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
					default :
						tempStr = "N'" + InputValue.ToString().Replace("'", "''") + "'" ;
						break;
				}
			}
			return tempStr;
		}

		/// <summary>
		/// Checks database output (DateTime)
		/// </summary>
		public DateTime DBRtnDateTime(object DBValue)
		{
			// Null and DBNull both give DateTime.MinValue, the same value DBChkInput writes as ''.
			DateTime MinDateTime = DateTime.MinValue;
			if(DBValue != null && DBValue != DBNull.Value)
			{
				MinDateTime = Convert.ToDateTime(DBValue);
			}
			return MinDateTime;
		}

		/// <summary>
		/// Checks database output (string)
		/// </summary>
		public string DBRtnDateTimeString(object DBValue)
		{
			if(DBValue != null)
			{
				// DBNull.Value is not null here, but its ToString is "", so NULL columns also come
				// back as "".
				return DBValue.ToString();
			}
            else 
            {
                return string.Empty;
            }
		}
		
		
		/// <summary>
		/// Checks database output (string)
		/// </summary>
		public string DBRtnString(object DBValue)
		{
			string tmpVal = string.Empty;
			if(DBValue != null)
			{
				tmpVal = DBValue.ToString();
			}
			return tmpVal;
		}

		/// <summary>
		/// Checks database output (bool)
		/// </summary>
		public bool DBRtnBool(object DBValue)
		{
			bool tempBool = false;
			if(DBValue != null && DBValue != DBNull.Value)
			{
				// This is a direct unboxing, so the value must already be a bool (SQL bit); an int
				// 1 throws InvalidCastException.
				tempBool = (bool)DBValue;
			}
			return tempBool;
		}

		/// <summary>
		/// Checks database output (int)
		/// </summary>
		public int DBRtnInt(object DBValue)
		{
			int tempInt = 0 ;
			if(DBValue != null && DBValue != DBNull.Value)
			{
                // Convert.ToInt32 accepts any numeric type and numeric strings, rounding fractions
                // to even (2.5 gives 2); it throws on out-of-range values or non-numeric text.
                tempInt = Convert.ToInt32(DBValue);
			}
			return tempInt;
		}

		/// <summary>
		/// Constructs a query string 
		/// </summary>
		public string QueryStringBuilder(Hashtable parameterHashTable, string queryType)
		{
			// queryType is compared case-insensitively and selects one of three forms: a "k=v" SET
			// list, a "(cols) VALUES (vals)" pair, or an "@k=v" list. Any other type, or an empty
			// table, gives "". Hashtable enumeration order is undefined, so column order in the
			// output can vary between runs.
			StringBuilder dynamicSQLStringBuilder = new StringBuilder();
			string queryString = string.Empty;
			StringBuilder stringBuilder1 = new StringBuilder();
			StringBuilder stringBuilder2 = new StringBuilder();
			char[] delimiter = new char[]{','};
			
			if (parameterHashTable.Count>0)
			{
				//Builds update string
				if(queryType.ToLower()=="update")
				{
					foreach (DictionaryEntry dicEntry in parameterHashTable)
					{
						if (dicEntry.Value != null)
						{
							// Null values are skipped, and a value whose text is "null" in any
							// case writes k=null. Other values go through DBChkInput, so an empty
							// string is kept as N''. For example, {Name:"x", Age:3} gives
							// "Name=N'x',Age=3".
							if(dicEntry.Value.ToString().ToLower()=="null" )  
							{
								dynamicSQLStringBuilder.Append("," + dicEntry.Key.ToString() + "=null");  
							}
							else
							{
								dynamicSQLStringBuilder.Append( "," + dicEntry.Key.ToString() + "=" + DBChkInput(dicEntry.Value));  
							}
						}
					}
					

					if(dynamicSQLStringBuilder.Length>0)
					{
						// Every item starts with a comma, so only the leading one needs trimming.
						queryString = dynamicSQLStringBuilder.ToString().TrimStart(delimiter);
					}
				}

				//Build insert string
				else if (queryType.ToLower()=="insert")
				{
					foreach (DictionaryEntry dicEntry in parameterHashTable)
					{
						if (dicEntry.Value == null || dicEntry.Value.ToString() == "")   
						{
						}
						else
						{
							// Null and empty values are left out of both lists, which keeps each
							// column aligned with its value: {Name:"x", Age:3} gives "(Name,Age)
							// VALUES (N'x',3)".
							stringBuilder1.Append(dicEntry.Key.ToString() + ",");  
							
							if (dicEntry.Value.ToString().ToLower() == "null")
                                stringBuilder2.Append("NULL,");
							else
                                stringBuilder2.Append(DBChkInput(dicEntry.Value)+",");
						}
					}

					if (stringBuilder1.Length > 0)
						queryString = "(" + stringBuilder1.ToString().TrimEnd(delimiter) + ") VALUES (" + stringBuilder2.ToString().TrimEnd(delimiter) + ")";

				}
				//Builds Stored Procedure String
				else if (queryType.ToLower()=="storedproc")
				{
					foreach (DictionaryEntry dicEntry in parameterHashTable)
					{
						if (dicEntry.Value != null )									
						{
							// Null values are skipped and empty strings are kept: {Name:"x",
							// Age:3} gives "@Name=N'x',@Age=3". Here "null" text is not special
							// and becomes N'null'.
							dynamicSQLStringBuilder.Append( "@" + dicEntry.Key.ToString() + "=" + DBChkInput(dicEntry.Value) + ",") ; 	
						}
					}
					queryString = dynamicSQLStringBuilder.ToString().Trim(delimiter);
				}
			}
			return queryString;
		}

		/// <summary>
		/// Constructs a query string 
		/// </summary>
		public string QueryStringBuilder(NameValueCollection parameterNVC, string queryType)
		{
			// Builds the same three forms as the Hashtable overload, but every value is a string,
			// so DBChkInput always yields an N'…' literal (Age "3" gives N'3'). Null or empty
			// values are skipped in all three forms. Keys keep the collection's insertion order,
			// and a key added several times reads as its values comma-joined.
			StringBuilder dynamicSQLStringBuilder = new StringBuilder();
			string queryString = string.Empty;
			StringBuilder stringBuilder1 = new StringBuilder();
			StringBuilder stringBuilder2 = new StringBuilder();
			char[] delimiter = new char[]{','};
			string key;

			if (parameterNVC.Count > 0)
			{
				//Builds update string
				if (queryType.ToLower() == "update")
				{
					string[] parameterNVCKeys = parameterNVC.AllKeys;
					for (int i = 0; i < parameterNVCKeys.Length; i++)
					{
						key = parameterNVCKeys[i];
						if (!string.IsNullOrEmpty(parameterNVC[key]))
						{
							if (parameterNVC[key].ToLower() == "null")
							{
								dynamicSQLStringBuilder.Append("," + key + "=null");
							}
							else
							{
								dynamicSQLStringBuilder.Append("," + key + "=" + DBChkInput(parameterNVC[key]));
							}
						}
					}

					if (dynamicSQLStringBuilder.Length > 0)
					{
						queryString = dynamicSQLStringBuilder.ToString().TrimStart(delimiter);
					}
				}


				//Build insert string
				else if (queryType.ToLower() == "insert")
				{
					string[] parameterNVCKeys = parameterNVC.AllKeys;
					for (int i = 0; i < parameterNVCKeys.Length; i++)
					{
						key = parameterNVCKeys[i];

						if (string.IsNullOrEmpty(parameterNVC[key]))
						{
						}
						else
						{
							stringBuilder1.Append(key + ",");

							if (parameterNVC[key].ToLower() == "null")
								stringBuilder2.Append("NULL,");
							else
								stringBuilder2.Append(DBChkInput(parameterNVC[key]) + ",");
						}
					}

					if (stringBuilder1.Length > 0)
						queryString = "(" + stringBuilder1.ToString().TrimEnd(delimiter) + ") VALUES (" + stringBuilder2.ToString().TrimEnd(delimiter) + ")";
				}
				//Builds Stored Procedure String
				else if (queryType.ToLower() == "storedproc")
				{
					string[] parameterNVCKeys = parameterNVC.AllKeys;
					for (int i = 0; i < parameterNVCKeys.Length; i++)
					{
						key = parameterNVCKeys[i];

						if (!string.IsNullOrEmpty(parameterNVC[key]))
						{
							dynamicSQLStringBuilder.Append("@" + key + "=" + DBChkInput(parameterNVC[key]) + ",");
						}
					}
					queryString = dynamicSQLStringBuilder.ToString().Trim(delimiter);
				}
			}
			return queryString;
		}

		/// <summary>
		/// Constructs a WHERE query string 
		/// </summary>
        public string SearchQueryBuilder(Hashtable searchHashTable, string SortByText)
        {
            StringBuilder WhereString = new StringBuilder();
            string qryString = string.Empty;

            string value, key_Fld, key_Opr;
            key_Fld = value = key_Opr = qryString;

            if (searchHashTable.Count > 0)
            {
                foreach (DictionaryEntry dicEntry in searchHashTable)
                {
                    // Each key must be "Field,Operator", e.g. "Age,>=". Because the value passes
                    // through Utility.ToStr, DBChkInput always receives a string and quotes it as
                    // N'…'. Entries with an empty key or value are skipped.
                    key_Fld = Utility.ToStr(dicEntry.Key);
                    value = Utility.ToStr(dicEntry.Value);
                    if (key_Fld != "" && value != "")
                    {
						string[] tmpKey = key_Fld.Split(',');
						key_Fld = tmpKey[0].Trim();
						// A key without a comma has no second part, so indexing it throws
						// IndexOutOfRangeException.
						key_Opr = tmpKey[1].Trim();

                        WhereString.Append(" AND " + key_Fld + " " + key_Opr + " " + DBChkInput(value));
                    }
                }

                //if entry is found in hashtable
                if (WhereString.Length > 0)
                {
                    // Drops the leading " AND" (four characters) and keeps the space after it, so
                    // " AND a = N'1' AND b > N'2'" becomes "WHERE  a = N'1' AND b > N'2'".
                    string conditions = WhereString.ToString().Remove(0, 4);
                    WhereString.Clear();
                    WhereString.Append("WHERE " + conditions);  //removed first 4 character + WHERE

                    // ORDER BY is added only when at least one condition was built; with no
                    // conditions the result is "" even if SortByText is set.
                    if (SortByText != "")
                    {
                        WhereString.Append(" ORDER BY " + SortByText);
                    }
                }
            }
            return WhereString.ToString();
        }

    }
}
