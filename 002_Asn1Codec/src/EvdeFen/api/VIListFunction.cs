using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;


namespace evdefen.api
{
    /// <summary>
    /// This function takes a number and converts it to a string.
    /// </summary>
    public class EvdeFen_STR : VIListFunction
    {
        /// <summary>
        /// Registered as STR taking one to three arguments: the number, an optional total length
        /// and an optional count of decimals.
        /// </summary>
        public EvdeFen_STR(): base("STR", 16, 1, 3){}

        /// <summary>
        /// The function performs the string conversion.
        /// </summary>
        public override object Execute(object [] givenParams) 
        {
			double dblValue = 0.0;
			CheckParams(givenParams);

			try
			{
				dblValue = Converter.ToDouble(givenParams[0], 0d);
			}
			catch(Exception)
			{
				throw ErrorUtil.Create("Function", ErrorUtil.Format("You must provide a number to convert.", new object[0]), new object[0]);
			}
            
			// The default total length is 10 when no length argument is given.
			int nLength = 10;

			if (givenParams.Length > 1)
			{
				nLength = -1;
				nLength = Converter.ToInt(givenParams[1], 0);
				if (nLength < 0)
				{
                    throw ErrorUtil.Create("Function", ErrorUtil.Format("You must specify a positive number for the length.", new object[0]), new object[0]);
				}
			}
            
			// A length of zero gives NULL rather than an empty string.
			if (nLength == 0)
			{
				return null;
			}
			
			int nDecPoints = -1;
			if (givenParams.Length > 2) 
			{
				nDecPoints = Converter.ToInt(givenParams[2], 0);
				if (nDecPoints < 0) 
				{
                    throw ErrorUtil.Create("Function", ErrorUtil.Format("You must provide a positive number for the decimal parameter.", new object[0]), new object[0]);
				}

				// Decimals are capped at 16.
				if (nDecPoints > 16) 
				{
					nDecPoints = 16;
				}
			}

			string sign = "";
			// The sign is kept apart so the digit work runs on the absolute value, and it takes
			// one place from the length.
			if (dblValue < 0)
			{
				sign = "-";
				dblValue = Math.Abs(dblValue);
				nLength --;
			}

			if (nDecPoints > 0)
			{
				dblValue = nToInt(Math.Min(nDecPoints, 15), dblValue);
			}
			long lIntPart = RoundDown (dblValue);
			string sIntPart = "";
			// If the integer digits alone do not fit, the result is a row of asterisks as long as
			// the remaining length. The sign is dropped, but its place was already taken from the
			// length.
			if (ToStr(lIntPart).Length > nLength)
			{
				while (nLength -- > 0)
				{
					sIntPart += "*";
				}
				return sIntPart;
			}

			sIntPart = ToStr(lIntPart);
			nLength -= sIntPart.Length;

			if (nDecPoints <= 0)
			{
				return sign + sIntPart;
			}
			// A decimal point needs at least one digit after it, so with one or fewer places left
			// only the integer part is returned.
			if (nLength <= 1) 
			{
				return sign + sIntPart;
			}
			// The point itself takes one place from the length. The fraction digits are then
			// limited to what is left and to the requested decimals.
			nLength--;
			sIntPart += ".";

			//get the fractional part
			double dblDigits = dblValue % 1;
			dblDigits = nToInt(nDecPoints, dblDigits);
			// Example: STR(3.5, 4, 3) leaves 4 - 1 - 1 = 2 places, so only 2 decimals are written.
			int nMaxSize = Math.Min(nLength, nDecPoints);
			// One is added before scaling so that leading zeros of the fraction survive. The
			// leading "1" is then cut off. Example: 2.5 with one decimal gives (0.5 + 1) * 10 =
			// 15, then "5", so the result is "2.5".
			return sign + sIntPart + ToStr(RoundDown((dblDigits + 1) * Math.Pow(10, nMaxSize))).Substring(1);
        }

		/// <summary>
		/// Casting to long truncates toward zero, which is a floor here because the value is never
		/// negative.
		/// </summary>
		private static long RoundDown (double doubleNum)
		{
			long retVal = (long)doubleNum;
			return retVal;
		}

		private static string ToStr(long num) 
		{
			IEnumerable<char> retVal = String.Format("{0}", num);
			return retVal as string;
		}

