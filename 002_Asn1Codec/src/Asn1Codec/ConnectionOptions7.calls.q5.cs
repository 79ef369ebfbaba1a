namespace Asn1Codec
{
	public partial class ConnectionOptions7
	{
		public bool M(string name) { return MatchesName(name); }

		public bool a() { return IsBare(); }

		public bool U() { return ParseBool(); }

		public string w() { return GetValue(); }

		public string i() { return GetRawValue(); }
	}
}
