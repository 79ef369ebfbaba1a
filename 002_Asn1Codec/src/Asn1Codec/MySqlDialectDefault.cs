namespace Asn1Codec
{
    /// <summary>
    /// MySQL's reading: names between backticks.
    /// </summary>
    internal sealed class MySqlDialectDefault : EvdeFen.Sql.Dialect
    {
        private EvdeFen.Sql.RebuildOptions options;

        public override EvdeFen.Sql.RebuildOptions GetRebuildOptions()
        {
            if (options == null)
            {
                options = EvdeFen.Sql.RebuildOptions.MySQL.Clone();
            }
            return options;
        }
    }
}
