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
    }
}
