using System;
using System.ComponentModel;

namespace SqlFunctions
{
    /// <summary>
    /// Stands in for the provider's online licence check, which is not part of this code and cannot
    /// be had here. It is not available (IsEnabled is false), and were it asked, it refuses.
    /// </summary>
    internal static class LicenseChecker
    {
        public static bool IsEnabled()
        {
            return false;
        }

        public static void ValidateLicense(int product, Type type, string runtimeKey, ref int daysLeft)
        {
            throw new LicenseException(type, null, "No licence is installed for this product.");
        }

        public static string GetRuntimeKey(int product, Type type, ref int daysLeft)
        {
            throw new LicenseException(type, null, "No licence is installed for this product.");
        }
    }
}
