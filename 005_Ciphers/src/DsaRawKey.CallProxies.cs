using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {
    internal sealed partial class DsaRawKey {
    internal static bool TryParseFloat<T0>(T0 text, ref float value, int key1, int key2) where T0 : class
    {
        return float.TryParse((string)(object)text, out value);
    }
    }
}
