using EvdeFen.Sql;

namespace dbops
{
    /// <summary>
    /// The dialect Oracle's statements are built in: the base dialect's SQL, written with the
    /// rebuild options the Oracle access sets (its quoting and upper-case names).
    /// </summary>
    public class OracleDialect : Dialect
    {
        private RebuildOptions rebuildOptions;

        public void SetRebuildOptions(RebuildOptions options)
        {
            rebuildOptions = options;
        }

        public override RebuildOptions GetRebuildOptions()
        {
            return rebuildOptions ?? base.GetRebuildOptions();
        }
    }
}
