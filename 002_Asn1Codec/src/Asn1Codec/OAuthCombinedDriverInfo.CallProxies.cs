namespace Asn1Codec
{
    internal static partial class OAuthCombinedDriverInfo
    {
        /// <summary>Call proxy: the keys of a session.</summary>
        internal static System.Collections.Specialized.NameObjectCollectionBase.KeysCollection y<T0>(T0 session, int key1, int key2) where T0 : class {
            return ((System.Web.SessionState.HttpSessionState)(object)session).Keys;
        }
    }
}
