/*
 * Treats two tables as matching when either one's name equals the other's alias, ignoring case. If
 * either table is null, the check passes.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
    sealed class TableMatcher : WW
    {
        public bool AreTablesMatching(SqlTable left, SqlTable right)
        {
            if (left == null || right == null)
            {
                return true;
            }
            bool matchByNameOrAlias = Utilities.EqualsIgnoreCase(left.GetName(), right.GetAlias());
            bool matchByAliasOrName = Utilities.EqualsIgnoreCase(right.GetName(), left.GetAlias());
            return matchByNameOrAlias || matchByAliasOrName;
        }
    }
}
