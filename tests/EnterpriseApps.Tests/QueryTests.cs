/*
 * Checks that the DBQuery, SQL and DBUtil classes of the three namespaces produce identical SQL
 * text for identical calls. Shared helpers take the members as delegates and compare their results
 * with one expected value. The where-clause and input-format tests run under de-DE, and the thread
 * culture is restored afterwards.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using Xunit;
using Sql001 = CaltaFen.Database.SQL;
using Sql003 = Database.SQL;
using Sql004 = WELTADOR.AppFramework.Sys.Database.SQL;
using DBUtil004 = WELTADOR.AppFramework.Sys.Database.DBUtil;

namespace EnterpriseApps.Tests
{
    /// <summary>DBQuery, DBChkInput, QueryStringBuilder and SearchQueryBuilder of the three parts.</summary>
    public class QueryTests
    {
        // each part's DBQuery, driven through the same calls
        private static string BuildWhere(Action<string, string, object, string> add, Func<string> output)
        {
            // The connector given with a parameter is placed before that parameter, and the first
            // one is dropped. ID's "AND" vanishes and Name's "OR" comes before Name.
            add("ID", ">", 10, "AND");
            add("Name", "=", "O'Neil", "OR");
            add("State", "in", "(1,2)", "AND");
            // Both N'null' here and the bare null below are expected to turn into IS NULL.
            add("Mgr", "in", "N'null'", "AND");
            add("Boss", "=", "null", "AND");
            add("Rate", ">", 2.5, "AND");
            add("Note", "like", "%%", "AND");   // an empty pattern adds nothing
            add("Skip", "=", "", "AND");        // nor does an empty value
            // The long and the short are written as bare numbers here, although DBChkInput quotes
            // a long as N'9'.
            add("Big", "=", 9L, "AND");
            add("Small", "=", (short)3, "AND");
            add("Key", "=", Guid.Empty, "AND");
            Assert.Equal(output(), output());   // reading it again gives the same clause
            return output();
        }

        /// <summary>
        /// Note and Skip are absent. The string value in Name is quoted without the N prefix that
        /// DBChkInput gives.
        /// </summary>
        private const string Where = "(ID > 10) OR (Name = 'O''Neil') AND (State in (1,2)) AND (Mgr IS NULL) AND (Boss IS NULL) AND (Rate > 2.5) AND (Big = 9) AND (Small = 3) AND (Key = '00000000-0000-0000-0000-000000000000')";

        // a SQL literal reads the same whatever the culture: no decimal comma, no day-first date
        private static void InGermanCulture(Action action)
        {
            // The finally block restores the saved culture even when an assertion fails, so later
            // tests do not run under de-DE.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { action(); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void DBQueryBuildsWhereClauseInEveryPart() => InGermanCulture(() =>
        {
            var q1 = new CaltaFen.Database.DBQuery();
            // Trim allows surrounding spaces in OutputString.
            Assert.Equal(Where, BuildWhere(q1.AddParameter, () => q1.OutputString).Trim());
            var q3 = new Database.DBQuery();
            Assert.Equal(Where, BuildWhere(q3.AddParameter, () => q3.OutputString).Trim());
            var q4 = new WELTADOR.AppFramework.Sys.Database.DBQuery();
            Assert.Equal(Where, BuildWhere(q4.AddParameter, () => q4.OutputString).Trim());

            q1.Clear(); q3.Clear(); q4.Clear();
            Assert.Equal("", q1.OutputString);
            Assert.Equal("", q3.OutputString);
            Assert.Equal("", q4.OutputString);

            // Only the WELTADOR DBQuery is checked for bool and DateTime: true gives 1 and
            // DateTime.MinValue gives ''.
            q4.AddParameter("Flag", "=", true, "AND");
            q4.AddParameter("Day", "=", DateTime.MinValue, "AND");
            Assert.Equal("(Flag = 1) AND (Day = '')", q4.OutputString.Trim());

            // The flag picks the joiner: true gives AND, false gives OR, and the result is
            // parenthesised.
            Assert.Equal("(a AND b)", CaltaFen.Database.DBQuery.MergeQuery("a", "b", true));
            Assert.Equal("(a OR b)", Database.DBQuery.MergeQuery("a", "b", false));
            Assert.Equal("(a OR b)", WELTADOR.AppFramework.Sys.Database.DBQuery.MergeQuery("a", "b", false));
        });

        private static void CheckChkInput(Func<object, string> chk)
        {
            Assert.Equal("5", chk(5));
            Assert.Equal("2.5", chk(2.5));
            // Strings get the N prefix and doubled quotes, booleans give 1 or 0, and
            // DateTime.MinValue gives an empty literal.
            Assert.Equal("N'O''Neil'", chk("O'Neil"));
            Assert.Equal("1", chk(true));
            Assert.Equal("0", chk(false));
            Assert.Equal("''", chk(DateTime.MinValue));
            // Dates use the sortable ISO form with a T, independent of the de-DE culture.
            Assert.Equal("'2020-01-02T13:04:05'", chk(new DateTime(2020, 1, 2, 13, 4, 5)));
            Assert.Equal("N'9'", chk(9L));
            // null gives an empty string, not NULL.
            Assert.Equal("", chk(null));
        }

        // a NULL column read from a DataRow comes as DBNull: the default comes back
        private static void CheckRtn(Func<object, int> toInt, Func<object, bool> toBool, Func<object, DateTime> toDateTime)
        {
            Assert.Equal(0, toInt(DBNull.Value));
            Assert.False(toBool(DBNull.Value));
            Assert.Equal(DateTime.MinValue, toDateTime(DBNull.Value));
            Assert.Equal(7, toInt(7));
            // A long must also convert, so 7L gives 7.
            Assert.Equal(7, toInt(7L));   // a bigint column
        }

        [Fact]
        public void DBChkInputFormatsEachTypeAndDBRtnReadsNulls() => InGermanCulture(() =>
        {
            CheckChkInput(new Sql001("CONSTR##Server=x").DBChkInput);
            CheckChkInput(new Sql003("CONSTR##Server=x").DBChkInput);
            CheckChkInput(new Sql004("CONSTR##Server=x").DBChkInput);
            CheckChkInput(DBUtil004.DBChkInput);

            var s1 = new Sql001("CONSTR##Server=x");
            CheckRtn(s1.DBRtnInt, s1.DBRtnBool, s1.DBRtnDateTime);
            var s3 = new Sql003("CONSTR##Server=x");
            CheckRtn(s3.DBRtnInt, s3.DBRtnBool, s3.DBRtnDateTime);
            // The WELTADOR DBRtn methods are checked through the static DBUtil.
            CheckRtn(DBUtil004.DBRtnInt, DBUtil004.DBRtnBool, DBUtil004.DBRtnDateTime);
        });

        private static NameValueCollection Values()
        {
            // "Empty" must be left out of every result. "Mgr" shows how "null" is written per
            // mode: NULL for insert, null for update, and N'null' for storedproc.
            return new NameValueCollection { { "Name", "O'Neil" }, { "Mgr", "null" }, { "Empty", "" } };
        }

        private static void CheckBuilders(Func<NameValueCollection, string, string> nvc, Func<Hashtable, string, string> table, Func<Hashtable, string, string> search)
        {
            Assert.Equal("(Name,Mgr) VALUES (N'O''Neil',NULL)", nvc(Values(), "insert"));
            Assert.Equal("Name=N'O''Neil',Mgr=null", nvc(Values(), "UPDATE"));
            Assert.Equal("@Name=N'O''Neil',@Mgr=N'null'", nvc(Values(), "storedproc"));
            // An empty collection gives an empty string, with no column list.
            Assert.Equal("", nvc(new NameValueCollection(), "insert"));

            Assert.Equal("(Age) VALUES (30)", table(new Hashtable { { "Age", 30 } }, "insert"));
            Assert.Equal("", table(new Hashtable { { "Age", "" } }, "insert"));
            // "NULL" in capitals is also recognised, and update writes it as null.
            Assert.Equal("Mgr=null", table(new Hashtable { { "Mgr", "NULL" } }, "update"));
            Assert.Equal("@Age=30", table(new Hashtable { { "Age", 30 } }, "storedproc"));

            // The key "Name, like" is split at the comma to give the column and the operator, with
            // the space trimmed. WHERE is followed by two spaces, and a non-empty sort column
            // appends ORDER BY.
            Assert.Equal("WHERE  Name like N'A%' ORDER BY Name", search(new Hashtable { { "Name, like", "A%" } }, "Name"));
            // The int 3 is quoted as N'3', the empty City is skipped, and an empty sort column
            // adds nothing.
            Assert.Equal("WHERE  Age >= N'3'", search(new Hashtable { { "Age,>=", 3 }, { "City,=", "" } }, ""));
            // When every value is empty the result is empty, even though a sort column is given.
            Assert.Equal("", search(new Hashtable { { "City,=", "" } }, "City"));
        }

        [Fact]
        public void QueryStringAndSearchBuildersInEveryPart()
        {
            var s1 = new Sql001("CONSTR##Server=x");
            // The same method group is passed twice, and the delegate types pick the
            // NameValueCollection and Hashtable overloads.
            CheckBuilders(s1.QueryStringBuilder, s1.QueryStringBuilder, s1.SearchQueryBuilder);
            var s3 = new Sql003("CONSTR##Server=x");
            CheckBuilders(s3.QueryStringBuilder, s3.QueryStringBuilder, s3.SearchQueryBuilder);
            CheckBuilders(DBUtil004.QueryStringBuilder, DBUtil004.QueryStringBuilder, DBUtil004.SearchQueryBuilder);
        }
    }
}
