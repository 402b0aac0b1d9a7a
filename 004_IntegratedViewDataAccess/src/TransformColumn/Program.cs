using WELTADOR.AppFramework;
using WELTADOR.AppFramework.Sys.Database;
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Text;

namespace TransformColumn
{
    /// <summary>
    /// Convert the columns of a file, according to the mapping file (mapping.txt in the running directory).
    /// Input: first argument: inputFile
    /// Input: second argument (optional): t (if supplied, assume that the input is tab delimitted)
    /// Output: [inputFile name]_mapped.csv in the running directory
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.Unicode;
            string currDir = Directory.GetCurrentDirectory();
            if(args.Length == 0)
            {
                Console.WriteLine("Error: input file expected");
                return;
            }
            string inputFileName = args[0];
            char delimiter = ',';
            if (args.Length>1)
            {
                // Only the exact argument "t" switches to tabs; anything else keeps commas.
                if (args[1] == "t") delimiter = '\t';
            }

            string myLine = "";
            NameValueCollection mapping = new NameValueCollection();
            NameValueCollection columnsToAdd = new NameValueCollection();
            string fileName = Path.Combine(currDir, "mapping.txt");
            if (File.Exists(fileName))
            {
                //determine the mappings
                StreamReader sr = new StreamReader(fileName);
                while ((myLine = sr.ReadLine()) != null)
                {
                    // Each line is "old=new". Text after a second '=' is dropped. A repeated old
                    // name reads as its targets joined by commas: "a,b".
                    string[] pair = myLine.Split('=');
                    if (pair.Length < 2) continue; //a blank line or one without '=' maps nothing
                    mapping.Add(pair[0].Trim(), pair[1].Trim());
                    // ">>add>>Name=..." lines also go into the rename map under the key
                    // ">>add>>Name". Only the name before '=' is used for the new empty column.
                    if(myLine.StartsWith(">>add>>", StringComparison.OrdinalIgnoreCase))
                    {
                        //we need to add column, according to the rule supplied
                        string[] addPair = myLine.Substring(">>add>>".Length).Trim().Split('=');
                        columnsToAdd.Add(addPair[0].Trim(),"");
                        Console.WriteLine(">>> We are adding a new column");
                    }
                }
                sr.Close();
            }
            //parse the input file
            DataTable data = Utility.FileToDataTable(inputFileName,false,delimiter);//assume the first line is not header
            foreach(DataColumn col in data.Columns)
            {
                string targetColumn = mapping[col.ColumnName.Trim()];
                // Columns without a mapping keep their names.
                if(targetColumn !=null)
                    col.ColumnName = targetColumn.Trim();
            }

            //add new columns
            foreach(string col in columnsToAdd)
            {
                // Added columns are empty and come after all existing columns.
                data.Columns.Add(col);
            }

            //Export
            DataImporter.ExportToCSV(data,Path.GetFileNameWithoutExtension(inputFileName)+"_mapped.csv");
        }
    }
}
