/*
 * Reads tabular data from CSV or Excel files into a DataSet through OLE DB providers, and writes a
 * DataTable back out as CSV text. ParseCSV uses the Jet text driver: the file's folder becomes the
 * data source and the file name becomes the table. ParseExcel chooses the Jet or ACE provider by
 * file extension and selects every row from the first sheet the provider lists. ExportToCSV writes
 * a header line and then one line per row, quoting fields that need it.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Data.SqlClient;

namespace CaltaFen.Database
{
    public class DataImporter
    {
        public DataSet ParseCSV(string strFileName, bool FirstRowColumnName = true)
        {
            // HDR=Yes makes the provider take column names from the first line; HDR=No gives
            // generic names and keeps that line as data.
            string hdr = "HDR=Yes";
            if (!FirstRowColumnName)
                hdr = "HDR=No";
            // The text driver treats the directory as the database, so only the folder goes into
            // Data Source.
            OleDbConnection cnn = new OleDbConnection("Provider=Microsoft.Jet.OleDb.4.0;"
                + "Data Source=" + Path.GetDirectoryName(Path.GetFullPath(strFileName))
                + ";Extended Properties=\"Text;" + hdr + ";FMT=Delimited\"");
            cnn.Open();
            // The file name, extension included, becomes the table name; brackets allow spaces and
            // dots in it.
            string strSQL = "SELECT * FROM [" + Path.GetFileName(strFileName) + "]";
            OleDbDataAdapter da = new OleDbDataAdapter(strSQL, cnn);
            DataSet dsResult = new DataSet("CSV");
            da.Fill(dsResult);
            return dsResult;
        }

        public DataSet ParseExcel(string strFileName, bool FirstRowColumnName = true)
        {
            string hdr = "HDR=Yes";
            if (!FirstRowColumnName)
                hdr = "HDR=No";
            // The name is lowercased so the extension checks below match ".XLS" or ".Xlsx" as
            // well.
            strFileName = strFileName.ToLower();
            OleDbConnectionStringBuilder ocn = new OleDbConnectionStringBuilder();
            string extended_info = string.Empty;

            ocn.DataSource = strFileName;
            if (Path.GetExtension(strFileName).Equals(".xls"))
            {//for 97-03 Excel file
                ocn.Provider = "Microsoft.Jet.OLEDB.4.0";
                // IMEX=1 asks the driver to read columns that mix types as text.
                extended_info = "Excel 8.0;" + hdr + ";IMEX=1";//HDR: first row is column name
            }
            else if (Path.GetExtension(strFileName).Equals(".xlsx"))
            {//for 07 Excel file
                ocn.Provider = "Microsoft.ACE.OLEDB.12.0";
                extended_info = "Excel 12.0;" + hdr + ";IMEX=1";
            }
            ocn.Add("Extended Properties", extended_info);
            OleDbConnection cnn = new OleDbConnection(ocn.ToString());
            cnn.Open();
            DataTable sheets = cnn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
            // Takes the first table the schema query returns; an empty result makes Rows[0] throw.
            string firstSheetName = sheets.Rows[0].Field<string>("TABLE_NAME");
            string strSQL = "SELECT * FROM [" + firstSheetName + "]";
            OleDbDataAdapter da = new OleDbDataAdapter(strSQL, cnn);
            DataSet dsResult = new DataSet("XLS");
            da.Fill(dsResult);
            return dsResult;
        }

        public static void ExportToCSV(DataTable dt, string strFilePath)
        {
            StreamWriter sw = new StreamWriter(strFilePath, false);
            //headers
            int iColCount = dt.Columns.Count;
            for (int i = 0; i < iColCount; i++)
            {
                // A field containing a comma, quote, CR or LF is wrapped in quotes and its inner
                // quotes doubled, so a,"b" becomes "a,""b""".
                string txt = dt.Columns[i].ToString();
                if (txt.Contains(",") || txt.Contains("\"") || txt.Contains("\n") || txt.Contains("\r"))
                    txt = "\"" + txt.Replace("\"", "\"\"") + "\"";
                sw.Write(txt);
                if (i < iColCount - 1)
                {
                    sw.Write(",");
                }
            }
            // Ends the header with the writer's platform newline; rows end the same way.
            sw.Write(sw.NewLine);

            // Now write all the rows.
            foreach (DataRow dr in dt.Rows)
            {
                for (int i = 0; i < iColCount; i++)
                {
                    // Each cell goes through Utility.ToStr before the same quoting rule as the
                    // headers.
                    string txt = Utility.ToStr(dr[i]);
                    if (txt.Contains(",") || txt.Contains("\"") || txt.Contains("\n") || txt.Contains("\r"))
                        txt = "\"" + txt.Replace("\"", "\"\"") + "\"";
                    sw.Write(txt);
                    if (i < iColCount - 1)
                    {
                        sw.Write(",");
                    }
                }
                sw.Write(sw.NewLine);
            }
            // Closing flushes the buffered text to the file.
            sw.Close();
        }
    }
}
