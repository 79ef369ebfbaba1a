using System.Data.Common;

namespace SqlFunctions
{
    /// <summary>
    /// The factory of the C# SQLite provider, whose connection type does not follow the
    /// "&lt;connection&gt;Factory" naming of the other providers (002 CacheWriterBase names it the same way).
    /// </summary>
    internal static class ProviderHolder
    {
        internal static DbProviderFactory E
        {
            get { return DbProviderFactories.GetFactory("Community.CsharpSqlite.SQLiteClient.SqliteFactory01"); }
        }
    }
}