        private static double nToInt(int nDigits, double dblIn)
        {
            double retValue = Math.Round(dblIn, nDigits);
            return retValue;
        }
    }

    /// <summary>
    /// This function converts a string to a date that can then be used in other functions.
    /// The number of arguments that the function takes is two.
    /// 1. The first one, is the string to convert to a date.
    /// 2. The second argument is the format of the string.
    /// </summary>
    public class EvdeFen_STRTODATE : VIListFunction
    {
        public EvdeFen_STRTODATE()
            : base("STRTODATE", 6, 2, 2) { }

        public override object Execute(object[] givenParams)
        {
            // STRTODATE always needs both the text and the format.
            CheckParams(givenParams);

            if (givenParams[0] == null)
            {
                throw ErrorUtil.Create("Function", ErrorUtil.Format("Convert String to Date fail.", new object[0]), new object[0]);
            }           

            string String = Converter.ToStr(givenParams[0], "");
            string Format = Converter.ToStr(givenParams[1], "");
            
            try
            {
                // Any parse failure is reported as the same function error as a NULL input.
                ScriptDate dt_object = ScriptDate.ParseExact(String, Format) as ScriptDate;
                
                return (object)dt_object;
            }
            
            catch (System.Exception)
            {
                throw ErrorUtil.Create("Function", ErrorUtil.Format("Convert String to Date fail.", new object[0]), new object[0]);
            }        
        }
    }

    /// <summary>
    /// Replaces a specified length of characters in a string with a new string.
    /// </summary>
    public class EvdeFen_STUFF : VIListFunction
    {
        public EvdeFen_STUFF(): base("STUFF", 16, 4, 4 ){}

        /// <summary>
        /// If str is NULL, the result is NULL.
        /// 
        /// With respect to the start_position parameter:
        /// If it is zero or a negative number, or larger than the largest index position of the string,
        /// a NULL value is returned. 
        /// 
        /// int - Specifies the first position in col_expr to insert the string.
        /// int - Specifies the number of characters to delete from col_expr before inserting the string.
        /// </summary>
        public override object Execute(object [] givenParams)
        {
            CheckParams(givenParams);

			if (givenParams[0] == null) 
			{
				return null;
			}

			string sIn1 = Converter.ToStr(givenParams[0], null);
			string sInsert = Converter.ToStr(givenParams[3], null);

			//A start position that is zero or larger than the largest index position should result in
			// a NULL value.
			int nStartPos;
			try 
			{
				// The start position is 1-based in the expression language and is converted here
				// to a 0-based index.
				nStartPos = Converter.ToInt(givenParams[1], 0) - 1;
			}
			catch(Exception)
			{
				throw ErrorUtil.Create("Function", ErrorUtil.Format("You must specify an integer for the start position.", new object[0]), new object[0]);
			}

			//A negative number of characters to delete should result in a NULL value.
			int nLength;
			try 
			{
				nLength = Converter.ToInt(givenParams[2], 0);
			}
			catch(Exception)
			{
				throw ErrorUtil.Create("Function", ErrorUtil.Format("You must specify an integer for the length.", new object[0]), new object[0]);
			}

			// A start before the string, at or past its end, or a negative delete count gives NULL
			// instead of an error.
			if (nStartPos < 0 || nStartPos >= sIn1.Length || nLength < 0)
			{
				return null;
			}
            
			// Math.Min stops a delete count that runs past the end from overflowing the string.
			// Example: STUFF("abcdef", 2, 3, "XY") gives "a" + "XY" + "ef" = "aXYef".
			return sIn1.Substring(0, nStartPos) + sInsert + sIn1.Substring(Math.Min(sIn1.Length, nStartPos + nLength));
        }
    }

    /// <summary>
    /// This function implements the SQL SUBSTRING function. 
    /// </summary>
    public class EvdeFen_SUBSTRING : VIListFunction
    {
        public EvdeFen_SUBSTRING(): base("SUBSTRING", 16, 3, 3 ){}

