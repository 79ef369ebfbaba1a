/*
 * Converts text to typed values and typed values back to text. Parsing is chosen by an integer
 * type code, and formatting follows the value's runtime type. Each converter carries its own
 * settings: GMT handling on read and write, preferred date formats, a date/time output format, a
 * culture, null-replacement flags, the binary encoding and the boolean style. FromConnection and
 * FromConfig start from a clone of the shared Instance and fill these settings from connection
 * properties or global configuration. ConvertByTypeCode sends each code to a private Parse helper
 * and maps its failures to a single error style. Date parsing goes through one static parser under
 * a lock.
 */
using System;
using System.Globalization;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal partial class ValueConverter2 {
		/// <summary>
		/// Template that the factories clone. Static field initializers run in textual order before
		/// the static constructor body, so this object already exists when the constructor sets its
		/// culture.
		/// </summary>
		public static ValueConverter2 Instance = new ValueConverter2();
		/// <summary>
		/// Shared by every converter instance; ParseDateCore locks on it for each use.
		/// </summary>
		private static DateValue dateParser = new DateValue();
		private bool gmtOnRead = false;
		private bool gmtOnWrite = false;
		private string[] preferredDateFormats = new string[0];
		/// <summary>
		/// The trailing "zzz" matters: when GMT output is on, FormatValueWithFormat removes the
		/// trailing zone letters and appends a fixed UTC offset instead.
		/// </summary>
		private string dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
		private CultureInfo culture = null;
		private bool replaceInvalidDatesWithNull = false;
		private bool replaceInvalidTypesWithNull = false;
		/// <summary>
		/// Initializers run on every construction, Clone included, so these two values are read
		/// again from configuration each time a converter is created.
		/// </summary>
		private bool useGmtForDates = MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.UseGMTForDates, false);
		private string binaryDataFormat = MySqlDbOptions.Config.GetConfigAsString(DbOptions.BinaryDataFormat, "BASE64");
		private DateKind dateKind = DateKind.DotNetFramework;
		private bool booleanAsBit = false;
		private static CultureInfo invariantCulture = CultureInfo.InvariantCulture;
		static ValueConverter2() {
			Instance.culture = invariantCulture;
		}

		/// <summary>
		/// Both GMT flags come from the connection property "convertdatetimetogmt", which defaults
		/// to false when the property is missing or unreadable. An empty "DateTimeStringFormat"
		/// falls back to the built-in format.
		/// </summary>
		public static ValueConverter2 FromConnection(IDataConnection connection) {
			ValueConverter2 converter = Instance.Clone();
			converter.SetUseGmtForDates(MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.UseGMTForDates, false));
			converter.SetGmtOnRead(GetBoolProperty(connection, "convertdatetimetogmt", false));
			converter.SetGmtOnWrite(GetBoolProperty(connection, "convertdatetimetogmt", false));
			string format = connection.GetConnectionProperty("DateTimeStringFormat");
			if (Utilities.IsNullOrEmpty(format)) {
				format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
			}
			converter.SetDateTimeFormat(format);
			converter.SetPreferredDateFormats(new string[0]);
			converter.SetDateKind(DateKind.EvdeFen);
			converter.SetBooleanAsBit(GetBoolProperty(connection, "BooleanAsBit", false));
			return converter;
		}

		/// <summary>
		/// Unlike FromConnection, read-side GMT comes from the ReportsGMTTime option (default
		/// true), and only write-side GMT follows the connection property. The date kind is set to
		/// ISO8601, so the date-only GMT rule in ParseDateCore never applies here.
		/// </summary>
		public static ValueConverter2 FromConfig(IDataConnection connection) {
			ValueConverter2 converter = Instance.Clone();
			converter.SetUseGmtForDates(MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.UseGMTForDates, false));
			converter.SetGmtOnWrite(GetBoolProperty(connection, "convertdatetimetogmt", false));
			converter.SetGmtOnRead(MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.ReportsGMTTime, true));
			converter.SetPreferredDateFormats(MySqlDbOptions.Config.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new string[0]));
			converter.SetDateTimeFormat(MySqlDbOptions.Config.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
			converter.SetReplaceInvalidDatesWithNull(GetBoolProperty(connection, "replaceinvaliddateswithnull", false));
			converter.SetReplaceInvalidTypesWithNull(GetBoolProperty(connection, "ReplaceInvalidTypesWithNull", false));
			converter.SetDateKind(DateKind.ISO8601);
			return converter;
		}

		private ValueConverter2() {
		}

		/// <summary>
		/// Copies settings into a fresh instance whose initializers have already run. The
		/// preferredDateFormats array is shared by reference, so changing its elements affects both
		/// converters.
		/// </summary>
		public ValueConverter2 Clone() {
			ValueConverter2 copy = new ValueConverter2();
			copy.gmtOnRead = gmtOnRead;
			copy.gmtOnWrite = gmtOnWrite;
			copy.preferredDateFormats = preferredDateFormats;
			copy.culture = culture;
			copy.replaceInvalidDatesWithNull = replaceInvalidDatesWithNull;
			copy.replaceInvalidTypesWithNull = replaceInvalidTypesWithNull;
			copy.dateTimeFormat = dateTimeFormat;
			copy.binaryDataFormat = binaryDataFormat;
			copy.dateKind = dateKind;
			copy.booleanAsBit = booleanAsBit;
			return copy;
		}

		public void SetUseGmtForDates(bool value) {
			useGmtForDates = value;
		}

		public void SetGmtOnRead(bool value) {
			gmtOnRead = value;
		}

		public void SetGmtOnWrite(bool value) {
			gmtOnWrite = value;
		}

		public void SetReplaceInvalidDatesWithNull(bool value) {
			replaceInvalidDatesWithNull = value;
		}

		public void SetReplaceInvalidTypesWithNull(bool value) {
			replaceInvalidTypesWithNull = value;
		}

		public void SetPreferredDateFormats(string[] value) {
			preferredDateFormats = value;
		}

		public void SetDateTimeFormat(string value) {
			dateTimeFormat = value;
		}

		public void SetDateKind(DateKind value) {
			dateKind = value;
		}

		public void SetCulture(CultureInfo value) {
			culture = value;
		}

		public void SetBooleanAsBit(bool value) {
			booleanAsBit = value;
		}

		public CultureInfo GetCulture() {
			CultureInfo value = culture;
			return value;
		}

		/// <summary>
		/// Uses the converter's read-side GMT setting; call ConvertByTypeCode directly to choose
		/// GMT for a single value.
		/// </summary>
		public object ConvertValue(string value, int typeCode, int scale) {
			object result = this.ConvertByTypeCode(value, typeCode, scale, gmtOnRead);
			return result;
		}

		public object ConvertByTypeCode(string value, int typeCode, int scale, bool gmt) {
			object result;
			// Code 16 is checked before null, so it returns the input unchanged, null included.
			// Every other code turns null into null before any parsing.
			if (typeCode == 16) {
				result = value;
			} else if (value == null) {
				result = null;
			} else {
				try {
					switch(typeCode) {
					// ParseByte returns a byte, which is then reinterpreted: "-1" parses as an
					// sbyte of -1, becomes byte 255 in the default unchecked context, and is cast
					// back here to -1.
					case 14:
						result = (sbyte)ParseByte(value);
						break;
					case 18:
						result = (ushort)ParseShort(value);
						break;
					case 19:
						result = (uint)ParseInt(value);
						break;
					case 20:
						result = (ulong)ParseLong(value);
						break;
					case 2:
						result = ParseByte(value);
						break;
					case 10:
						result = ParseShort(value);
						break;
					case 11:
						result = ParseInt(value);
						break;
					case 12:
						result = ParseLong(value);
						break;
					case 3:
						result = ParseBool(value);
						break;
					case 7:
						result = ParseDecimal(value, scale);
						break;
					case 8:
						result = ParseDouble(value, scale);
						break;
					case 15:
						result = ParseFloat(value, scale);
						break;
					case 5:
						// When parsing fails with a NamedException and the SupportsDateLiterals
						// option is on, the raw text is returned instead of an error; the break
						// here leaves the switch.
						try {
							result = ParseDate(value, false, preferredDateFormats);
						} catch (NamedException) {
							if (MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.SupportsDateLiterals, false)) {
								result = value;
								break;
							}
							throw new NamedException("", ErrorFactory.FormatMessage("Error parsing date value [{0}].", new object[] {
								value
							}));
						}
						break;
					case 6:
						try {
							result = ParseDate(value, gmt, preferredDateFormats);
							// After parsing, the value is moved to UTC when write-side GMT is on.
							if (gmtOnWrite) {
								result = ((DateValue)result).ToUtcValue();
							}
						} catch (NamedException) {
							if (MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.SupportsDateLiterals, false)) {
								result = value;
								break;
							}
							throw new NamedException("", ErrorFactory.FormatMessage("Error parsing date value [{0}].", new object[] {
								value
							}));
						}
						break;
					case 17:
						result = ParseTimeValue(value);
						break;
					case 1001:
						result = ParseType(value);
						break;
					case 1:
						result = ParseBinary(value);
						break;
					default:
						// Codes with no case are returned as text, or as null when invalid types
						// are to be replaced.
						if (replaceInvalidTypesWithNull) {
							result = null;
						} else {
							result = value;
						}
						break;
					}
				} catch (System.Exception error) {
					if (replaceInvalidTypesWithNull) {
						result = null;
					} else {
						if (error is NamedException) {
							throw (NamedException)error;
						}
						throw new NamedException("CoreTypeConverter", Utilities.GetMessage(error));
					}
				}
			}
			return result;
		}

		public string FormatValue(object value) {
			string text = FormatValueWithFormat(value, dateTimeFormat);
			return text;
		}

		/// <summary>
		/// Null and DBNull both format as null. Floating-point and decimal numbers use the
		/// culture's number format with the default format string.
		/// </summary>
		public string FormatValueWithFormat(object value, string format) {
			string text;
			if (value == null) {
				text = null;
			} else if (value == DBNull.Value) {
				text = null;
			} else if (value is float || value is double || value is decimal) {
				System.IFormatProvider provider = culture.NumberFormat;
				text = ((IFormattable)value).ToString(null, provider);
			} else if (value is DateValue) {
				DateValue date = (DateValue)value;
				DateValue target = date;
				if (!gmtOnWrite) {
					text = target.FormatWith(format, false, culture);
				} else {
					// For GMT output the trailing run of 'z'/'Z' letters is cut and "+00:00" is
					// appended. With the default format, the loop stops at index 25, so
					// "...ss.fff" is formatted and the fixed offset added. A format with no
					// trailing zone letters is used whole, with no offset.
					target = date.ToUtcValue();
					int zoneStart = -1;
					for(int index = format.Length - 1; index >= 0; index--) {
						char symbol = format[index];
						if (symbol == 'Z' || symbol == 'z') {
							zoneStart = index;
						} else {
							break;
						}
					}
					string baseFormat = zoneStart > -1 ? StringUtil.Substring(format, 0, zoneStart) : format;
					string formatted = target.FormatWith(baseFormat, false, culture);
					if (zoneStart != -1) {
						text = formatted + "+00:00";
					} else {
						text = formatted;
					}
				}
			} else if (value is bool) {
				// Gives "1"/"0" when booleanAsBit is set, otherwise bool.ToString's
				// "True"/"False".
				if (booleanAsBit) {
					text = (bool)value ? "1" : "0";
				} else {
					text = value.ToString();
				}
			} else {
				text = value.ToString();
			}
			return text;
		}

		/// <summary>
		/// Any NamedException from reading or parsing the property yields the default, so a missing
		/// property acts like an absent one.
		/// </summary>
		private static bool GetBoolProperty(IDataConnection connection, string name, bool defaultValue) {
			try {
				return Utilities.ParseBool(connection.GetConnectionProperty(name), defaultValue);
			} catch (NamedException) {
				return defaultValue;
			}
		}

		/// <summary>
		/// Empty or null text gives 0. Parsing tries int first, then uint, reinterpreting the bits,
		/// so "4294967295" becomes -1. After that it tries a whole-valued double, so "42.0" gives
		/// 42 and "42.5" fails.
		/// </summary>
		private int ParseInt(string value) {
			int parsed;
			uint unsignedValue;
			double number;
			int result;
			if (value == null || value.Equals("")) {
				result = 0;
			} else {
				try {
					if (int.TryParse(value, NumberStyles.Integer, culture, out parsed)) {
						result = parsed;
					} else {
						try {
							unsignedValue = uint.Parse(value, NumberStyles.Integer, culture);
							result = (int)unsignedValue;
						} catch (System.Exception parseError) {
							if (double.TryParse(value, NumberStyles.Number, culture, out number) && number % 1d == 0d) {
								result = System.Convert.ToInt32(number);
							} else {
								throw parseError;
							}
						}
					}
				} catch (System.Exception error) {
					if (Utilities.EqualsIgnoreCase(value, "true")) {
						result = 1;
					} else if (Utilities.EqualsIgnoreCase(value, "false")) {
						result = 0;
					} else if (Utilities.GetMessage(error).Contains("Input string was not in a correct format.")) {
						throw ErrorFactory.CreateException("ParseException", "Error parsing int value [{0}].", new object[] {
							value
						});
					} else {
						throw error;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same steps as ParseInt with 64-bit types, so "18446744073709551615" becomes -1L.
		/// </summary>
		private long ParseLong(string value) {
			long parsed;
			ulong unsignedValue;
			double number;
			long result;
			if (value == null || value.Equals("")) {
				result = 0L;
			} else {
				try {
					if (long.TryParse(value, NumberStyles.Integer, culture, out parsed)) {
						result = parsed;
					} else {
						try {
							unsignedValue = ulong.Parse(value, NumberStyles.Integer, culture);
							result = (long)unsignedValue;
						} catch (System.Exception parseError) {
							if (double.TryParse(value, NumberStyles.Number, culture, out number) && number % 1d == 0d) {
								result = System.Convert.ToInt64(number);
							} else {
								throw parseError;
							}
						}
					}
				} catch (System.Exception error) {
					if (Utilities.EqualsIgnoreCase(value, "true")) {
						result = 1L;
					} else if (Utilities.EqualsIgnoreCase(value, "false")) {
						result = 0L;
					} else if (Utilities.GetMessage(error).Contains("Input string was not in a correct format.")) {
						throw ErrorFactory.CreateException("ParseException", "Error parsing long value [{0}].", new object[] {
							value
						});
					} else {
						throw error;
					}
				}
			}
			return result;
		}

		private bool ParseBool(string value) {
			bool result;
			result = Utilities.ParseBool(value, false);
			return result;
		}

		/// <summary>
		/// The text is trimmed before the empty check, so whitespace alone gives 0.
		/// NumberStyles.Any also accepts currency symbols, thousands separators and exponents.
		/// </summary>
		private decimal ParseDecimal(string value, int scale) {
			int decimals;
			decimal parsed, result;
			if (value != null) {
				value = value.Trim();
			}
			if (value == null || value.Equals("")) {
				result = 0M;
			} else {
				// Math.Round on decimal accepts at most 28 decimals, so larger scales are capped
				// here.
				decimals = System.Math.Min(scale, 28);
				parsed = 0M;
				try {
					parsed = decimal.Parse(value, NumberStyles.Any, culture);
					// Rounding applies only for positive scales and uses the default banker's
					// rounding: "1.225" with scale 2 gives 1.22, and "1.2345" gives 1.23.
					if (scale > 0) {
						parsed = System.Math.Round(parsed, decimals);
					}
				} catch (System.Exception error) {
					if (Utilities.GetMessage(error).Contains("Input string was not in a correct format.")) {
						throw ErrorFactory.CreateException("ParseException", "Error parsing decimal value [{0}].", new object[] {
							value
						});
					} else {
						throw error;
					}
				}
				result = parsed;
			}
			return result;
		}

		/// <summary>
		/// Numeric text is treated as a type code and mapped through SchemaHelper2.ToClrType; any
		/// other non-empty text maps to string, and empty or null maps to null.
		/// </summary>
		private Type ParseType(string value) {
			int typeCode;
			Type result;
			if (value == null || value.Equals("")) {
				result = null;
			} else if (int.TryParse(value, out typeCode)) {
				result = SchemaHelper2.ToClrType(typeCode);
			} else {
				result = typeof(string);
			}
			return result;
		}

		private double ParseDouble(string value, int scale) {
			double parsed, result;
			if (value == null || value.Equals("")) {
				result = 0d;
			} else {
				parsed = 0d;
				try {
					parsed = System.Convert.ToDouble(value, culture);
				} catch (System.Exception error) {
					if (Utilities.GetMessage(error).Contains("Input string was not in a correct format.")) {
						throw ErrorFactory.CreateException("ParseException", "Error parsing double value [{0}].", new object[] {
							value
						});
					} else {
						throw error;
					}
				}
				if (scale <= 0) {
					result = parsed;
				} else {
					// Math.Round on double allows at most 15 digits, so the scale is clamped to
					// 0–15; scale 2 turns 3.14159 into 3.14.
					result = System.Math.Round(parsed, System.Math.Min(System.Math.Max(0, scale), 15));
				}
			}
			return result;
		}

		private float ParseFloat(string value, int scale) {
			float parsed, result;
			if (value == null || value.Equals("")) {
				result = 0f;
			} else {
				// There is no local catch here, so bad text reaches ConvertByTypeCode's handler
				// and is wrapped there. Rounding goes through double, and the scale is clamped to
				// 7.
				parsed = System.Convert.ToSingle(value, culture);
				if (scale <= 0) {
					result = parsed;
				} else {
					result = (float)System.Math.Round(parsed, System.Math.Min(System.Math.Max(0, scale), 7));
				}
			}
			return result;
		}

		/// <summary>
		/// Like ParseInt, but with no double fallback, so "1.0" fails; "65535" is reinterpreted as
		/// -1.
		/// </summary>
		private short ParseShort(string value) {
			short parsed;
			ushort unsignedValue;
			short result;
			if (value == null || value.Equals("")) {
				result = 0;
			} else {
				try {
					if (short.TryParse(value, NumberStyles.Integer, culture, out parsed)) {
						result = parsed;
					} else {
						unsignedValue = ushort.Parse(value, NumberStyles.Integer, culture);
						result = (short)unsignedValue;
					}
				} catch (System.Exception error) {
					if (Utilities.EqualsIgnoreCase(value, "true")) {
						result = 1;
					} else if (Utilities.EqualsIgnoreCase(value, "false")) {
						result = 0;
					} else if (Utilities.GetMessage(error).Contains("Input string was not in a correct format.")) {
						throw ErrorFactory.CreateException("ParseException", "Error parsing short value [{0}].", new object[] {
							value
						});
					} else {
						throw error;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Tries sbyte first and then byte, so "-1" yields 255 and "200" yields 200. There is no
		/// true/false fallback and no error mapping, so failures go to ConvertByTypeCode's catch.
		/// </summary>
		private byte ParseByte(string value) {
			sbyte signedValue;
			byte result;
			if (value == null || value.Equals("")) {
				result = 0;
			} else if (sbyte.TryParse(value, NumberStyles.Integer, culture, out signedValue)) {
				result = (byte)signedValue;
			} else {
				result = byte.Parse(value, NumberStyles.Integer, culture);
			}
			return result;
		}

		/// <summary>
		/// Empty text gives a null date rather than an error.
		/// </summary>
		private DateValue ParseDate(string value, bool gmt, string[] formats) {
			DateValue result;
			if (value == null || value.Equals("")) {
				result = null;
			} else {
				result = this.ParseDateCore(value.ToString(), gmt, formats);
			}
			return result;
		}

		/// <summary>
		/// Any failure of the time-of-day parser is reported as a ParseException naming the input.
		/// </summary>
		private DateValue ParseTimeValue(string value) {
			DateValue result;
			if (value == null || value.Equals("")) {
				result = null;
			} else {
				try {
					result = ParseIsoDateTime(value);
				} catch (System.Exception) {
					throw ErrorFactory.CreateException("ParseException", "Error parsing date value [{0}].", new object[] {
						value
					});
				}
			}
			return result;
		}

		/// <summary>
		/// Case-insensitive "BASE64" decodes the text; any other setting takes each character's
		/// ISO-8859-1 byte, so "AB" gives two bytes 65 and 66.
		/// </summary>
		private byte[] ParseBinary(string value) {
			byte[] result;
			if (value == null) {
				result = null;
			} else if (Utilities.EqualsIgnoreCase("BASE64", binaryDataFormat)) {
				result = Utilities.DecodeBase64(value);
			} else {
				result = Utilities.GetEncodedBytes(value, "ISO-8859-1");
			}
			return result;
		}

		private DateValue ParseDateCore(string value, bool gmt, string[] formats) {
			DateValue result = null;
			// Date-only text, meaning at most 10 characters and no colon (for example the
			// 10-character "yyyy-MM-dd" shape), is read as GMT when useGmtForDates is on and the
			// date kind is EvdeFen or DotNetFramework.
			if (useGmtForDates && (dateKind == DateKind.EvdeFen || dateKind == DateKind.DotNetFramework) && !Utilities.IsNullOrEmpty(value) && value.Length <= 10 && value.IndexOf(':') == -1) {
				gmt = true;
			}
			// The static parser is shared by all converters, so parsing is serialized. Preferred
			// formats are tried first, and their exceptions are discarded so the format-free
			// fallback always runs on failure.
			lock (dateParser) {
				try {
					result = dateParser.ParseAnyOf(value, formats, gmt, true, true, culture);
				} catch (System.Exception) {
				}
				if (result == null) {
					result = dateParser.ParseAnyFormat(value, gmt, culture);
				}
			}
			return result;
		}

		/// <summary>
		/// Parses a time of day, "H:m:s", with an optional fraction and an optional "Z" or signed
		/// offset, onto the base day 1970-01-01. Empty input gives the minimal value 1/1/1 at
		/// midnight. At least two colons are required.
		/// </summary>
		public static DateValue ParseIsoDateTime(string value) {
			int firstColon, secondColon, dotIndex, zoneIndex, position;
			bool positiveOffset;
			string offset;
			int length;
			char symbol, digit;
			string hoursText, minutesText, secondsText, millisText;
			int hours, minutes, seconds, millis;
			DateValue time;
			int offsetHours, offsetMinutes;
			DateValue result;

			if (Utilities.IsNullOrEmpty(value)) {
				result = new DateValue(1, 1, 1, 0, 0, 0, 0);
			} else {
				firstColon = value.IndexOf(':');
				if (firstColon == -1) {
					throw ErrorFactory.CreateException("ParseException", "Error parsing date value [{0}].", new object[] {
						value
					});
				}
				secondColon = value.IndexOf(':', firstColon + 1);
				if (secondColon == -1) {
					throw ErrorFactory.CreateException("ParseException", "Error parsing date value [{0}].", new object[] {
						value
					});
				}
				dotIndex = -1;
				zoneIndex = -1;
				position = secondColon + 1;
				positiveOffset = true;
				offset = "";
				length = value.Length;
				// Scans after the seconds for the zone start. "Z" fixes the offset to "0000", and
				// '+' or '-' marks the zone start. A '.' records the fraction start and skips its
				// digits; the position step-back lets the outer increment land on the next
				// non-digit.
				for(; position < length; position++) {
					symbol = value[position];
					if (symbol == 'Z' || symbol == 'z') {
						zoneIndex = position;
						offset = "0000";
						break;
					} else if (symbol == '+' || symbol == '-') {
						if (symbol == '-') {
							positiveOffset = false;
						}
						zoneIndex = position;
						break;
					} else if (symbol == '.') {
						dotIndex = position;
						for (position++; position < length; position++) {
							digit = value[position];
							if (digit < '0' || digit > '9') {
								position--;
								break;
							}
						}
					}
				}
				if (zoneIndex == -1) {
					zoneIndex = length;
				}
				hoursText = StringUtil.Substring(value, 0, firstColon);
				minutesText = StringUtil.Substring(value, firstColon + 1, secondColon);
				secondsText = dotIndex == -1 ? StringUtil.Substring(value, secondColon + 1, zoneIndex) : StringUtil.Substring(value, secondColon + 1, dotIndex);
				// For "10:30:15.25-03:30", the seconds text is "15", the fraction text is "25",
				// and the offset begins after the '-'.
				millisText = dotIndex == -1 ? "0" : StringUtil.Substring(value, dotIndex + 1, zoneIndex);
				// The fraction is read as milliseconds: more than three digits are cut ("1234" to
				// "123"), and fewer are right-padded ("25" to "250", "5" to "500"). A bare "0"
				// stays 0.
				if (millisText.Length > 3) {
					millisText = StringUtil.Substring(millisText, 0, 3);
				} else if (!Utilities.EqualsIgnoreCase(millisText, "0")) {
					while (millisText.Length < 3) {
						millisText += "0";
					}
				}
				if (Utilities.IsNullOrEmpty(offset)) {
					offset = zoneIndex == length ? "" : StringUtil.SubstringFrom(value, zoneIndex + 1);
				}
				if (!Utilities.IsNullOrEmpty(offset)) {
					// Colons are removed and the offset is padded to four digits, so "03:30"
					// becomes "0330" and "+05" becomes "0500". More than four characters is an
					// error.
					offset = Utilities.ReplaceIfNotEmpty(offset, ":", "");
					if (offset.Length > 4) {
						throw ErrorFactory.CreateException("ParseException", "Error parsing date value [{0}].", new object[] {
							value
						});
					}
					while (offset.Length < 4) {
						offset += "0";
					}
				}
				try {
					hours = int.Parse(hoursText);
					minutes = int.Parse(minutesText);
					seconds = int.Parse(secondsText);
					millis = int.Parse(millisText);
					// Hours are split: the remainder goes to the constructor and the whole days to
					// AddDays, so 25 gives hour 1 and 1 day.
					time = new DateValue(1970, 1, 1, hours % 24, minutes, seconds, millis);
					time.AddDays(hours / 24);
					if (!Utilities.IsNullOrEmpty(offset)) {
						offsetHours = int.Parse(StringUtil.Substring(offset, 0, 2));
						offsetMinutes = int.Parse(StringUtil.Substring(offset, 2, 4));
						// A '-' zone negates both parts, so "0330" becomes -3 hours and -30
						// minutes before ToOffsetBy.
						if (!positiveOffset) {
							offsetHours = -offsetHours;
							offsetMinutes = -offsetMinutes;
						}
						time = time.ToOffsetBy(offsetHours, offsetMinutes, 0);
					}
					result = time;
				} catch (System.Exception) {
					throw new NamedException("", ErrorFactory.FormatMessage("Error parsing date value [{0}].", new object[] {
						value
					}));
				}
			}
			return result;
		}

		public static CultureInfo ResolveCurrentCulture(string name) {
			CultureInfo result = ResolveCulture(name, CultureInfo.CurrentCulture);
			return result;
		}

		public static CultureInfo ResolveInvariantCulture(string name) {
			CultureInfo result = ResolveCulture(name, CultureInfo.InvariantCulture);
			return result;
		}

		/// <summary>
		/// Empty names use the given default. "Current" is handled through StringUtil.Matches, and
		/// "invariant" is matched case-insensitively. Any other name goes to GetCultureInfo, which
		/// throws CultureNotFoundException for unknown names.
		/// </summary>
		private static CultureInfo ResolveCulture(string name, CultureInfo defaultCulture) {
			CultureInfo result;
			if (Utilities.IsNullOrEmpty(name)) {
				result = defaultCulture;
			} else if (StringUtil.Matches(name, "Current")) {
				result = CultureInfo.CurrentCulture;
			} else if (name.ToLowerInvariant().Equals("invariant")) {
				result = CultureInfo.InvariantCulture;
			} else {
				result = CultureInfo.GetCultureInfo(name);
			}
			return result;
		}
	}
}
