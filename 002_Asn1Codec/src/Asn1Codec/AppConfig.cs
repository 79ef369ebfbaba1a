namespace Asn1Codec
{
    using EvdeFen.Sql;

    /// <summary>
    /// The process's settings as the statement and metadata classes name them: ConfigReader is the
    /// data-access options (Asn1Codec.ConfigReader.i).
    /// </summary>
    public static class AppConfig
    {
        /// <summary>Types registered under a type name; the engine's type resolver asks here before the formatter registry (TypeResolver).</summary>
        public static TypedHashtable<string, System.Type> TypeMap = new TypedHashtable<string, System.Type>();

        public static DbOptionBuilder ConfigReader
        {
            get { return Asn1Codec.ConfigReader.i; }
        }
    }
}
