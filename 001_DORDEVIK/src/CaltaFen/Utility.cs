/*
 * Provides static helpers that convert loosely typed values, format dates and durations, work with
 * delimited ID and email lists, produce random values, launch external image tools, read settings
 * text and send mail. Most converters catch every exception and return a default (empty string, 0,
 * false, MinValue) instead of throwing. The list helpers share one rule from IsInCSVString: an
 * item matches only as a whole comma-separated token. File-based helpers resolve files and
 * executables against the current directory. EmailNotification reads its server settings from
 * email.config there, then cleans its recipient lists with CleanEmailList and RemoveDups before
 * sending.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using System.Security;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Configuration;


namespace CaltaFen
{
    public static class Utility
    {
        #region Type Casting

        #region ToStr
        /// <summary>
        /// Returns the trimmed text of the value. For null, ToString throws and the exception is
        /// caught, so null gives an empty string.
        /// </summary>
        public static string ToStr(object inputObject)
        {
            string output = string.Empty;

            try
            {
                output = inputObject.ToString().Trim();
            }
            catch
            {
            }

            return output;
        }
        #endregion

        #region ToDouble

        /// <summary>
        /// Parses the value's text with the current culture's number format; null or unparsable
        /// input returns 0.0.
        /// </summary>
        public static double ToDouble(object num)
        {
            try
            {
                return Double.Parse(num.ToString());
            }
            catch
            {
                return 0.0;
            }

        }
        #endregion

        #region ToDecimal

        public static decimal ToDecimal(object num)
        {
            try
            {
                return Decimal.Parse(num.ToString());
            }
            catch
            {
                return 0.0m;
            }

        }
        #endregion
        #region ToBool

        /// <summary>
        /// Treats the text '1' as true and otherwise accepts whatever bool.Parse accepts, such as
        /// 'True' or 'false'. '0', 'yes', empty text and null all yield false.
        /// </summary>
        public static bool ToBool(object inputValue)
        {
            bool output = false;
            try
            {
                if (inputValue.ToString() == "1")
                {
                    output = true;
                }
                else
                {
                    output = bool.Parse(inputValue.ToString());
                }
            }
            catch
            {
            }

            return output;

        }

        /// <summary>
        /// Maps the ToBool reading onto the text 'Yes' or 'No'; the second parameter only selects
        /// this overload.
        /// </summary>
        public static string ToBool(object inputValue, bool ShowYesNoText)
        {
            string output = "No";
            try
            {
                if (ToBool(inputValue)) output = "Yes";
            }
            catch
            {
            }

            return output;
        }

        #endregion

        #region ToInt
        /// <summary>
        /// Parses a whole number. Decimals, values beyond Int32, empty text and null all return 0.
        /// </summary>
        public static int ToInt(object inputValue)
        {
            int output = 0;

            try
            {
                output = Int32.Parse(inputValue.ToString());
            }
            catch
            {
            }

            return output;
        }

        #endregion


        #endregion
        #region GetImageByteArray

        /// <summary>
        /// Holds a file's bytes together with their SHA-256 checksum, written as uppercase hex
        /// without dashes.
        /// </summary>
        public class FileByteArray
        {
            public byte[] FileByte { get; set; }
            public string CheckSum { get; set; }
        }

        /// <summary>
        /// Returns null when the file doesn't exist. Otherwise it reads the file into a buffer of
        /// the file's length and hashes that buffer.
        /// </summary>
        public static FileByteArray GetImageByteArray(string ImageFilePath)
        {
            FileByteArray output = new FileByteArray();

            if (File.Exists(ImageFilePath))
            {

                var fs = new FileStream(ImageFilePath, FileMode.Open, FileAccess.Read);
                output.FileByte = new byte[fs.Length];
                fs.Read(output.FileByte, 0, System.Convert.ToInt32(fs.Length));
                var mysha = new SHA256Managed();
                var checksum = mysha.ComputeHash(output.FileByte);
                // BitConverter joins bytes as 'AB-CD-...'. Removing the dashes leaves 64 hex
                // characters for the 32-byte hash.
                output.CheckSum = BitConverter.ToString(checksum).Replace("-", String.Empty);
                fs.Close();
                return output;
            }
            else return null;
        }


        #endregion

        #region ImageThumbnail

        /// <summary>
        /// Runs ImageMagickConvert.exe from the current directory to write a thumbnail bounded by
        /// the given width and height at quality 75, and waits for it to exit. An empty TargetPath
        /// makes it overwrite the source.
        /// </summary>
        public static void GetImageThumbnail(int ThumbnailMaxWidth, int ThumbnailMaxHeight, string SourcePath, string TargetPath = "")
        {
            if (TargetPath == "") TargetPath = SourcePath;
            string ImageMagickConvertPath = Path.Combine(Directory.GetCurrentDirectory(), "ImageMagickConvert.exe");
            Process process = new Process();

            process.StartInfo.FileName = ImageMagickConvertPath;
            // With 120 and 80, the geometry argument becomes "120x80>"; each path is quoted so
            // spaces survive.
            process.StartInfo.Arguments = string.Format("\"{0}\" -thumbnail \"{1}x{2}>\" -quality 75 -strip \"{3}\"", SourcePath, ThumbnailMaxWidth.ToString(),
                ThumbnailMaxHeight.ToString(), TargetPath);

            process.Start();
            process.WaitForExit();
            process.Close();
        }

        /// <summary>
        /// Runs ProcessPhoto.cmd from the current directory with the quoted source and target paths
        /// followed by the width and height, and blocks until the script exits.
        /// </summary>
        public static void ProcessPhoto(int ThumbnailMaxWidth, int ThumbnailMaxHeight, string SourcePath, string TargetPath = "")
        {
            if (TargetPath == "") TargetPath = SourcePath;
            string thisPath = Path.Combine(Directory.GetCurrentDirectory(), "ProcessPhoto.cmd");
            Process process = new Process();

            process.StartInfo.FileName = thisPath;
            process.StartInfo.Arguments = string.Format("\"{0}\" \"{1}\" {2} {3}", SourcePath, TargetPath,
                ThumbnailMaxWidth.ToString(),
                ThumbnailMaxHeight.ToString());

            process.Start();
            process.WaitForExit();
            process.Close();
        }

        #endregion

        #region IsDate

        /// <summary>
        /// True when DateTime.Parse accepts the value's text under the current culture; null or
        /// unparsable input gives false.
        /// </summary>
        public static bool IsDate(object dt)
        {
            try
            {
                DateTime.Parse(dt.ToString());
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region ToShortDateString

        /// <summary>
        /// Formats a parseable date with the short date pattern. Only years 1902 through 2899 pass
        /// the guard; other years, unparsable text and null return an empty string. The three
        /// formatters below use the same guard.
        /// </summary>
        public static string ToShortDateString(object inputDateTime)
        {
            string output = string.Empty;

            try
            {
                DateTime dt = DateTime.Parse(inputDateTime.ToString());
                if (dt.Year > 1901 && dt.Year < 2900)
                {
                    output = dt.ToShortDateString();
                }
            }
            catch
            {
            }

            return output;
        }
        #endregion

        #region ToShortTimeString

        /// <summary>
        /// Uses the short time pattern under the same year guard; date-only text parses to midnight
        /// and so yields the midnight time.
        /// </summary>
        public static string ToShortTimeString(object inputDateTime)
        {
            string output = string.Empty;

            try
            {
                DateTime dt = DateTime.Parse(inputDateTime.ToString());
                if (dt.Year > 1901 && dt.Year < 2900)
                {
                    output = dt.ToShortTimeString();
                }
            }
            catch
            {
            }

            return output;
        }
        #endregion


        #region ToLongDateString

        /// <summary>
        /// Uses the long date pattern with the same year guard and empty-string fallback.
        /// </summary>
        public static string ToLongDateString(object inputDateTime)
        {
            string output = string.Empty;

            try
            {
                DateTime dt = DateTime.Parse(inputDateTime.ToString());
                if (dt.Year > 1901 && dt.Year < 2900)
                {
                    output = dt.ToLongDateString();
                }
            }
            catch
            {
            }

            return output;
        }
        #endregion

        #region ToLongTimeString

        /// <summary>
        /// Uses the long time pattern with the same year guard and empty-string fallback.
        /// </summary>
        public static string ToLongTimeString(object inputDateTime)
        {
            string output = string.Empty;

            try
            {
                DateTime dt = DateTime.Parse(inputDateTime.ToString());
                if (dt.Year > 1901 && dt.Year < 2900)
                {
                    output = dt.ToLongTimeString();
                }
            }
            catch
            {
            }

            return output;
        }
        #endregion

        #region DateDiff

        /// <summary>
        /// Subtracts startDate from endDate in ticks and reports the span in the unit named by the
        /// case-insensitive code: h hours, m minutes, s seconds, t ticks, mm milliseconds, yyyy
        /// years, q quarters, anything else days. Years are 365-day years, so a 730-day span gives
        /// 2.0 for yyyy and 8.0 for q. A negative span gives negative results, and a null code
        /// throws inside the try, so the method returns -1.
        /// </summary>
        public static double DateDiff(string howtocompare, DateTime startDate, DateTime endDate)
        {
            double diff = 0;
            try
            {


                System.TimeSpan diffResult = new System.TimeSpan(endDate.Ticks - startDate.Ticks);
                switch (howtocompare.ToLower())
                {
                    case "h":
                        diff = Convert.ToDouble(diffResult.TotalHours);
                        break;
                    case "m":
                        diff = Convert.ToDouble(diffResult.TotalMinutes);
                        break;
                    case "s":
                        diff = Convert.ToDouble(diffResult.TotalSeconds);
                        break;
                    case "t":
                        diff = Convert.ToDouble(diffResult.Ticks);
                        break;
                    case "mm":
                        diff = Convert.ToDouble(diffResult.TotalMilliseconds);
                        break;
                    case "yyyy":
                        diff = Convert.ToDouble(diffResult.TotalDays / 365);
                        break;
                    case "q":
                        diff = Convert.ToDouble(diffResult.TotalDays / 365 * 4);
                        break;
                    default:
                        diff = Convert.ToDouble(diffResult.TotalDays);
                        break;
                }
            }
            catch
            {
                diff = -1;
            }

            return diff;

        }

        #endregion

        #region ToDurationStr

        /// <summary>
        /// Renders minutes as days, hours and minutes with singular or plural words. For 1530 it
        /// takes 1 day (1530/1440) and keeps 90, then takes 1 hr and keeps 30, returning '1 day 1
        /// hr 30 mins'. Zero or negative input returns '&lt; 1 min'.
        /// </summary>
        public static string ToDurationStr(int inputMinutes)
        {
            string output = string.Empty;

            if (inputMinutes < 1)
            {
                output = "< 1 min";
            }
            else
            {
                //it's more than a day
                if (inputMinutes > 1440)
                {
                    int j = inputMinutes / 1440;
                    if (j != 0)
                    {
                        if (j > 1)
                        {
                            output = j.ToString() + " days ";
                        }
                        else
                        {
                            output = j.ToString() + " day ";
                        }
                    }
                    inputMinutes = inputMinutes % 1440;
                }
                //it's more than an hour
                if (inputMinutes > 60)
                {
                    int k = inputMinutes / 60;

                    if (k != 0)
                    {
                        if (k > 1)
                        {
                            output = output + k.ToString() + " hrs ";
                        }
                        else
                        {
                            output = output + k.ToString() + " hr ";
                        }
                    }
                    inputMinutes = inputMinutes % 60;
                }
                if (inputMinutes != 0)
                {
                    if (inputMinutes > 1)
                    {
                        output = output + inputMinutes.ToString() + " mins";
                    }
                    else
                    {
                        output = output + inputMinutes.ToString() + " min";
                    }


                }
            }


            return output;

        }

        #endregion

        #region ToDateTimeValue

        /// <summary>
        /// Returns DateTime.MinValue for null, empty or unparsable input, so callers test against
        /// MinValue instead of catching.
        /// </summary>
        public static DateTime ToDateTimeValue(object inputDateTime)
        {
            DateTime output = DateTime.MinValue;

            try
            {
                if (inputDateTime != null && inputDateTime.ToString() != "")
                {
                    output = DateTime.Parse(inputDateTime.ToString());
                }
            }
            catch
            {
            }

            return output;
        }
        #endregion

        #region IsNumeric
        /// <summary>
        /// True only when the text contains no non-digit character, so '-5', '1.5' and ' 7' are
        /// false. An empty string has nothing to match and is true; null is false.
        /// </summary>
        public static bool IsNumeric(object num)
        {
            bool output = false;

            if (num != null)
            {
                Match m = Regex.Match(num.ToString(), @"\D");

                if (!m.Success) output = true;
            }

            return output;
        }
        #endregion

        #region GetMultiValueStr
        /// <summary>
        /// Extracts a value from a pipe-delimited 'Heading: value' list. For 'Name: X|Age: 3' and
        /// heading 'Age', 'Age: ' is found at index 8; no pipe follows, so the slice runs to the
        /// end as 'Age: 3', and dropping the heading leaves '3'. A missing heading returns an empty
        /// string.
        /// </summary>
        public static string GetMultiValueStr(string MultiValueString, string Heading)
        {
            string output = string.Empty;

            string myDelimitor = "|";

            Heading = Heading + ": ";
            int i = MultiValueString.IndexOf(Heading);
            if (i >= 0)
            {
                int j = MultiValueString.IndexOf(myDelimitor, i);
                output = MultiValueString.Substring(i, (j >= 0 ? j : MultiValueString.Length) - i);
                output = output.Substring(output.IndexOf(Heading) + Heading.Length, output.Length - Heading.Length);

            }
            return output;
        }
        #endregion

        #region IsInStringArray

        /// <summary>
        /// delimitor is a regular-expression pattern, not literal text, so characters such as '|'
        /// or '.' need escaping. The result is true when any split piece equals findItem exactly,
        /// and false when either input is empty.
        /// </summary>
        public static bool IsInStringArray(string findItem, string findString, string delimitor)
        {
            bool isFound = false;
            if ((findString != "") && (findItem != ""))
            {
                string[] findArray = System.Text.RegularExpressions.Regex.Split(findString, delimitor);

                foreach (string s1 in findArray)
                {
                    if (s1 == findItem)
                    {
                        isFound = true;
                    }
                }
            }
            return isFound;
        }
        #endregion

        #region CompareTwoString

        /// <summary>
        /// Trims outer commas and spaces from both strings, splits str1 on commas, then keeps the
        /// items absent from str2 (findDiff true) or present in it (findDiff false). For 'a,b,c'
        /// against 'b', the difference is 'a,c' and the intersection is 'b'.
        /// </summary>
        public static string CompareTwoString(string str1, string str2, bool findDiff)
        {
            str1 = str1.Trim(new char[] { ',', ' ' });
            str2 = str2.Trim(new char[] { ',', ' ' });
            string[] str1Array = str1.Split(',');
            string returnStr = string.Empty;
            for (int i = 0; i < str1Array.Length; i++)
            {
                if (findDiff)
                {
                    if (!IsInCSVString(str1Array[i], str2))
                    {
                        returnStr = returnStr + str1Array[i] + ",";
                    }
                }
                else
                {
                    if (IsInCSVString(str1Array[i], str2))
                    {
                        returnStr = returnStr + str1Array[i] + ",";
                    }
                }
            }
            return returnStr.Trim(new char[] { ',' });
        }
        /// <summary>
        /// Defaults to the difference: the items of str1 not found in str2.
        /// </summary>
        public static string CompareTwoString(string str1, string str2)
        {
            return CompareTwoString(str1, str2, true);
        }
        #endregion

        #region RemoveDuplicateIDs
        /// <summary>
        /// Return values that are not *in* the compareStr
        /// </summary>
        public static string[] RemoveDuplicateIDs(string uid, string uname, string compareStr)
        {
            // uid and uname are parallel lists, separated by commas and semicolons respectively
            // and paired by position; uname needs at least as many entries as uid, or indexing
            // throws. For uid 'u1,u2', uname 'A;B' and compareStr 'u2', the result is ['u1', 'A'].
            string[] outStr = new string[2];
            outStr[0] = string.Empty;
            outStr[1] = string.Empty;

            string[] uidArray = uid.Split(',');
            string[] unameArray = uname.Split(';');

            for (int i = 0; i < uidArray.Length; i++)
            {
                if (!IsInCSVString(uidArray[i], compareStr))
                {
                    outStr[0] += uidArray[i] + ",";
                    outStr[1] += unameArray[i] + ";";
                }
            }

            outStr[0] = outStr[0].Trim(new char[] { ',' });
            outStr[1] = outStr[1].Trim(new char[] { ';' });

            return outStr;
        }


        /// <summary>
        /// Return values that are not *in* the compareStr
        /// </summary>
        public static string RemoveDuplicateIDs(string uid, string compareStr)
        {
            // Keeps the IDs of uid that are not whole tokens of compareStr, so 'u1,u2,u3' against
            // 'u2' gives 'u1,u3'.
            string outStr = string.Empty;

            string[] uidArray = uid.Split(',');

            for (int i = 0; i < uidArray.Length; i++)
            {
                if (!IsInCSVString(uidArray[i], compareStr))
                {
                    outStr += uidArray[i] + ",";
                }
            }
            return outStr.Trim(new char[] { ',' });
        }


        /// <summary>
        /// Return values of NewIDList that ARE *in* the OldIDList
        /// </summary>
        public static string GetDuplicatedIDs(string NewIDList, string OldIDList)
        {
            // Keeps the IDs of NewIDList that are whole tokens of OldIDList, so 'u1,u2,u3' against
            // 'u2,u3' gives 'u2,u3'.
            string outStr = string.Empty;

            string[] uidArray = NewIDList.Split(',');

            for (int i = 0; i < uidArray.Length; i++)
            {
                if (IsInCSVString(uidArray[i], OldIDList))
                {
                    outStr += uidArray[i] + ",";
                }
            }
            return outStr.Trim(new char[] { ',' });
        }
        #endregion
        #region IsInString
        /// <summary>
        /// Check is a phrase is in a specified string
        /// </summary>
        /// <param name="findItem">the phrase that is being to check if it's *in* the input string</param>
        /// <param name="findString">the input string</param>
        public static bool IsInCSVString(string findItem, string findString)
        {
            // Wraps both strings in commas so only whole tokens match: 'b' is found in 'ab,b'
            // through ',b,', but 'a' is not found in 'ab'. Empty input on either side gives false,
            // the comparison is case-sensitive, and spaces around tokens count.
            bool isFound = false;
            if ((findString != "") && (findItem != ""))
            {
                findString = findString.Trim(new char[] { ',' });
                findString = findString.Insert(0, ",");
                findString = findString.Insert(findString.Length, ",");

                findItem = "," + findItem + ",";

                int i = findString.IndexOf(findItem);

                if (i >= 0)
                {
                    isFound = true;
                }
            }
            return isFound;
        }

        /// <summary>
        /// Check is a phrase is in a specified MultiValue string
        /// </summary>
        /// <param name="MultiValueStr">the input MultiValue string</param>
        /// <param name="findstr">the phrase that is being to check if it's *in* the input MultiValue string</param>
        public static bool IsInMultiValueString(string MultiValueStr, string findstr)
        {
            // A plain substring test, so unlike IsInCSVString, 'ab' matches inside 'xabx'; an
            // empty findstr always matches.
            bool isFound = false;

            if (MultiValueStr.IndexOf(findstr) >= 0)
            {
                isFound = true;
            }
            return isFound;
        }

        #endregion
        #region ConvertMultiValueString

        /// <summary>
        /// Trims trailing pipes, then swaps the remaining pipes for the separator, so 'a|b|' with
        /// ', ' becomes 'a, b'. Null input throws.
        /// </summary>
        public static string ConvertMultiValueString(object MultiValueStr, string Seperator)
        {
            string myStr = string.Empty;
            myStr = MultiValueStr.ToString().Trim();
            if (myStr != "")
            {
                myStr = myStr.TrimEnd(new char[] { '|' }).Replace("|", Seperator);
            }
            return myStr;
        }
        #endregion

        #region CleanString

        /// <summary>
        /// Removes each CRLF together with the one whitespace character after it, then trims
        /// commas, spaces, semicolons, colons and pipes from both ends; for example, ',a,b,'
        /// becomes 'a,b'.
        /// </summary>
        public static string CleanString(string inputStr)
        {
            inputStr = Regex.Replace(inputStr, @"\r\n\s", "");
            return inputStr.Trim(new char[] { ',', ' ', ';', ':', '|' });

        }
        #endregion

        /// <summary>
        /// Returns a new GUID without dashes, which is 32 hex characters.
        /// </summary>
        public static string randomGUID()
        {
            return Guid.NewGuid().ToString().Replace("-", String.Empty);

        }

        /// <summary>
        /// Seeding from a fresh GUID's hash gives each call its own seed, unlike clock-based
        /// seeding in rapid calls; the result satisfies min &lt;= value &lt; max.
        /// </summary>
        public static int RandomNumber(int min, int max)
        {

            Random randNum = new Random(Guid.NewGuid().GetHashCode());
            return randNum.Next(min, max);

        }

        /// <summary>
        /// Each character is floor(26 * r + 65) for r in [0,1), which gives codes 65 to 90, the
        /// uppercase ASCII letters A to Z; lowerCase converts the finished string.
        /// </summary>
        public static string RandomString(int size, bool lowerCase)
        {
            StringBuilder builder = new StringBuilder();
            Random random = new Random(Guid.NewGuid().GetHashCode());
            char ch;
            for (int i = 0; i < size; i++)
            {
                ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                builder.Append(ch);
            }

            if (lowerCase)
                return builder.ToString().ToLower();
            return builder.ToString();
        }

        #region DeleteFromCSVString
        /// <summary>
        /// Remove a phrase from a specified comma-separated string
        /// </summary>
        /// <param name="findItem">the phrase to remove from the input string</param>
        /// <param name="findString">the input string</param>
        public static string DeleteFromCSVString(string findItem, string findString)
        {
            // Removes one whole-token occurrence. For item 'b' in 'a,b,c', the padded text is
            // ',a,b,c,', and ',b,' is found at index 2. Removing its length minus one (2)
            // characters drops 'b,' and leaves ',a,c,', which trims to 'a,c'. Without a match, the
            // input is returned with its outer commas trimmed.
            string output = findString;
            if ((findString != "") && (findItem != ""))
            {
                findString = findString.Trim(new char[] { ',' });
                findString = findString.Insert(0, ",");
                findString = findString.Insert(findString.Length, ",");

                findItem = "," + findItem + ",";

                int i = findString.IndexOf(findItem);

                if (i >= 0)
                {
                    output = findString.Remove(i, findItem.Length - 1);
                }
            }
            return output.Trim(new char[] { ',' });
        }
        #endregion

        #region ToCurrencyString
        /// <summary>
        /// Formats a parseable number as currency in the current culture; null or unparsable input
        /// gives an empty string.
        /// </summary>
        public static string ToCurrencyString(object amount)
        {
            string output = string.Empty;
            try
            {
                output = Double.Parse(amount.ToString()).ToString("C");
            }
            catch
            {

            }
            return output;
        }
        #endregion


        #region RemoveWhiteSpace
        /// <summary>
        /// Repeats the replacement until no double space remains, so any run of spaces becomes one
        /// space; tabs and other whitespace are left alone.
        /// </summary>
        public static string RemoveWhiteSpace(string str)
        {
            if (str.Length > 0)
            {
                while (str.IndexOf("  ") >= 0)
                {
                    str = str.Replace("  ", " ");
                }
            }
            return str;
        }
        #endregion
        #region RemoveDups

        /// <summary>
        /// Keeps the first occurrence of each trimmed item in input order and optionally sorts
        /// afterward; the comparison is case-sensitive.
        /// </summary>
        public static string[] RemoveDups(string[] items, bool sort)
        {
            ArrayList noDups = new ArrayList();
            for (int i = 0; i < items.Length; i++)
            {
                if (!noDups.Contains(items[i].Trim()))
                {
                    noDups.Add(items[i].Trim());
                }
            }
            if (sort) noDups.Sort();
            string[] finalItems = new string[noDups.Count];
            noDups.CopyTo(finalItems);
            return finalItems;
        }

        /// <summary>
        /// separater is used as a regex pattern for splitting but as a set of characters for
        /// trimming; the two agree for a single plain character such as ';'. Input holding only
        /// separators returns empty, and any exception also yields empty.
        /// </summary>
        public static string RemoveDups(string item, string separater)
        {
            string cleanItem = string.Empty;

            try
            {
                if (item.Trim(separater.ToCharArray()) != "")
                {
                    string[] items = System.Text.RegularExpressions.Regex.Split(item, separater);
                    string[] fItems = Utility.RemoveDups(items, false);

                    foreach (string s1 in fItems)
                    {
                        cleanItem += s1 + separater;
                    }
                    cleanItem = cleanItem.Trim(separater.ToCharArray());

                }

            }
            catch
            {

            }

            return cleanItem;
        }

        /// <summary>
        /// Keeps only the items of inputStr that appear as whole tokens in CompareStr; separater is
        /// split on as a regular-expression pattern.
        /// </summary>
        public static string RemoveDups(string inputStr, string CompareStr, string separater)
        {

            string cleanItem = string.Empty;
            string[] items = System.Text.RegularExpressions.Regex.Split(inputStr, separater);


            foreach (string s1 in items)
            {
                if (IsInCSVString(s1, CompareStr))
                {
                    cleanItem += s1 + @",";
                }
                cleanItem = CleanString(cleanItem);

            }

            return cleanItem;

        }
        #endregion
        #region GetRandomNumber
        /// <summary>
        /// Returns one cryptographically random byte as 0 to 255, or 1 to 255 when noZeros is set.
        /// </summary>
        public static int GetRandomNumber(bool noZeros)
        {
            byte[] buffer = new byte[1];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();

            if (noZeros)
            {
                rng.GetNonZeroBytes(buffer);
            }
            else
            {
                rng.GetBytes(buffer);
            }

            return buffer[0]; //returns the random number
        }

        /// <summary>
        /// Reduces a random 32-bit value modulo high and takes the absolute value, giving 0 to
        /// high-1. high must be non-zero, or the modulo throws.
        /// </summary>
        public static int GetRandomNumber(int high)
        {
            byte[] buffer = new byte[4];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetBytes(buffer);
            int result = BitConverter.ToInt32(buffer, 0);
            return Math.Abs(result % high);
        }

        /// <summary>
        /// Uses the same GUID-seeded approach as RandomNumber, so low &lt;= value &lt; high.
        /// </summary>
        public static int GetRandomNumber(int low, int high)
        {
            Random rand = new Random(Guid.NewGuid().GetHashCode());
            return rand.Next(low, high);
        }

        /// <summary>
        /// Returns a value in [0, 1) from a GUID-seeded generator.
        /// </summary>
        public static double GetRandomNumber()
        {
            Random rand = new Random(Guid.NewGuid().GetHashCode());
            return rand.NextDouble();
        }

        #endregion

        #region GetSingularPlural

        public static string GetSingularPlural(object InputNo, string SingularWord, string PluralWord, string FormatString = "",
            bool ignoreNumber = false)
        {
            /*
             * Trick to add "s" after a word, avoid using this method. Example:
             * string messageNoun = "chair";
             * int quantity = 2;
             * messageNoun = messageNoun + ((quantity > 1)? "s" : string.Empty);
             * 
             * 
             * Usage:
             *  string.Format("{0} {1} found",
             *                 Utility.GetSingularPlural(dt01.Rows.Count, "record", "records"));
             */
            string strVal = string.Empty;
            double dVal = Utility.ToDouble(InputNo);

            if (FormatString != "") strVal = dVal.ToString(FormatString);
            else strVal = dVal.ToString();

            if (dVal == 1 || dVal == 0)
            {
                if (ignoreNumber) strVal = SingularWord;
                else strVal = strVal + " " + SingularWord;
            }
            else
            {
                if (ignoreNumber) strVal = PluralWord;
                else strVal = strVal + " " + PluralWord;
            }

            return strVal;
        }
        #endregion


        #region SetMaxLength

        /// <summary>
        /// Trims the text and cuts it to at most MaxLength characters; null becomes an empty
        /// string.
        /// </summary>
        public static string SetMaxLength(object inputStr, int MaxLength)
        {
            string output = Utility.ToStr(inputStr).Trim();
            if (output.Length > MaxLength) output = output.Substring(0, MaxLength);
            return output;
        }
        #endregion


        #region AppSettingFileContentToString

        //read the named file from the current directory and return its content as a string
        public static string AppSettingFileContentToString(string FileName)
        {
            // Throws if the file is missing, because StreamReader opens it directly.
            string xmlValues = string.Empty;
            string path = Path.Combine(Directory.GetCurrentDirectory(), FileName);
            TextReader sr = new StreamReader(path);
            xmlValues = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            return xmlValues;
        }
        #endregion

        #region xmlTagValue

        /// <summary>
        /// Finds the first opening and the first closing tag in the exact forms &lt;tag&gt; and
        /// &lt;/tag&gt;; tags with attributes and self-closing tags aren't recognised, and entities
        /// aren't decoded. A missing closing tag makes Substring throw, which is caught, so the
        /// result is empty. includeTag wraps the value back in both tags.
        /// </summary>
        public static string xmlTagValue(object xmlstr, string tagName, bool includeTag)
        {
            string xmlValue = string.Empty;

            try
            {
                if (xmlstr != null && xmlstr.ToString() != "")
                {
                    string s = xmlstr.ToString();
                    string tag1 = "<" + tagName + ">";
                    string tag2 = "</" + tagName + ">";
                    int tag1_i = s.IndexOf(tag1);
                    int tag2_i = s.IndexOf(tag2);
                    if (tag1_i >= 0)
                    {
                        tag1_i = tag1_i + tag1.Length;
                        xmlValue = s.Substring(tag1_i, tag2_i - tag1_i);

                        if (includeTag)
                        {
                            xmlValue = tag1 + xmlValue + tag2;
                        }

                    }
                }
            }
            catch
            {
            }


            return xmlValue;
        }

        public static string xmlTagValue(object xmlstr, string tagName)
        {
            // Returns the inner text only, without the surrounding tags.
            return xmlTagValue(xmlstr, tagName, false);

        }

        #endregion

        #region LineParser
        //We can't only split on comma because 
        //"abc,def",2222,3,444,"ghi,jk,l,mnopqrstu"
        //is valid CSV
        public static string[] LineParser(string CSVLine)
        {

            string[] output = null;
            // A comma is replaced only when the rest of the line after it holds an even number of
            // double quotes, which means the comma lies outside any quoted field. The replaced
            // commas become the split points, and quotes remain in the returned fields.
            Regex CSVCleanParser = new Regex(",(?=([^\"]*\"[^\"]*\")*(?![^\"]*\"))");
            string uniqueDelimitor = "!!~~~!!";
            string tempString = CSVCleanParser.Replace(CSVLine, uniqueDelimitor);

            output = Regex.Split(tempString, uniqueDelimitor);

            return output;
        }

        #endregion


        #region CleanEmailList
        /// <summary>
        /// Normalises a list separated by commas, whitespace or semicolons into one
        /// semicolon-separated list without duplicates. 'a, b;a' becomes 'a;;b;a', collapses to
        /// 'a;b;a', and de-duplication gives 'a;b'. Blank input returns empty; null throws.
        /// </summary>
        public static string CleanEmailList(string emailList)
        {
            string ret = string.Empty;
            if (emailList.Trim() != "")
            {
                //the email list may be delimitered by space, comma or semi-colon
                //so, replace comma and any white spaces with ";" 
                emailList = Regex.Replace(emailList, @"[,\s]", ";");

                //remove extra semi-colon
                while (emailList.IndexOf(";;") > 0)
                {
                    emailList = emailList.Replace(";;", ";");
                }

                //remove duplicates
                ret = RemoveDups(emailList, ";");
            }
            return ret;

        }

        #endregion


        /// <summary>
        /// A mail helper: the constructor loads the server, sender and default recipient from
        /// email.config, callers set the other properties, and Send cleans the lists and delivers
        /// synchronously.
        /// </summary>
        public class EmailNotification
        {
            public string From { get { return fromName; } set { fromName = value; } }
            public string To { get { return to; } set { to = value; } }
            public string CC { get { return cc; } set { cc = value; } }
            public string Subject { get { return subject; } set { subject = value; } }
            public string Body { get { return body; } set { body = value; } }
            public bool IsBodyHTML { get { return isBodyHTML; } set { isBodyHTML = value; } }
            /// <summary>
            /// Stays null until a Send call completes without throwing.
            /// </summary>
            public string SendMsg { get { return sendmsg; } }
            public string AttachmentFileList
            {
                get { return attachmentFileList; }
                set { attachmentFileList = value; }
            }


            private string sendmsg;
            private string smtpServer;
            private string fromName;

            private string to = string.Empty;
            private string cc = string.Empty;
            private string subject = string.Empty;
            private string body = string.Empty;
            private bool isBodyHTML = true;
            private string attachmentFileList = string.Empty;

            /// <summary>
            /// Reads the smtpServer, fromName and toName attributes of the MailServer element. A
            /// later MailServer element overrides an earlier one, and missing attributes leave
            /// null. Setting the resolver to null stops the reader from fetching external resources
            /// the file refers to.
            /// </summary>
            public EmailNotification()
            {
                //get the setting from the email.config file
                string fileName = Path.Combine(Directory.GetCurrentDirectory(), "email.config");
                using var xtr = new XmlTextReader(fileName);
                xtr.XmlResolver = null;
                while (xtr.Read())
                {
                    if (xtr.Name == "MailServer" && xtr.NodeType == XmlNodeType.Element)
                    {
                        smtpServer = xtr.GetAttribute("smtpServer");
                        fromName = xtr.GetAttribute("fromName");
                        to = xtr.GetAttribute("toName");
                    }
                }
                xtr.Close();
            }

            public void Send()
            {
                // An empty sender gets a fixed placeholder address so that MailAddress can be
                // built.
                if (string.IsNullOrEmpty(fromName))
                {
                    fromName = "Not specified <noreply@localhost>";
                }

                //Clean up email list...
                to = Utility.CleanEmailList(to);
                to = Utility.RemoveDups(to, ";");
                cc = Utility.CleanEmailList(cc);
                cc = Utility.RemoveDups(cc, ";");

                using SmtpClient smtpClient = new SmtpClient(smtpServer);
                using MailMessage mail = new MailMessage();

                //Setting up the addresses...
                mail.From = new MailAddress(fromName);
                // Empty pieces are skipped, so an empty to or cc list adds no recipients; a
                // malformed address makes Add throw.
                foreach (string s in to.Split(';'))
                {
                    if (s != string.Empty)
                    {
                        mail.To.Add(s);
                    }
                }
                foreach (string s in cc.Split(';'))
                {
                    if (s != string.Empty)
                    {
                        mail.CC.Add(s);
                    }
                }

                mail.Subject = subject;
                mail.IsBodyHtml = isBodyHTML;
                mail.Body = body;

                //Attachment
                attachmentFileList = CleanString(attachmentFileList);
                if (attachmentFileList != "")
                {
                    foreach (string s in attachmentFileList.Split(','))
                    {
                        //a missing or unreadable file fails the send
                        mail.Attachments.Add(new Attachment(s.Trim()));
                    }
                }
                //Sending email...
                smtpClient.Send(mail);
                // Reached only when the synchronous send above didn't throw.
                sendmsg = "Notification sent";


            }



        }
    }
}
