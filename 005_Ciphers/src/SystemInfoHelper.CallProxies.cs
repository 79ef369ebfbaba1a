using System;
using System.Net;

namespace Ciphers {
    sealed partial class SystemInfoHelper {
    internal static OperatingSystem GetOperatingSystem(int seedA, char seedB) {
      return Environment.OSVersion;
    }
    }
}
