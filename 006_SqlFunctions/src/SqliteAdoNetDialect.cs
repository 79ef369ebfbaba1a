/*
 * A SqliteDialect that reports its own provider name and clones to its own type; all SQL building
 * is inherited.
 */
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class SqliteAdoNetDialect : SqliteDialect
    {

        public SqliteAdoNetDialect()
        {
        }


        public override string GetDefaultConnectionString()
        {
            return "System.Data.SQLite";
        }

        protected internal override ProviderBase CloneProvider()
        {
            return new SqliteAdoNetDialect();
        }


    }
}
