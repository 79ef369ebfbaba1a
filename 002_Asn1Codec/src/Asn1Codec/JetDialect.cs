/*
 * Reuses every MS Access setting from AccessOleDbDialect and changes only two things: the provider
 * name, which becomes JetProviderName, and Resolve, which returns a new JetDialect.
 */
using System.Data.Common;
using System.Security.Principal;
using System.Data.OleDb;
using System.Data.SqlClient;
using Microsoft.Win32;

using EvdeFen;
using EvdeFen.Sql;
namespace Asn1Codec {
    // MS Jet
    internal sealed class JetDialect : AccessOleDbDialect {
        public const string JetProviderName = "Microsoft.Jet.OLEDB.4.0";
        public override string GetProviderName() {
            return JetDialect.JetProviderName;
        }
        protected internal override ConnectionProvider Resolve() {
            return (ConnectionProvider)new JetDialect();
        }
    }
}
