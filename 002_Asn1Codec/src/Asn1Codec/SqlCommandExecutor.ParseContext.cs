using EvdeFen.Sql;

namespace MelmeTro.help.odata.pg_iistrouble_rst
{
	/// <summary>
	/// The state of Asn1Codec.SqlCommandExecutor, in the namespace its using names (defined
	/// nowhere else): the statement's parser and its tables' columns.
	/// </summary>
	internal sealed class ParseContext
	{
		internal SqlParser Parser;

		internal Asn1Codec.TypedHashtable<string, Asn1Codec.ColumnInfoCollection> TableColumns;
	}
}
