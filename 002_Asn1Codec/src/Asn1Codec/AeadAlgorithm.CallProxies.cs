namespace Asn1Codec
{
    internal abstract partial class AeadAlgorithm
    {
        /// <summary>Call proxy: blocks until the handle is signalled.</summary>
        internal static bool WaitForSignal<T0>(T0 handle, char key1, int key2) where T0 : System.Threading.WaitHandle {
            return handle.WaitOne();
        }
    }
}