		/// <summary>
		/// This function implements the SQL SUBSTRING function.
		/// </summary>
        public override object Execute(object [] givenParams)
        {
            CheckParams(givenParams);

			if (givenParams[0] == null) 
			{
				return null;
			}

			string str = Converter.ToStr(givenParams[0], null);
	
			//
			// The start value has to be positive. If not we put 0, the start of the string.
			//
			int start = -1;
			// This converts the 1-based start to 0-based. Starts of zero or less are clamped to
			// the beginning of the string.
			start = Converter.ToInt(givenParams[1], 0) -1;
			if (start < 0) 
			{
				start = 0;
			}


			// A start past the end gives an empty string, not NULL.
			if (start >= str.Length)
			{
				return "";
			}


			int length = -1;
			length = Converter.ToInt(givenParams[2], 0);
			if (length < 0) 
			{
				throw ErrorUtil.Create("Function", ErrorUtil.Format("You must specify a positive number for the length.", new object[0]), new object[0]);
			}
			// The length is limited to the characters that remain. Example: SUBSTRING("hello", 4,
			// 10) gives "lo".
			return str.Substring(start, Math.Min(str.Length - start, length));

        }
    }

    /// <summary>
    /// This function returns the current system date and time.
    /// </summary>
    public class EvdeFen_SYSDATETIME : VIListFunction
    {
        public EvdeFen_SYSDATETIME() : base("SYSDATETIME", 6, 0, 0) { }

        public override object Execute(object[] givenParams)
        {
            CheckParams(givenParams);

            // This delegates to GETDATE, so both functions return the same local date and time.
            object odt = new EvdeFen_GETDATE().Execute(givenParams);
            return odt;
        }
    }

    /// <summary>
    /// This function returns the current system date and time in UTC.
    /// </summary>
    public class EvdeFen_SYSUTCDATETIME : VIListFunction
    {
        public EvdeFen_SYSUTCDATETIME() : base("SYSUTCDATETIME", 6, 0, 0) { }

        public override object Execute(object[] givenParams)
        {
            CheckParams(givenParams);

            // The current local time is converted to UTC.
            object odt = ScriptDate.Now().ToUtc();
            return odt;
        }
    }

    /// <summary>
    /// This function returns the tangent of an angle.
    /// </summary>
    public class EvdeFen_TAN : VIListFunction
    {
        public EvdeFen_TAN()
            : base("TAN", 8, 1, 1) { }

        /// <summary>
        /// The function performs the tangent calculation.
        /// </summary>
        public override object Execute(object[] givenParams)
        {
            CheckParams(givenParams);

            // A NULL angle is rejected here instead of being converted to the default 0.
            if (givenParams[0] == null)
            {
                throw ErrorUtil.Create("Function", ErrorUtil.Format("The parameter is not a valid value.", new object[0]), new object[0]);
            }
          
            double dblValue = Converter.ToDouble(givenParams[0], 0d);
            return MathUtility.Tan(dblValue);
        }
    }

    /// <summary>
    /// This function takes five arguments (hour, minute, seconds, fraction and precision)
    /// and returns the time as a string.
    /// </summary>
    public class EvdeFen_TIMEFROMPARTS : VIListFunction
    {
        public EvdeFen_TIMEFROMPARTS(): base("TIMEFROMPARTS", 16, 5, 5){}

