using System;
using System.ComponentModel;

namespace SqlFunctions
{
    /// <summary>
    /// Stands in for the provider's licence store, which is not part of this code and cannot be
    /// had here. No licence is installed, so every check is refused and no runtime key or serial
    /// number is issued.
    /// </summary>
    internal static class LicenseCache
    {
        public static void ValidateLicense(int product, Type type, string runtimeKey, ref int daysLeft)
        {
            throw new LicenseException(type, null, "No licence is installed for this product.");
        }

        public static string GetRuntimeKey(int product, Type type, ref int daysLeft)
        {
            throw new LicenseException(type, null, "No licence is installed for this product.");
        }

        public static string GetSerialNumber(int product, string name, ref int kind, ref string serialNumber, bool refresh)
        {
            throw new LicenseException(typeof(LicenseCache), null, "No licence is installed for this product.");
        }
    }
}
