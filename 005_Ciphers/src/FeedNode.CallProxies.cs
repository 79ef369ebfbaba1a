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
        internal static string[] GetAllKeys<T0>(T0 collection, int first, char second) where T0 : NameValueCollection {
            if ((first ^ second) - 55 == 0) {
                return collection.AllKeys;
            }
            return null;
        }
    }
}
