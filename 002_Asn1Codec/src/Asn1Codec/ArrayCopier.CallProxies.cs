using System;

namespace Asn1Codec
{
    internal partial class ArrayCopier
    {
        /// <summary>Copies length items of one array into another.</summary>
        internal static void F(Array source, int sourceIndex, Array target, int targetIndex, int length)
        {
            Array.Copy(source, sourceIndex, target, targetIndex, length);
        }
    }
}
