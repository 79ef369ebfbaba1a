namespace Asn1Codec
{
    /// <summary>
    /// Connection property names the data-access classes read.
    /// </summary>
    public static class ConnectionOptions4
    {
        /// <summary>
        /// True hands a query to the database as written instead of through the SQL parser.
        /// </summary>
        public const string QueryPassthroughSetting = "QueryPassthrough";
    }
}
