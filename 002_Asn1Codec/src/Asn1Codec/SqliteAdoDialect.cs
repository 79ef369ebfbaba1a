/*
 * Keeps all SQLite behaviour from SqliteDialect and changes only Resolve and the provider name,
 * reported as System.Data.SQLite.
 */
namespace Asn1Codec {
    using System.Data.Common;
    using System.Security.Principal;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using Microsoft.Win32;

    using EvdeFen;
    using EvdeFen.Sql;

    // System.Data.SQLite
    internal sealed partial class SqliteAdoDialect : SqliteDialect {
        public const string SqliteProviderName = "System.Data.SQLite";

        public override string GetProviderName() {
            return SqliteAdoDialect.SqliteProviderName;
        }

        /// <summary>
        /// Returns a new SqliteAdoDialect so resolution does not fall back to the base
        /// SqliteDialect.
        /// </summary>
        protected internal override ConnectionProvider Resolve() {
            return (ConnectionProvider)new SqliteAdoDialect();
        }
    }
}
