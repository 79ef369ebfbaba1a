/*
 * Lets a SQLite dialect report a provider name chosen by the caller as its default connection
 * string, in place of the fixed one.
 */
namespace SqlFunctions
{
    internal sealed class ConfiguredSqliteDialect : SqliteDialect
    {
        private string providerName;

        public ConfiguredSqliteDialect(string providerName)
        {
            this.providerName = providerName;
        }

        public override string GetDefaultConnectionString()
        {
            return providerName;
        }
    }
}
