/*
 * Runs PeopleDataTransform.exe and TransformColumn.exe with mono in fresh folders and checks the
 * CSV files they write and the messages they print. Both are run with unicode set to true, because
 * they switch the console to UTF-16.
 */
using System.IO;
using Xunit;

namespace EnterpriseApps.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void PeopleDataTransformRenamesColumnsAndEmptiesDashes()
        {
            string dir = ProgramRunner.NewFolder();
            // With no arguments the program reads "Enabled Users.csv". The comment line must be
            // skipped, and the quoted display name keeps its quotes on output.
            File.WriteAllText(Path.Combine(dir, "Enabled Users.csv"),
                "Employee ID,Email Address,First Name,Last Name,Display Name,Title,Telephone Number,Office,Mobile,IP Phone,Company\n" +
                "# comment\n" +
                "7,ann@example.test,Ann,Lee,\"Lee, Ann\",-,555,HQ,-,12,Acme\n");

            ProgramRunner.Run("PeopleDataTransform.exe", dir, true);

            string[] lines = File.ReadAllLines(Path.Combine(dir, "EmpData.csv"));
            Assert.Equal("EmpID,Email,FirstName,LastName,DisplayName,JobTitle,Phone,PrimaryOfficeLocation,MobilePhone,OtherPhone,Organization", lines[0]);
            // The "-" cells under Title and Mobile come back empty.
            Assert.Equal("7,ann@example.test,Ann,Lee,\"Lee, Ann\",,555,HQ,,12,Acme", lines[1]);
            Assert.Equal(2, lines.Length);

            Assert.Contains("Data import file not found", ProgramRunner.Run("PeopleDataTransform.exe", dir, true, "missing.csv"));
            File.WriteAllText(Path.Combine(dir, "people.txt"), "x");
            // Only the extension is checked here, since people.txt exists.
            Assert.Contains("Unsupported File Type", ProgramRunner.Run("PeopleDataTransform.exe", dir, true, "people.txt"));
        }

        [Fact]
        public void TransformColumnMapsCommaAndTabInput()
        {
            string dir = ProgramRunner.NewFolder();
            // The blank line and "not a mapping" must be ignored, and spaces around "=" trimmed.
            // The >>add>> line appends an empty Country column. Column3 has no mapping, so it
            // keeps its default name.
            File.WriteAllText(Path.Combine(dir, "mapping.txt"), "Column1=EmpID\n\nColumn2 = Name\nnot a mapping\n>>add>>Country=\n");
            File.WriteAllText(Path.Combine(dir, "people.csv"), "1,\"Lee, Ann\",Paris\n2,Bob,Rome\n");
            File.WriteAllText(Path.Combine(dir, "staff.txt"), "3\tCy Dee\tOslo\n");

            Assert.Contains("adding a new column", ProgramRunner.Run("TransformColumn.exe", dir, true, "people.csv"));
            Assert.Equal(new[] { "EmpID,Name,Column3,Country", "1,\"Lee, Ann\",Paris,", "2,Bob,Rome," },
                File.ReadAllLines(Path.Combine(dir, "people_mapped.csv")));

            // The second argument "t" selects a tab delimiter. Output is always written as <input
            // name>_mapped.csv.
            ProgramRunner.Run("TransformColumn.exe", dir, true, "staff.txt", "t");
            Assert.Equal(new[] { "EmpID,Name,Column3,Country", "3,Cy Dee,Oslo," },
                File.ReadAllLines(Path.Combine(dir, "staff_mapped.csv")));

            Assert.Contains("Error: input file expected", ProgramRunner.Run("TransformColumn.exe", dir, true));
        }
    }
}
