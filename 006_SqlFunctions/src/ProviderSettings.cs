/*
 * Exposes the query passthrough name, read once from configuration with QueryPassthrough as
 * default.
 */
namespace SqlFunctions {
    internal class ProviderSettings {
        public ProviderSettings() {
        }
        public static string PassthroughQueryName = MySqlDbOptions.Config.GetConfigAsString(EvdeFen.Sql.DbOptions.QueryPassthroughAlternativeName, "QueryPassthrough");
    }
}
