namespace Asn1Codec
{
    /// <summary>
    /// More names IConfigReader's callers (JweWriter and the other JOSE classes) use for its readers.
    /// </summary>
    sealed internal partial class IConfigReader
    {
        public bool IsProperty(string name) { return MatchesKey(name); }

        public bool IsQuery() { return IsFlagOnly(); }

        public string GetString() { return GetValue(); }
    }
}
