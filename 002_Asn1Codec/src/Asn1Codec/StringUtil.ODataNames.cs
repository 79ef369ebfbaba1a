namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        // The names the OData operations (ExecuteOData, DataServices, the rate limiter) call.
        internal static bool IsNVL(string text) { return IsNullOrEmpty(text); }
        /// <summary>The value, or the default where it is empty.</summary>
        internal static string NVL(string value, string defaultValue) { return rj(value, defaultValue); }
        /// <summary>A resource name as the API lists it: its file name without the brackets a table name may carry.</summary>
        internal static string NormalizeName(string name) { return name == null ? null : name.Replace("[", "").Replace("]", ""); }
        internal static bool SameText(string first, string second) { return EqualsIgnoreCase(first, second); }
        internal static string ToUpper(string text) { return text == null ? null : text.ToUpperInvariant(); }
        internal static byte[] GetUtf8Bytes(string text) { return cJ(text); }
        internal static ArrayListEnumerator GetKeyEnumerator(ObjectHashtable table) { return table.GetKeyList(); }
        internal static int ToInt(string text) { return int.Parse(text, System.Globalization.CultureInfo.InvariantCulture); }
        /// <summary>The web page the context runs in (its "http.service").</summary>
        internal static MelmeTro.MIRORELHttpService GetPage(MelmeTro.MIRORELContext context) { return GetWebHost(context); }
        /// <summary>A name made fit for a file name: the characters a file name cannot hold become '_'.</summary>
        internal static string ToFileName(string name)
        {
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return name;
        }
    }
}
