namespace Asn1Codec
{
    internal partial class BlockCipherProvider
    {
        /// <summary>Call proxy: the number of items in a session.</summary>
        internal static int l<T0>(T0 session, int key1, int key2) where T0 : class {
            return ((System.Web.SessionState.HttpSessionState)(object)session).Count;
        }
    }
}
