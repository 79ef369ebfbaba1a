namespace Asn1Codec
{
    /// <summary>
    /// SQLite's reading: names between double quotes.
    /// </summary>
    internal sealed class SqliteDialectPlain : EvdeFen.Sql.Dialect
    {
        private EvdeFen.Sql.RebuildOptions options;

        public override EvdeFen.Sql.RebuildOptions GetRebuildOptions()
        {
            if (options == null)
            {
                options = EvdeFen.Sql.RebuildOptions.SQLite.Clone();
            }
            return options;
        }
    }
}
