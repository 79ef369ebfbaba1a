using System;
using System.Collections;
using System.Net;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
    internal sealed partial class Annotation
    {
        internal static string SliceText<T0>(T0 text, int start, int length, int key, char salt) where T0 : class
        {
            if ((key ^ salt) - 90 != 0)
            {
                return null;
            }
            return ((string)(object)text).Substring(start, length);
        }
    }
}
