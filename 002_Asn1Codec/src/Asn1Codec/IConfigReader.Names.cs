namespace Asn1Codec
{
    /// <summary>
    /// The names IConfigReader's callers use for its readers.
    /// </summary>
    sealed internal partial class IConfigReader
    {
        private StreamingCipher.ConnectionSettings settings;

        public bool r(string name) { return MatchesKey(name); }

        public bool i() { return IsFlagOnly(); }

        public bool a() { return ParseBool(); }

        public int c() { return ParseInt(); }

        public long o() { return ParseLong(); }

        public int Q() { return ReadCachedIndex(); }

        public string J() { return GetKey(); }

        public string K() { return GetValue(); }

        public string B() { return GetValueAsText(); }

        public bool IsNamed(string name) { return MatchesKey(name); }

        public bool IsGet() { return IsFlagOnly(); }

        public bool GetBool() { return ParseBool(); }

        public int GetInt() { return ParseInt(); }
    }
}
