/*
 * Provides the ADO.NET factory for this provider. A single instance is built by the static
 * constructor. Each Create call returns a fresh command, command builder, connection, adapter,
 * enumerator, parameter or connection string builder, cast to its System.Data.Common base type.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using MelmeTro;

namespace Ciphers {
    internal class CustomProviderFactory : DbProviderFactory {
        private CustomProviderFactory() {
        }

        public static CustomProviderFactory Instance = null;
        public static object SyncRoot = new object();

        /// <summary>
        /// Runs once, before the type is first used, so Instance is set before any caller reads it.
        /// </summary>
        static CustomProviderFactory() {
            lock (SyncRoot) {
                if (Instance == null) {
                    Instance = new CustomProviderFactory();
                }
            }
        }

        public override bool CanCreateDataSourceEnumerator {
            get {
                // Flags.IsDisabled returns false, so callers are told enumerators are unavailable
                // even though CreateDataSourceEnumerator still builds one.
                bool wqo = Flags.IsDisabled();
                return wqo;
            }
        }

        public override DbCommand CreateCommand() {
            IDbCommand lbl = new ByteIndex();
            // The cast throws InvalidCastException if ByteIndex does not derive from DbCommand.
            return (DbCommand)(lbl);
        }

        public override DbCommandBuilder CreateCommandBuilder() {
            object oQx = new ProviderCommandBuilder();
            // Unlike the other creators, this one uses as, so a type mismatch yields null rather
            // than an exception.
            return oQx as DbCommandBuilder;
        }

        public override DbConnection CreateConnection() {
            IDisposable Ggo = new ProviderConnection();
            return (DbConnection)(Ggo);
        }

        public override DbDataAdapter CreateDataAdapter() {
            ICloneable IYO = new ProviderDataAdapter();
            return (DbDataAdapter)(IYO);
        }

        public override DbDataSourceEnumerator CreateDataSourceEnumerator() {
            object ImD = new ProviderDataSourceEnumerator();
            return (DbDataSourceEnumerator)(ImD);
        }

        public override DbParameter CreateParameter() {
            IDataParameter Fsu = new ProviderParameter();
            return (DbParameter)(Fsu);
        }
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() {
            object fKI = new ProviderConnectionStringBuilder();
            return (DbConnectionStringBuilder)(fKI);
        }
    }
}
