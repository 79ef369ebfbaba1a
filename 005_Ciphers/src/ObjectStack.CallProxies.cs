using System;
using System.Collections;

namespace Ciphers {
    internal sealed partial class ObjectStack {
        internal static bool AreStringsEqual<T0, T1>(T0 first, T1 second, short key1, int key2) where T0 : class where T1 : class
        {
            switch ((key1 ^ key2) - 126)
            {
                case 0:
                    return (first as string).Equals(second as string);
                case 1:
                    return (first as string) == (second as string);
                default:
                    return true;
            }
        }
    }
}
