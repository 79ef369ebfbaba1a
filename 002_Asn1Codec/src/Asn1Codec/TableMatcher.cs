/*
 * Decides whether two SQL tables can join by testing each table's name against the other's alias
 * with StringUtil.ru.
 */
using EvdeFen.Sql;

namespace Asn1Codec;

internal sealed class TableMatcher : TableMatchBase
{
    public bool AreTablesJoinable(SqlTable first, SqlTable second)
    {
        // A missing table counts as joinable.
        if (first == null || second == null)
        {
            return true;
        }

        bool nameMatchesAlias = StringUtil.ru(first.GetName(), second.GetAlias());
        bool aliasMatchesName = StringUtil.ru(second.GetName(), first.GetAlias());
        return nameMatchesAlias || aliasMatchesName;
    }
}
