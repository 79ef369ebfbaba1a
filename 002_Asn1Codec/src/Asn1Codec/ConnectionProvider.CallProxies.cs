namespace Asn1Codec
{
    public abstract partial class ConnectionProvider
    {
        /// <summary>
        /// Whether strings too long for their column are cut to fit (the provider's automatic
        /// string rebuild).
        /// </summary>
        public bool CH()
        {
            return IsEnabled();
        }

        /// <summary>
        /// The ADO.NET provider name the connections are made with.
        /// </summary>
        public string Cy()
        {
            return GetProviderNameCached();
        }
    }
}
