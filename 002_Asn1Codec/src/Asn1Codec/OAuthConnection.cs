using EvdeFen.Sql;

namespace Asn1Codec
{
    /// <summary>
    /// A layer of a connection's data-access chain for a provider that signs in with OAuth: the
    /// connection releasing its data nodes has it authorize, which runs the provider's
    /// GetOAuthAccessToken procedure on the next layer and keeps the token it returns on the
    /// connection (006's twin is SqlFunctions.OAuthConnection).
    /// </summary>
    internal sealed class OAuthConnection : ProxyIDataAccess
    {
        private ApiServerConnectionBase connection;

        public OAuthConnection(IDataAccess next) : base(next)
        {
        }

        public override void SetConnection(IDataConnection c)
        {
            connection = c as ApiServerConnectionBase;
            base.SetConnection(c);
        }

        public void Authorize()
        {
            IResultSet result = ExecuteQuery(new SQLQuery(SqlParser.Parse("EXEC GetOAuthAccessToken"), 1), new QueryParameterCollection(), 0);
            if (result == null || connection == null || !result.Next())
                return;
            ColumnInfo[] columns = result.GetMetadata();
            for (int i = 0; i < columns.Length; i++)
            {
                if (string.Equals(columns[i].GetColumnName(), "OAuthAccessToken", System.StringComparison.OrdinalIgnoreCase))
                    connection.SetConnectionProperty("oauthaccesstoken", (string)result.GetValue(i));
            }
        }
    }
}
