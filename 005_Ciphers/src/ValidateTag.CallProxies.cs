using System;
using System.Collections;
using System.Security.Cryptography;

namespace Ciphers {
    internal sealed partial class ValidateTag {
        internal static string TrimText<T0>(T0 text, int key1, int key2) where T0 : class
        {
            return ((string)(object)text).Trim();
        }
    }
}
