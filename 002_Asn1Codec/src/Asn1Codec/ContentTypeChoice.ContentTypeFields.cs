namespace Asn1Codec
{
	internal sealed partial class ContentTypeChoice
	{
		/// <summary>State holder ColumnMetadataResolver keeps: the table schemas and the statement visited.</summary>
		internal sealed class ContentTypeFields
		{
			internal TypedHashtable<string, ColumnInfoCollection> Digest;
			internal EvdeFen.Sql.SqlStatement Content;
		}
	}
}
