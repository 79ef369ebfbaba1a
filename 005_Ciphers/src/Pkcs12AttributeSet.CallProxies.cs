using System;

namespace Ciphers {
    sealed partial class Pkcs12AttributeSet {
    internal static int CompareDates(DateTime first, DateTime second, char seedA, int seedB) {
      return DateTime.Compare(first, second);
    }
    }
}
