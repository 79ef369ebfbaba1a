/*
 * Supplies MS Access settings to the ConnectionProvider base. These are fixed type-name strings,
 * the [{0}] quote format, feature flags and a check on date parameters before binding. Statement
 * text comes from SqlServerDialect2.BuildPagedQuery, and renaming a table is refused with an
 * error. Resolve returns a new instance, and JetDialect reuses all of this, changing only the
 * provider name and Resolve.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Security.Principal;
using System.Data.OleDb;
using System.Data.SqlClient;
using Microsoft.Win32;

using EvdeFen;
using EvdeFen.Sql;
namespace Asn1Codec {
    // MS Access
    internal class AccessOleDbDialect : ConnectionProvider {  

        // provider types
        public const string AceProviderName = "Microsoft.ACE.OLEDB.12.0";

        public override string GetCatalogName() {
            return "DOUBLE";
        }
        public override string GetConnectionPrefix() {
            return "DATE";
        }
        public override string GetDefaultCollation() {
            return "DATETIME";
        }
        /// <summary>
        /// Precision and scale are ignored, so every decimal column gets CURRENCY.
        /// </summary>
        public override string GetDecimalTypeName(int precision, int scale) {
            return "CURRENCY";
        }

        protected internal override int GetMaxDecimalPrecision() {
            return 31;
        }

        public override string GetSchemaName() {
            return "DOUBLE";
        }
        public override string GetCatalogPrefix() {
            return "LONG";
        }
        public override string GetConnectionTypeName() {
            return "LONG";
        }
        public override string GetProviderClassName() {
            return "BIT";
        }
        public override string GetSchemaQuery() {
            return "LONGTEXT";
        }
        /// <summary>
        /// A non-blob size over 255 gives LONGTEXT, and anything else, blobs included, gives
        /// VARCHAR(size): (false, 300) gives LONGTEXT and (true, 300) gives VARCHAR(300).
        /// </summary>
        public override string FormatParameter(bool blob, int size) {
            return !blob && size > 255 ? "LONGTEXT" : "VARCHAR(" + size + ")";
        }
        public override string GetIdentifierQuote() {
            return "DATETIME";
        }
        public override string GetProviderName() {
            return OleDbProviderName;
        }
        public override string GetQuoteFormat() {
            return "[{0}]";
        }
        /// <summary>
        /// Returns a new instance of this exact type; subclasses override it so they resolve to
        /// their own type.
        /// </summary>
        protected internal override ConnectionProvider Resolve() {
            return (ConnectionProvider)new AccessOleDbDialect();
        }
        /// <summary>
        /// Only DateTime values are checked. A year before 1753, such as 1600, becomes null when
        /// IsEnabled() is true and raises an SQLException otherwise; every other value passes
        /// through unchanged.
        /// </summary>
        public override object ConvertParameterValue(object value, DbType type) {
            if (value is DateTime) {
                DateTime    t   = (DateTime)value;
                if (t.Year < 1753) {
                    if (this.IsEnabled()) {
                        return null;
                    } else {
                        throw ErrorFactory2.Y("SQLException", "Value [{0}] does not fall within the expected range,", new object[]{value.ToString()});
                    }
                }
            }
            return value;
        }
        public override bool SupportsBatching() {
            return false;
        }
        public override bool SupportsIdentity() {
            return true;
        }
        public override bool SupportsDescribe() {
            return false;
        }
        /// <summary>
        /// Renaming a table is not supported here and always throws error 404.
        /// </summary>
        public override string BuildQualifiedName(string table, string newTable) {
            throw SqlErrors.CreateException(404);
        }
        /// <summary>
        /// Paging and statement text come from SqlServerDialect2.BuildPagedQuery with this
        /// provider's rebuild options and dialect.
        /// </summary>
        public override string BuildStatement(SqlParser parser) {
            return SqlServerDialect2.BuildPagedQuery(parser, GetRebuildOptions(), this.GetDialect());
        }

        private static readonly string OleDbProviderName = "System.Data.OleDb";

        internal sealed class ProviderState {
            internal TypedList<object> values;
        }

    }
}
