/*
 * Lists schema collection names as static readonly strings whose values equal their field names,
 * from DataSourceInformation through ForeignKeys. Schema requests can therefore name a collection
 * without repeating the literal. The class holds no state, only these fields and an empty
 * constructor.
 */
namespace kwo170n
{
	internal class SchemaCollectionNames
	{
		public SchemaCollectionNames()
		{
		}

		public static readonly string DataSourceInformation="DataSourceInformation";
		public static readonly string DataTypes="DataTypes";
		public static readonly string MetaDataCollections="MetaDataCollections";
		public static readonly string ReservedWords="ReservedWords";
		public static readonly string Restrictions="Restrictions";
		public static readonly string ConnectionProperties="ConnectionProperties";
		public static readonly string Tables="Tables";
		public static readonly string Columns="Columns";
		public static readonly string Views="Views";
		public static readonly string ViewColumns="ViewColumns";
		public static readonly string Procedures="Procedures";
		public static readonly string ProcedureParameters="ProcedureParameters";
		public static readonly string Indexes="Indexes";
		public static readonly string IndexColumns="IndexColumns";
		public static readonly string ForeignKeys="ForeignKeys";
	}
}
