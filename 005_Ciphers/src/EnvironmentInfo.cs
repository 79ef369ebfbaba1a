/*
 * Holds shared character, byte and string constants for carriage returns, line feeds, spaces, tabs
 * and colons, plus a few labels taken from the environment. The static fields are set in
 * declaration order before the static constructor body runs, so later fields such as NewLineString
 * and AnsiPrefixBytes can build on earlier ones.
 */
namespace Ciphers
{
    using System;
    using System.Configuration;
    using System.Net.Sockets;
    using System.Security.Cryptography.X509Certificates;
    using System.Web;

    internal class EnvironmentInfo
    {
        public const char CarriageReturnChar = '\r';
        public const char LineFeedChar = '\n';
        public const char SpaceChar = ' ';
        public const char TabChar = '\t';
        public const char ColonChar = ':';
        /// <summary>
        /// Each byte constant is the ASCII code of the char constant above it, for example 13 for
        /// '\r' and 0x3a for ':'.
        /// </summary>
        public const byte CarriageReturnByte = 13;
        public const byte LineFeedByte = 10;
        public const byte SpaceByte = 0x20;
        public const byte TabByte = 9;
        public const byte ColonByte = 0x3a;
        public static byte[] EmptyBytes = new byte[0];
        public static char[] EmptyChars = new char[0];
        public static string EmptyString = "";
        public static string CarriageReturnString = Convert.ToString('\r');
        public static string LineFeedString = Convert.ToString('\n');
        public static string ColonString = Convert.ToString(':');
        /// <summary>
        /// Relies on the two fields above already being set; if it were moved above them,
        /// concatenating their null values would give an empty string.
        /// </summary>
        public static string NewLineString = (CarriageReturnString + LineFeedString);
        public static byte[] CarriageReturnBytes = new byte[] { 13 };
        public static byte[] LineFeedBytes = new byte[] { 10 };
        public static byte[] SpaceBytes = new byte[] { 0x20 };
        public static byte[] TabBytes = new byte[] { 9 };
        public static byte[] CrLfBytes = new byte[] { 13, 10 };
        public static byte[] DoubleCrLfBytes = new byte[] { 13, 10, 13, 10 };
        public static string DirectorySeparator = "\\";
        public static string AnsiPrefix = GetAnsiPrefix();
        /// <summary>
        /// Depends on AnsiPrefix, which its earlier position guarantees is set first.
        /// </summary>
        public static byte[] AnsiPrefixBytes = ByteConverter.EncodeDefault(AnsiPrefix);
        public static string FrameworkLabel = GetDotNetVersionLabel();

        static EnvironmentInfo()
        {
            try
            {
                // The result is discarded and any exception is swallowed, so a configuration error
                // cannot make type initialization fail.
                ConfigurationSettings.GetConfig("");
            }
            catch (Exception)
            {
            }
        }

        public EnvironmentInfo()
        {
        }

        public static string GetAnsiPrefix()
        {
            return TextHelpers.GetNewLine('\u001B', 91);
        }

        public static string GetDotNetVersionLabel()
        {
            // Uses only the runtime's major version, so version 4.0.30319 gives "DN4".
            return ("DN" + Environment.Version.Major);
        }

        public static string GetLegacyFrameworkLabel()
        {
            return (".NET 2.0");
        }

        public static int GetOsMajorVersion()
        {
            return Environment.OSVersion.Version.Major;
        }
    }
}
