using System;
using System.Collections.Specialized;
using MelmeTro.FeedOps;

namespace Ciphers {
    internal sealed partial class FeedNode {
        internal static string FormatText<T0>(T0 format, object[] args, int first, short second) where T0 : class {
            if ((second ^ first) == 0) {
                return string.Format((string)(object)format, args);
            }
            return null;
        }
    }
}
