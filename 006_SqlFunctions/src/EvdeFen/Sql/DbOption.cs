/*
 * Holds a fixed set of database behavior settings, read once from a DbOptionBuilder when
 * constructed. Each value comes through the builder's typed getters, so an option that is missing
 * or stored with another type falls back to the default given here. The values are public readonly
 * fields with matching getters. AllowMultipleConnections is the only writable field and is not
 * read from the builder.
 */
namespace EvdeFen.Sql
{
    public sealed partial class DbOption
    {
        public readonly bool _sourceResolvesAliases;
        public readonly bool _supportsAccessMultipleIdSelect;
        public readonly string[] _preferredDateFormats;
        public readonly string[] _serverSideFunctions;
        public readonly bool _isJoinSupport;
        public readonly bool _hasDynamicProperty;
        public readonly string _resultsIncludeSchema;
        public readonly bool _sourceResolvesConstantColumns ;
        public bool AllowMultipleConnections;

        public DbOption(DbOptionBuilder builder)
        {
            _sourceResolvesAliases = builder.GetConfigAsBoolean(DbOptions.SourceResolvesAliases, false);
            _supportsAccessMultipleIdSelect = builder.GetConfigAsBoolean(DbOptions.SupportsAccessMultipleIdSelect, false);
            // Booleans default to false and string arrays to an empty array when the option is
            // unset or holds another type.
            _preferredDateFormats = builder.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new string[0]);
            _serverSideFunctions = builder.GetConfigAsStringArray(DbOptions.ServerSideFunctions);
            _isJoinSupport = builder.GetConfigAsBoolean(DbOptions.IsJoinSupport, false);
            _hasDynamicProperty = builder.GetConfigAsBoolean(DbOptions.HasDynamicProperty, false);
            // The one-argument getter falls back to an empty string.
            _resultsIncludeSchema = builder.GetConfigAsString(DbOptions.ResultsIncludeSchema);
            _sourceResolvesConstantColumns = builder.GetConfigAsBoolean(DbOptions.SourceResolvesConstantColumns, false);
            // Always true after construction, whatever the builder holds; callers may change it
            // later.
            AllowMultipleConnections = true;
        }

        public bool GetSourceResolvesAliases()
        {
            return _sourceResolvesAliases;
        }

        public bool GetSupportsAccessMultipleIdSelect()
        {
            return _supportsAccessMultipleIdSelect;
        }

        public string[] GetPreferredDateFormats()
        {
            return _preferredDateFormats;
        }

        public string[] GetServerSideFunctions()
        {
            return _serverSideFunctions;
        }

        public bool GetIsJoinSupport()
        {
            return _isJoinSupport;
        }

        public bool GetHasDynamicProperty()
        {
            return _hasDynamicProperty;
        }

        public string GetResultsIncludeSchema()
        {
            return _resultsIncludeSchema;
        }

        public bool GetSourceResolvesConstantColumns()
        {
            return _sourceResolvesConstantColumns;
        }
    }
}
