/*
 * A PostgresDialect that repeats the base provider name, keeps all inherited SQL behaviour and
 * clones to its own type.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class NpgsqlDialect : PostgresDialect 
    {

        public override string GetDefaultConnectionString()
        {
            return "Npgsql";
        }

        protected internal override ProviderBase CloneProvider()
        {
            return new NpgsqlDialect();
        }

    }
}
