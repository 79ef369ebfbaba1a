namespace Asn1Codec
{
    using EvdeFen.Sql;

    /// <summary>
    /// The process's settings as the statement and metadata classes name them: ConfigReader is the
    /// data-access options (Asn1Codec.ConfigReader.i).
    /// </summary>
    public static class AppConfig
    {
        public static DbOptionBuilder ConfigReader
        {
            get { return Asn1Codec.ConfigReader.i; }
        }
    }
}
