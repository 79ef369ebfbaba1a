namespace Asn1Codec
{
	internal sealed partial class MySqlDialect2
	{
		internal sealed class RenameState
		{
			internal ObjectStack2 Column;
			internal ObjectHashtable Table;
			internal string Name;
			internal OperationInfo Source;
			internal ContextAction Index;
		}
	}
}
