// Stand-in for Microsoft.VisualBasic.FileIO.TextFieldParser (Microsoft.VisualBasic.dll), which Mono
// does not ship. Only the members that part 003's Database.DataImporter.ParseCSV calls; the parsing is
// handed on to the CsvHelper package.
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;

namespace Microsoft.VisualBasic.FileIO
{
    public class TextFieldParser : System.IDisposable
    {
        private readonly TextReader reader;
        private CsvParser parser;
        private bool hasRecord;

        public TextFieldParser(string path)
        {
            reader = new StreamReader(path);
            HasFieldsEnclosedInQuotes = true;
        }

        public string[] CommentTokens { get; set; }

        public bool HasFieldsEnclosedInQuotes { get; set; }

        private string[] delimiters = { "," };

        public void SetDelimiters(params string[] delimiters)
        {
            this.delimiters = delimiters;
        }

        private CsvParser Parser
        {
            get
            {
                if (parser == null)
                {
                    // Only delimiters[0] and the first character of CommentTokens[0] are used, and
                    // bad quoting is read on rather than raising MalformedLineException. The
                    // VisualBasic TextFieldParser honours every delimiter and whole comment
                    // tokens.
                    var config = new CsvConfiguration(CultureInfo.InvariantCulture)
                    {
                        Delimiter = delimiters[0],
                        TrimOptions = TrimOptions.Trim,
                        Mode = HasFieldsEnclosedInQuotes ? CsvMode.RFC4180 : CsvMode.NoEscape,
                        BadDataFound = null,
                    };
                    if (CommentTokens != null && CommentTokens.Length > 0 && CommentTokens[0].Length > 0)
                    {
                        config.AllowComments = true;
                        config.Comment = CommentTokens[0][0];
                    }
                    parser = new CsvParser(reader, config);
                }
                return parser;
            }
        }

        public bool EndOfData
        {
            get
            {
                if (!hasRecord)
                    hasRecord = Parser.Read();
                return !hasRecord;
            }
        }

        public string[] ReadFields()
        {
            if (EndOfData)
                return null;
            hasRecord = false;
            return Parser.Record;
        }

        public void Close()
        {
            reader.Dispose();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
