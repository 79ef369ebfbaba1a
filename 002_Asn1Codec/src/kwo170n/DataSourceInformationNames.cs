/*
 * Holds the key strings for data source information entries, and each value is the same text as
 * its field name. Code can therefore refer to a key through a field instead of repeating the
 * literal. The class has only static readonly fields and an empty constructor, and being internal
 * it can be reached only from inside this assembly.
 */
namespace kwo170n
{
	internal sealed class DataSourceInformationNames
	{
		public DataSourceInformationNames()
		{
		}

		/// <summary>
		/// These are static readonly rather than const, so other code reads the value at run time
		/// instead of compiling the literal into itself.
		/// </summary>
		internal static readonly string SupportsAnsi92Sql = "SupportsAnsi92Sql";
		internal static readonly string SupportsQuotedIdentifierParts="SupportsQuotedIdentifierParts";
		internal static readonly string IdentifierOpenQuote="IdentifierOpenQuote";
		internal static readonly string IdentifierCloseQuote="IdentifierCloseQuote";
		internal static readonly string ParameterPrefix="ParameterPrefix";
		internal static readonly string ParameterPrefixInName="ParameterPrefixInName";
		internal static readonly string SupportsVerifySQL="SupportsVerifySQL";
		internal static readonly string ColumnAliasSupported="ColumnAliasSupported";
		internal static readonly string TableAliasSupported="TableAliasSupported";
		internal static readonly string TableSupported="TableSupported";
		internal static readonly string UserSupported="UserSupported";
		internal static readonly string SchemaSupported="SchemaSupported";
		internal static readonly string CatalogSupported="CatalogSupported";
		internal static readonly string SupportedJoinOperators="SupportedJoinOperators";
		internal static readonly string GroupByBehavior="GroupByBehavior";
		internal static readonly string Dialect="Dialect";
		internal static readonly string ParameterNamePattern="ParameterNamePattern";
		internal static readonly string ParameterMarkerFormat="ParameterMarkerFormat";
		internal static readonly string ParameterNameMaxLength="ParameterNameMaxLength";
		internal static readonly string DataSourceProductName="DataSourceProductName";
		internal static readonly string DataSourceProductVersion="DataSourceProductVersion";
		internal static readonly string NumberOfIdentifierParts="NumberOfIdentifierParts";
	}
}
