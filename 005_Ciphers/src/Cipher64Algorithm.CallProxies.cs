using System;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace Ciphers {
    partial class Cipher64Algorithm {
        internal static string GetExceptionMessage<T0>(T0 b, char e, short g) where T0 : Exception
        {
            return b.Message;
        }

        internal static int GetLastErrorCode(short b, char e)
        {
            return nsoftware.Sys.Internal.Public.NSSystem.GetLastError();
        }
    }
}