		/// <summary>
		/// The function builds the time string from its parts.
		/// </summary>
        public override object Execute(object [] givenParams)
        {
            CheckParams(givenParams);

			int hour;
			try
			{
				hour = Converter.ToInt(givenParams[0], 0);
			}
			catch(Exception)
			{
				throw ErrorUtil.Create("Function", ErrorUtil.Format("Hour is not a valid value.", new object[0]), new object[0]);
			}

			int minute;
			try
			{
				minute = Converter.ToInt(givenParams[1], 0);
			}
			catch(Exception)
			{
				throw ErrorUtil.Create("Function", ErrorUtil.Format("Minutes is not a valid value.", new object[0]), new object[0]);
			}

            int seconds;
            try
            {
                seconds = Converter.ToInt(givenParams[2], 0);
            }
            catch (Exception)
            {
                throw ErrorUtil.Create("Function", ErrorUtil.Format("Seconds is not a valid value.", new object[0]), new object[0]);
            }

            int fraction;
            try
            {
                fraction = Converter.ToInt(givenParams[3], 0);
            }
            catch (Exception)
            {
                throw ErrorUtil.Create("Function", ErrorUtil.Format("Fraction is not valid.", new object[0]), new object[0]);
            }

            int precision ;
            try
            {
                precision = Converter.ToInt(givenParams[4], 0);
            }
            catch (Exception)
            {
                throw ErrorUtil.Create("Function", ErrorUtil.Format("Precision parameter is not valid.", new object[0]), new object[0]);
            }

            // Range checks run only after all five arguments have been converted, so a conversion
            // error is reported before a range error.
            if (hour < 0 || hour > 23)
                throw ErrorUtil.Create("Function", ErrorUtil.Format("Value of hour does not fall into the valid range.", new object[0]), new object[0]);
            
            if (minute < 0 || minute > 59)
                throw ErrorUtil.Create("Function", ErrorUtil.Format("Value of minute does not fall into the valid range.", new object[0]), new object[0]);

            if (seconds < 0 || seconds > 59)
                throw ErrorUtil.Create("Function", ErrorUtil.Format("Value of seconds does not fall into the valid range.", new object[0]), new object[0]);

            if (precision < 0 || precision > 7)
                throw ErrorUtil.Create("Function", ErrorUtil.Format("Value of precision does not fall into the valid range.", new object[0]), new object[0]);

            // The parts are not zero-padded. Example: 9, 5, 7 gives "9:5:7".
            string toReturn = hour + ":" + minute + ":" + seconds;
            string padded = fraction.ToString();
            // The fraction is left-padded with zeros up to the precision, or cut to its first
            // digits. Example: fraction 5 with precision 3 gives "005", and fraction 12345 with
            // precision 2 gives "12". A precision of 0 drops the fraction entirely.
            if(precision > padded.Length)
            {
                for(int i = precision - padded.Length ; i> 0; padded = "0" + padded, i--);
            }else
            {
                padded = precision > 0 ? padded.Substring(0, precision) : "" ;
            }
            if (padded.Length > 0) toReturn += "." + padded;

            return toReturn;
        }
    }

	/// <summary>
	///	This function converts its argument to a string.
	/// </summary>
    public class EvdeFen_TOSTRING : VIListFunction
    {
        public EvdeFen_TOSTRING() : base("TOSTRING", 16, 1, 1) { }

		/// <summary>
		/// The function returns the argument as a string, or an empty string if there is none.
		/// </summary>
        public override object Execute(object [] givenParams)
        {
            CheckParams(givenParams);

			object parVal;
			// CheckParams runs first, so this branch is reached only if it lets an empty argument
			// list through.
			if (givenParams == null || givenParams.Length <= 0)
			{
				parVal = "";
			} 
			else
			{
				parVal = Converter.ToStr(givenParams[0], "");
			}

			return parVal;
        }


    }

    /// <summary>
    /// This function trims the spaces from the string.
    /// </summary>
    public class EvdeFen_TRIM : VIListFunction
    {
        public EvdeFen_TRIM() : base("TRIM", 16, 1, 1) { }

        /// <summary>
        /// The function performs the trim operation.
        /// </summary>
        public override object Execute(object[] givenParams)
        {
            CheckParams(givenParams);

            string sVal = Converter.ToStr(givenParams[0], null);
            // A NULL argument trims to an empty string, not NULL.
            if (sVal == null)
            {
                return "";
            }

            return (sVal).Trim();
        }
    }

	/// <summary>
	/// This function returns the character code of the first character of the string.
	/// </summary>
    public class EvdeFen_UNICODE : VIListFunction
    {
        public EvdeFen_UNICODE() : base("UNICODE", 11, 1, 1) { }

		/// <summary>
		/// The function returns the character code of the first character, or 0 for NULL.
		/// </summary>
        public override object Execute(object [] givenParams)
        { 
            CheckParams(givenParams);

			object retVal;
			// NULL gives 0. Otherwise only the first UTF-16 code unit is returned, so a character
			// outside the basic plane gives its high surrogate.
			if (givenParams[0] == null)
			{
				retVal = 0;
			}
			else 
			{
				string sVal = Converter.ToStr(givenParams[0], null);
				retVal = string.IsNullOrEmpty(sVal) ? null : (object)(int)sVal[0];
			}

			return retVal;
        }
    }

