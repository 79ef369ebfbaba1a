/*
 * Guesses what kind of value a piece of text holds and answers with a type name such as "integer",
 * "long", "double", "currency", "boolean", "date", "datetime", "string" or "unknown". The
 * candidate types are kept as boolean flags, partly in its own fields and partly in a ParseOptions
 * object. Classify scans the text one character at a time and clears every flag the text rules
 * out. It then checks the numeric length limits and, if no other type is left, calls DetectDate.
 * GetTypeName reads the surviving flags in a fixed priority order. Flags cleared by one Classify
 * call stay cleared for later calls on the same instance; only ApplyTypeName sets them again.
 */
using System;
using System.Globalization;
using System.Threading;

using MelmeTro;

namespace Ciphers {
	class ValueTypeDetector {
		/// <summary>
		/// Candidate flags; integer, long, double and currency live in options as IsAttribute,
		/// IsPrivate, IsDirty and IsInitialized, matching the names GetTypeName maps them to.
		/// </summary>
		private bool isBoolean;
		private bool isDate;
		private bool isDateTime;
		/// <summary>
		/// Stays true until Classify receives non-empty text, so a fresh detector given null or
		/// empty text reports "unknown".
		/// </summary>
		private bool isUnknown;
		private string originalText;
		/// <summary>
		/// Allows the comma-prefix test in DetectDate to run only once per instance, because
		/// DetectDate clears it after the first successful parse.
		/// </summary>
		private bool checkNumericPrefix;
		private char plusSign;
		private string cultureName;
		private char decimalSeparator;
		private char groupSeparator;
		private LocatedMirorelException.ParseOptions options;

