/*
 * Reuses all Oracle behaviour from OracleSqlDialect but reports OracleClientProviderName as its
 * provider name.
 */
namespace Asn1Codec {
    using System.Data.Common;
    using System.Security.Principal;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using Microsoft.Win32;

    using EvdeFen;
    using EvdeFen.Sql;
    // Oracle, System.Data.OracleClient provider
    internal sealed class OracleLegacyDialect : OracleSqlDialect {
        public const string OracleClientProviderName = "System.Data.OracleClient";
        /// <summary>
        /// The implicit base constructor still stores Oracle.DataAccess.Client in providerName;
        /// this override returns its own constant and bypasses that field.
        /// </summary>
        public override string GetProviderName() {
            return OracleLegacyDialect.OracleClientProviderName;
        }
        protected internal override ConnectionProvider Resolve() {
            return (ConnectionProvider)new OracleLegacyDialect();
        }

        internal sealed class ImpersonationState {
            internal WindowsImpersonationContext ImpersonationContext;
        }
    }
}
