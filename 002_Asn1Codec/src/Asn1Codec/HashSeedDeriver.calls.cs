using System;
using System.Collections;
using System.Net;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
    internal sealed partial class HashSeedDeriver
    {
        internal static void AppendCollectionRange<T0, T1>(T1 target, T0 items, short guardValue, int guardState) where T0:ICollection where T1:ArrayList
        {
            target.AddRange(items);
        }
    }
}
