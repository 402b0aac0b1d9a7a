// Stand-in for LumenWorks.Framework.IO.Csv.CsvReader (LumenWorks CSV reader), which no registry here
// serves. Only what part 004's DataImporter.ParseCSV uses: the constructor, FieldCount, the IDataReader
// that DataTable.Load reads, and Dispose. The reading is handed on to the CsvHelper package.
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;

namespace LumenWorks.Framework.IO.Csv
{
    public class CsvReader : CsvDataReader
    {
        /// <summary>
        /// Unlike LumenWorks, which skips '#' lines as comments by default, this stub reads them as
        /// data.
        /// </summary>
        public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
            : base(new CsvHelper.CsvReader(reader, new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = hasHeaders,
                Delimiter = delimiter.ToString(),
            }))
        {
        }
    }
}
