namespace Asn1Codec
{
    using EvdeFen.Sql;

    /// <summary>
    /// The data-access options (DbOptions) this process runs with; an option nobody set reads as
    /// the default the caller gives.
    /// </summary>
    public static class ConfigReader
    {
        public static readonly DbOptionBuilder Instance = new DbOptionBuilder();

        public static DbOptionBuilder i
        {
            get { return Instance; }
        }
    }
}
