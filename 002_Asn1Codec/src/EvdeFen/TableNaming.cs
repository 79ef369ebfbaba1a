/*
 * Turns table and schema names into quoted identifiers by formatting them into a composite pattern
 * such as "[{0}]", with flags that choose how a name is treated. Escape and EscapeWhole return
 * null, empty and "*"-matched names unchanged and apply a catalog or owner rewrite when that flag
 * is set. They then format the name. GetEscapeBlank recovers the opening and closing quote
 * characters from the same pattern. Shared presets cover bracket, backtick and double-quote
 * styles.
 */
using kwo170n;
using System;
using System.Data.Common;

namespace EvdeFen {
	public class TableNaming {
		public const string TableEscapeForm = "@{0}";

		private string tableEscape;
		private string tableMask;
		private bool escapeTableParts;
		private bool multipartNames;
		private bool escapeSchemas;

		private bool appendCatalogName;
		private bool useOwner;
		private bool wholeName = false;

		/// <summary>
		/// Arguments map in order to pattern, mask, part escaping, multipart, schema escaping,
		/// catalog, owner and reserved words; wholeName is not a parameter and stays false.
		/// </summary>
		public TableNaming(string tableEscape, string tableMask, 
			bool isEscaped, bool isMultipartName, bool isEscapedSchema, 
			bool appendCatalogNameValue, bool useOwnerValue, bool isReservedWordEscapedValue) {
			this.tableEscape = tableEscape;
			this.escapeTableParts = isEscaped;
			this.tableMask = tableMask;
			this.multipartNames = isMultipartName;
			this.escapeSchemas = isEscapedSchema;
			this.appendCatalogName = appendCatalogNameValue;
			this.useOwner = useOwnerValue;
			this.IsReservedWordEscaped = isReservedWordEscapedValue; 
		}

		public TableNaming(string tableEscape, string tableMask, bool isEscaped, bool isMultipartName, bool isEscapedSchema
			, bool appendCatalogNameValue, bool useOwnerValue)
			: this(tableEscape, tableMask, isEscaped, isMultipartName, isEscapedSchema, appendCatalogNameValue, useOwnerValue, false) {

		}

		/// <summary>
		/// Leaves every field at its default; Clone fills each one afterwards.
		/// </summary>
		private TableNaming() {

		}

		public bool IsEscaped() {
			return this.escapeTableParts;
		}

		public void SetEscaped(bool value) {
			this.escapeTableParts = value;
		}

		public bool IsMultipart() {
			return this.multipartNames;
		}

		public void SetMultipart(bool value) {
			this.multipartNames = value;
		}

