using System;

namespace Asn1Codec
{
    internal partial class ArrayCopier
    {
        internal static void s<T0, T1>(T0 source, int sourceIndex, T1 target, int targetIndex, int length, int key1, int key2) where T0 : class where T1 : class
        {
            Array.Copy(source as Array, sourceIndex, target as Array, targetIndex, length);
        }

        internal static void Copy<T0, T1>(T0 source, int sourceIndex, T1 target, int targetIndex, int length, int key1, int key2) where T0 : class where T1 : class
        {
            Array.Copy(source as Array, sourceIndex, target as Array, targetIndex, length);
        }
    }
}
