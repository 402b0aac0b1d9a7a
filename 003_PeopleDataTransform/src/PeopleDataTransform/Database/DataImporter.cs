/*
 * Reads tabular files into DataTables and writes a DataTable back out as CSV. ParseCSV uses the
 * VisualBasic TextFieldParser and takes the first record as column names. ParseExcel opens a
 * workbook through OLE DB and reads the first table its schema lists. ExportToCSV writes a header
 * line and then one line per row, quoting any field that holds a comma, quote or line break. The
 * methods keep no state between calls, so each call stands on its own.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace Database
{
    public class DataImporter
    {
        /// <summary>
        /// Parsing CSV and return datatable
        /// </summary>
        /// <param name="strFileName">filename with path</param>
        /// <returns>first row is column name</returns>
        public DataTable ParseCSV(string strFileName)
        {
            DataTable dt = new DataTable();
            using TextFieldParser parser = new TextFieldParser(strFileName);
            // Lines starting with "#" are skipped by the parser as comments, so a data line whose
            // first field begins with "#" never reaches the table.
            parser.CommentTokens = new string[] { "#" };
            parser.SetDelimiters(new string[] { "," });
            // Quoted fields may contain the delimiter, so "Smith, Ann" in quotes stays one field
            // instead of splitting into two.
            parser.HasFieldsEnclosedInQuotes = true;
            bool firstRow = true;

            while (!parser.EndOfData)
            {
                string[] fields = parser.ReadFields();

                // make columns
                if (firstRow)
                {
                    // Every header value becomes a string column; DataColumnCollection.Add throws
                    // DuplicateNameException when two headers share a name.
                    foreach (string colname in fields)
                    {
                        dt.Columns.Add(colname);
                    }
                    firstRow = false; // will not create columns anymore
                }
                else
                {
                    // Rows.Add(object[]) fills the columns by position; a line with more fields
                    // than there are header columns throws, and one with fewer leaves the
                    // remaining columns null.
                    if (fields != null)
                        dt.Rows.Add(fields);
                }
            }

            parser.Close();

            return dt;
        }

        /// <summary>
        /// parsing excel and read to datatable
        /// </summary>
        /// <param name="strFileName">filename with path</param>
        /// <param name="FirstRowColumnName">first row is column name or not, default is true</param>
        /// <returns>datatable</returns>
        public DataTable ParseExcel(string strFileName, bool FirstRowColumnName = true)
        {
            // HDR tells the provider whether the sheet's first row supplies the column names;
            // IMEX=1 reads columns of mixed type as text.
            string hdr = "HDR=Yes";
            if (!FirstRowColumnName) hdr = "HDR=No";

            // The path is lowered so that the extension tests below also match upper-case
            // extensions such as ".XLSX".
            strFileName = strFileName.ToLower();
            OleDbConnectionStringBuilder cn = new OleDbConnectionStringBuilder();
            string ExtProp = string.Empty;
            cn.DataSource = strFileName;
            // Only ".xls" and ".xlsx" set a provider; for any other extension the provider and
            // extended properties stay empty.
            if (Path.GetExtension(strFileName).Equals(".xls")) //for 97-03 Excel file
            {
                cn.Provider = "Microsoft.Jet.OLEDB.4.0";
                ExtProp = "Excel 8.0;" + hdr + ";IMEX=1";
            }
            else if (Path.GetExtension(strFileName).Equals(".xlsx")) //for 2007 Excel file
            {
                cn.Provider = "Microsoft.ACE.OLEDB.12.0";
                ExtProp = "Excel 12.0;" + hdr + ";IMEX=1"; //for above excel 2007
            }
            cn.Add("Extended Properties", ExtProp);
            using OleDbConnection con = new OleDbConnection(cn.ToString());
            con.Open();
            // The restriction array filters the schema rows on TABLE_TYPE = "TABLE"; Rows[0] then
            // takes the first entry, and a workbook with no such entry makes Rows[0] throw.
            DataTable dtSchema = con.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
            string tableName = dtSchema.Rows[0].Field<string>("TABLE_NAME"); //get first table name
            // The brackets let a sheet name with spaces or a trailing "$" be used as a table name
            // in the query.
            string query = "SELECT * FROM [" + tableName + "]";
            OleDbDataAdapter ada = new OleDbDataAdapter(query, con);
            DataTable dt = new DataTable("XLS");
            ada.Fill(dt);
            con.Close();

            return dt;
        }

        /// <summary>
        /// export to csv file
        /// </summary>
        /// <param name="dt">input datatable</param>
        /// <param name="strFilePath">output csv filename with path</param>
        public static void ExportToCSV(DataTable dt, string strFilePath)
        {
            using StreamWriter sw = new StreamWriter(strFilePath, false);
            //headers    
            int columncount = dt.Columns.Count;
            // Headers and values follow the same quoting rule: the field is wrapped in quotes and
            // inner quotes are doubled, so He said "hi" is written as "He said ""hi""".
            for (int i = 0; i < columncount; i++)
            {
                string val = dt.Columns[i].ToString();
                if (val.Contains(",") || val.Contains("\"") || val.Contains("\n") || val.Contains("\r")) val = "\"" + val.Replace("\"", "\"\"") + "\"";
                sw.Write(val);
                // A comma goes only between columns, so no line ends with a separator.
                if (i < columncount - 1)
                    sw.Write(",");
            }
            sw.Write(sw.NewLine);
            foreach (DataRow dr in dt.Rows)
            {
                for (int i = 0; i < columncount; i++)
                {
                    string val = Utility.ToStr(dr[i]);
                    if (val.Contains(",") || val.Contains("\"") || val.Contains("\n") || val.Contains("\r")) val = "\"" + val.Replace("\"", "\"\"") + "\"";
                    sw.Write(val);
                    if (i < columncount - 1)
                        sw.Write(",");
                }
                sw.Write(sw.NewLine);
            }
            sw.Close();
        }
    }
}
