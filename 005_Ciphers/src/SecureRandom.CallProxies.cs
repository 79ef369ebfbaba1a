using System;
using System.Data.Common;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Ciphers {
    internal sealed partial class SecureRandom {
        internal static bool PointersEqual(IntPtr left, IntPtr right, int key, char check)
        {
            return left == right;
        }
    }
}
