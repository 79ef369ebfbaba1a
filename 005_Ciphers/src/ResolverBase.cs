namespace Ciphers
{
	/// <summary>
	/// Adds imports by library, namespace and alias, and resolves the types of operations,
	/// formatters and compiled scripts by name (the role of Asn1Codec.ProxySettings).
	/// </summary>
	internal interface ResolverBase
	{
		void Import(string library, string ns, string alias);

		ResolvedMethod ResolveType(string name, int kind);
	}
}
