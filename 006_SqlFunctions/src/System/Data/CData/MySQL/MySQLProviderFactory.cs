using System;
using System.Data;
using System.Data.Common;

using SqlFunctions;

namespace System.Data.CData.MySQL {
    /// <summary>
    /// The provider's factory, registered under the invariant name System.Data.CData.MySQL;
    /// DbProviderFactories reads the static Instance field.
    /// </summary>
    public sealed class MySQLProviderFactory : ProviderFactoryBase {
        public static readonly MySQLProviderFactory Instance = new MySQLProviderFactory();

        private MySQLProviderFactory() {
        }

        public override DbCommand CreateCommand() {
            return new MySQLCommand();
        }

        public override DbCommandBuilder CreateCommandBuilder() {
            return new MySQLCommandBuilder();
        }

        public override DbConnection CreateConnection() {
            return new MySQLConnection();
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder() {
            return new MySQLConnectionStringBuilder();
        }

        public override DbDataAdapter CreateDataAdapter() {
            return new MySQLDataAdapter();
        }

        public override DbParameter CreateParameter() {
            return new MySQLParameter();
        }
    }
}
