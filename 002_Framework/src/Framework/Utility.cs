/*
 * Static helpers shared across the program: converters that turn arbitrary objects into strings,
 * numbers, booleans and dates, mostly returning a default instead of throwing; routines for
 * comma-, semicolon- and pipe-delimited lists; random value generators; file, external-process and
 * plain-text XML readers; and an e-mail sender. Many list helpers go through IsInCSVString, which
 * matches whole items by wrapping both sides in commas, and through CleanString, which trims list
 * punctuation from the ends. EmailNotification reads its server settings when it is constructed,
 * and Send normalizes the recipients with CleanEmailList and RemoveDups before passing a
 * MailMessage to SmtpClient. Config files and helper executables are found relative to the
 * process's current directory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace CaltaFen.Framework
{
    public static class Utility
    {
        /// <summary>
        /// Convert.ToString turns null into an empty string, so null input returns "" rather than
        /// throwing, and the result is always trimmed.
        /// </summary>
        public static string ToStr(object inputObject)
        {
            string ret = string.Empty;

            try
            {
                ret = Convert.ToString(inputObject).Trim();
            }
            catch
            {
            }

            return ret;
        }
        /// <summary>
        /// Parses with the current culture. Null input throws inside the try, and any unparseable
        /// text also falls to the catch, so both return 0.
        /// </summary>
        public static double ToDouble(object num)
        {
            try
            {
                return double.Parse(num.ToString());
            }
            catch
            {
                return 0;
            }
        }
        public static decimal ToDecimal(object num)
        {
            try
            {
                return decimal.Parse(num.ToString());
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// "1" is checked first because Boolean.Parse accepts only "true" or "false", in any case.
        /// Null makes Convert.ToString return "", and the following inputValue.ToString() then
        /// throws, so null, "0", "yes" and any other text all end as false.
        /// </summary>
        public static bool ToBool(object inputValue)
        {
            bool ret = false;

            try
            {
                if (Convert.ToString(inputValue) == "1")
                {
                    ret = true;
                }
                else
                {
                    ret = Boolean.Parse(inputValue.ToString());
                }
            }
            catch
            {
            }

            return ret;
        }
        /// <summary>
        /// Displays Yes/No string based on boolean input
        /// </summary>
        /// <param name="inputValue">The Input Value</param>
        /// <param name="ShowYesNoText">Used to Overload,make it returns string</param>
        public static string ToBool(object inputValue, bool ShowYesNoText)
        {
            string ret = "No";

            try
            {
                if (ToBool(inputValue))
                    ret = "Yes";
            }
            catch
            {
            }

            return ret;
        }
        /// <summary>
        /// Convert.ToString(null) is "", which int.Parse rejects, so null gives 0; decimals such as
        /// "1.5" and values outside int range also give 0.
        /// </summary>
        public static int ToInt(object inputValue)
        {
            int ret = 0;

            try
            {
                ret = int.Parse(Convert.ToString(inputValue));
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Pairs a file's raw bytes with their SHA-256 digest, as filled by GetImageByteArray.
        /// </summary>
        public class FileByteArray
        {
            public byte[] FileByte { get; set; }
            /// <summary>
            /// Uppercase hex with the dashes removed, 64 characters for a SHA-256 digest.
            /// </summary>
            public string CheckSum { get; set; }
        }
        /// <summary>
        /// Returns null when the file does not exist, so callers must check for null before using
        /// FileByte. The whole file is read into a byte array sized to the stream length.
        /// </summary>
        public static Utility.FileByteArray GetImageByteArray(string ImageFilePath)
        {
            Utility.FileByteArray RetFile = new Utility.FileByteArray();
            if (File.Exists(ImageFilePath))
            {
                FileStream FileByteStream = new FileStream(ImageFilePath, FileMode.Open, FileAccess.Read);
                RetFile.FileByte = new byte[FileByteStream.Length];
                FileByteStream.Read(RetFile.FileByte, 0, Convert.ToInt32(FileByteStream.Length));

                SHA256Managed sha = new SHA256Managed();
                byte[] checksum = sha.ComputeHash(RetFile.FileByte);
                // BitConverter.ToString gives pairs like "AB-01-..."; removing the dashes leaves a
                // continuous hex string.
                RetFile.CheckSum = BitConverter.ToString(checksum).Replace("-", String.Empty);

                FileByteStream.Close();
                return RetFile;
            }
            else
                return null;
        }
        /// <summary>
        /// Runs the converter executable from the current directory and blocks until it exits. With
        /// no target path the source file is overwritten in place. Both paths are quoted in the
        /// argument string, so paths with spaces are passed as one argument each.
        /// </summary>
        public static void GetImageThumbnail(int ThumbnailMaxWidth, int ThumbnailMaxHeight, string SourcePath, string TargetPath = "")
        {
            if (TargetPath == "")
                TargetPath = SourcePath;

            string exeName = Path.Combine(Directory.GetCurrentDirectory(), "ImageMagickConvert.exe");

            Process processConvert = new Process();
            processConvert.StartInfo.FileName = exeName;
            // Example: 200, 150, "a.jpg", "b.jpg" produces "a.jpg" -thumbnail "200x150>" -quality
            // 75 -strip "b.jpg", each path in double quotes.
            processConvert.StartInfo.Arguments = string.Format("\"{0}\" -thumbnail \"{1}x{2}>\" -quality 75 -strip \"{3}\"",
                SourcePath, ThumbnailMaxWidth.ToString(), ThumbnailMaxHeight.ToString(), TargetPath);
            processConvert.Start();
            processConvert.WaitForExit();
            processConvert.Close();

        }

        /// <summary>
        /// Same flow as GetImageThumbnail but runs a command script, passing source, target, width
        /// and height in that order; only the paths are quoted.
        /// </summary>
        public static void ProcessPhoto(int ThumbnailMaxWidth, int ThumbnailMaxHeight, string SourcePath, string TargetPath = "")
        {
            if (TargetPath == "")
                TargetPath = SourcePath;

            string exeName = Path.Combine(Directory.GetCurrentDirectory(), "ProcessPhoto.cmd");

            Process processConvert = new Process();
            processConvert.StartInfo.FileName = exeName;
            processConvert.StartInfo.Arguments = string.Format("\"{0}\" \"{1}\" {2} {3}",
                SourcePath, TargetPath, ThumbnailMaxWidth.ToString(), ThumbnailMaxHeight.ToString());
            processConvert.Start();
            processConvert.WaitForExit();
            processConvert.Close();
        }
        /// <summary>
        /// Culture-dependent parse of the object's text; null throws inside the try and returns
        /// false.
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

        /// <summary>
        /// Returns "" for null, unparseable text, or a year outside 1902 through 2899, so
        /// DateTime.MinValue (year 1) prints as blank; the output format follows the current
        /// culture.
        /// </summary>
        public static string ToShortDateString(object inputDateTime)
        {
            string ret = string.Empty;

            try
            {
                DateTime dt = DateTime.Parse(inputDateTime.ToString());
                if (dt.Year > 1901 && dt.Year < 2900)
                {
                    ret = dt.ToShortDateString();
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Same parse and year window as ToShortDateString, producing the culture's short time
        /// format.
        /// </summary>
        public static string ToShortTimeString(object inputDateTime)
        {
            string ret = string.Empty;

            try
            {
                DateTime dt = DateTime.Parse(inputDateTime.ToString());
                if (dt.Year > 1901 && dt.Year < 2900)
                {
                    ret = dt.ToShortTimeString();
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Same parse and year window as ToShortDateString, producing the culture's long date
        /// format.
        /// </summary>
        public static string ToLongDateString(object inputDateTime)
        {
            string ret = string.Empty;

            try
            {
                DateTime dt = DateTime.Parse(inputDateTime.ToString());
                if (dt.Year > 1901 && dt.Year < 2900)
                {
                    ret = dt.ToLongDateString();
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Same parse and year window as ToShortDateString, producing the culture's long time
        /// format.
        /// </summary>
        public static string ToLongTimeString(object inputDateTime)
        {
            string ret = string.Empty;

            try
            {
                DateTime dt = DateTime.Parse(inputDateTime.ToString());
                if (dt.Year > 1901 && dt.Year < 2900)
                {
                    ret = dt.ToLongTimeString();
                }
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Calculates the difference between two dates based on the interval specified.
        /// </summary>
        /// <param name="howtocompare">String. A value specifying the interval 
        /// of time by which to increment, returned as: h = hour, m = minute, s = second,
        ///  t= tick, mm= millisecond, yyyy=calendar year, q=quarter, or d = day of the year.</param>
        /// <param name="startDate">DateTime. The first date to compare.</param>
        /// <param name="endDate">DateTime. The second date to compare.</param>
        /// <returns>Double</returns>
        public static double DateDiff(string howtocompare, DateTime startDate, DateTime endDate)
        {
            double diff = 0;
            try
            {
                // End minus start, so the result is negative when endDate comes before startDate.
                TimeSpan TS = new TimeSpan(endDate.Ticks - startDate.Ticks);
                switch (howtocompare.ToLower())
                {
                    case "h":
                        diff = Convert.ToDouble(TS.TotalHours);
                        break;
                    case "m":
                        diff = Convert.ToDouble(TS.TotalMinutes);
                        break;
                    case "s":
                        diff = Convert.ToDouble(TS.TotalSeconds);
                        break;
                    case "t":
                        diff = Convert.ToDouble(TS.Ticks);
                        break;
                    case "mm":
                        diff = Convert.ToDouble(TS.TotalMilliseconds);
                        break;
                    case "yyyy":
                        // Uses a fixed 365-day year, so 730 days gives 2.0 and leap days make
                        // results drift slightly.
                        diff = Convert.ToDouble(TS.TotalDays / 365);
                        break;
                    case "q":
                        // Quarters are years times 4: 730 days gives 730 / 365 * 4 = 8.
                        diff = Convert.ToDouble(TS.TotalDays / 365 * 4);
                        break;
                    default:
                        diff = Convert.ToDouble(TS.TotalDays);
                        break;
                }
            }
            catch
            {
                // Reached when the interval code is null and ToLower throws; -1 is the error
                // marker.
                diff = -1;
            }
            return diff;
        }

        /// <summary>
        /// Splits minutes into days, hours and minutes with singular or plural labels. The
        /// thresholds are strict, so exactly 1440 minutes is written as "24 hrs " and exactly 60 as
        /// "60 mins". Example: 1505 gives 1 day with 65 left, then 1 hr with 5 left, so "1 day 1 hr
        /// 5 mins". Parts end with a trailing space when the minutes part is empty, as in 120
        /// giving "2 hrs ".
        /// </summary>
        public static string ToDurationStr(int inputMinutes)
        {
            string ret = string.Empty;

            // Zero and negative inputs both give the fixed "< 1 min" text.
            if (inputMinutes < 1)
            {
                ret = "< 1 min";
            }
            else
            {
                if (inputMinutes > 1440)
                {
                    int tempDays = inputMinutes / 1440;
                    if (tempDays != 0)
                    {
                        if (tempDays > 1)
                        {
                            ret = tempDays.ToString() + " days ";
                        }
                        else
                        {
                            ret = tempDays.ToString() + " day ";
                        }
                    }

                    inputMinutes = inputMinutes % 1440;
                }

                if (inputMinutes > 60)
                {
                    int tempHours = inputMinutes / 60;
                    if (tempHours != 0)
                    {
                        if (tempHours > 1)
                        {
                            ret = ret + tempHours.ToString() + " hrs ";
                        }
                        else
                        {
                            ret = ret + tempHours.ToString() + " hr ";
                        }
                    }

                    inputMinutes = inputMinutes % 60;
                }

                if (inputMinutes != 0)
                {
                    if (inputMinutes > 1)
                    {
                        ret = ret + inputMinutes.ToString() + " mins";
                    }
                    else
                    {
                        ret = ret + inputMinutes.ToString() + " min";
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns DateTime.MinValue for null, empty or unparseable input, so callers can test
        /// against MinValue instead of catching exceptions.
        /// </summary>
        public static DateTime ToDateTimeValue(object inputDateTime)
        {
            DateTime dt = DateTime.MinValue;

            try
            {
                if (inputDateTime != null && inputDateTime.ToString() != "")
                {
                    dt = DateTime.Parse(inputDateTime.ToString());
                }
            }
            catch
            {
            }

            return dt;
        }
        /// <summary>
        /// Determines whether or not a string has numbers only
        /// </summary>
        /// <param name="num">Input</param>
        public static bool IsNumeric(object num)
        {
            bool ret = false;

            if (num != null)
            {
                Match mt = Regex.Match(num.ToString(), @"\D");

                if (!mt.Success)
                    ret = true;
            }
            return ret;
        }


        /// <summary>
        /// Reads the value after "Heading: " up to the next pipe or the end of the string. Example:
        /// "Name: Bob|Age: 5" with heading "Name" finds the start at 0 and the pipe at 9, cuts
        /// "Name: Bob", then drops the 6-character heading to return "Bob". A missing heading
        /// returns "".
        /// </summary>
        public static string GetMultiValueStr(string MultiValueString, string Heading)
        {
            string ret = string.Empty;
            string delimiter = "|";
            Heading = Heading + ": ";
            int subStringStart = MultiValueString.IndexOf(Heading);
            if (subStringStart >= 0)
            {
                int subStringEnd = MultiValueString.IndexOf(delimiter, subStringStart);
                ret = MultiValueString.Substring(subStringStart, (subStringEnd >= 0 ? subStringEnd : MultiValueString.Length) - subStringStart);
                // ret always starts with the heading, so IndexOf is 0 here and the length left is
                // ret.Length minus the heading length.
                ret = ret.Substring(ret.IndexOf(Heading) + Heading.Length, ret.Length - Heading.Length);
            }

            return ret;
        }

        /// <summary>
        /// Func checking whether a value is in the grouping of a list of objects
        /// </summary>
        /// <param name="findItem">Code type to be compared for</param>
        /// <param name="findString">Single string containing all code types</param>
        /// <returns>Returns bool for whether code type is in find string</returns>
        public static bool IsInStringArray(string findItem, string findString, string delimitor)
        {
            bool ret = false;
            if ((findString != "") && (findItem != ""))
            {
                string[] items = Regex.Split(findString, delimitor);
                foreach (var s in items)
                {
                    if (s == findItem)
                    {
                        ret = true;
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// Func to find the differences between two comm delim lists
        /// </summary>
        /// <param name="str1">First list</param>
        /// <param name="str2">Second list</param>
        /// <param name="findDiff">true - find the difference; false - find common</param>
        /// <returns>Difference in the first list based on second</returns>
        public static string CompareTwoString(string str1, string str2, bool findDiff)
        {
            str1 = str1.Trim(',', ' ');
            str2 = str2.Trim(',', ' ');

            string[] uid1 = str1.Split(',');
            string retStr = string.Empty;

            for (int i = 0; i < uid1.Length; i++)
            {
                if (findDiff)
                {
                    if (!IsInCSVString(uid1[i], str2))
                    {
                        retStr = retStr + uid1[i] + ",";
                    }
                }
                else
                {
                    if (IsInCSVString(uid1[i], str2))
                    {
                        retStr = retStr + uid1[i] + ",";
                    }
                }
            }

            return retStr.Trim(',');

        }

        public static string CompareTwoString(string str1, string str2)
        {
            return CompareTwoString(str1, str2, true);
        }

        /// <summary>
        /// Treats uid (comma separated) and uname (semicolon separated) as parallel lists matched
        /// by position, and drops each pair whose id appears in compareStr. uname needs at least as
        /// many entries as uid, or indexing past its end throws. Returns the ids in slot 0 and the
        /// names in slot 1.
        /// </summary>
        public static string[] RemoveDuplicateIDs(string uid, string uname, string compareStr)
        {
            string[] retArry = new string[2];
            retArry[0] = string.Empty;
            retArry[1] = string.Empty;

            string[] uidArry = uid.Split(',');
            string[] unAmeArry = uname.Split(';');

            for (int i = 0; i < uidArry.Length; i++)
            {
                if (!IsInCSVString(uidArry[i], compareStr))
                {
                    retArry[0] = retArry[0] + uidArry[i] + ",";
                    retArry[1] = retArry[1] + unAmeArry[i] + ";";
                }
            }

            retArry[0] = retArry[0].Trim(',');
            retArry[1] = retArry[1].Trim(';');

            return retArry;

        }

        /// <summary>
        /// Keeps the ids from uid that IsInCSVString does not find in compareStr; "1,2,3" against
        /// "2,4" gives "1,3".
        /// </summary>
        public static string RemoveDuplicateIDs(string uid, string compareStr)
        {

            string ret = string.Empty;


            string[] uidArry = uid.Split(',');

            for (int i = 0; i < uidArry.Length; i++)
            {
                if (!IsInCSVString(uidArry[i], compareStr))
                {
                    ret = ret + uidArry[i] + ",";
                }
            }

            return ret.Trim(',');

        }

        /// <summary>
        /// Compare two comma delimited list and return common items.
        /// </summary>
        public static string GetDuplicatedIDs(string NewIDList, string OldIDList)
        {

            string ret = string.Empty;


            string[] NewIDArry = NewIDList.Split(',');

            for (int i = 0; i < NewIDArry.Length; i++)
            {
                if (IsInCSVString(NewIDArry[i], OldIDList))
                {
                    ret = ret + NewIDArry[i] + ",";
                }
            }

            return ret.Trim(',');

        }

        /// <summary>
        /// Func checking whether a value is in comm separated code string
        /// </summary>
        /// <param name="findItem">Code type to be compared for</param>
        /// <param name="findString">Single string containing all code types</param>
        /// <returns>Returns bool for whether code type is in find string</returns>
        public static bool IsInCSVString(string findItem, string findString)
        {
            bool ret = false;
            if ((findString != "") && (findItem != ""))
            {
                // Edge commas are removed first so an input like ",a,b," does not end up with
                // doubled commas that would break the wrapping.
                findString = findString.Trim(',');
                findString = findString.Insert(0, ",");
                findString = findString.Insert(findString.Length, ",");
                findItem = "," + findItem + ",";
                int IsInList = findString.IndexOf(findItem);
                if (IsInList >= 0)
                {
                    ret = true;
                }
            }

            return ret;
        }
        /// <summary>
        /// Func checking whether a value occurs in a multi-value string
        /// </summary>
        /// <param name="MultiValueStr">Multi-value string to search in</param>
        /// <param name="findstr">Value to be looked for</param>
        /// <returns>Returns bool for whether the value is in the multi-value string</returns>
        public static bool IsInMultiValueString(string MultiValueStr, string findstr)
        {
            bool ret = false;
            if (MultiValueStr.IndexOf(findstr) >= 0)
            {
                ret = true;
            }

            return ret;
        }
        /// <summary>
        /// Drops trailing pipes and replaces the remaining ones with the separator: "a|b|c|" with
        /// ", " gives "a, b, c". Null input throws.
        /// </summary>
        public static string ConvertMultiValueString(object MultiValueStr, string Seperator)
        {
            string MultiStr = string.Empty;

            MultiStr = MultiValueStr.ToString().Trim();
            if (MultiStr != "")
            {
                MultiStr = MultiStr.TrimEnd('|').Replace("|", Seperator);
            }

            return MultiStr;

        }

        /// <summary>
        /// 32 lowercase hex characters, because the dashes are removed from the GUID's default text
        /// form.
        /// </summary>
        public static string randomGUID()
        {
            return System.Guid.NewGuid().ToString().Replace("-", string.Empty);
        }

        /// <summary>
        /// Seeding from a GUID hash gives calls made close together different seeds. max is
        /// exclusive, and min greater than max throws.
        /// </summary>
        public static int RandomNumber(int min, int max)
        {
            Random random = new Random(Guid.NewGuid().GetHashCode());
            return random.Next(min, max);
        }

        /// <summary>
        /// Generates a random string with the given length
        /// </summary>
        /// <param name="size">Size of the string</param>
        /// <param name="lowerCase">If true, generate lowercase string</param>
        /// <returns>Random string</returns>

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


        /// <summary>
        /// Func removes an item from a Comm sep string
        /// </summary>
        public static string DeleteFromCSVString(string findItem, string findString)
        {
            string val = string.Empty;
            if ((findString != "") && (findItem != ""))
            {
                findString = findString.Trim(',');
                findString = findString.Insert(0, ",");
                findString = findString.Insert(findString.Length, ",");
                findItem = "," + findItem + ",";
                int IsInList = findString.IndexOf(findItem);
                if (IsInList >= 0)
                {
                    // Removing Length - 1 characters leaves the trailing comma of the match in
                    // place, so the items on either side stay separated.
                    val = findString.Remove(IsInList, findItem.Length - 1).Trim(',');
                }
                else
                {
                    val = findString.Trim(',');
                }
            }
            else
            {
                val = findString;
            }

            return val;
        }

        /// <summary>
        /// Formats with the current culture's currency pattern; null or unparseable input returns
        /// "".
        /// </summary>
        public static string ToCurrencyString(object amount)
        {
            string ret = string.Empty;

            try
            {
                ret = double.Parse(amount.ToString()).ToString("C");
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Collapses only runs of space characters, repeating until no double space is left, so
        /// four spaces become one. Tabs and newlines are untouched, and null throws on the Length
        /// check.
        /// </summary>
        public static string RemoveWhiteSpace(string str)
        {
            if (str.Length > 0)
            {
                while (str.IndexOf("  ") >= 0) // two white spaces
                    str = str.Replace("  ", " ");
            }

            return str;
        }

        /// <summary>
        /// Removes duplicates from the array.
        /// Optional sort
        /// </summary>
        public static string[] RemoveDups(string[] items, bool sort)
        {
            ArrayList tmp = new ArrayList();

            for (int i = 0; i < items.Length; i++)
            {
                if (!tmp.Contains(items[i].Trim()))
                {
                    tmp.Add(items[i].Trim());
                }
            }

            if (sort)
                tmp.Sort();


            string[] res = new string[tmp.Count];
            tmp.CopyTo(res);

            return res;
        }
        /// <summary>
        /// separater is used both as a regex pattern for splitting and as a set of characters to
        /// trim. Example: "a;b;a;" splits into "a","b","a","", dedupes to "a","b","", joins as
        /// "a;b;;" and trims to "a;b". Input made only of separators returns "", and any exception
        /// also returns "".
        /// </summary>
        public static string RemoveDups(string item, string separater)
        {
            string ret = string.Empty;

            try
            {
                if (item.Trim(separater.ToCharArray()) != string.Empty)
                {
                    string[] inputArry = System.Text.RegularExpressions.Regex.Split(item, separater);
                    string[] outputarry = Utility.RemoveDups(inputArry, false);

                    foreach (string output in outputarry)
                    {
                        ret = ret + output + separater;
                    }

                    ret = ret.Trim(separater.ToCharArray());
                }

            }
            catch
            {
            }
            return ret;
        }
        /// <summary>
        /// Keeps the items of inputStr that IsInCSVString finds in CompareStr. Each kept item is
        /// appended with a comma whatever the separator, and CleanString runs on the running result
        /// after every item.
        /// </summary>
        public static string RemoveDups(string inputStr, string CompareStr, string separater)
        {
            string ret = string.Empty;

            foreach (string Item in System.Text.RegularExpressions.Regex.Split(inputStr, separater))
            {
                if (Utility.IsInCSVString(Item, CompareStr))
                {
                    ret = ret + Item + ",";
                }
                ret = Utility.CleanString(ret);
            }
            return ret;
        }

        /// <summary>
        /// Returns one cryptographically random byte, so 0 to 255, or 1 to 255 when noZeros is set.
        /// </summary>
        public static int GetRandomNumber(bool noZeros)
        {
            byte[] randomNumber = new byte[1];

            RNGCryptoServiceProvider Gen = new RNGCryptoServiceProvider();

            if (noZeros)
            {
                Gen.GetNonZeroBytes(randomNumber);
            }
            else
            {
                Gen.GetBytes(randomNumber);
            }

            return randomNumber[0];
        }

        // This will return a ramdom value between 0 and high exclusive
        public static int GetRandomNumber(int high)
        {
            byte[] val = new byte[4];
            RNGCryptoServiceProvider Gen = new RNGCryptoServiceProvider();

            Gen.GetBytes(val);

            int i = BitConverter.ToInt32(val, 0);

            return Math.Abs(i % high);
        }
        /// <summary>
        /// Same GUID-seeded Random as RandomNumber; high is exclusive.
        /// </summary>
        public static int GetRandomNumber(int low, int high)
        {
            Random random = new Random(Guid.NewGuid().GetHashCode());

            return random.Next(low, high);

        }

        /// <summary>
        /// Returns a value in [0, 1) from a GUID-seeded Random.
        /// </summary>
        public static double GetRandomNumber()
        {
            Random random = new Random(Guid.NewGuid().GetHashCode());

            return random.NextDouble();
        }

        public static string GetSingularPlural(object InputNo, string SingularWord, string PluralWord, string FormatString = "", bool ignoreNumber = false)
        {
            string retStr = string.Empty;
            double inputDouble = ToDouble(InputNo);

            if (FormatString != "")
                retStr = inputDouble.ToString(FormatString);
            else
                retStr = inputDouble.ToString();

            if (inputDouble == 1 || inputDouble == 0)
            {
                if (ignoreNumber)
                    retStr = SingularWord;
                else
                    retStr = retStr + " " + SingularWord;
            }
            else
            {
                if (ignoreNumber)
                    retStr = PluralWord;
                else
                    retStr = retStr + " " + PluralWord;
            }

            return retStr;
        }

        /// <summary>
        /// Null becomes "" through ToStr. The text is trimmed before its length is checked, and
        /// MaxLength must not be negative, since Substring would throw.
        /// </summary>
        public static string SetMaxLength(object inputStr, int MaxLength)
        {
            string ret = Utility.ToStr(inputStr).Trim();

            if (ret.Length > MaxLength)
                ret = ret.Substring(0, MaxLength);

            return ret;
        }

        /// <summary>
        /// Reads the whole file as text from the current directory; if FileName is already rooted,
        /// Path.Combine returns it unchanged. A missing file throws to the caller.
        /// </summary>
        public static string AppSettingFileContentToString(string FileName)
        {
            string ret = string.Empty;

            string sXMLFile = Path.Combine(Directory.GetCurrentDirectory(), FileName);

            TextReader tr = new StreamReader(sXMLFile);
            ret = tr.ReadToEnd();
            tr.Close();
            tr.Dispose();

            return ret;
        }

        /// <summary>
        /// A plain text search, not an XML parse: it finds the first "&lt;tag&gt;" exactly as
        /// written, so tags with attributes are not matched. If the closing tag is missing or comes
        /// before the opening one, Substring throws and the catch returns "". includeTag wraps the
        /// result in the tags again.
        /// </summary>
        public static string xmlTagValue(object xmlstr, string tagName, bool includeTag)
        {
            string ret = string.Empty;
            try
            {

                if ((xmlstr != null) && (xmlstr.ToString() != ""))
                {
                    string txt = xmlstr.ToString();
                    string str1 = "<" + tagName + ">";
                    string str2 = "</" + tagName + ">";
                    int i1 = txt.IndexOf(str1);
                    int i2 = txt.IndexOf(str2);
                    if (i1 >= 0)
                    {
                        i1 = i1 + str1.Length;
                        ret = txt.Substring(i1, i2 - i1);
                        if (includeTag)
                        {
                            ret = str1 + ret + str2;
                        }
                    }
                }
            }
            catch
            {
            }

            return ret;
        }

        public static string xmlTagValue(object xmlstr, string tagName)
        {
            return xmlTagValue(xmlstr, tagName, false);
        }

        /// <summary>
        /// The pattern matches commas followed by an even number of double quotes up to the end of
        /// the line, meaning commas outside quoted fields. They are replaced with a marker and then
        /// split on it. Example: a,"b,c",d gives a | "b,c" | d, with the quotes kept in the field.
        /// Lines containing the marker text itself would split wrongly.
        /// </summary>
        public static string[] LineParser(string CSVLine)
        {
            string[] inputArray = null;
            // create a REGEX Object with the delimeters reg Ex pattern
            System.Text.RegularExpressions.Regex commaPattern = new System.Text.RegularExpressions.Regex(",(?=([^\"]*\"[^\"]*\")*(?![^\"]*\"))");
            string CustomDelimiter = "!!~~~!!";


            // replace those matches with a custom delimiter
            string inputProcessed = commaPattern.Replace(CSVLine, CustomDelimiter);



            // split the input using the custom delimit

            inputArray = Regex.Split(inputProcessed, CustomDelimiter);

            return inputArray;
        }

        /// <summary>
        /// Clean the input email list. All semi-colons are normalized,
        /// removes duplicate entries and white spaces
        /// </summary>
        public static string CleanEmailList(string emailList)
        {
            string retStr = string.Empty;
            if (emailList.Trim() != "")
            {
                emailList = System.Text.RegularExpressions.Regex.Replace(emailList, @"[,\s]", ";");
                // The > 0 test skips a ";;" at index 0, but RemoveDups trims leading separators
                // afterwards anyway.
                while (emailList.IndexOf(";;") > 0)
                    emailList = emailList.Replace(";;", ";");

                retStr = RemoveDups(emailList, ";");
            }
            return retStr;
        }

        /// <summary>
        /// Email parameter and related functions
        /// </summary>
        public class EmailNotification
        {
            private string sendmsg;
            private string smtpServer;

            private string fromName;
            public string From
            {
                get { return fromName; }
                set { fromName = value; }
            }

            private string to = string.Empty;
            /// <summary>
            /// Email addresses should be separated by semi-colon
            /// </summary>
            public string To
            {
                get { return to; }
                set { to = value; }
            }


            private string cc = string.Empty;
            /// <summary>
            /// Email addresses should be separated by semi-colon
            /// </summary>
            public string CC
            {
                get { return cc; }
                set { cc = value; }
            }

            private string subject = string.Empty;
            public string Subject
            {
                get { return subject; }
                set { subject = value; }
            }

            private string body = string.Empty;
            public string Body
            {
                get { return body; }
                set { body = value; }
            }


            private bool isBodyHTML = true;
            public bool IsBodyHTML
            {
                get { return isBodyHTML; }
                set { isBodyHTML = value; }
            }

            /// <summary>
            /// Stays null until Send finishes without an exception.
            /// </summary>
            public string SendMsg
            {
                get { return sendmsg; }
            }

            private string attachmentFileList = string.Empty;
            /// <summary>
            /// files to attach - separate with a comma
            /// </summary>
            public string AttachmentFileList
            {
                get { return attachmentFileList; }
                set { attachmentFileList = value; }
            }


            /// <summary>
            /// Initialize email settings
            /// </summary>
            public EmailNotification()
            {
                // Reads MailServer elements from email.config in the current directory. If several
                // exist, the last one wins, and a missing attribute sets its field to null.
                string ConfigFile = Path.Combine(Directory.GetCurrentDirectory(), "email.config");

                using XmlTextReader reader = new XmlTextReader(ConfigFile);
                // With no resolver the reader does not fetch external resources referenced by the
                // config file.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if (reader.Name == "MailServer" && reader.NodeType == XmlNodeType.Element)
                    {
                        smtpServer = reader.GetAttribute("smtpServer");
                        fromName = reader.GetAttribute("fromName");
                        to = reader.GetAttribute("toName");
                    }
                }
                reader.Close();
            }

            /// <summary>
            /// Address lists are normalized before use, so callers may separate addresses with
            /// commas, spaces or semicolons. Attachments are comma-separated paths, and each must
            /// exist when the Attachment is created. Network or address errors propagate out of
            /// Send.
            /// </summary>
            public void Send()
            {
                if (string.IsNullOrEmpty(fromName))
                {
                    // Used only when no sender came from the config file or the From property,
                    // because MailAddress needs a value.
                    fromName = "Not specified <noreply@localhost>";
                }

                to = CleanEmailList(to);
                to = RemoveDups(to, ";");
                cc = CleanEmailList(cc);
                cc = RemoveDups(cc, ";");


                using SmtpClient smtp = new SmtpClient(smtpServer);

                //Build Mail Message
                using MailMessage mm = new MailMessage();
                mm.From = new MailAddress(fromName);
                foreach (string emailAddr in to.Split(';'))
                {
                    if (emailAddr != string.Empty)
                    {
                        mm.To.Add(emailAddr);
                    }
                }

                foreach (string emailAddr in cc.Split(';'))
                {
                    if (emailAddr != string.Empty)
                    {
                        mm.CC.Add(emailAddr);
                    }
                }

                mm.Subject = subject;
                mm.IsBodyHtml = isBodyHTML;
                mm.Body = body;
                // CleanString removes edge punctuation so a trailing comma does not produce an
                // empty attachment path.
                attachmentFileList = Utility.CleanString(attachmentFileList);
                if (attachmentFileList != "")
                {
                    foreach (string fileName in attachmentFileList.Split(','))
                    {
                        mm.Attachments.Add(new Attachment(fileName.Trim()));
                    }
                }

                //Send it
                smtp.Send(mm);
                sendmsg = "Notification sent";
            }
        }

        /// <summary>
        /// Clleans new line returned from REGEX parser
        /// </summary>
        public static string CleanString(string inputStr)
        {
            string ret = inputStr;
            ret = System.Text.RegularExpressions.Regex.Replace(ret, @"\r\n\s", "");

            ret = ret.Trim(',', ' ', ';', ':', '|');


            return ret;
        }

    }
}
