namespace WelviVel
{
    partial class ImapTokenizer
    {
        internal static int f<T0, T1>(object stream, object asyncResult, int key1, int key2) {
            return ((System.IO.Stream)stream).EndRead((System.IAsyncResult)asyncResult);
        }
    }
}