		/// <summary>
		/// Enables every candidate type.
		/// </summary>
		public ValueTypeDetector(string text) : this(text, true, true, true, true, true, true, true) {
		}
		public ValueTypeDetector(string text, bool detectBoolean, bool detectCurrency, bool detectDate, bool detectDateTime, bool detectDouble, bool detectInteger, bool detectLong) {
			this.options = new LocatedMirorelException.ParseOptions();
			this.isBoolean = false;
			this.options.IsInitialized = false;
			this.isDate = false;
			this.isDateTime = false;
			this.options.IsDirty = false;
			this.options.IsAttribute = false;
			this.options.IsPrivate = false;
			this.isUnknown = true;
			this.checkNumericPrefix = false;
			// The '-' separator serves both as a leading minus sign and as an exponent sign.
			this.options.Separator = '-';
			this.plusSign = '+';
			this.options.Characters = new char[]{'/', '-', ':', ' '};
			this.cultureName = MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(SequenceEncoder2.GetInvariantCulture(985, 916), 656, 655);
			this.options.Parts = new string[0];
			this.originalText = text;
			this.isBoolean = detectBoolean;
			this.options.IsInitialized = detectCurrency;
			this.isDate = detectDate;
			this.isDateTime = detectDateTime;
			this.options.IsDirty = detectDouble;
			this.options.IsAttribute = detectInteger;
			this.options.IsPrivate = detectLong;
			// The comma-prefix test is only armed when some date type is a candidate.
			if (this.isDate || this.isDateTime) {
				this.checkNumericPrefix = true;
			}
			this.decimalSeparator = System.Convert.ToChar(StringCodec.GetNumberFormat<CultureInfo>(SequenceEncoder2.GetInvariantCulture(923, 982), 878, 790).NumberDecimalSeparator);
			// The group separator always comes from the invariant culture here, so it is ',' until
			// SetCulture runs; Convert.ToChar throws if a separator string is not exactly one
			// character.
			this.groupSeparator = System.Convert.ToChar(CultureInfo.InvariantCulture.NumberFormat.NumberGroupSeparator);
		}
		/// <summary>
		/// An empty culture name restores the default; an unknown name makes
		/// CultureInfo.GetCultureInfo throw, leaving the separators from before the call.
		/// </summary>
		public void SetCulture(string culture) {
			if (ExpressionEvaluator.IsNullOrEmpty(culture)) {
				this.cultureName = MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(SequenceEncoder2.GetInvariantCulture(333, 256), 42, 53);
			} else {
				this.cultureName = culture;
			}
			this.decimalSeparator = System.Convert.ToChar(StringCodec.GetNumberFormat<CultureInfo>(MelmeTro.FeedOps.Union.GetCultureInfo<string>(this.cultureName, 426, '\u018F'), 696, 704).NumberDecimalSeparator);
			this.groupSeparator = System.Convert.ToChar(CultureInfo.GetCultureInfo(this.cultureName).NumberFormat.NumberGroupSeparator);
		}
		/// <summary>
		/// An empty array makes DetectDate fall back to TryParseDate instead of trying explicit
		/// formats.
		/// </summary>
		public void SetDateFormats(string[] formats) {
			this.options.Parts = formats;
		}
		public string ParseWithCulture(string text, string culture) {
			this.SetCulture(culture);
			return this.Classify(text);
		}
		public string Classify(string text) {
			int intValue = default(int);
			long longValue = default(long);
			double doubleValue = default(double);
			// Null or empty text leaves every flag unchanged.
			if (!ExpressionEvaluator.IsNullOrEmpty(text)) {
				this.isUnknown = false;
				bool seenCurrency = false;
				bool seenDecimal = false;
				bool seenDigit = false;
				bool seenExponent = false;
				bool seenExponentDigit = false;
				bool seenExponentSign = false;
				// When only date types are enabled the scan is skipped; seenDigit stays false, so
				// the step below keeps the numeric flags off.
				if (this.options.IsAttribute || this.options.IsPrivate || this.options.IsDirty || this.isBoolean || this.options.IsInitialized) {
					for (int index = 0; index < AtomFeedWriter3.GetStringLength<string>(text, '\u03DB', 935); index++) {
						char c = KeyParser.GetCharAt<string>(text, index, 325, '\u0143');
						// Only the first letter is examined, because any letter other than an
						// accepted exponent clears the numeric flags and breaks out. Boolean
						// survives only for a single t/f letter or the whole text "true" or
						// "false".
						if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z')) {
							if (this.isBoolean) {
								if (c != 't' && c != 'T' && c != 'f' && c != 'F') {
									this.isBoolean = false;
								} else if (!(AtomFeedWriter3.GetStringLength<string>(text, '\u020D', 625) <= 1 || ByteConverter.EqualsIgnoreCase(text, "true") || ByteConverter.EqualsIgnoreCase(text, "false"))) {
									this.isBoolean = false;
								}
							}
							// One 'e' or 'E' is accepted after a digit as an exponent; it also
							// sets seenDecimal, so a later decimal separator counts as a second
							// one and clears double and currency.
							if (seenDigit && (c == 'E' || c == 'e') && !seenExponent) {
								seenExponent = true;
								seenDecimal = true;
							} else {
								this.options.IsAttribute = false;
								this.options.IsPrivate = false;
								this.options.IsDirty = false;
								this.options.IsInitialized = false;
								break;
							}
						} else {
							this.isBoolean = false;
							if (this.options.IsInitialized || this.options.IsAttribute || this.options.IsPrivate || this.options.IsDirty) {
								if (c >= '0' && c <= '9') {
									if (!seenDigit && !seenExponent) {
										seenDigit = true;
									} else if (seenExponent && !seenExponentDigit) {
										seenExponentDigit = true;
									}
								} else if (c == this.decimalSeparator) {
									this.options.IsAttribute = false;
									this.options.IsPrivate = false;
									if (seenDecimal) {
										this.options.IsInitialized = false;
										this.options.IsDirty = false;
									} else {
										seenDecimal = true;
									}
								} else if (ProviderDataSourceEnumerator.GetUnicodeCategory(c, 887, '\u0368') == UnicodeCategory.CurrencySymbol) {
									this.options.IsAttribute = false;
									this.options.IsPrivate = false;
									this.options.IsDirty = false;
									if (seenCurrency) {
										this.options.IsInitialized = false;
									} else {
										seenCurrency = true;
									}
								} else if ((c == this.options.Separator || c == this.plusSign) && seenExponent && !seenExponentSign && !seenExponentDigit) {
									seenExponentSign = true;
								} else if (!(c == this.options.Separator && index <= 0)) {
									this.options.IsAttribute = false;
									this.options.IsPrivate = false;
									if (c != this.groupSeparator) {
										this.options.IsDirty = false;
										this.options.IsInitialized = false;
									}
								}
								// A character past index 11 means the text is longer than any
								// integer this class accepts.
								if (index > 11) {
									this.options.IsAttribute = false;
								}
							}
						}
					}
				}
				// An exponent with no digits after it, as in "1e", is not a number.
				if ((this.options.IsAttribute || this.options.IsPrivate || this.options.IsDirty || this.options.IsInitialized) && seenDigit && seenExponent) {
					if (!seenExponentDigit) {
						this.options.IsAttribute = false;
						this.options.IsPrivate = false;
						this.options.IsDirty = false;
						this.options.IsInitialized = false;
					}
				}
				if (!seenDigit) {
					this.options.IsAttribute = false;
					this.options.IsPrivate = false;
					this.options.IsDirty = false;
					this.options.IsInitialized = false;
				}
				if (this.options.IsAttribute) {
					// Ten characters are allowed for an integer, eleven with a leading minus.
					// Shorter text is accepted without parsing; at exactly the limit the value may
					// overflow, so the parse result decides; longer text is rejected.
					int maxIntLength = KeyParser.GetCharAt<string>(text, 0, 285, '\u011B') == this.options.Separator ? 11 : 10;
					if (AtomFeedWriter3.GetStringLength<string>(text, '\u0325', 857) == maxIntLength) {
						this.options.IsAttribute = CertificateStore.TryParseInt<string>(text, ref intValue, 782, '\u037D');
					} else if (AtomFeedWriter3.GetStringLength<string>(text, 'F', 58) > maxIntLength) {
						this.options.IsAttribute = false;
					}
				}
				if (!this.options.IsAttribute) {
					if (this.options.IsPrivate) {
						// Same rule for long with limits of 19 and 20 characters.
						int maxLongLength = KeyParser.GetCharAt<string>(text, 0, 834, '\u0344') == this.options.Separator ? 20 : 19;
						if (AtomFeedWriter3.GetStringLength<string>(text, '{', 7) == maxLongLength) {
							this.options.IsPrivate = ResourcePath.TryParseLong<string>(text, ref longValue, 423, 470);
						} else if (AtomFeedWriter3.GetStringLength<string>(text, '\u00FC', 128) > maxLongLength) {
							this.options.IsPrivate = false;
						}
					}
					if (!this.options.IsPrivate) {
						if (this.options.IsDirty) {
							// Text of at least 308 characters, or 309 with a minus, is handed to
							// the parse helper, whose result becomes the double flag.
							int maxDoubleLength = KeyParser.GetCharAt<string>(text, 0, 596, '\u0252') == this.options.Separator ? 309 : 308;
							if (AtomFeedWriter3.GetStringLength<string>(text, '\u025C', 544) >= maxDoubleLength) {
								this.options.IsDirty = CounterState.TryParseValue<string>(text, ref doubleValue, '\u02A7', 679);
							}
						} else if (this.isBoolean || this.options.IsInitialized) {
							this.isDate = false;
							this.isDateTime = false;
						} else if (this.isDate || this.isDateTime) {
							this.DetectDate(text, this.options.Parts);
						}
					}
				}
			}
			return this.GetTypeName();
		}
		/// <summary>
		/// Holds a lock on the shared static clock for the whole parse and releases it in finally,
		/// including on the early returns. The date flags survive only if some parse succeeds;
		/// otherwise the code after finally clears both.
		/// </summary>
		private void DetectDate(string text, string[] formats) {
			DateTime parsed = default(DateTime);
			object syncRoot = clock;
			CodecBase.EnterLock<object>(syncRoot, '\u019A', 405);
			try {
				if (formats.Length > 0) {
					// The first format that parses without throwing wins; formats that throw are
					// skipped.
					foreach (string format in formats) {
						try {
							IFormatProvider provider = !ExpressionEvaluator.IsNullOrEmpty(this.cultureName) ? (IFormatProvider)MelmeTro.FeedOps.Union.GetCultureInfo<string>(this.cultureName, 868, '\u0301') : SequenceEncoder2.GetInvariantCulture(586, 519);
							object result = clock.Parse(text, format, false, true, true, provider as CultureInfo, true);
							if (this.checkNumericPrefix) {
								// If the text has a comma after its first character and the part
								// before the comma is numeric, the value is treated as not a date
								// at all.
								if (DotIndexFinder.IndexOf<string>(text, ',', 590, 552) > 0 && ExpressionEvaluator.IsNumeric(Encoder.ExtractSubstring<string>(text, 0, DotIndexFinder.IndexOf<string>(text, ',', 329, 303), 747, '\u02AF'))) {
									this.isDate = false;
									this.isDateTime = false;
								}
								this.checkNumericPrefix = false;
							}
							// A non-zero time of day rules out "date" and leaves "datetime".
							if (!(((ClockService)result).GetHour() == 0 && ((ClockService)result).GetMinute() == 0 && ((ClockService)result).GetSecond() == 0)) {
								this.isDate = false;
							}
							return;
						} catch (Exception) {
						}
					}
				} else if (MelmeTro.MIRORELHttpModule.TryParseDate<string>(text, ref parsed, 897, '\u0384')) {
					if (!(parsed.Hour == 0 && DateParts.GetMinute(ref parsed, '\u01F4', 428) == 0 && ChaCha20Algorithm.ExtractSecond(ref parsed, 'Q', 'C') == 0)) {
						this.isDate = false;
					}
					if (this.checkNumericPrefix) {
						if (DotIndexFinder.IndexOf<string>(text, ',', 567, 593) > 0 && ExpressionEvaluator.IsNumeric(Encoder.ExtractSubstring<string>(text, 0, DotIndexFinder.IndexOf<string>(text, ',', 937, 975), 152, '\u00DC'))) {
							this.isDate = false;
							this.isDateTime = false;
						}
						this.checkNumericPrefix = false;
					}
					return;
				}
			} finally {
				Monitor.Exit(syncRoot);
			}
			this.isDate = false;
			this.isDateTime = false;
		}
		/// <summary>
		/// Order matters: text that still qualifies for several types, for example both integer and
		/// long, reports the first one checked here.
		/// </summary>
		public string GetTypeName() {
			if (this.isUnknown) {
				return "unknown";
			}
			if (this.options.IsAttribute) {
				return "integer";
			}
			if (this.options.IsPrivate) {
				return "long";
			}
			if (this.options.IsDirty) {
				return "double";
			}
			if (this.options.IsInitialized) {
				return "currency";
			}
			if (this.isBoolean) {
				return "boolean";
			}
			if (this.isDate) {
				return "date";
			}
			if (this.isDateTime) {
				return "datetime";
			}
			return "string";
		}
		/// <summary>
		/// Clears every flag before setting one. The "string" branch sets nothing, so GetTypeName
		/// falls through to "string"; an unrecognised name makes the detector report "unknown".
		/// </summary>
		public void ApplyTypeName(string typeName) {
			this.isUnknown = false;
			this.options.IsInitialized = false;
			this.options.IsAttribute = false;
			this.options.IsPrivate = false;
			this.options.IsDirty = false;
			this.isDate = false;
			this.isDateTime = false;
			this.isBoolean = false;
			string name = CsvWriter.TransformValue<string>(typeName, 490, 496);
			if (ObjectStack.AreStringsEqual<string, string>(name, "string", 444, 450)) {
			} else if (ObjectStack.AreStringsEqual<string, string>(name, "integer", 251, 133)) {
				this.options.IsAttribute = true;
			} else if (ObjectStack.AreStringsEqual<string, string>(name, "long", 884, 778)) {
				this.options.IsPrivate = true;
			} else if (ObjectStack.AreStringsEqual<string, string>(name, "double", 222, 160)) {
				this.options.IsDirty = true;
			} else if (ObjectStack.AreStringsEqual<string, string>(name, "date", 553, 599)) {
				this.isDate = true;
			} else if (ObjectStack.AreStringsEqual<string, string>(name, "datetime", 182, 200)) {
				this.isDateTime = true;
			} else if (ObjectStack.AreStringsEqual<string, string>(name, "boolean", 384, 510)) {
				this.isBoolean = true;
			} else if (name.Equals("currency")) {
				this.options.IsInitialized = true;
			} else {
				this.isUnknown = true;
			}
		}
		/// <summary>
		/// Linear scan that returns on the first match; a null array throws.
		/// </summary>
		public bool ContainsChar(char value, char[] chars) {
			for (int i = 0; i < chars.Length; i++) {
				if (chars[i] == value) {
					return true;
				}
			}
			return false;
		}
		public override int GetHashCode() {
			return base.GetHashCode();
		}
		/// <summary>
		/// Two detectors are equal when they were built from equal text; their flags are ignored.
		/// </summary>
		public override bool Equals(object obj) {
			ValueTypeDetector other = obj as ValueTypeDetector;
			return other != null && ObjectStack.AreStringsEqual<string, string>(other.GetOriginalText(), this.originalText, 940, 978);
		}
		public string GetOriginalText() {
			return this.originalText;
		}
		/// <summary>
		/// Shared by every instance, which is why DetectDate locks on it.
		/// </summary>
		private static ClockService clock = new ClockService();
	}
}
