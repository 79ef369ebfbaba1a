/*
 * A MySqlDialect2 variant with its own provider name, double-quoted identifiers, lowercase varchar
 * type names and a RENAME TABLE statement built from the given names.
 */
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class MySqlDialect : MySqlDialect2
    {

        public override string GetDefaultConnectionString()
        {
            return "Org.Apache.Harmony.Sql";
        }

        public override string GetStringTypeName(bool isLong, int length)
        {
            return "varchar(" + length + ")";
        }

        public override string GetQuoteFormat()
        {
            return "\"{0}\"";
        }

        /// <summary>
        /// The static overload takes rebuild options but does not read them, and it inserts both
        /// names unquoted, so a and b yield RENAME TABLE a TO b.
        /// </summary>
        public override string BuildRenameTableSql(string oldName, string newName)
        {
            return BuildRenameTableSql(oldName, newName, this.GetRebuildOptions());
        }

        internal static string BuildRenameTableSql(string oldName, string newName, RebuildOptions options)
        {
            TextBuilder buffer = new TextBuilder();
            buffer.TO("RENAME TABLE ");
            buffer.TO(oldName);
            buffer.TO(" TO ");
            buffer.TO(newName);
            return buffer.ToString();
        }

        protected internal override ProviderBase CloneProvider()
        {
            return new MySqlDialect();
        }
    }
}
