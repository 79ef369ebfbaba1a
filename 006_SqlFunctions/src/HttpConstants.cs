/*
 * Shared constants for text and byte handling: empty arrays and strings, line-break, separator and
 * whitespace pieces as strings and single-byte arrays, the platform newline and its
 * default-encoded bytes, and a runtime name. StringUtil derives from it and uses these fields.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Some constants we need
    /// </summary>
    internal class HttpConstants
    {
        public static byte[] EmptyBytes = new byte[0];
        public static char[] EmptyChars = new char[0];
        public static string EmptyString = "";

        public static string GetNewLine()
        {
            return Environment.NewLine;
        }
        public static string CarriageReturn = '\r'.ToString();
        public static string LineFeed = '\n'.ToString();
        public static string Colon = ':'.ToString();
        /// <summary>
        /// Static initializers run in text order, so CrLf, NewLine and NewLineBytes must stay below
        /// the fields they are built from.
        /// </summary>
        public static string CrLf = CarriageReturn + LineFeed;
        public static byte[] CrBytes = new byte[] { (byte)'\r' };
        public static byte[] LfBytes = new byte[] { (byte)'\n' };
        public static byte[] SpaceBytes = new byte[] { (byte)' ' };
        public static byte[] TabBytes = new byte[] { (byte)'\t' };
        public static byte[] CrLfBytes = new byte[] { (byte)'\r', (byte)'\n' };
        public static byte[] DoubleCrLfBytes = new byte[] { (byte)'\r', (byte)'\n', (byte)'\r', (byte)'\n' };
        public static string Backslash = "\\";
        public static string NewLine = GetNewLine();
        public static byte[] NewLineBytes = StringUtil.GetDefaultBytes(NewLine);

        public static string GetRuntimeName()
        {
            // Built from the runtime's major version; for example, version 4 gives "DN4".
            return "DN" + Environment.Version.Major;
        }

        public static string RuntimeName = GetRuntimeName();

        static HttpConstants()
        {
            // Any exception from this call is swallowed, so it cannot make the type initializer
            // fail.
            try
            {
                System.Configuration.ConfigurationSettings.GetConfig("");
            }
            catch (Exception) { ; }
        }
    }
}
