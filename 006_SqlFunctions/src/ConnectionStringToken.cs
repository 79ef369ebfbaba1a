/*
 * Holds one pair read by ConnectionStringParser: trimmed raw key, Utilities.ToLowerInvariant2 key
 * form, and value.
 */
namespace SqlFunctions {
    internal class ConnectionStringToken {
        public string RawKey;
        public string Key;
        public string Value;
        public ConnectionStringToken() {
        }
    }
}
