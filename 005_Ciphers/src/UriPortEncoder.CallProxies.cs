using System;

namespace Ciphers {
    internal sealed partial class UriPortEncoder {
        static internal int GetUriPort<T0>(T0 uri, char key1, int key2) where T0 : System.Uri {
            return uri.Port;
        }
    }
}
