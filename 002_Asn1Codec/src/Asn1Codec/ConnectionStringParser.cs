/*
 * Reads a connection string one key and value pair per NextEntry call, walking the text with a
 * character state machine. The read position is kept between calls, so entries come out in order
 * until NextEntry returns null. A literal '=' in a key is written as '=='. A value may be wrapped
 * in single or double quotes, with a doubled quote standing for the quote itself, and unquoted
 * values are trimmed at both ends. The delimiter defaults to ';' and can be changed with
 * SetSeparator, and SetStrictSyntax allows entries made of a key with no '='. Malformed input
 * throws with code ConnectionStringException and the position where parsing stopped.
 */
namespace Asn1Codec {
using System;
using MelmeTro;
public class ConnectionStringParser {
		/// <summary>
		/// StateValueStart, StateValue, StateValueEnd and StateKeyOnly are acted on in the block
		/// after the switch, so the character that moves the machine into one of them is handled in
		/// the same loop pass.
		/// </summary>
		private const int StateStart = 1;
		private const int StateKey = 2;
		private const int StateEquals = 3;
		private const int StateValueStart = 4;
		private const int StateValue = 5;
		private const int StateDoubleQuoted = 6;
		private const int StateDoubleQuoteEnd = 7;
		private const int StateSingleQuoted = 8;
		private const int StateSingleQuoteEnd = 9;
		private const int StateValueEnd = 10;
		private const int StateTrailing = 11;
		private const int StateKeyOnly = 12;
		private string connectionString;
		/// <summary>
		/// Index of the next unread character; it persists across NextEntry calls and is moved past
		/// the delimiter that ended an entry.
		/// </summary>
		private int position;
		/// <summary>
		/// When true, a key followed by the delimiter or by the end of text forms an entry with a
		/// null value instead of a syntax error.
		/// </summary>
		private bool allowKeyOnly;
		/// <summary>
		/// Carries the delimiter and the buffer that gathers the current key or value; the buffer
		/// is cleared at the start of each entry and again between key and value.
		/// </summary>
		private MelmeTro.help.odata.pg_serveriis8dot5_rst.ParseState state;
		public ConnectionStringParser(string connectionString) {
			state = new MelmeTro.help.odata.pg_serveriis8dot5_rst.ParseState();
			this.allowKeyOnly = false;
			bool valid;
			char separator = ';';
			state.Delimiter = separator;
			valid = ! (connectionString == null);
			if (!valid) {
				// A null string is refused here, while an empty string is accepted and simply
				// makes the first NextEntry return null.
				throw ErrorFactory2.Y("ConnectionStringException", "The connection string is invalid.", new object[0]);
			}
			this.connectionString = connectionString;
			this.position = 0;
			object buffer = new TextBuilder();
			state.Source = (TextBuilder) buffer;
		}
		public void SetStrictSyntax(bool value) {
			this.allowKeyOnly = value;
		}
		/// <summary>
		/// The delimiter is read for every character, so a change applies from the next character
		/// NextEntry examines.
		/// </summary>
		public void SetSeparator(char separator) {
			ConnectionStringParser parser = this;
			char value = separator;
			parser.state.Delimiter = value;
		}
		public ConnectionStringEntry NextEntry() {
			// Returning null once position reaches the end is how a caller learns the string is
			// used up.
			if (!(this.position < ValueHelper.MeasureStringLength<string>(connectionString, 835, 854))) {
				return null;
			}
			ConnectionStringEntry entry = new ConnectionStringEntry();
			state.Source.SetLength(0);
			int mode = StateStart;
			int length = ValueHelper.MeasureStringLength<string>(connectionString, 90, 79);
			char ch = '\0';
			for (; this.position < length; this.position++) {
				ch = ColumnVisitor.ReadCharAt<string>(connectionString, this.position, 'ˌ', 'ʣ');
				switch (mode) {
				case StateStart:
					// Delimiters and characters passing EcCurve.IsValidCharacter before a key are
					// skipped, so ';;k=v' gives the same first entry as 'k=v'.
					if (!(state.Delimiter == ch || EcCurve.IsValidCharacter(ch, 321, 'ē'))) {
						// A NUL where a key would start switches to the trailing state, after
						// which only NULs or skippable characters may follow.
						if (ch == '\0') {
							mode = StateTrailing;
						} else if ('=' != ch) {
							mode = StateKey;
							state.Source.Append(ch);
						} else {
							// An '=' with no key before it reaches StateEquals with an empty
							// buffer, so the key built there is empty.
							mode = StateEquals;
						}
					}
					break;
				case StateKey:
					if ('=' == ch) {
						mode = StateEquals;
					} else if (this.allowKeyOnly && state.Delimiter == ch) {
						mode = StateKeyOnly;
						entry.Key = TrimKey(state.Source);
						entry.NormalizedKey = StringUtil.RD(entry.Key);
					} else {
						state.Source.Append(ch);
					}
					break;
				case StateEquals:
					// A second '=' right after the first is a literal '=' in the key, so 'a==b=c'
					// gives key 'a=b' and value 'c'.
					if ('=' == ch) {
						mode = StateKey;
						state.Source.Append('=');
					} else {
						// The first character after a single '=' ends the key; it is not consumed
						// here but is handled as the first value character in the block after the
						// switch.
						entry.Key = TrimKey(state.Source);
						entry.NormalizedKey = StringUtil.RD(entry.Key);
						if (!(entry.NormalizedKey != null && ValueHelper.MeasureStringLength<string>(entry.NormalizedKey, 757, 736) != 0)) {
							throw ErrorFactory2.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { this.position });
						}
						if (!IsValidKey(entry.NormalizedKey, state.Delimiter)) {
							throw ErrorFactory2.Y("ConnectionStringException", "Invalid connection string key name [{0}]", new object[] { entry.NormalizedKey });
						}
						state.Source.SetLength(0);
						mode = StateValueStart;
					}
					break;
				case StateValueStart:
					break;
				case StateValue:
					break;
				case StateDoubleQuoted:
					// Inside double quotes a NUL is an error, and a quote moves to the quote-end
					// state to see whether it is doubled.
					if ('"' == ch) {
						mode = StateDoubleQuoteEnd;
					} else {
						if ('\0' == ch) {
							throw ErrorFactory2.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { this.position });
						}
						state.Source.Append(ch);
					}
					break;
				case StateDoubleQuoteEnd:
					// A doubled quote stands for one literal quote, so "a""b" gives the value a"b.
					// Any other character closes the value untrimmed and is then checked by the
					// StateValueEnd rules below.
					if ('"' == ch) {
						mode = StateDoubleQuoted;
						state.Source.Append(ch);
					} else {
						entry.Value = GetValue(state.Source, false);
						mode = StateValueEnd;
					}
					break;
				case StateSingleQuoted:
					if ('\'' == ch) {
						mode = StateSingleQuoteEnd;
					} else {
						if ('\0' == ch) {
							throw ErrorFactory2.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { this.position });
						}
						state.Source.Append(ch);
					}
					break;
				case StateSingleQuoteEnd:
					if ('\'' == ch) {
						mode = StateSingleQuoted;
						state.Source.Append(ch);
					} else {
						entry.Value = GetValue(state.Source, false);
						mode = StateValueEnd;
					}
					break;
				case StateValueEnd:
					break;
				case StateTrailing:
					// After a NUL, only further NULs or characters passing
					// EcCurve.IsValidCharacter are allowed.
					if (!(ch == '\0' || EcCurve.IsValidCharacter(ch, 406, 'Ǆ'))) {
						throw ErrorFactory2.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { this.position });
					}
					break;
				default:
					throw ErrorFactory2.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { this.position });
				}
				// In an unquoted value the delimiter ends the loop without being stored, and
				// position is left on it.
				if (mode == StateValue) {
					if (state.Delimiter == ch) {
						break;
					}
					state.Source.Append(ch);
				} else if (mode == StateValueStart) {
					// A leading quote picks the quoted state and is not stored, while a delimiter
					// or NUL here ends the loop with Value still null, as in 'k=;'.
					if ('\'' == ch) {
						mode = StateSingleQuoted;
					} else if ('"' == ch) {
						mode = StateDoubleQuoted;
					} else {
						if (!(state.Delimiter != ch && ch != '\0')) {
							break;
						}
						mode = StateValue;
						state.Source.Append(ch);
					}
				} else if (mode == StateValueEnd || mode == StateKeyOnly) {
					// After a closing quote or a key-only entry, only skippable characters, the
					// delimiter or a NUL may follow, so the x in 'k="v"x' throws.
					if (EcCurve.IsValidCharacter(ch, 445, 'ǯ')) {
						continue;
					}
					if (state.Delimiter == ch) {
						break;
					}
					if (ch != '\0') {
						throw ErrorFactory2.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { this.position });
					}
					mode = StateTrailing;
				}
			}
			// The final mode settles what the loop left open: an unclosed quote, or a bare key
			// without allowKeyOnly, is an error, while StateValueStart leaves Value null.
			switch (mode) {
			case StateStart:
			case StateValueStart:
			case StateTrailing:
				break;
			case StateKey:
				if (this.allowKeyOnly) {
					entry.Key = TrimKey(state.Source);
					entry.NormalizedKey = StringUtil.RD(entry.Key);
					entry.Value = null;
				} else {
					throw ErrorFactory2.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { this.position });
				}
				break;
			case StateDoubleQuoted:
			case StateSingleQuoted:
				throw ErrorFactory2.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { this.position });
			// Text ending right after '=', as in 'k=', gives key k with a null Value, but an entry
			// whose normalized key is null or empty is rejected.
			case StateEquals:
				entry.Key = TrimKey(state.Source);
				entry.NormalizedKey = StringUtil.RD(entry.Key);
				if (!(entry.NormalizedKey != null && ValueHelper.MeasureStringLength<string>(entry.NormalizedKey, 339, 326) > 0)) {
					throw ErrorFactory2.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { this.position });
				}
				break;
			case StateValue:
				entry.Value = GetValue(state.Source, true);
				// A value that is empty after trimming is returned as it is rather than being
				// checked for a trailing quote.
				if (entry.Value.Length == 0) {
					break;
				}
				// An unquoted value may not end in a quote, so 'k=ab"' is rejected; a quote at its
				// start would already have opened a quoted value.
				char last = ColumnVisitor.ReadCharAt<string>(entry.Value, ValueHelper.MeasureStringLength<string>(entry.Value, 391, 402) - 1, 'm', '\u0002');
				if ('\'' == last || '"' == last) {
					throw ErrorFactory2.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { this.position });
				}
				break;
			case StateDoubleQuoteEnd:
			case StateSingleQuoteEnd:
			case StateValueEnd:
				entry.Value = GetValue(state.Source, false);
				break;
			case StateKeyOnly:
				entry.Value = null;
				break;
			default:
				throw ErrorFactory2.Y("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { this.position });
			}
			// Stepping past the delimiter that stopped the loop makes the next call start at the
			// following key, as with 'k=v;x=1'; when the loop ran to the end, position already
			// equals the length and stays there.
			if (state.Delimiter == ch && this.position < connectionString.Length) {
				this.position++;
			}
			return entry;
		}
		/// <summary>
		/// Only trailing characters are dropped, because StateStart already skipped the leading
		/// ones before the first key character.
		/// </summary>
		private static string TrimKey(TextBuilder buffer) {
			int end = buffer.Length;
			while (0 < end && EcCurve.IsValidCharacter(buffer[end - 1], 605, 'ȏ')) {
				end--;
			}
			System.ICloneable key = ByteConverter.SubstringOfBuilder(buffer, 0, end);
			return (object) key as string;
		}
		/// <summary>
		/// Quoted values pass trim as false so everything inside the quotes survives, while
		/// unquoted values lose characters passing EcCurve.IsValidCharacter at both ends.
		/// </summary>
		private static string GetValue(TextBuilder buffer, bool trim) {
			int end = buffer.Length;
			int start = 0;
			System.IComparable value;
			if (trim) {
				while (start < end && EcCurve.IsValidCharacter(buffer[start], 203, '\u0099')) {
					start++;
				}
				while (start < end && EcCurve.IsValidCharacter(buffer[end - 1], 944, 'Ϣ')) {
					end--;
				}
			}
			value = ByteConverter.SubstringOfBuilder(buffer, start, end);
			return (string) (object) value;
		}
		/// <summary>
		/// A key passes only if it is non-empty, does not start with the separator or with a
		/// character passing EcCurve.IsValidCharacter, and contains no NUL.
		/// </summary>
		private static bool IsValidKey(string key, char separator) {
			return key != null && 0 < ValueHelper.MeasureStringLength<string>(key, 144, 133) && separator != ColumnVisitor.ReadCharAt<string>(key, 0, '½', 'Ò') && !EcCurve.IsValidCharacter(ColumnVisitor.ReadCharAt<string>(key, 0, 'ǋ', 'Ƥ'), 236, '¾') && -1 == key.IndexOf('\0');
		}
}
}
