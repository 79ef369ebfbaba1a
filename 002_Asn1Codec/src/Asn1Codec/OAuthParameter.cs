namespace Asn1Codec
{
	/// <summary>A parameter of an OAuth request or answer: its name, value and whether it is one of the oauth_ parameters.</summary>
	internal sealed class OAuthParameter
	{
		private readonly string name;
		private string value;
		private readonly bool oauth;

		public OAuthParameter(string name, string value) : this(name, value, true) { }

		public OAuthParameter(string name, string value, bool oauth)
		{
			this.name = name;
			this.value = value;
			this.oauth = oauth;
		}

		public string F() { return name; }
		public string d() { return value; }
		public void B(string newValue) { value = newValue; }
		public bool x() { return oauth; }
	}
}