    /// <summary>
    /// This function returns the week of the year for a date.
    /// </summary>
    public class EvdeFen_WEEK : VIListFunction
    {
        public EvdeFen_WEEK(): base("WEEK", 12, 1, 1){}

        /// <summary>
        /// The function returns the week of the year, for the passed date.
        /// </summary>
        public override object Execute(object[] givenParams)
        {
            CheckParams(givenParams);
            // An argument that cannot be converted falls back to a default-constructed ScriptDate.
            object odt = Converter.ToDate(givenParams[0], new ScriptDate());
            object oweek = (odt as ScriptDate).GetWeek();
			return oweek;
        }
    }

    /// <summary>
    /// Search for the specified XPath within the supplied XML,
    /// and return the text of the matching nodes as a delimited list string.
    /// </summary>
    public class EvdeFen_XML_EXTRACT : VIListFunction
    {
        public EvdeFen_XML_EXTRACT(): base("XML_EXTRACT", 16, 2, 3){}

        /// <summary>
        /// Search for the specified XPath within the given XML and return a list.
        /// </summary>
        /// <param name="givenParams">The givenParams contain
        /// (1) XML content
        /// (2) xpath expression
        /// (3) item delimiter for the result as a parameter</param>
        /// <returns>list for resulted strings</returns>
        public override object Execute(object [] givenParams)
        {
            CheckParams(givenParams);

            // body       : raw XML document to query
            string body;

            if (givenParams[0] == null)
            {
                throw ErrorUtil.Create("Function", ErrorUtil.Format("The parameter is not a valid value.", new object[0]), new object[0]);
            }
            body = Converter.ToStr(givenParams[0], null);
            string xpath = Converter.ToStr(givenParams[1], null);

            string givenDelimiter = "";
            // The delimiter is read only when all three arguments are given. An empty delimiter
            // falls back to a comma.
            if (givenParams.Length >= MaxParamCount())
            { 
                givenDelimiter = Converter.ToStr(givenParams[2], null);
            }

            ValueList list = new ValueList();
            string delimiter = ",";
            // An empty XPath skips parsing and returns the formatted empty list.
            if (!StringUtil.IsEmpty(xpath))
            {
                if (!StringUtil.IsEmpty(givenDelimiter))
                {
                    delimiter = givenDelimiter;
                }

                try
                {
                    XmlDocument doc = new XmlDocument();
                    // Without a resolver, the document's external DTDs and entities are not
                    // fetched during load.
                    doc.XmlResolver = null;
                    doc.LoadXml(body);

                    XmlNode node = doc.DocumentElement;

                    // XPath is evaluated relative to the root element.
                    XmlNodeList nodeList = node.SelectNodes(xpath);
                    IEnumerator ienum = nodeList.GetEnumerator();
                    try
                    {
                        while (ienum.MoveNext())
                        {
                            XmlNode xn = (XmlNode)ienum.Current;
                            // InnerText joins the text of all descendants, so an element match
                            // returns its whole text content.
                            list.Add(xn.InnerText);
                        }
                    }
                    finally
                    {
                        // XmlNodeList enumerators are not guaranteed to be disposable, so disposal
                        // is conditional.
                        IDisposable disposable = ienum as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Load, XPath and enumeration errors are all reported with the XPath appended.
                    throw ErrorUtil.Create("Function", ErrorUtil.Format("{0}  For xpath = {1}.", new object[] { StringUtil.GetMessage(e), xpath }), new object[0]);
                }
            } 
            
            ArrayList array = new ValueList();
            // The results are wrapped as a single nested element so that FormListString joins them
            // as one list with the delimiter.
            array.Add(list);    // add the list as the first element
            return (string)StringUtil.FormListString(array, delimiter, false);
        }

    }

	/// <summary>
	///	This function returns the year of a date.
	/// </summary>
    public class EvdeFen_YEAR : VIListFunction
    {
        public EvdeFen_YEAR() : base("YEAR", 12, 1, 1) { }

		/// <summary>
		/// The function returns the year, for the passed date.
		/// </summary>
        public override object Execute(object [] givenParams)
        {
            CheckParams(givenParams);
            // As with WEEK, the fallback is a default-constructed ScriptDate.
            object odt = Converter.ToDate(givenParams[0], new ScriptDate());
            object oyear = ((ScriptDate)odt).GetYear();
            return oyear;
        }
    }

