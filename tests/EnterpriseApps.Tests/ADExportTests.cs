using System.IO;
using System.Linq;
using Xunit;

namespace EnterpriseApps.Tests
{
    /// <summary>ADExportForPeopleFinder against the Active Directory stand-in (stubs/samba-ad: Samba AD DC on 127.0.0.1:389).</summary>
    public class ADExportTests
    {
        [Fact]
        public void ExportsUsersWithManagersAndMappedColumnsFromEverySearchPath()
        {
            string dir = ProgramRunner.NewFolder();
            // Two search paths separated by ';'. getPhoto is false, so no photo archive is
            // expected.
            File.WriteAllText(Path.Combine(dir, "ADPeopleExportSettings.xml"),
                "<ADPeopleExportSettings><DomainController>127.0.0.1</DomainController><Port>389</Port>" +
                "<SearchPath>OU=Sales,DC=example,DC=test;OU=Support,DC=example,DC=test</SearchPath>" +
                "<LDAPFilter>(&(objectClass=user)(mail=*))</LDAPFilter>" +
                "<uid>Administrator@example.test</uid><pwd>Stand-in-Pass1</pwd>" +
                "<getPhoto>false</getPhoto><PhotoSize>0</PhotoSize><getManager>true</getManager></ADPeopleExportSettings>");
            // the manager's employeeID is read without the mapping naming it
            File.WriteAllText(Path.Combine(dir, "ldap-mapping.txt"), "Dept,department\nTitle,title\nignored line\n");

            string output = ProgramRunner.Run("ADExportForPeopleFinder.exe", dir, false);

            Assert.Contains("Done", output);
            string[] lines = File.ReadAllLines(Path.Combine(dir, "PeopleExport.csv"));
            // The fixed columns come first, then the mapped ones in mapping order. "ignored line"
            // has no comma and adds no column.
            Assert.Equal("Email,LastName,FirstName,DisplayName,MgrName,MgrEmpID,MgrEmail,Dept,Title", lines[0]);
            // The header plus one line for each of the three users.
            Assert.Equal(4, lines.Length);
            // Ann and her manager Mary are both under the Sales path, so the manager columns are
            // filled.
            Assert.Contains("ann@example.test,Lee,Ann,Ann Lee,Mary Major,E100,mary@example.test,Sales,Account Executive", lines);
            // Mary has no manager, so the three manager columns stay empty.
            Assert.Contains("mary@example.test,Major,Mary,Mary Major,,,,Sales,Sales Manager", lines);
            // the second search path; the manager is looked up under that path only, where Mary is not
            Assert.Contains("bob@example.test,Ray,Bob,Bob Ray,,,,Support,Support Engineer", lines);
            Assert.False(File.Exists(Path.Combine(dir, "Photo.zip")));
        }
    }
}
