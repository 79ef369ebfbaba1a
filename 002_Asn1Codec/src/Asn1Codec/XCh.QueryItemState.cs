namespace Asn1Codec
{
	/// <summary>
	/// The state of SqlQueryItem, a nested type of XCh (whose other members are defined
	/// nowhere): the statement's parameters and its schema-only flag.
	/// </summary>
	internal partial class XCh
	{
		internal sealed class QueryItemState
		{
			internal EvdeFen.Sql.QueryParameterCollection Y;

			internal int B;
		}
	}
}
