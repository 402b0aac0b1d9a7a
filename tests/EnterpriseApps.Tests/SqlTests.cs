/*
 * Runs one shared scenario, CheckSql, against three separate SQL wrapper classes and their
 * ServerSidePaging types. The calls go through dynamic, so identical checks apply whatever the
 * class. Each test prepares the configuration its class reads and passes three things: an instance
 * built from the default provider, an instance built from a "CONSTR##" connection string, and a
 * factory for paging objects. CheckSql creates its own table, functions and trigger, so its steps
 * depend on one another: later counts, ids and pages assume every earlier insert has run.
 * BrokenConfigIsReleased checks that a malformed config file throws and is still left unlocked.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Xunit;

namespace EnterpriseApps.Tests
{
    /// <summary>
    /// The three SQL classes and ServerSidePaging against the SQL Server stand-in (stubs/tds-server on 127.0.0.1:14330,
    /// handing on to PostgreSQL). 001 and 003 read database.config from the working folder, 004 from AppSettings/.
    /// </summary>
    [Collection("WorkingFolder")]
    public class SqlTests
    {
        // a pool of one connection: a command that fails must still hand its connection back
        private const string ConStr = "Server=127.0.0.1,14330;Database=eaapps;User Id=sa;Password=stand-in;Max Pool Size=1;Connect Timeout=3;";

        /// <summary>
        /// Writes the config into a fresh folder and makes it the current directory. That directory
        /// is process-wide state, which is why the class sits in the WorkingFolder collection.
        /// </summary>
        private static void EnterFolder(string config)
        {
            string dir = ProgramRunner.NewFolder();
            File.WriteAllText(Path.Combine(dir, "database.config"), config);
            Directory.SetCurrentDirectory(dir);
        }

        /// <summary>
        /// Two SQL providers are written with defaultProvider set to "Main". A class that took the
        /// first Provider element instead of the default would connect to port 1 and fail.
        /// </summary>
        private static string Config(string attributes)
        {
            return "<?xml version=\"1.0\"?><DatabaseProvider defaultProvider=\"Main\"><Provider name=\"Other\" type=\"SQL\" connectionString=\"Server=127.0.0.1,1;\" />" +
                "<Provider name=\"Main\" type=\"SQL\" " + attributes + " /></DatabaseProvider>";
        }

        /// <summary>Every job of one SQL class, on its own table; sql comes from the default provider.</summary>
        private static void CheckSql(dynamic sql, dynamic constrSql, string t, Func<string, int, int, dynamic> paging)
        {
            // Dropping and recreating the table restarts the serial id at 1, so the ids asserted
            // later (1, 2, 3, 4) hold on every run.
            sql.ExecuteNonQuery("drop table if exists " + t);
            sql.ExecuteNonQuery("create table " + t + " (id serial primary key, name citext, val int)");
            // The _add function returns val + 1 and length(name) as out parameters. With the
            // inputs "Eve" and 50 it gives total 51 and namelen 3.
            sql.ExecuteNonQuery("create or replace function " + t + "_add(name text, val int, out total int, out namelen int) as $$ select val + 1, length(name) $$ language sql");
            sql.ExecuteNonQuery("create or replace function " + t + "_put(name text, val int) returns void as $$ insert into " + t + " (name, val) values (name, val) $$ language sql");

            // ExecuteInsert returns the new row's id. The second insert goes through the
            // connection-string instance and gets id 2, which shows both instances reach the same
            // table.
            Assert.Equal(1, (int)sql.ExecuteInsert("insert into " + t + " (name, val) values (N'Ann', 10)"));
            Assert.Equal(2, (int)constrSql.ExecuteInsert("insert into " + t + " (name, val) values ('Bob', 20)"));

            var bulk = new DataTable();
            bulk.Columns.Add("id", typeof(int));
            bulk.Columns.Add("name", typeof(string));
            bulk.Columns.Add("val", typeof(int));
            bulk.Rows.Add(100, "Cy", 30);
            bulk.Rows.Add(101, new string('d', 5000), 40);
            sql.ExecuteBulkCopy(bulk, t);

            // One Hashtable with "@"-prefixed keys feeds all four procedure calls below. The _put
            // call inserts a row that takes serial id 3.
            Hashtable input = new Hashtable { { "@name", "Eve" }, { "@val", 50 } };
            sql.ExecuteNonQueryStoredProcedure(t + "_put", input);
            Hashtable outputs = sql.ExecuteOutputStoredProcedure(t + "_add", input, new[] { "@total", "@namelen" });
            Assert.Equal(51, outputs["@total"]);
            Assert.Equal(3, outputs["@namelen"]);
            // The same output value comes back as the string "51" from
            // ExecuteScalarStoredProcedure, but as an int from the Int variant.
            Assert.Equal("51", sql.ExecuteScalarStoredProcedure(t + "_add", input, "@total"));
            Assert.Equal(3, (int)sql.ExecuteScalarIntStoredProcedure(t + "_add", input, "@namelen"));

            // There are five rows in all: two plain inserts, two bulk rows and the one from _put.
            Assert.Equal(5, (int)sql.ExecuteCount("select count(*) from " + t));
            Assert.Equal(5000, Convert.ToInt32(sql.ExecuteScalar("select length(name) from " + t + " where val = 40")));
            Assert.Equal("Bob", (string)sql.ExecuteScalarString("select name from " + t + " where val = 20"));
            // A query that matches no row yields an empty string, not null.
            Assert.Equal("", (string)sql.ExecuteScalarString("select name from " + t + " where val = -1"));
            // Because name is citext, the lower-case literal still matches the row stored with a
            // capital letter.
            Assert.Equal(30, (int)sql.ExecuteScalarInt("select val from " + t + " where name = N'cy'"));
            // The rows with val 10, 20 and 30 have ids 1, 2 and 100, joined with commas in query
            // order.
            Assert.Equal("1,2,100", (string)sql.ExecuteIDStringList("select id from " + t + " where val < 40 order by id"));

            // Two statements in one batch come back as two tables. Ordered by val, the first row
            // is the one with val 10.
            DataSet ds = sql.ExecuteDataSet("select id, name, val from " + t + " order by val; select 7 as seven");
            Assert.Equal(5, ds.Tables[0].Rows.Count);
            Assert.Equal("Ann", ds.Tables[0].Rows[0]["name"]);
            Assert.Equal(7, ds.Tables[1].Rows[0][0]);

            // ExecuteDetail maps the columns of the first row to strings: the int 20 becomes "20"
            // and a database null becomes "".
            NameValueCollection detail = sql.ExecuteDetail("select name, val, null as note from " + t + " where id = 2");
            Assert.Equal("Bob", detail["name"]);
            Assert.Equal("20", detail["val"]);
            Assert.Equal("", detail["note"]);

            // Arguments (2, 3) return the second and third rows by val (val 20 and 30), so they
            // act as a row range here.
            DataSet page = sql.ExecuteServerSidePaging(2, 3, "SELECT name, val FROM " + t + " ORDER BY val");
            Assert.Equal(new object[] { "Bob", "Cy" }, new[] { page.Tables[0].Rows[0]["name"], page.Tables[0].Rows[1]["name"] });
            // Even without ORDER BY, paging returns the three rows with val over 20, and the
            // literal column comes back unchanged.
            page = sql.ExecuteServerSidePaging(1, 10, "SELECT name, 'Mixed' AS tag FROM " + t + " WHERE val > 20");   // no ORDER BY
            Assert.Equal(3, page.Tables[0].Rows.Count);
            Assert.Equal("Mixed", page.Tables[0].Rows[0]["tag"]);

            // literals keep their case and their last letter: left() gives case-sensitive text
            string notBob = "select name, val, N'Bin Ann' as tag from " + t + " where left(name, 1) <> N'B' order by val desc";
            // The filter drops the single name that starts with B, leaving 4 rows. With val
            // descending and a page size of 3, page 1 starts at val 50.
            dynamic p = paging(notBob, 3, 1);
            Assert.Equal(4, (int)p.TotalRecordCount);
            Assert.Equal(3, ((DataSet)p.ResultDataset).Tables[0].Rows.Count);
            Assert.Equal(50, ((DataSet)p.ResultDataset).Tables[0].Rows[0]["val"]);
            Assert.Equal("Bin Ann", ((DataSet)p.ResultDataset).Tables[0].Rows[0]["tag"]);
            // Page 2 holds only the one remaining row, the one with val 10.
            p = paging(notBob, 3, 2);
            Assert.Equal(1, ((DataSet)p.ResultDataset).Tables[0].Rows.Count);
            Assert.Equal("Ann", ((DataSet)p.ResultDataset).Tables[0].Rows[0]["name"]);
            p = paging("select val from " + t + " where val > 20 order by val", 2, 1);   // the select list recurs in the query
            // TotalRecordCount counts all 3 matching rows, even though the page size is 2.
            Assert.Equal(3, (int)p.TotalRecordCount);

            // A server error comes back as a SqlException whose first message names the missing
            // table.
            var error = Assert.Throws<SqlException>(() => { sql.ExecuteNonQuery("select * from " + t + "_missing"); });
            Assert.Contains(t + "_missing", error.Errors[0].Message);
            // A working query right after the failure shows the instance still has a usable
            // connection. When the connection string allows a pool of one, a connection left
            // unreturned would make this call time out.
            Assert.Equal(1, (int)sql.ExecuteScalarInt("select 1"));
            Assert.Throws<SqlException>(() => { constrSql.ExecuteCount("select count(*) from " + t + "_missing"); });
            Assert.Throws<SqlException>(() => { constrSql.ExecuteDetail("select * from " + t + "_missing"); });
            Assert.Equal(1, (int)constrSql.ExecuteScalarInt("select 1"));

            // the id of the inserted row, not the one that its trigger gave a row of another table
            sql.ExecuteNonQuery("drop table if exists " + t + "_log; create table " + t + "_log (id serial primary key, note text); select setval('" + t + "_log_id_seq', 500)");
            // Setting the log sequence to 500 makes the trigger's row id 501, which cannot be
            // mistaken for the table's next id.
            sql.ExecuteNonQuery("create or replace function " + t + "_logged() returns trigger as 'begin insert into " + t + "_log (note) values (new.name); return new; end' language plpgsql");
            sql.ExecuteNonQuery("create trigger " + t + "_logged after insert on " + t + " for each row execute function " + t + "_logged()");
            // The _put row took id 3, so this insert must report 4 while its trigger writes id 501
            // into the log table.
            Assert.Equal(4, (int)sql.ExecuteInsert("insert into " + t + " (name, val) values (N'Fay', 60)"));
            Assert.Equal(501, (int)sql.ExecuteScalarInt("select max(id) from " + t + "_log"));
        }

        [Fact]
        public void BrokenConfigIsReleased()
        {
            // The XML is cut off inside an element. Each of the three constructors is given this
            // path directly, must throw XmlException, and must not leave the file locked.
            string config = Path.Combine(ProgramRunner.NewFolder(), "database.config");
            File.WriteAllText(config, "<DatabaseProvider defaultProvider=\"Main\"><Provider name=\"Main\" type=\"SQL\"");
            foreach (Action read in new Action[] { () => new CaltaFen.Database.SQL("", config), () => new Database.SQL("", config),
                () => new WELTADOR.AppFramework.Sys.Database.SQL("", config) })
            {
                Assert.ThrowsAny<System.Xml.XmlException>(read);
                Assert.True(ProgramRunner.IsReleased(config));
            }
        }

        [Fact]
        public void Sql001()
        {
            // The user name and password are stored encrypted with an empty key, and the
            // connection string holds {user} and {pass} placeholders. The class has to decrypt
            // both values and substitute them before it can connect.
            EnterFolder(Config("connectionString=\"Server=127.0.0.1,14330;Database=eaapps;uid={user};pwd={pass};\" " +
                "userName=\"" + CaltaFen.Security.Cryptography.EncDec.Encrypt("sa", "") + "\" userNameFormat=\"Encrypted\" " +
                "password=\"" + CaltaFen.Security.Cryptography.EncDec.Encrypt("stand-in", "") + "\" passwordFormat=\"Encrypted\""));
            // A "CONSTR##" prefix hands the class a connection string directly instead of a
            // provider from the config.
            CheckSql(new CaltaFen.Database.SQL(), new CaltaFen.Database.SQL("CONSTR##" + ConStr), "t001",
                (q, size, number) => new CaltaFen.Database.ServerSidePaging(q, size, number));
        }

        [Fact]
        public void Sql003()
        {
            EnterFolder(Config("connectionString=\"" + ConStr + "\""));
            CheckSql(new Database.SQL(), new Database.SQL("CONSTR##" + ConStr), "t003",
                (q, size, number) => new Database.ServerSidePaging(q, size, number));
        }

        [Fact]
        public void Sql004()
        {
            // No folder is prepared and the current directory is left unchanged, because this
            // class does not read database.config from the working folder.
            CheckSql(new WELTADOR.AppFramework.Sys.Database.SQL(), new WELTADOR.AppFramework.Sys.Database.SQL("CONSTR##" + ConStr), "t004",
                (q, size, number) => new WELTADOR.AppFramework.Sys.Database.ServerSidePaging(q, size, number));
        }
    }
}
