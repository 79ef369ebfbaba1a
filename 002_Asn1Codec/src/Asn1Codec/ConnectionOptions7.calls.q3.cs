namespace Asn1Codec
{
        /// <summary>The names the option handlers (ApplyOption) call.</summary>
        public partial class ConnectionOptions7
        {
                public bool M(string e) { return MatchesName(e); }
                public bool a() { return IsBare(); }
                public bool U() { return ParseBool(); }
                public int H() { return ParseInt(); }
                public long c() { return ParseLong(); }
                public string w() { return GetValue(); }
                public string i() { return GetRawValue(); }
        }
}