    /// <summary>
    /// Class for constant values and option flags.
    /// </summary>
    public class EvdeFenFunctionConst
    {
        /// <summary>
        /// These are bit flags so that scopes can be combined. The default scope 3 means inside and
        /// outside a loop.
        /// </summary>
        public const int DICT_INSIDE_LOOP = 1;
        public const int DICT_OUTSIDE_LOOP = 2;
        public const int DICT_CONSTANT = 4;

        /// <summary>
        /// Bit flags for kinds of dictionary entries. The default 26 = 2 + 8 + 16 means variable,
        /// function and loop.
        /// </summary>
        public const int DICT_TYPE_TABLE = 1;
        public const int DICT_TYPE_VARIABLE = 2;
        public const int DICT_TYPE_COLUMN = 4;
        public const int DICT_TYPE_FUNCTION = 8;
        public const int DICT_TYPE_LOOP = 16;
        public const int DICT_TYPE_VARIABLE_VECTOR = 32;

        /// <summary>
        /// Parameter flag bits checked by HasParamFlag.
        /// </summary>
        public const int PARAM_MAY_BE_CHANGED = 0x0001;
        public const int PARAM_MUST_BE_CHANGED = 0x0002;
        public const int  PARAM_VERIFY_INPUT = 0x0004;

        public const int CRITERIA_PRIMARY_KEY = 0x0001;
        public const int CRITERIA_UNREFERENCED = 0x0002;

        public int m_nScope;
        public int m_nParamFlags;
        public int m_nTypes;
        public bool m_bEnabled;
        public bool m_bStrict;
        public int m_nDepth;
        public int m_nMaxRows;
        public int m_nLimit;
        public int m_nTimeout;
        public string m_sPrefix;
        public string m_sAlias;
        public bool m_bReadOnly;
        public int m_nIndex;
        public bool m_bAllowNull;
        public bool m_bChanged;

        public EvdeFenFunctionConst()
        {
            m_nScope = 3;
            m_nParamFlags = 0;
            m_nTypes = 26;
            m_bEnabled = true;
            m_bStrict = false;
            m_nDepth = 0;
            m_nMaxRows = 100;
            m_nLimit = -1;
            m_nTimeout = 300;
            m_sPrefix = null;
            m_sAlias = null;
            m_bReadOnly = false;
            m_nIndex = -1;
            m_bAllowNull = true;
            m_bChanged = false;
        }

        /// <summary>
        /// True if any bit of the flag is set, so a combined flag matches when only one of its bits
        /// is present.
        /// </summary>
        public bool HasScope(int flag)
        {
            return (m_nScope & flag) > 0;
        }

        public bool HasType(int flag)
        {
            return (m_nTypes & flag) > 0;
        }

        public bool HasParamFlag(int flag)
        {
            return (m_nParamFlags & flag) > 0;
        }

        /// <summary>
        /// A field-by-field copy. Adding a field requires adding it here, or the copy will silently
        /// keep the constructor default.
        /// </summary>
        public EvdeFenFunctionConst Copy()
        {
            EvdeFenFunctionConst toReturn = new EvdeFenFunctionConst();

            toReturn.m_nScope = this.m_nScope;
            toReturn.m_nParamFlags = this.m_nParamFlags;
            toReturn.m_nTypes = this.m_nTypes;
            toReturn.m_bEnabled = this.m_bEnabled;
            toReturn.m_bStrict = this.m_bStrict;
            toReturn.m_nDepth = this.m_nDepth;
            toReturn.m_nMaxRows = this.m_nMaxRows;
            toReturn.m_nLimit = this.m_nLimit;
            toReturn.m_nTimeout = this.m_nTimeout;
            toReturn.m_sPrefix = this.m_sPrefix;
            toReturn.m_sAlias = this.m_sAlias;
            toReturn.m_bReadOnly = this.m_bReadOnly;
            toReturn.m_nIndex = this.m_nIndex;
            toReturn.m_bAllowNull = this.m_bAllowNull;
            toReturn.m_bChanged = this.m_bChanged;

            return toReturn;
        }
    }
}
