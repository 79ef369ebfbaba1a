/*
 * Parses one configuration line of the form key[group]=value into a key, an optional bracketed
 * group part and a value, then offers typed readers over that value. The constructor does all
 * parsing up front, and the accessors only read the resulting fields. GetGroupIndex is the
 * exception: it parses the group part lazily and caches the result. The one-letter methods forward
 * to the named accessors.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;
using System.Text;

namespace Ciphers
{
    class ConfigEntry
    {
		
		private string paramText;
		private string paramValue;
		/// <summary>
		/// Set to true only when the text has no '=' sign; IsBareKey reports this flag.
		/// </summary>
		private bool hasValue;
		private string indexPart;
		/// <summary>
		/// -1 means the group part has not been parsed yet or is not numeric; GetGroupIndex fills
		/// it in.
		/// </summary>
		private int index;
		
        public ConfigEntry(string text)
            : this(text, false)
		{}
		
        public ConfigEntry(string text, bool unescape)
		{
			// These defaults stay in place for null or empty text, so every accessor still returns
			// empty strings and -1.
			paramText = "";
			paramValue = "";
			hasValue = false;
			index = -1;
			indexPart = "";
			
			if (text == null || text.Length == 0)
				return;

			int iEqual = text.IndexOf('=');

			// Without an '=' sign the whole trimmed text becomes the key, and any brackets in it
			// are kept.
			if (iEqual == -1)
			{
				hasValue = true;
				paramText = text.Trim();
			}
			else
			{
				paramText = text.Substring(0, iEqual).Trim();

				// A trailing '=' leaves the value empty.
				if (iEqual < text.Length - 1)
				{
					paramValue = text.Substring(iEqual+1).Trim();
				}

				// A value that opens with a quote loses that quote and a matching closing quote.
				// For "abc" the length 5 drops to 4 and Substring(1, 3) gives abc, while a lone
				// quote gives an empty value.
				if (paramValue.StartsWith("\""))
				{
					int lenValue = paramValue.Length;

					if (lenValue > 1 && paramValue[lenValue-1] == '"')
					{
						lenValue--;
					}

					paramValue = paramValue.Substring(1, lenValue - 1);

					if (unescape)
					{
						StringBuilder resValue = new StringBuilder();

						for (int i = 0; i < paramValue.Length; i++)
						{
							// \r, \n and \t become control characters. Any other escaped character
							// is kept as is, so \" yields a quote, and a backslash at the very end
							// is dropped.
							if (paramValue[i] == '\\')
							{
								i = i + 1;
								if (i < paramValue.Length && paramValue[i] == 'r')
								{
									resValue.Append('\r');
								}
								else if (i < paramValue.Length && paramValue[i] == 'n')
								{
									resValue.Append('\n');
								}
								else if (i < paramValue.Length && paramValue[i] == 't')
								{
									resValue.Append('\t');
								}
								else if (i < paramValue.Length)
								{
									resValue.Append(paramValue[i]);
								}
							}
							else
							{
								resValue.Append(paramValue[i]);
							}
						}
						paramValue = resValue.ToString();
					}
				}

				// For items[3]=x the key becomes items and the group part becomes 3. Text after
				// ']' is appended back to the key, and a missing ']' makes the rest of the key the
				// group part.
				int astart = paramText.IndexOf('[');

				if (astart >= 0)
				{
					int aend = paramText.IndexOf(']', astart+1);

					if (aend < 0)
						aend = paramText.Length;

					if (aend > astart)
					{
						indexPart = paramText.Substring(astart + 1, aend - astart - 1).Trim();
					}

					paramText = paramText.Substring(0, astart) + ((aend == paramText.Length) ? "" : paramText.Substring(aend + 1));
				}
			}
		}
		
		public int GetGroupIndex()
		{
			// A failed parse leaves index at -1, so parsing is retried on every call until it
			// succeeds.
			if (index < 0)
			{
				try
				{
					index = int.Parse(indexPart);
				}
				catch(Exception)
				{
				}
			}
			return index;
		}
		
		public string GetGroupName()
        {
            return indexPart;
        }

        public bool IsBareKey()
        {
            return hasValue;
        }

        public bool KeyMatches(string text)
        {
            return string.Equals(paramText, text, StringComparison.OrdinalIgnoreCase);
        }

        public string GetKey()
        {
            return paramText;
        }

        public string GetRawValue()
        {
            return paramValue;
        }

        public string GetRawValueText()
        {
            return paramValue;
        }

        public bool ParseBool()
        {
            // Matching is case-insensitive after trimming. Any other text raises CodecException
            // 202, which names both the key and the value.
            string parv = paramValue.ToLower().Trim();
            if (parv == "1" || parv == "yes" || parv == "true")
                return true;
            else if (parv == "0" || parv == "no" || parv == "false")
                return false;
            else
                throw new CodecException(202, "Error parsing boolean value \"" + paramText + "\": [" + paramValue + "]");
        }

		public int ParseInt()
		{
			string parv = paramValue.ToLower().Trim();
			try 
			{
				// A 0x prefix selects hexadecimal, so 0x1F gives 31. Every failure, including
				// overflow, becomes CodecException 202.
				if (parv.StartsWith("0x"))
					return Convert.ToInt32(parv.Substring(2), 16);
				else
					return int.Parse(parv);
			}
			catch(Exception)
			{
				throw new CodecException(202, "Error parsing integer value \"" + paramText + "\": [" + paramValue + "]");
			}
		}

		public long ParseLong()
		{
			string parv = paramValue.ToLower().Trim();
			try 
			{
				if (parv.StartsWith("0x"))
					return Convert.ToInt64(parv.Substring(2), 16);
				else
					return long.Parse(parv);
			}
			catch(Exception)
			{
				throw new CodecException(202, "Error parsing long value \"" + paramText + "\": [" + paramValue + "]");
			}
		}

		// The names the components' config handlers call these members by.
		public bool x(string text) { return KeyMatches(text); }

		/// <summary>
		/// Returns the same string as H(), because both underlying accessors return the parsed
		/// value.
		/// </summary>
		public string x() { return GetRawValueText(); }

		public bool n() { return IsBareKey(); }

		public string H() { return GetRawValue(); }

		public string l() { return GetKey(); }

		public bool b() { return ParseBool(); }

		public int K() { return ParseInt(); }

		public long V() { return ParseLong(); }

		public int M() { return GetGroupIndex(); }

		/// <summary>
		/// Only a string value is passed on as the algorithm name; any other reference type arrives
		/// as null.
		/// </summary>
		internal static SymmetricAlgorithm CreateSymmetricAlgorithm<T>(T value, char delta, char xorredByConstant) where T : class
		{
			return SymmetricAlgorithm.Create(value as string);
		}

        /// <summary>
        /// Groups a data reader with a position and a source list.
        /// </summary>
        internal sealed class CommandState
        {
            internal DbDataReader reader;
            internal int index;
            internal ObjectList source;
        }
    }
}
