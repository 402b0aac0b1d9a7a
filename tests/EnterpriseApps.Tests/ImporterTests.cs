/*
 * Checks that CSV data makes a round trip through the DataImporter and Utility classes of the
 * three namespaces. The three ExportToCSV methods must write identical lines for one table.
 * ParseCSV must honour the header, quotes, comment lines and a chosen delimiter. FileToDataTable
 * must split only on delimiters outside quotes, with or without a header row. Each test writes its
 * files in a fresh folder from ProgramRunner.NewFolder, so runs do not share files.
 */
using System.Data;
using System.IO;
using Xunit;

namespace EnterpriseApps.Tests
{
    /// <summary>DataImporter.ExportToCSV of the three parts, ParseCSV of 003 and 004, and 004's Utility.FileToDataTable.</summary>
    public class ImporterTests
    {
        [Fact]
        public void ExportToCSVQuotesCellsHoldingCommasQuotesAndLineBreaks()
        {
            var dt = new DataTable();
            dt.Columns.Add("Id");
            dt.Columns.Add("Last, First");
            // The padded " 1 " is expected back as a bare 1, so export trims cells. The header
            // "Last, First" must be quoted because of its comma.
            dt.Rows.Add(" 1 ", "Lee, Ann");
            // A null cell is written as nothing after the comma, which gives "2,".
            dt.Rows.Add(2, null);
            dt.Rows.Add(3, "say \"hi\"\nbye");
            string dir = ProgramRunner.NewFolder();
            // Four records give five lines, because the line break in row 3 stays inside its
            // quoted cell and ReadAllLines splits there. Its inner quotes are doubled, so say "hi"
            // becomes "say ""hi"".
            string[] expected = { "Id,\"Last, First\"", "1,\"Lee, Ann\"", "2,", "3,\"say \"\"hi\"\"", "bye\"" };

            CaltaFen.Database.DataImporter.ExportToCSV(dt, Path.Combine(dir, "a.csv"));
            Assert.Equal(expected, File.ReadAllLines(Path.Combine(dir, "a.csv")));
            Database.DataImporter.ExportToCSV(dt, Path.Combine(dir, "b.csv"));
            Assert.Equal(expected, File.ReadAllLines(Path.Combine(dir, "b.csv")));
            WELTADOR.AppFramework.Sys.Database.DataImporter.ExportToCSV(dt, Path.Combine(dir, "c.csv"));
            Assert.Equal(expected, File.ReadAllLines(Path.Combine(dir, "c.csv")));
        }

        [Fact]
        public void ParseCSVReadsHeaderQuotesAndComments()
        {
            string file = Path.Combine(ProgramRunner.NewFolder(), "in.csv");
            // The "# skipped" line and the blank line must both be dropped, which leaves 2 rows. "
            // Bob " must come back trimmed.
            File.WriteAllText(file, "Id,Name\n# skipped\n1,\"Lee, Ann\"\n\n2, Bob \n");

            DataTable t3 = new Database.DataImporter().ParseCSV(file);
            Assert.Equal(new[] { "Id", "Name" }, new[] { t3.Columns[0].ColumnName, t3.Columns[1].ColumnName });
            Assert.Equal(2, t3.Rows.Count);
            Assert.Equal("Lee, Ann", t3.Rows[0]["Name"]);
            Assert.Equal("Bob", t3.Rows[1]["Name"]);

            File.WriteAllText(file, "Id,Name\n1,Ann,extra\n");   // more fields than columns: the file is released all the same
            // Any ArgumentException subtype is accepted.
            Assert.ThrowsAny<System.ArgumentException>(() => new Database.DataImporter().ParseCSV(file));
            Assert.True(ProgramRunner.IsReleased(file));

            File.WriteAllText(file, "Id;Name\n1;\"Lee; Ann\"\n2;Bob\n");
            // The second argument replaces the comma. The quoted "Lee; Ann" stays one field, and
            // values come back as strings, so Id is "2" and not 2.
            DataTable t4 = new WELTADOR.AppFramework.Sys.Database.DataImporter().ParseCSV(file, ';');
            Assert.Equal(2, t4.Rows.Count);
            Assert.Equal("Lee; Ann", t4.Rows[0]["Name"]);
            Assert.Equal("2", t4.Rows[1]["Id"]);
        }

        [Fact]
        public void FileToDataTableSplitsOnDelimiterOutsideQuotes()
        {
            string file = Path.Combine(ProgramRunner.NewFolder(), "in.txt");
            // Row 1 quotes a pipe and doubled quotes, which unquote to a|b "c". Row 2 carries an
            // extra field, and FileToDataTable must give it a third column instead of failing as
            // ParseCSV does.
            File.WriteAllText(file, "Id|Name\n1|\"a|b \"\"c\"\"\"\n2|x|extra\n");

            DataTable header = global::Utility.FileToDataTable(file, true, '|');
            Assert.Equal("Name", header.Columns[1].ColumnName);
            Assert.Equal("a|b \"c\"", header.Rows[0]["Name"]);
            Assert.Equal("extra", header.Rows[1][2]);

            // Without a header the columns get default names from Column1. The header line then
            // counts as data, which makes 3 rows.
            DataTable plain = global::Utility.FileToDataTable(file, false, '|');
            Assert.Equal("Column1", plain.Columns[0].ColumnName);
            Assert.Equal(3, plain.Rows.Count);
        }
    }
}
