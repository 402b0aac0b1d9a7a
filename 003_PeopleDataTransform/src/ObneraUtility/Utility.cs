/*
 * Static helpers that turn loosely typed values into strings, numbers, booleans and dates. They
 * also format dates and durations, filter comma- or pipe-delimited ID and e-mail lists, make
 * random values, read delimited files into a DataTable and send SMTP mail. Most converters wrap
 * parsing in try/catch and fall back to an empty string, zero, false or DateTime.MinValue instead
 * of throwing. The list helpers rely on IsInCSVString, which wraps both sides in commas for
 * whole-item matching. EmailNotification chains CleanEmailList and RemoveDups to normalize
 * recipients before Send adds them to a MailMessage.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;


public static class Utility
{
	#region  Convertors

	/// <summary>
	/// Returns the trimmed text of the input; a null input throws inside the try and gives an empty
	/// string.
	/// </summary>
	public static string ToStr(object inputObject)
	{
		string val = string.Empty;

		try
		{
            val = inputObject.ToString().Trim();
		}
		catch
		{
		}
		return val;
	}
    /// <summary>
    /// Applies the same two steps as CleanString to any object, but returns an empty string for
    /// null instead of throwing.
    /// </summary>
    public static string ToCleanStr(object inputStr)
    {
        string val = string.Empty;
        try
        {
            val = inputStr.ToString();
            // Removes each CR LF pair together with the one whitespace character after it, e.g.
            // "a\r\n b" becomes "ab"; a CR LF followed by a non-space letter is kept.
            val = Regex.Replace(val, @"\r\n\s", "");
            // Only the ends are trimmed of these characters; separators inside the text stay.
            val = val.Trim(new char[] { ',', ' ', ';', ':', '|' });
        }
        catch { }
        return val;
    }

    /// <summary>
    /// Parses under the current culture; null, empty or non-numeric input returns 0, the same value
    /// as a real zero.
    /// </summary>
    public static double  ToDouble(object num)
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

	public static long ToLong(object num)
	{
		try
		{
			return long.Parse(num.ToString());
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
			return decimal.Zero;
		}

	}

    
	/// <summary>
	/// "1" and any casing of "true" give true; "0", "yes", null and anything else bool.Parse
	/// rejects give false.
	/// </summary>
	public static bool ToBool(object inputValue)
	{
		bool val = false;

		try
		{
			if (inputValue.ToString() == "1")
			{
				val = true;
			}
			else
			{
				val = bool.Parse(inputValue.ToString());
			}
		}
		catch
		{
		}

		return val;
	}



	/// <summary>
	/// The second argument is never read; the result is "Yes" when ToBool gives true and "No"
	/// otherwise.
	/// </summary>
	public static string ToBool(object inputValue, bool ShowYesNoText)
	{
		string val = "No";

		try
		{
			if (ToBool(inputValue))
				val = "Yes";
		}
		catch
		{
		}

		return val;
	}


	/// <summary>
	/// Returns 0 for null, decimals such as "3.5", or values beyond the int range.
	/// </summary>
	public static int ToInt(object inputValue)
	{
		int val = 0;
		try
		{

			val = int.Parse(inputValue.ToString());
		}
		catch
		{
		}


		return val;
	}

	#endregion

    /// <summary>
    /// Reads the whole file into memory in one call, or returns null when the path doesn't exist.
    /// </summary>
    public static byte[] GetImageByteArray( string ImageFilePath) 
    {
        if (File.Exists(ImageFilePath))
        {
            using var fileStream = new FileStream(ImageFilePath, FileMode.Open, FileAccess.Read);
            var imageData = new Byte[fileStream.Length];
            fileStream.Read(imageData, 0, Convert.ToInt32(fileStream.Length));
            return imageData;
        }
        else
            return null;
    }

    /// <summary>
    /// Runs ImageMagickConvert.exe from the working directory and blocks until it exits. The
    /// "WxH&gt;" geometry only shrinks images larger than the bounds, keeping the aspect ratio, and
    /// output is written at quality 75 with metadata stripped.
    /// </summary>
    public static void GetImageThumbnail(int ThumbnailMaxWidth, int ThumbnailMaxHeight, string SourcePath, string TargetPath = "")
    {
        // With no target the source image is overwritten in place.
        if (TargetPath == "")
            TargetPath = SourcePath;

        var curPath = Directory.GetCurrentDirectory();
        string myProcessPath = Path.Combine(curPath, "ImageMagickConvert.exe");
        
        System.Diagnostics.Process p = new System.Diagnostics.Process();
        p.StartInfo.FileName = myProcessPath;
        p.StartInfo.Arguments = string.Format("\"{0}\" -thumbnail \"{1}x{2}>\" -quality 75 -strip \"{3}\"", SourcePath,
            ThumbnailMaxWidth.ToString(), ThumbnailMaxHeight.ToString(), TargetPath);
        p.Start();

        p.WaitForExit();
        p.Close();
    }

    /// <summary>
    /// Hands source, target, width and height, in that order, to ProcessPhoto.cmd in the working
    /// directory and waits for it; an empty target means the source path.
    /// </summary>
    public static void ProcessPhoto(int ThumbnailMaxWidth, int ThumbnailMaxHeight, string SourcePath, string TargetPath = "")
    {
        if (TargetPath == "")
            TargetPath = SourcePath;
        
        var curPath = Directory.GetCurrentDirectory();
        string myProcessPath = Path.Combine(curPath, "ProcessPhoto.cmd");
        
        System.Diagnostics.Process p = new System.Diagnostics.Process();
        p.StartInfo.FileName = myProcessPath;
        p.StartInfo.Arguments = string.Format("\"{0}\" \"{1}\" {2} {3}", SourcePath,
            TargetPath, ThumbnailMaxWidth.ToString(), ThumbnailMaxHeight.ToString());
        p.Start();

        p.WaitForExit();
        p.Close();
    }


	#region  Date

	/// <summary>
	/// True when DateTime.Parse under the current culture accepts the value's text; null gives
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


	public static string ToShortDateString(object inputDateTime)
	{
		string val = string.Empty;
		try
		{
			DateTime dt = DateTime.Parse(inputDateTime.ToString());
			// Only years 1902 to 2899 are formatted; DateTime.MinValue and other dates outside
			// that window come back as an empty string.
			if ((dt.Year > 1901) & (dt.Year < 2900))
			{
				val = dt.ToShortDateString();
			}
		}
		catch
		{
		}

		return val;
	}

	/// <summary>
	/// Same parse and year window as ToShortDateString, formatted as a short time.
	/// </summary>
	public static string ToShortTimeString(object inputDateTime)
	{
		string val = string.Empty;
		try
		{
			DateTime dt = DateTime.Parse(inputDateTime.ToString());
			if ((dt.Year > 1901) & (dt.Year < 2900))
			{
				val = dt.ToShortTimeString();
			}
		}
		catch
		{
		}

		return val;
	}



	/// <summary>
	/// Same parse and year window as ToShortDateString, formatted as a long date.
	/// </summary>
	public static string ToLongDateString(object inputDateTime)
	{
		string val = string.Empty;
		try
		{
			DateTime dt = DateTime.Parse(inputDateTime.ToString());
			if ((dt.Year > 1901) & (dt.Year < 2900))
			{
				val = dt.ToLongDateString();
			}
		}
		catch
		{
		}

		return val;
	}

	/// <summary>
	/// Same parse and year window as ToShortDateString, formatted as a long time.
	/// </summary>
	public static string ToLongTimeString(object inputDateTime)
	{
		string val = string.Empty;
		try
		{
			DateTime dt = DateTime.Parse(inputDateTime.ToString());
			if ((dt.Year > 1901) & (dt.Year < 2900))
			{
				val = dt.ToLongTimeString();
			}
		}
		catch
		{
		}

		return val;
	}


	/// <summary>
	/// Unit codes, case-insensitive: "h" hours, "m" minutes, "s" seconds, "t" ticks, "mm"
	/// milliseconds, "yyyy" 365-day years, "q" quarters, anything else days. The result is negative
	/// when endDate is earlier.
	/// </summary>
	public static double DateDiff(string howtocompare, DateTime startDate, DateTime endDate)
	{
		double diff = 0;
		try
		{
			// E.g. two times 36 hours apart give 1.5 for the default day unit and 36 for "h".
			TimeSpan elapsed = new TimeSpan(endDate.Ticks - startDate.Ticks);

			switch (howtocompare.ToLower())
			{
				case "h":
					diff = Convert.ToDouble(elapsed.TotalHours);
					break;
				case "m":
					diff = Convert.ToDouble(elapsed.TotalMinutes);
					break;
				case "s":
					diff = Convert.ToDouble(elapsed.TotalSeconds);
					break;
				case "t":
					diff = Convert.ToDouble(elapsed.Ticks);
					break;
				case "mm":
					diff = Convert.ToDouble(elapsed.TotalMilliseconds);
					break;
				case "yyyy":
					diff = Convert.ToDouble(elapsed.TotalDays / 365.0);
					break;
				case "q":
					// Quarters are years times four, e.g. 730 days gives 2 for "yyyy" and 8 for
					// "q".
					diff = Convert.ToDouble(elapsed.TotalDays / 365.0 * 4.0);
					break;
				default:
					diff = Convert.ToDouble(elapsed.TotalDays);
					break;
			}
		}
		catch
		{
			// A null unit string lands here and returns -1.
			diff = -1;
		}

		return diff;
	}

	/// <summary>
	/// Builds text such as "2 days 3 hrs 5 mins". E.g. 3065 takes 2 days (2880), the remaining 185
	/// gives 3 hrs, and 5 mins are left over. When no minutes remain, the text ends with a space.
	/// </summary>
	public static string ToDurationStr(int inputMinutes)
	{
		string returnStr = string.Empty;

		if (inputMinutes < 1)
		{
			returnStr = "< 1 min";
		}
		else
		{
			// The strict test leaves exactly 1440 minutes for the hour step, which gives "24 hrs
			// ".
			if (inputMinutes > 1440)
			{
				int days = inputMinutes / 1440;
				if (days != 0)
				{
					if (days > 1)
					{
						returnStr = days + " days ";
					}
					else
					{
						returnStr = days + " day ";
					}

				}

				inputMinutes = inputMinutes % 1440;
			}

			// Likewise, exactly 60 minutes skips this step and prints "60 mins".
			if (inputMinutes > 60)
			{
				int hours = inputMinutes / 60;
				if (hours != 0)
				{
					if (hours > 1)
					{
						returnStr += hours + " hrs ";
					}
					else
					{
						returnStr += hours + " hr ";
					}

				}

				inputMinutes = inputMinutes % 60;
			}


			if (inputMinutes != 0)
			{
				if (inputMinutes > 1)
				{
					returnStr += inputMinutes + " mins";
				}
				else
				{
					returnStr += inputMinutes + " min";
				}

			}
		}

		return returnStr;
	}

	/// <summary>
	/// Returns DateTime.MinValue for null, empty or unparseable input rather than throwing.
	/// </summary>
	public static DateTime ToDateTimeValue(object inputDateTime)
	{
		DateTime date = DateTime.MinValue;

		try
		{
			if ((inputDateTime != null) && (inputDateTime.ToString() != ""))
			{
				date = DateTime.Parse(inputDateTime.ToString());
			}
		}
		catch
		{

		}

		return date;
	}

	#endregion

	public static bool IsNumeric(object num)
	{
		bool val = false;
		if (num != null)
		{
			Match match1;
			// True only when the text has no non-digit character, so "-5", "1.5" and " 7" are
			// false, while an empty string counts as numeric.
			match1 = Regex.Match(num.ToString(), @"\D");
			if (!match1.Success)
				val = true;
		}

		return val;
	}

	/// <summary>
	/// Returns the text after "Heading: " up to the next "|", or empty when the heading is absent.
	/// E.g. "Name: Ann|Age: 30" with "Age" takes "Age: 30" and strips the prefix to give "30".
	/// </summary>
	public static string GetMultiValueStr(string MultiValueString, string Heading)
	{
		string inputStr = string.Empty;
		string delimitor = "|";

		Heading += ": ";
		int index = MultiValueString.IndexOf(Heading);
		if (index >= 0)
		{
			int endIndex = MultiValueString.IndexOf(delimitor, index);
			inputStr = MultiValueString.Substring(index, (endIndex >= 0 ? endIndex : MultiValueString.Length) - index);
			// inputStr starts at the heading, so this only drops the "Heading: " prefix.
			inputStr = inputStr.Substring(inputStr.IndexOf(Heading) + Heading.Length,
				inputStr.Length - Heading.Length);
		}

		return inputStr;
	}



	public static bool IsInStringArray(string findItem, string findString, string delimitor)
	{
		bool val = false;

		if ((findString != "") & (findItem != ""))
		{
			// The delimiter is used as a regex pattern, so characters such as "|" or "." need
			// escaping by the caller; item matching is exact and case-sensitive.
			string[] myArray = Regex.Split(findString, delimitor);

			foreach (string i in myArray)
			{
				if (i == findItem)
				{
					val = true;
				}
			}

		}
		return val;
	}


	/// <summary>
	/// returns a list of items in Str 1 which are not in Str2
	/// </summary>
	/// <param name="str1"></param>
	/// <param name="str2"></param>
	/// <returns></returns>
	public static string CompareTwoString(string str1, string str2, bool findDiff)
	{
		//chop off the leading and trailing commas and spaces
		str1 = str1.Trim(new char[] { ',', ' ' });
		str2 = str2.Trim(new char[] { ',', ' ' });
		// Only str1 is split; str2 is searched as a whole by IsInCSVString. An item keeps any
		// space after its comma, so "a, b" yields " b", which matches only " b" in str2.
		string[] result = str1.Split(',');

		string returnStr = string.Empty;
		for (int i = 0; i < result.Length; i++)
		{
			// True keeps the items absent from str2; false keeps the items present in both. Either
			// way the result is in str1's order, with repeats kept.
			if (findDiff)
			{
				//if the item not in second string, Add the result in return str
				if (!(IsInCSVString(result[i], str2)))
				{
					returnStr += result[i] + ",";
				}
			}
			else
			{
				if (IsInCSVString(result[i], str2))
				{
					returnStr += result[i] + ",";
				}
			}
		}

		return returnStr.Trim(new char[] { ',' });
	}


	public static string CompareTwoString(string str1, string str2)
	{
		return CompareTwoString(str1, str2, true);
	}

	/// <summary>
	/// IDs split on commas and names split on semicolons are paired by position. Each ID found in
	/// compareStr is dropped along with its name, so the name list needs at least as many entries
	/// as the ID list.
	/// </summary>
	public static string[] RemoveDuplicateIDs(string uid, string uname, string compareStr)
	{
		string[] returnResult = new string[2];
		returnResult[0] = string.Empty;
		returnResult[1] = string.Empty;

		string[] uidarr = uid.Split(',');
		string[] unamearr = uname.Split(';');

		for (int i = 0; i < uidarr.Length; i++)
		{
			if (!(IsInCSVString(uidarr[i], compareStr)))
			{
				returnResult[0] += uidarr[i] + ",";
				returnResult[1] += unamearr[i] + ";";
			}
		}

		returnResult[0] = returnResult[0].Trim(new char[] { ',' });
		returnResult[1] = returnResult[1].Trim(new char[] { ';' });
		return returnResult;
	}

	/// <summary>
	/// Same filter for an ID list alone, e.g. "1,2,3" against "2" gives "1,3".
	/// </summary>
	public static string RemoveDuplicateIDs(string uid, string compareStr)
	{

		string result = string.Empty;

		string[] uidarr = uid.Split(',');

		for (int i = 0; i < uidarr.Length; i++)
		{
			if (!(IsInCSVString(uidarr[i], compareStr)))
			{
				result += uidarr[i] + ",";
			}
		}

		return result.Trim(new char[] { ',' });
	}

	/// <summary>
	/// Keeps the IDs of NewIDList that also occur in OldIDList, e.g. "1,2,3" against "3,4" gives
	/// "3".
	/// </summary>
	public static string GetDuplicatedIDs(string NewIDList, string OldIDList)
	{
		string result = string.Empty;

		string[] uidarr = NewIDList.Split(',');

		for (int i = 0; i < uidarr.Length; i++)
		{
			if ((IsInCSVString(uidarr[i], OldIDList)))
			{
				result += uidarr[i] + ",";
			}
		}

		return result.Trim(new char[] { ',' });
	}

	/// <summary>
	/// compare a string with comma separated string
	/// </summary>
	/// <param name="findItem"></param>
	/// <param name="findString"></param>
	/// <returns></returns>
	public static bool IsInCSVString(string findItem, string findString)
	{
		bool val = false;

		// An empty item or an empty list always gives false.
		if ((findString != "") & (findItem != ""))
		{
			//first remove leading and trailing comma
			findString = findString.Trim(new char[] { ',' });

			//insert comma at the begining and end of the string
			//so that it is easier to compare with individual pattern
			//e.g. when you search 23 from this array 23,231,322,
			//result is true but if searched parttern is converted to
			//,23, from 23 result will be fase.
			findString = findString.Insert(0, ",");
			findString = findString.Insert(findString.Length, ",");

			findItem = "," + findItem + ",";

			int index = findString.IndexOf(findItem);
			if (index >= 0)
			{
				val = true;
			}
		}

		return val;

	}

	public static bool IsInMultiValueString(string MultiValueStr, string findstr)
	{
		bool val = false;
		// Unlike IsInCSVString, this is a plain substring test, so "12" is found in "112|5".
		if (!(MultiValueStr.IndexOf(findstr) < 0))
		{
			val = true;
		}

		return val;
	}

	public static string ConvertMultiValueString(object MultiValueStr, string Seperator)
	{
		string val = string.Empty;
		val = MultiValueStr.ToString().Trim();

		if (val != "")
		{
			// Trailing pipes are dropped before the swap, e.g. "a|b|" with ", " gives "a, b"; a
			// null input throws at the ToString above.
			val = val.TrimEnd(new char[] { '|' }).Replace("|", Seperator);
		}

		return val;
	}

	/// <summary>
	/// Throws on null input; ToCleanStr does the same work on any object and returns empty instead.
	/// </summary>
	public static string CleanString(string inputStr)
	{
		inputStr = Regex.Replace(inputStr, @"\r\n\s", "");
		//atleast copied from outlook has that
		//System.Environment.NewLine is not matching with that

		//\r\n\s is catching the beginning of new lines after that the first
		//white space so using special cahr fixed issue

		return inputStr.Trim(new char[] { ',', ' ', ';', ':', '|' });
	}


	/// <summary>
	/// Holder pairing a file's bytes with a checksum string.
	/// </summary>
	public class FileByteArray
	{
		public byte[] FileByte { get; set; }
		public string CheckSum { get; set; }
	}

	#region  RandomNumber and String

	/// <summary>
	/// Gives 32 lowercase hex characters: a new GUID with its hyphens removed.
	/// </summary>
	public static string randomGUID()
    {
        string uniqueNumber = Guid.NewGuid().ToString();
        return uniqueNumber.Replace("-", string.Empty);
    }


    public static int RandomNumber(int min, int max)
    {
        // Each call seeds a fresh Random from a new GUID's hash, so back-to-back calls get
        // unrelated seeds; the result lies in [min, max).
        Random random = new Random(Guid.NewGuid().GetHashCode());
        return random.Next(min, max);
    }

 
	public static string RandomString(int size, bool lowerCase)
	{

		StringBuilder stringBuilder = new StringBuilder();
		Random random = new Random(Guid.NewGuid().GetHashCode());
		char singleChar;
		for (int i = 0; i < size; i++)
		{
			// 26 * NextDouble() + 65 floors to 65–90, the codes of 'A' to 'Z'.
			singleChar = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
			stringBuilder.Append(singleChar);
		}

		if (lowerCase)
			return stringBuilder.ToString().ToLower();
		else
			return stringBuilder.ToString();
	}



	#endregion

	/// <summary>
	/// Assumed item separater is ','
	/// input string doesn't contain any dot(.), asterish (*), or other characters which are
	/// special to regular expression we might need to add that control in future.
	/// </summary>
	/// <param name="findItem"></param>
	/// <param name="findString"></param>
	/// <returns></returns>
	public static string DeleteFromCSVString(string findItem, string findString)
	{
		// If the item is not found, the original string is returned with only its outer commas
		// trimmed.
		string val = findString;

		if ((findString != "") & (findItem != ""))
		{
			//first remove leading and trailing comma
			findString = findString.Trim(new char[] { ',' });

			//insert comma at the begining and end of the string
			//so that it is easier to compare with individual pattern
			//e.g. when you search 23 from this array 23,231,322,
			//result is true but if searched parttern is converted to
			//,23, from 23 result will be fase.
			findString = findString.Insert(0, ",");
			findString = findString.Insert(findString.Length, ",");

			findItem = "," + findItem + ",";

			int index = findString.IndexOf(findItem);

			if (index >= 0)
			{

				// Removes the item and the comma before it but keeps the one after. E.g. "23" in
				// "1,23,4" becomes ",1,23,4,", three characters are removed at index 2 to give
				// ",1,4,", and the final trim gives "1,4".
				val = findString.Remove(index, findItem.Length - 1);

			}
		}


		return val.Trim(new char[] { ',' });
	}



	public static string ToCurrencyString(object amount)
	{

		string val = string.Empty;

		try
		{
			// Uses the "C" format of the current culture, e.g. 1234.5 becomes "$1,234.50" under
			// en-US; unparseable input gives an empty string.
			val = double.Parse(amount.ToString()).ToString("C");
		}
		catch { }


		return val;

	}

	public static string RemoveWhiteSpace(string str)
	{
		if (str.Length > 0)
		{
			// Repeated replacement collapses any run of spaces, e.g. four spaces become two, then
			// one. Tabs and newlines are left alone and the ends are not trimmed.
			while (!((str.IndexOf("  ")) < 0))
			{
				str = str.Replace("  ", " ");
			}
		}

		return str;
	}



	/// <summary>
	/// Trims each item and keeps the first of each repeat in input order, optionally sorted by
	/// ArrayList's default comparer; comparison is case-sensitive, so "A" and "a" both stay.
	/// </summary>
	public static string[] RemoveDups(string[] items, bool sort)
	{
		ArrayList itemsList = new ArrayList();
		string[] returnArray;

		for (int i = 0; i < items.Length; i++)
		{
			if ((!itemsList.Contains(items[i].Trim())))
			{
				itemsList.Add(items[i].Trim());
			}
		}

		if (sort)
			itemsList.Sort();

		returnArray = new string[itemsList.Count];
		itemsList.CopyTo(returnArray);

		return returnArray;
	}

	/// <summary>
	/// The separator is a regex pattern for Split but a character set for Trim. E.g. "a;b;a;" with
	/// ";" splits into a, b, a and an empty item, and dedupes to "a;b". Any exception returns an
	/// empty string.
	/// </summary>
	public static string RemoveDups(string item, string separater)
	{
		string val = string.Empty;
		try
		{
			if (!(item.Trim(separater.ToCharArray()) == ""))
			{
				string[] temp = Regex.Split(item, separater);
				string[] returnData = RemoveDups(temp, false);

				foreach (string data in returnData)
				{
					val += data + separater;
				}

				val = val.Trim(separater.ToCharArray());
			}
		}
		catch { }
		return val;
	}

	public static string RemoveDups(string inputStr, string CompareStr, string separater)
	{
		string returnStr = string.Empty;

		string[] inputItems = Regex.Split(inputStr, separater);

		foreach (string item in inputItems)
		{
			if (IsInCSVString(item, CompareStr))
			{
				returnStr += item + ",";
			}
			returnStr = CleanString(returnStr);
		}

		return returnStr;
	}

	/// <summary>
	/// Returns one cryptographic random byte, 0–255, or 1–255 when noZeros is true.
	/// </summary>
	public static int GetRandomNumber(bool noZeros)
	{
		byte[] buffer = new byte[1];
		RNGCryptoServiceProvider generator = new RNGCryptoServiceProvider();

		if (noZeros)
		{
			generator.GetNonZeroBytes(buffer);
		}
		else
		{
			generator.GetBytes(buffer);
		}

		return buffer[0];

	}

	public static int GetRandomNumber(int high)
	{
		byte[] randomNumber = new byte[4];
		RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
		rng.GetBytes(randomNumber);

		int result = BitConverter.ToInt32(randomNumber, 0);

		// Folds a signed 32-bit random value into 0..high-1 with modulo and Math.Abs; a high of 0
		// throws DivideByZeroException.
		return Math.Abs(result % high);

	}


	public static int GetRandomNumber(int low, int high)
	{
		// Seeded from a GUID hash like RandomNumber; low is inclusive and high exclusive.
		Random generator = new Random(Guid.NewGuid().GetHashCode());

		return generator.Next(low, high);
	}

	public static double GetRandomNumber()
	{
		// Gives a value in [0, 1) from a GUID-seeded Random.
		Random generator = new Random(Guid.NewGuid().GetHashCode());
		return generator.NextDouble();
	}

	public static string GetSingularPlural(object InputNo, string SingularWord, string PluralWord, string FormatString = "", bool ignoreNumber = false)
	{
		//e.g: 10 Employees, 1 order, 
		string returnStr = string.Empty;

		double inputNum = ToDouble(InputNo);
		if (FormatString != "")
			returnStr = inputNum.ToString(FormatString);
		else
			returnStr = inputNum.ToString();

		// Both 0 and 1 take the singular word, e.g. 0 gives "0 order" and 2.5 gives "2.5 orders".
		// Non-numeric input counts as 0, and ignoreNumber returns only the word.
		if (inputNum == 1 || inputNum == 0)
		{
			if (ignoreNumber)
				returnStr = SingularWord;
			else
				returnStr = returnStr + " " + SingularWord;
		}
		else
		{
			if (ignoreNumber)
				returnStr = PluralWord;
			else
				returnStr = returnStr + " " + PluralWord;
		}

		return returnStr;
	}

	public static string SetMaxLength(object inputStr, int MaxLength)
	{
		// Trims first and then cuts to MaxLength characters; null becomes empty.
		string returnStr = ToStr(inputStr).Trim();
		if (returnStr.Length > MaxLength)
			returnStr = returnStr.Substring(0, MaxLength);

		return returnStr;
	}

	public static string AppSettingFileContentToString(string FileName)
	{
		string val = string.Empty;

		// Resolves the name against the working directory, not the executable folder; a missing
		// file throws.
		string fileName = Path.Combine(Directory.GetCurrentDirectory(), FileName);

		TextReader sr = new StreamReader(fileName);
		val = sr.ReadToEnd();
		sr.Close();
		sr.Dispose();
		return val;
	}

	/// <summary>
	/// the application's root folder, ending in a separator
	/// </summary>
	public static string GetAppPhysicalRootPath()
	{
		// BaseDirectory is the executable's folder, which can differ from the working directory
		// used by the file helpers above.
		string root = AppDomain.CurrentDomain.BaseDirectory;
		if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
			root += Path.DirectorySeparatorChar;
		return root;
	}

	/// <summary>
	/// read a delimited file into a DataTable; a quoted field may hold the delimiter, its quotes are taken off
	/// </summary>
	/// <param name="fileName">file with path</param>
	/// <param name="firstRowIsHeader">first line holds the column names, else the columns keep their default names</param>
	/// <param name="delimiter">field delimiter</param>
	public static DataTable FileToDataTable(string fileName, bool firstRowIsHeader, char delimiter)
	{
		DataTable dt = new DataTable();
		// Splits on the delimiter only where an even number of quotes follows, i.e. outside
		// quotes. With ',' the line a,"b,c",d gives a, "b,c" and d.
		Regex parser = new Regex(Regex.Escape(delimiter.ToString()) + "(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
		bool firstRow = true;
		// The file is read line by line, so a quoted field cannot span lines.
		foreach (string line in File.ReadAllLines(fileName))
		{
			// Blank lines are skipped and never count as the header row.
			if (line.Trim() == "")
				continue;
			string[] fields = parser.Split(line);
			for (int i = 0; i < fields.Length; i++)
			{
				string field = fields[i].Trim();
				if (field.Length > 1 && field.StartsWith("\"") && field.EndsWith("\""))
					field = field.Substring(1, field.Length - 2).Replace("\"\"", "\"");
				fields[i] = field;
			}
			// A row with more fields than seen so far adds columns, which get default names after
			// the header. A row with fewer fields leaves the remaining cells at their defaults.
			while (dt.Columns.Count < fields.Length)
				dt.Columns.Add(firstRow && firstRowIsHeader ? fields[dt.Columns.Count] : null);
			if (!(firstRow && firstRowIsHeader))
				dt.Rows.Add(fields);
			firstRow = false;
		}
		return dt;
	}

	/// <summary>
	/// 
	/// </summary>
	/// <param name="xmlstr">source xml document</param>
	/// <param name="tagName">tag name without angular bracket , e.g: taskName without <>	></param>
	/// <returns></returns>
	public static string xmlTagValue(object xmlstr, string tagName, bool includeTag)
	{
		string tagValue = string.Empty;

		try
		{
			if ((xmlstr != null) && (xmlstr.ToString() != ""))
			{
				string xmlString = xmlstr.ToString();
				string FirstTag = "<" + tagName + ">";
				string LastTag = "</" + tagName + ">";

				// Only the exact "<tag>" text matches, so a tag with attributes is not found; the
				// first closing tag is paired with the first opening one.
				int startIndex = xmlString.IndexOf(FirstTag);
				int endIndex = xmlString.IndexOf(LastTag);

				if (startIndex >= 0) //matched
				{
					startIndex += FirstTag.Length;
					// A missing closing tag makes the length negative; the catch turns that into
					// an empty result.
					tagValue = xmlString.Substring(startIndex, endIndex - startIndex);
					if (includeTag)
					{
						tagValue = FirstTag + tagValue + LastTag;
					}
				}
			}
		}
		catch { }

		return tagValue;
	}

	public static string xmlTagValue(object xmlstr, string tagName)
	{
		// Returns the inner text without the surrounding tags.
		return xmlTagValue(xmlstr, tagName, false);
	}

    /// <summary>
    /// split an csv line string to individual parameter value where any comma inside quote 
    /// ignored and quotes are removed from the values at the end
    /// </summary>
    /// <param name="CSVLine"></param>
    /// <returns></returns>
    public static string[] LineParser(string CSVLine)
    {
        string[] arrVals = null;

        // Matches commas followed by an even number of quotes, i.e. commas outside quoted text.
        Regex CSVParser = new Regex(",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
        string seprater = "!!~~~!!"; //can be as a parameter
        // Each such comma is swapped for a marker string, then split on it; the quote characters
        // stay in the returned values.
        string outputResult = CSVParser.Replace(CSVLine, seprater);
        
        arrVals = Regex.Split(outputResult, seprater);

        return arrVals;
    }

	public static string CleanEmailList(string emailList)
	{
		string returnStr = string.Empty;
		if (emailList.Trim() != "")
		{
			emailList = Regex.Replace(emailList, @"[,\s]", ";");
			while (emailList.IndexOf(";;") > 0)
			{
				emailList = emailList.Replace(";;", ";");
			}

			returnStr = RemoveDups(emailList, ";");
		}

		return returnStr;
	}

	/// <summary>
	/// Holds one outgoing message. The constructor preloads server, sender and To from
	/// email.config, the properties can then override them, and Send cleans the lists, builds the
	/// MailMessage and sends it.
	/// </summary>
	public class EmailNotification
	{
		/// <summary>
		/// Stays null until a send returns normally.
		/// </summary>
		string sendmsg;
		string smtpServer;
		string fromName;
		string to = string.Empty;
		string cc = string.Empty;
		string subject = string.Empty;
		string body = string.Empty;
		/// <summary>
		/// Bodies go out as HTML unless IsBodyHTML is set to false.
		/// </summary>
		bool isBodyHTML = true;
		/// <summary>
		/// Comma-separated file paths; each is trimmed and attached.
		/// </summary>
		string attachmentFileList = string.Empty;

		public string From
		{
			get
			{
				return fromName;
			}
			set
			{
				fromName = value;
			}
		}

		public string To
		{
			get
			{
				return to;
			}
			set
			{
				to = value;
			}
		}

		public string CC
		{
			get
			{
				return cc;
			}
			set
			{
				cc = value;
			}
		}

		public string Subject
		{
			get
			{
				return subject;
			}
			set
			{
				subject = value;
			}
		}

		public string Body
		{
			get
			{
				return body;
			}
			set
			{
				body = value;
			}
		}

		public bool IsBodyHTML
		{
			get
			{
				return isBodyHTML;
			}
			set
			{
				isBodyHTML = value;
			}
		}

		public string SendMsg
		{
			get
			{
				return sendmsg;
			}
		}

		public string AttachmentFileList
		{
			get
			{
				return attachmentFileList;
			}
			set
			{
				attachmentFileList = value;
			}
		}




		public EmailNotification()
		{

			// The file is looked up in the working directory, and reading it throws if it is
			// missing, so no instance can be built without it.
			string fileName = Path.Combine(Directory.GetCurrentDirectory(), "email.config");
			using XmlTextReader reader = new XmlTextReader(fileName);
			// With no resolver, DTDs or entities that email.config refers to are not fetched.
			reader.XmlResolver = null;
			while (reader.Read())
			{
				// Only the smtpServer, fromName and toName attributes of MailServer elements are
				// read; if there are several, the last one wins.
				if (reader.Name == "MailServer" && reader.NodeType == XmlNodeType.Element)
				{
					smtpServer = reader.GetAttribute("smtpServer");
					fromName = reader.GetAttribute("fromName");
					to = reader.GetAttribute("toName");
				}
			}

			reader.Close();
		}

		public void Send()
		{
			// Fallback sender, so that the MailAddress below can be built when none was
			// configured.
			if (string.IsNullOrEmpty(fromName))
			{
				fromName = "Not specified <noreply@localhost>";
			}

			// Turns commas, spaces and repeats into a single semicolon list, which the loops below
			// split.
			to = CleanEmailList(to);
			to = RemoveDups(to, ";");
			cc = CleanEmailList(cc);
			cc = RemoveDups(cc, ";");

			using var mySmtpClient = new SmtpClient(smtpServer);

			using MailMessage message = new MailMessage();
			message.From = new MailAddress(fromName);

			//adding multiple user
			//for To 
			foreach (string receiptItem in to.Split(';'))
			{
				// Empty pieces are skipped; MailAddressCollection.Add parses each address and
				// throws on a malformed one.
				if (receiptItem != string.Empty)
				{
					message.To.Add(receiptItem);
				}
			}

			//for CC
			foreach (string receiptItem in cc.Split(';'))
			{
				if (receiptItem != string.Empty)
				{
					message.CC.Add(receiptItem);
				}
			}

			message.Subject = subject;

			//adding multiple attachment
			//attachment may have , delim with space , extra removed as from uploaded files string
			//can start and end with , and space. so clean them first

			message.IsBodyHtml = isBodyHTML;
			message.Body = body;
			// Trimming the outer commas and spaces leaves an empty list when there are no paths;
			// each listed file must exist or Attachment throws.
			attachmentFileList = CleanString(attachmentFileList);
			if (attachmentFileList != "")
			{
				foreach (string attachment in attachmentFileList.Split(','))
				{
					message.Attachments.Add(new System.Net.Mail.Attachment(attachment.Trim()));
				}

			}

			// A failure surfaces as an exception, and SendMsg is then not set.
			mySmtpClient.Send(message);
			sendmsg = "Notification sent";

		}
	}
}
