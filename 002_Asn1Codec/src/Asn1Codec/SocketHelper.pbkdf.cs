namespace Asn1Codec
{
    internal static partial class SocketHelper
    {
        /// <summary>Copies count bytes from source at sourceIndex to target at targetIndex.</summary>
        internal static void CopyBlock(byte[] source, int sourceIndex, byte[] target, int targetIndex, int count)
        {
            System.Array.Copy(source, sourceIndex, target, targetIndex, count);
        }
    }
}
