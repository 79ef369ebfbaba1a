namespace Asn1Codec
{
        /// <summary>The numeric names the option handlers (ApplyOption) call.</summary>
        public partial class ConnectionOptions7
        {
                public int H() { return ParseInt(); }
                public long c() { return ParseLong(); }

		public bool M(string name) { return MatchesName(name); }

		public bool a() { return IsBare(); }

		public bool U() { return ParseBool(); }

		public string w() { return GetValue(); }

		public string i() { return GetRawValue(); }
        }
}