		/// <summary>
		/// By default the value is split on every '.', and each piece is formatted with
		/// tableEscape, with "." passed between pieces, so with "[{0}]" the pieces of "dbo.Orders"
		/// become "[dbo]" and "[Orders]". When wholeName is set, the split is skipped and the value
		/// is formatted once.
		/// </summary>
		public string Escape(string value) {
			if (value == null || value.Length == 0) {
				return value;
			}
			if (StringEqualsProxy.Q<string, string>("*", value, 63, 5)) {
				return value;
			}
			// When both the catalog and owner flags are set, only the catalog rewrite runs.
			if (this.IsCatalogName()) {
				value = ResultColumn.F<string>(SE.V<string>(value, 629, 581), 569, '\u0204');
			} else if (this.IsUseOwner()) {
				value = Http2ConnectionState.T<string>(SE.V<string>(value, 750, 734), 801, '\u0306');
			}
			
			EF result = new EF();
			if (this.wholeName) {
				result.l(string.Format(tableEscape, value));
			}
			else {
				string[] parts = value.Split('.');
				for (int i = 0; i < parts.Length; i++) {
					if (i > 0) {
						result.l(".");
					}
					result.l(string.Format(tableEscape, parts[i]));
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Uses the same guards and rewrites as Escape, but the value is always formatted as one
		/// unit regardless of wholeName, so a dotted name is wrapped by the pattern only once.
		/// </summary>
		public string EscapeWhole(string value) {
			if (value == null || value.Length == 0) {
				return value;
			}
			if (StringEqualsProxy.Q<string, string>("*", value, 544, 538)) {
				return value;
			}
			if (this.IsCatalogName()) {
				value = ResultColumn.F<string>(SE.V<string>(value, 96, 80), 40, '\u0015');
			} else if (this.IsUseOwner()) {
				value = Http2ConnectionState.T<string>(SE.V<string>(value, 925, 941), 914, '\u03B5');
			}
			EF result = new EF();
			result.l(string.Format(tableEscape, value));
			return result.ToString();
		}

		/// <summary>
		/// Returns the format pattern used for escaping, not a table name.
		/// </summary>
		public string GetName() {
			return tableEscape;
		}

		public void SetName(string value) {
			tableEscape = value;
		}

		public string GetMask() {
			return tableMask;
		}

		public void SetMask(string value) {
			tableMask = value;
		}

		public bool IsCatalogName() {
			return this.appendCatalogName;
		}

		public void SetCatalogName(bool value) {
			this.appendCatalogName = value;
		}

		public bool IsSchemaName() {
			return this.escapeSchemas;
		}

		public void SetSchemaName(bool value) {
			this.escapeSchemas = value;
		}

		public bool IsUseOwner() {
			return this.useOwner;
		}

		public void SetUseOwner(bool value) {
			this.useOwner = value;
		}

		public bool IsWholeName() {
			return this.wholeName;
		}

		public void SetWholeName(bool value) {
			this.wholeName = value;
		}

		/// <summary>
		/// Copies all eight fields and IsReservedWordEscaped, so changing the copy leaves the
		/// source, including a shared preset, untouched.
		/// </summary>
		public TableNaming Clone() {
			TableNaming cloneObj = new TableNaming();
			cloneObj.tableEscape = tableEscape;
			cloneObj.tableMask = tableMask;
			cloneObj.appendCatalogName = appendCatalogName;
			cloneObj.useOwner = useOwner;
			cloneObj.escapeTableParts = escapeTableParts;
			cloneObj.multipartNames = multipartNames;
			cloneObj.escapeSchemas = escapeSchemas;
			cloneObj.wholeName = wholeName;
			cloneObj.IsReservedWordEscaped = IsReservedWordEscaped;
			return cloneObj;
		}

		public bool IsReservedWordEscaped { get; set; } = false;

		/// <summary>
		/// Formats the pattern with an empty name and takes the first and last characters: "[{0}]"
		/// gives "[]", hence "[" and "]". A pattern whose empty result is one character or shorter
		/// yields two empty strings.
		/// </summary>
		public string[] GetEscapeBlank() {
			string tableEscapetmp = string.Format(tableEscape, "");
			if (tableEscapetmp.Length > 1) {
				string[] result = new string[] { tableEscapetmp.Substring(0,1), tableEscapetmp.Substring(tableEscapetmp.Length - 1) };
				return result;
			}
			else {
				return new string[] { "", "" };
			}
		}

		/// <summary>
		/// These presets are public, non-readonly static instances shared by every caller, so call
		/// Clone before using a setter on one.
		/// </summary>
		public static TableNaming Bracket = new TableNaming("[{0}]", "@{0}", true, false, true, false, false);
		public static TableNaming BracketMultipart = new TableNaming("[{0}]", "@{0}", false, true, false, false, false);
		public static TableNaming Backtick = new TableNaming("`{0}`", "@{0}", true, false, true, false, false);
		public static TableNaming Quote = new TableNaming("\"{0}\"", "@{0}", false, false, false, false, false);
		public static TableNaming QuoteEscaped = new TableNaming("\"{0}\"", "@{0}", true, false, true, false, false);
		/// <summary>
		/// Built with the same arguments as QuoteEscaped but is a separate instance.
		/// </summary>
		public static TableNaming QuoteEscapedOther = new TableNaming("\"{0}\"", "@{0}", true, false, true, false, false);
	}
}
