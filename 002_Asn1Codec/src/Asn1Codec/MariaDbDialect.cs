/*
 * Keeps all MySqlDialect behaviour and overrides only the provider name, returned as
 * MariaDbDriverName, and Resolve.
 */
namespace Asn1Codec {
    using System.Data.Common;
    using System.Security.Principal;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using Microsoft.Win32;

    using EvdeFen;
    using EvdeFen.Sql;

    // MariaDB
    internal sealed partial class MariaDbDialect : MySqlDialect {
        public const string MariaDbDriverName = "org.mariadb.jdbc.Driver";
        public override string GetProviderName() {
            return MariaDbDialect.MariaDbDriverName;
        }

        /// <summary>
        /// Returns a new MariaDbDialect so resolution keeps this subclass rather than the base
        /// dialect.
        /// </summary>
        protected internal override ConnectionProvider Resolve() {
            return (ConnectionProvider)new MariaDbDialect();
        }
    }
}
