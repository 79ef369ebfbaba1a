namespace Asn1Codec
{
    internal partial class BlockCipherProvider
    {
        /// <summary>Call proxy: the number of items in a session.</summary>
        internal static int l<T0>(T0 session, int key1, int key2) where T0 : class {
            return ((System.Web.SessionState.HttpSessionState)(object)session).Count;
        }

        /// <summary>Call proxy: sets the character at index of a string builder.</summary>
        internal static void s<T0>(T0 builder, int index, char value, int key1, int key2) where T0 : class {
            ((System.Text.StringBuilder)(object)builder)[index] = value;
        }
    }
}
