namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        // The names the db access proxy calls.
        /// <summary>A property name as the connection properties are kept: lower case.</summary>
        internal static string NormalizeKey(string name) { return name == null ? null : name.ToLowerInvariant(); }
        internal static ArrayListEnumerator GetKeyEnumerator<K, V>(TypedHashtable<K, V> table) { return table.GetKeyList(); }
    }
}
