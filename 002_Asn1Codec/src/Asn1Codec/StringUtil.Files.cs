using System.IO;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>Creates the folder (and its parents) if it is not there.</summary>
        internal static void RR(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>The second path joined to the first.</summary>
        internal static string P(string first, string second)
        {
            return Path.Combine(first, second);
        }

        /// <summary>Whether the folder is there.</summary>
        internal static bool RB(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>The paths of the folder's files that match the pattern.</summary>
        internal static string[] re(string directory, string pattern)
        {
            return Directory.GetFiles(directory, pattern);
        }
    }
}
