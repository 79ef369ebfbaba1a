using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace Ciphers {
    internal abstract partial class KeyParser {
        internal static char GetCharAt<T0>(T0 text_, int index_, short key_, char salt_) where T0 : class {
            return ((string)(object)text_)[index_];
        }
    }
}
