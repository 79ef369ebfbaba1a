/*
 * Describes one connection: its data source, catalog, schema, category and format, plus forms of
 * the connection string used for identity. Every constructor ends in the two-argument one. That
 * constructor calls Initialize to derive Normalized, Signature and the default Key, and sets
 * HasSecret from keywords in the string. Equality compares Signature, and Clone copies every
 * field.
 */
namespace Asn1Codec {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data.Common;
	public partial class ConnectionSettings4 {
		public ConnectionSettings4(string dataSource, string connectionString) {
			this.DataSource = dataSource;
			this.Initialize(connectionString);
			IEnumerable<char> enumerable = StringUtil.RD(connectionString);
			// HasSecret is set when the value StringUtil.RD returns for the connection string
			// contains password, pwd, secret, security or token. The last of these checks uses
			// string.Contains directly.
			this.HasSecret = (DsaSubjectKey.ContainsText((string)(object)enumerable, "password", 549, 578) || DsaSubjectKey.ContainsText((string)(object)enumerable, "pwd", 901, 994) || DsaSubjectKey.ContainsText((object)enumerable as string, "secret", 383, 280) || DsaSubjectKey.ContainsText((object)enumerable as string, "security", 617, 526) || ((object)enumerable as string).Contains("token"));
		}
		public string DataSource = null;
		public string Database = "";
		public bool Primary = false;
		public string Category = "";
		public string[] Values = null;
		public string Catalog = "";
		public string Schema = "";
		public string Kind = "Connection";
		public string Original = null;
		public string Normalized = null;
		public string Key = null;
		public string Signature = null;
		public string Format = "text";
		public bool HasSecret = false;
		public bool Active = true;
		public void Initialize(string connectionString) {
			// Normalized is the connection string with all spaces removed, and Signature is
			// derived from it by Normalize.
			this.Normalized = ItemCollector2.ReplaceText(connectionString, " ", "", 178, 250);
			this.Signature = ConnectionSettings4.Normalize(this.Normalized);
			this.Original = connectionString;
			// Key defaults to Signature only when it is unset. The catalog constructor may replace
			// it afterwards with a key built from the parsed data source.
			if (this.Key == null) {
				this.Key = this.Signature;
			}
		}
		/// <summary>
		/// An empty array becomes null. A single value moves into Category and Values becomes null,
		/// so {"logs"} gives Category "logs". With two or more values, Values is kept and its first
		/// entry becomes Category when StringUtil.aR accepts the current Category.
		/// </summary>
		public void SetValues(string[] values) {
			this.Values = values;
			if (values != null) {
				if (values.Length == 0) {
					this.Values = null;
				} else {
					if (values.Length == 1) {
						this.Category = this.Values[0];
						this.Values = null;
					} else {
						if (StringUtil.aR(this.Category)) {
							this.Category = this.Values[0];
						}
					}
				}
			}
		}
		public override bool Equals(object other) {
			// The other object may be another instance, whose Signature is compared, or any other
			// object, which is compared directly against this Signature.
			return MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(this.Signature, other is ConnectionSettings4 ? ((ConnectionSettings4)other).Signature : other, 866, 797);
		}
		public static string Normalize(string value) {
			IEnumerable<char> enumerable = StringUtil.RD(ItemCollector2.ReplaceText(value, " ", "", 889, 817));
			return (string)(object)enumerable;
		}
		public static ConnectionSettings4 Clone(ConnectionSettings4 source) {
			// The copy is rebuilt from Normalized rather than Original, then every field is
			// overwritten from the source, so derived values match the source exactly. Values is
			// the same array reference, not a copy.
			object obj = new ConnectionSettings4(source.DataSource, source.Normalized);
			((ConnectionSettings4)obj).DataSource = source.DataSource;
			((ConnectionSettings4)obj).Database = source.Database;
			(obj as ConnectionSettings4).Primary = source.Primary;
			((ConnectionSettings4)obj).Category = source.Category;
			((ConnectionSettings4)obj).Values = source.Values;
			((ConnectionSettings4)obj).Catalog = source.Catalog;
			(obj as ConnectionSettings4).Schema = source.Schema;
			(obj as ConnectionSettings4).Kind = source.Kind;
			((ConnectionSettings4)obj).Original = source.Original;
			(obj as ConnectionSettings4).Normalized = source.Normalized;
			(obj as ConnectionSettings4).Key = source.Key;
			((ConnectionSettings4)obj).Signature = source.Signature;
			(obj as ConnectionSettings4).Format = source.Format;
			((ConnectionSettings4)obj).HasSecret = source.HasSecret;
			((ConnectionSettings4)obj).Active = source.Active;
			return (ConnectionSettings4)obj;
		}
		public ConnectionSettings4(string dataSource, string category, string format, string catalog, string schema) : this(dataSource, category, format, catalog, schema, dataSource) {
			int num;
			// When the catalog has '=' at an index above zero, DataSource is replaced by the part
			// ByteConverter.Substring takes up to that position. A leading ';' is skipped, and Key
			// is recomputed from the new DataSource.
			if (!StringUtil.aR(catalog) && (num = ResponseState.FindCharIndex(catalog, '=', 'Ʋ', 'Ǝ')) > 0) {
				if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(catalog, ";", 481, 457)) {
					this.DataSource = ByteConverter.Substring(catalog, 1, num);
				} else {
					this.DataSource = ByteConverter.Substring(catalog, 0, num);
				}
				this.Key = ConnectionSettings4.Normalize(this.DataSource);
			}
		}
		/// <summary>
		/// Defaults primary to true.
		/// </summary>
		public ConnectionSettings4(string dataSource, string category, string format, string catalog, string schema, string connectionString) : this(dataSource, category, format, catalog, schema, connectionString, true) {
		}
		/// <summary>
		/// The connection string passes through StringUtil.rj with the data source before reaching
		/// the base constructor. Database is always reset to empty.
		/// </summary>
		public ConnectionSettings4(string dataSource, string category, string format, string catalog, string schema, string connectionString, bool primary) : this(dataSource, StringUtil.rj(connectionString, dataSource)) {
			this.Category = category;
			this.Catalog = catalog;
			this.Schema = schema;
			this.Primary = primary;
			this.Database = "";
			this.Format = format;
		}
	}
}
