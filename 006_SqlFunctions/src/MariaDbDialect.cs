/*
 * A MySqlDialect2 variant that only reports its own provider name and clones to its own type.
 */
namespace SqlFunctions
{
    internal sealed class MariaDbDialect : MySqlDialect2
    {

        public override string GetDefaultConnectionString()
        {
            return "org.mariadb.jdbc.Driver";
        }

        protected internal override ProviderBase CloneProvider()
        {
            return new MariaDbDialect();
        }

    }
}
