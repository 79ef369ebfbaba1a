using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace Ciphers {
    internal abstract partial class KeyParser {
        internal static char GetCharAt<T0>(T0 text_, int index_, short key_, char salt_) where T0 : class {
            return ((string)(object)text_)[index_];
        }
            internal static ICryptoTransform CreateEncryptorTransform<T0>(T0 algorithm_, byte[] key_, byte[] iv_, char salt_, short seed_) where T0 : SymmetricAlgorithm {
            return algorithm_.CreateEncryptor(key_, iv_);
        }
}
}
