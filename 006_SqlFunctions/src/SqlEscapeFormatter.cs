/*
 * Rewrites a value as an SQL string expression. Runs of ordinary characters become quoted
 * literals, and each tab, line feed, carriage return, apostrophe or semicolon becomes a character
 * expression. The pieces are joined with "+" for SQL or "||" for SQLite. The dbType field set by
 * the first parameter selects the join operator and EscapeChar's escape form.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// SqlEscapeFormatter returns the original string as an escaped SQL string literal.
	/// </summary>
	internal class SqlEscapeFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | sqlescape()]' desc='Converts the attribute value to an SQL-escaped, single-line string.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<input name='dbtype' desc='The database type to encode. The allowed values are SQL or SQLite. Default is SQL.' default='SQL' values='SQL,SQLite' />";
			info += "<output desc='An SQL-escaped version of the attribute value.'/>";
			info += "</mirorel:info>";

			return info;
		}

		public override string Format(string value, string[] parameters) {
			
			if (parameters != null && parameters.Length > 0) {
				
				// dbType is an instance field that is set to 1 here and never reset, so after one
				// "sqlite" call the same instance keeps producing SQLite output.
				if (parameters[0].ToLower().Equals("sqlite")) {
					this.dbType = 1;
				}
			}

			bool quote = true;
			if (parameters != null && parameters.Length > 1) {
				
				// Only the text "false", in any case, turns quoting off.
				if (parameters[1].ToLower().Equals("false")) {
					quote = false;
				}
			}

			if (value.Length == 0) {
				return (quote)?"''":"";
			}

			String concat = "";
			switch (this.dbType) {
				case 0:
					concat = "+";
					break;
				case 1:
					concat = "||";
					break;
			}

			string str = "";
			// flag is true while a quoted literal is open and its closing quote has not yet been
			// written.
			bool flag = false;

			for(int i = 0; i < value.Length; i++) {
				char ch = value[i];
				switch (ch) {
					case '\t':
					case '\n':
					case '\r':
					case '\'':
					case ';':
						// Closes any open literal, adds the join operator if something precedes,
						// then appends the escape; so "it's" in SQL mode becomes "'it' + CHAR(39)
						// + 's'".
						if (flag) {
							str += ((quote)?"' ":" ");
							flag = false;
						}
						if (str.Length > 0) {
							str = str + concat + " ";
						}
						str = str + this.EscapeChar(ch) + " ";
						break;
					default:
						// Opens a new literal with the join operator when needed, so ordinary
						// characters after an escape start a fresh quoted run.
						if (!flag) {
							if (str.Length > 0) {
								str = str + concat + " ";
							}
							if (quote) {
								str += "'";
							}
							flag = true;
						}
						str = str + ch;
						break;
				}
			}
			
			// Closes a literal still open at the end; a value ending in a special character
			// instead ends with the escape and a trailing space.
			if (flag && quote) {
				str += "'";
			}
						
			return str;
		}

		/// <summary>
		/// Hex digit lookup used to build SQLite hex literals one four-bit half at a time.
		/// </summary>
		private static readonly char[] HexDigits = {
			'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

		private int dbType = 0;

		/// <summary>
		/// SQL mode gives CHAR with the decimal code; SQLite mode gives a hex literal, so ';' (59,
		/// hex 3B) becomes x'3B'; the escaped characters are all below 128, so the byte cast keeps
		/// their code.
		/// </summary>
		private string EscapeChar (char ch) {
			switch (this.dbType) {
				case 0:
					return "CHAR(" + ((int)ch) + ")";

				case 1:
					byte code = (byte) ch;
					return "x'" + HexDigits[(code >> 4) & 0xf] + HexDigits[code & 0xf] + "'";

				default:
					return "";
			}
		}
	}
}
