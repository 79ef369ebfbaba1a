namespace Ciphers
{
	/// <summary>
	/// Finds assemblies and the operation, formatter and compiled script types in them (the role of
	/// Asn1Codec.CatalogPath); the kind is ExtensionLoader's OperationKind ... ScriptKind.
	/// </summary>
	internal interface Library
	{
		Library LoadAssembly(string name);

		ResolvedMethod FindType(string name, int kind);
	}
}
