using System;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {
    partial class PairEncoder {
    internal static Microsoft.Win32.RegistryKey M<T0, T1>(T1 root, T0 keyPath, int key1, int key2) where T0 : class
    {
        return ((Microsoft.Win32.RegistryKey)(object)root).OpenSubKey((string)(object)keyPath);
    }
    }
}
