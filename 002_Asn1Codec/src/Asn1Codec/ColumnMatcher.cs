/*
 * Decides whether two SQL columns can join: their tables must pass TableMatcher.AreTablesJoinable,
 * then one column's name must pass StringUtil.ru against the other's alias, in either direction.
 */
using EvdeFen.Sql;

namespace Asn1Codec;

internal sealed class ColumnMatcher : ColumnMatchBase
{
    public bool AreColumnsJoinable(SqlColumn first, SqlColumn second)
    {
        TableMatchBase tableMatcher = new TableMatcher();
        bool nameMatchesAlias, aliasMatchesName;
        bool result;

        // A table missing on either side passes this check.
        if (!((TableMatcher)tableMatcher).AreTablesJoinable(first.GetTable(), second.GetTable()))
        {
            result = false;
        }
        else
        {
            nameMatchesAlias = StringUtil.ru(first.GetColumnName(), second.GetAlias());
            aliasMatchesName = StringUtil.ru(second.GetColumnName(), first.GetAlias());
            result = nameMatchesAlias || aliasMatchesName;
        }
        return result;
    }
}
