/*
 * Moves tabular data between files and DataTables. ParseCSV loads a delimited text file through
 * the LumenWorks CsvReader, and ParseExcel reads the first table of a workbook through the ACE OLE
 * DB provider. ExportToCSV writes a DataTable back out as comma-separated text, quoting fields
 * where needed. The three methods share no state; the two parsers are instance methods and the
 * export is static.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;
using System.Data.SqlClient;

using System.Web;
using System.Web.Configuration;
using System.Web.Security;

using System.Data.OleDb;

namespace WELTADOR.AppFramework.Sys.Database {
    public class DataImporter
    {
        /// <summary>
        /// To parse CSV file based on its file name
        /// Needs first line to be column names
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public DataTable ParseCSV(string strFileName, char delimiter = ',')
        {
            DataTable csvDataSet = new DataTable();
            // The true argument makes the first line the source of column names; the delimiter
            // splits the fields.
            using (var csv = new LumenWorks.Framework.IO.Csv.CsvReader(new StreamReader(strFileName), true, delimiter))
            {
                int fieldCount = csv.FieldCount;
                // DataTable.Load reads every remaining record from the reader into the table.
                csvDataSet.Load(csv);
            }
            return csvDataSet;
        }

        /// <summary>
        /// To parse Excel file (*.xls or *.xlsx) based on its file name
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public DataSet ParseExcel(string strFileName)
        {
            // Lowercasing the whole path makes the extension checks below case-insensitive.
            strFileName = strFileName.ToLower();
            OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();

            string extendedProperties = string.Empty;

            builder.DataSource = strFileName;
            // Only .xls and .xlsx set a provider; any other extension leaves Provider unset and
            // the extended properties empty.
            if (Path.GetExtension(strFileName).Equals(".xls"))//for 97-03 Excel file
            {
                builder.Provider = "Microsoft.ACE.OLEDB.12.0";
                // HDR=Yes takes column names from the first sheet row; IMEX=1 reads mixed-type
                // columns as text.
                extendedProperties = "Excel 8.0;HDR=Yes;IMEX=1";//HDR=ColumnHeader
            }
            else if (Path.GetExtension(strFileName).Equals(".xlsx")) //for 2007 Excel file
            {
                builder.Provider = "Microsoft.ACE.OLEDB.12.0";
                extendedProperties = "Excel 12.0;HDR=Yes;IMEX=1"; //HDR=ColumnHeader
            }

            builder.Add("Extended Properties", extendedProperties);

            using (OleDbConnection conn = new OleDbConnection(builder.ToString()))
            {
                conn.Open();

                // Lists only objects of type TABLE. Row 0 is the first listed, and indexing an
                // empty list throws.
                DataTable tables = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                string tableName = tables.Rows[0].Field<string>("TABLE_NAME");


                string sqlString = "SELECT * FROM [" + tableName + "]";
                OleDbDataAdapter dataAdapter = new OleDbDataAdapter(sqlString, conn);
                DataSet xlsDataSet = new DataSet("XLS");
                // Fill adds one table holding the sheet's rows to the DataSet named "XLS".
                dataAdapter.Fill(xlsDataSet);
                conn.Close();
                return xlsDataSet;
            }
           
        }

        /// <summary>
        /// Overwrites strFilePath and always separates with commas, whatever delimiter the data
        /// came from.
        /// </summary>
        public static void ExportToCSV(DataTable dt, string strFilePath)
        {
            using StreamWriter sw = new StreamWriter(strFilePath, false);
            //headers   
            int iColCount = dt.Columns.Count;
            for (int i = 0; i < iColCount; i++)
            {
                string header = dt.Columns[i].ToString();
                // A header containing a comma, quote, CR or LF is quoted with inner quotes
                // doubled, e.g. He said "hi" becomes "He said ""hi""".
                if (header.Contains(",") || header.Contains("\"") || header.Contains("\n") || header.Contains("\r")) header = "\"" + header.Replace("\"", "\"\"") + "\"";
                sw.Write(header);
                if (i < iColCount - 1)
                    sw.Write(",");
            }
            // Ends the header line with the writer's NewLine text.
            sw.Write(sw.NewLine);

            // rows   
            foreach (DataRow dr in dt.Rows)
            {
                for (int i = 0; i < iColCount; i++)
                {
                    string cell = Utility.ToStr(dr[i]);

                    // Cells follow the same quoting rule as headers, e.g. a,b becomes "a,b".
                    if (cell.Contains(",") || cell.Contains("\"") || cell.Contains("\n") || cell.Contains("\r")) cell = "\"" + cell.Replace("\"", "\"\"") + "\"";

                    sw.Write(cell);                   
                    if (i < iColCount - 1)
                        sw.Write(",");
                }
                sw.Write(sw.NewLine);
            }
            sw.Close();

        }
    }
}
