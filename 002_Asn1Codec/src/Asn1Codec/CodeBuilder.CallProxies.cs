namespace Asn1Codec
{
    internal abstract partial class CodeBuilder
    {
        /// <summary>Call proxy: whether the response buffers its output.</summary>
        internal static void u<T0>(T0 response, bool buffer, int key1, char key2) where T0 : class
        {
            ((System.Web.HttpResponse)(object)response).BufferOutput = buffer;
        }
    }
}
