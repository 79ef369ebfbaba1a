namespace Asn1Codec
{
    using EvdeFen.Sql;

    /// <summary>
    /// The data-access options (DbOptions) this process runs with; an option nobody set reads as
    /// the default the caller gives.
    /// </summary>
    public static partial class ConfigReader
    {
        public static readonly DbOptionBuilder Instance = new DbOptionBuilder();

        /// <summary>Operation types registered under an object name: a query on that name runs the operation (CommandBase.LoadOperation).</summary>
        public static TypedHashtable<string, System.Type> G = new TypedHashtable<string, System.Type>();

        public static DbOptionBuilder i
        {
            get { return Instance; }
        }
    }
}
