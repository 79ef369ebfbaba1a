/*
 * Wraps a raw SQL string as an expression whose ToSql returns that text unchanged.
 */
using EvdeFen.Sql;

namespace EvdeFen.Server.Metadata
{
    internal sealed class NuoRawSql : SqlExpression
    {
        public NuoRawSql(string sql)
        {
            Text = sql;
        }

        public override string ToSql()
        {
            return Text;
        }
    }
}
