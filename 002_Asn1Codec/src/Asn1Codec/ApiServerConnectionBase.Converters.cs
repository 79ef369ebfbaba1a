namespace Asn1Codec {
    /// <summary>
    /// The connection's value converters: the engine's (client side, in the connection's culture)
    /// and the dialect's (server side, in its format provider), each made on first use.
    /// </summary>
    public abstract partial class ApiServerConnectionBase {

        private FormatSettings formatSettings;
        private SqlValueConverter sqlEngine;
        private RequestFinisher.ConnectionContext context;

        public SqlValueConverter GetSqlEngine() {
            if (sqlEngine == null) {
                sqlEngine = SqlValueConverter.CreateFromConnection((EvdeFen.Sql.IDataConnection)this);
                sqlEngine.SetCulture(formatSettings.GetCulture());
            }
            return sqlEngine;
        }

        public SqlValueConverter GetSqlDialect() {
            if (context.FourthOption == null) {
                context.FourthOption = SqlValueConverter.CreateFromConfig((EvdeFen.Sql.IDataConnection)this);
                context.FourthOption.SetCulture(formatSettings.GetFormatProvider());
            }
            return context.FourthOption;
        }
    }
}
