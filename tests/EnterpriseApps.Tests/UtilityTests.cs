/*
 * Drives three separate Utility classes through one set of helper cases by passing their methods
 * as delegates to CheckHelpers, so each class gets identical inputs and expectations. Separate
 * tests cover whitespace collapsing and reading a file into a byte array with a checksum.
 */
using System;
using System.IO;
using Xunit;
using Util001 = CaltaFen.Utility;
using Util002 = CaltaFen.Framework.Utility;

namespace EnterpriseApps.Tests
{
    /// <summary>The helpers of the three Utility classes (001 CaltaFen, 002 CaltaFen.Framework, 003 global), each its own code.</summary>
    public class UtilityTests
    {
        /// <summary>
        /// ToBool fills two slots. Overload resolution for Func&lt;object, bool, string&gt; picks
        /// its two-argument form, which returns "Yes" or "No".
        /// </summary>
        private static void CheckHelpers(
            Func<object, int> toInt, Func<object, bool> toBool, Func<object, bool, string> yesNo,
            Func<string, DateTime, DateTime, double> dateDiff, Func<int, string> duration,
            Func<string, string, bool> isInCsv, Func<string, string, string> deleteFromCsv,
            Func<string, string> cleanEmails, Func<object, string, bool, string> xmlTag,
            Func<string, string[]> lineParser, Func<object, string, string, string, bool, string> plural,
            Func<string, string, string> multiValue)
        {
            // ToInt accepts a leading space, but returns 0 instead of throwing on non-numeric text
            // or null.
            Assert.Equal(42, toInt(" 42"));
            Assert.Equal(0, toInt("4x"));
            Assert.Equal(0, toInt(null));
            // Only "1" and "True" count as true. "yes" does not.
            Assert.True(toBool("1"));
            Assert.True(toBool("True"));
            Assert.False(toBool("yes"));
            Assert.Equal("Yes", yesNo(1, true));
            Assert.Equal("No", yesNo(null, true));

            // The dates are 36 hours apart. "h" gives 36, "d" gives the fraction 1.5, and "s" with
            // the dates swapped gives -36 × 3600 = -129600. Over 365 days, "q" counts 4 quarters.
            DateTime start = new DateTime(2024, 1, 1), end = start.AddHours(36);
            Assert.Equal(36, dateDiff("h", start, end));
            Assert.Equal(1.5, dateDiff("d", start, end));
            Assert.Equal(-129600, dateDiff("s", end, start));
            Assert.Equal(4, dateDiff("q", start, start.AddDays(365)));

            // 2 × 1440 + 65 = 2945 minutes, which is 2 days, 1 hr and 5 mins, with "hr" left
            // singular. Zero minutes shows as "< 1 min".
            Assert.Equal("< 1 min", duration(0));
            Assert.Equal("2 days 1 hr 5 mins", duration(2 * 1440 + 65));

            // Matching is by whole item, so "1" is not found inside "12", and leading or trailing
            // commas are allowed.
            Assert.True(isInCsv("12", ",3,12,"));
            Assert.False(isInCsv("1", "3,12"));
            Assert.Equal("3", deleteFromCsv("12", "3,12"));
            // Deleting an item that is absent leaves the list unchanged.
            Assert.Equal("3,12", deleteFromCsv("9", "3,12"));

            // Addresses split on commas, semicolons and spaces. Empty entries and duplicates are
            // dropped, and the rest are joined with ";" in first-seen order.
            Assert.Equal("a@x.test;b@x.test", cleanEmails("a@x.test, b@x.test;;a@x.test b@x.test"));

            string xml = "<cfg><host>127.0.0.1</host></cfg>";
            Assert.Equal("127.0.0.1", xmlTag(xml, "host", false));
            // Passing true returns the whole element, tags included. A missing tag yields "".
            Assert.Equal("<host>127.0.0.1</host>", xmlTag(xml, "host", true));
            Assert.Equal("", xmlTag(xml, "port", false));

            // A quoted field keeps both its quotes and its inner comma.
            Assert.Equal(new[] { "1", "\"Lee, Ann\"", "x" }, lineParser("1,\"Lee, Ann\",x"));

            // A count of 1 takes the singular. The "0.00" format applies to 2.5, and passing true
            // leaves the number out entirely.
            Assert.Equal("1 item", plural(1, "item", "items", "", false));
            Assert.Equal("2.50 items", plural(2.5, "item", "items", "0.00", false));
            Assert.Equal("items", plural(3, "item", "items", "", true));

            // The input holds "key: value" pairs separated by "|", and the space after the colon
            // is dropped.
            Assert.Equal("Ann", multiValue("Name: Ann|City: Paris", "Name"));
            Assert.Equal("Paris", multiValue("Name: Ann|City: Paris", "City"));
        }

        [Fact]
        public void RemoveWhiteSpaceCollapsesEveryDoubleSpace()
        {
            // Each run of spaces collapses to one, and the leading space is kept rather than
            // trimmed.
            Assert.Equal(" a b", Util001.RemoveWhiteSpace("  a   b"));
            Assert.Equal(" a b", Util002.RemoveWhiteSpace("  a   b"));
            Assert.Equal(" a b", global::Utility.RemoveWhiteSpace("  a   b"));
        }

        [Fact]
        public void Helpers001()
        {
            CheckHelpers(Util001.ToInt, Util001.ToBool, Util001.ToBool, Util001.DateDiff, Util001.ToDurationStr,
                Util001.IsInCSVString, Util001.DeleteFromCSVString, Util001.CleanEmailList, Util001.xmlTagValue,
                Util001.LineParser, Util001.GetSingularPlural, Util001.GetMultiValueStr);
        }

        [Fact]
        public void Helpers002()
        {
            CheckHelpers(Util002.ToInt, Util002.ToBool, Util002.ToBool, Util002.DateDiff, Util002.ToDurationStr,
                Util002.IsInCSVString, Util002.DeleteFromCSVString, Util002.CleanEmailList, Util002.xmlTagValue,
                Util002.LineParser, Util002.GetSingularPlural, Util002.GetMultiValueStr);
        }

        [Fact]
        public void Helpers003()
        {
            CheckHelpers(global::Utility.ToInt, global::Utility.ToBool, global::Utility.ToBool, global::Utility.DateDiff,
                global::Utility.ToDurationStr, global::Utility.IsInCSVString, global::Utility.DeleteFromCSVString,
                global::Utility.CleanEmailList, global::Utility.xmlTagValue, global::Utility.LineParser,
                global::Utility.GetSingularPlural, global::Utility.GetMultiValueStr);
        }

        [Fact]
        public void ImageByteArrayCarriesChecksum()
        {
            string file = Path.Combine(ProgramRunner.NewFolder(), "a.bin");
            File.WriteAllText(file, "abc");
            const string sha256 = "BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD";
            // The 001 and 002 results expose a CheckSum in upper-case hex. The 003 result is
            // checked only by its length, the 3 bytes written.
            Assert.Equal(sha256, Util001.GetImageByteArray(file).CheckSum);
            Assert.Equal(sha256, Util002.GetImageByteArray(file).CheckSum);
            Assert.Equal(3, global::Utility.GetImageByteArray(file).Length);
            File.WriteAllText(file, "abcd");   // each call has let go of the file
            // A file that does not exist gives null rather than an exception.
            Assert.Null(Util001.GetImageByteArray(file + ".none"));
            Assert.Null(global::Utility.GetImageByteArray(file + ".none"));
        }
    }
}
