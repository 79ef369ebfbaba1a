using System;

namespace Asn1Codec
{
    internal static partial class SocketHelper
    {
        /// <summary>Copies length elements from source at sourceIndex into destination at destinationIndex.</summary>
        internal static void c(Array source, int sourceIndex, Array destination, int destinationIndex, int length)
        {
            Array.Copy(source, sourceIndex, destination, destinationIndex, length);
        }

        /// <summary>Copies count bytes from source at sourceIndex to target at targetIndex.</summary>
        internal static void CopyBlock(byte[] source, int sourceIndex, byte[] target, int targetIndex, int count)
        {
            System.Array.Copy(source, sourceIndex, target, targetIndex, count);
        }
    }
}
