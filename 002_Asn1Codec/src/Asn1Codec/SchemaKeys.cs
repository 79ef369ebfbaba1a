/*
 * Declares string constants that name SQL dialect and data-source capability keys, and a class
 * holding a shared mutable integer wrapper and two page-size constants.
 */
namespace Asn1Codec
{
	internal sealed class SchemaKeys // dialect names and constants *NOT* sorted...
	{
		/// <summary>
		/// These are static readonly fields rather than consts, so callers read each value at run
		/// time instead of compiling the literal into their own code.
		/// </summary>
		internal static readonly string SupportsAnsi92Sql = "SupportsAnsi92Sql";
		internal static readonly string SupportsQuotedIdentifierParts = "SupportsQuotedIdentifierParts";
		internal static readonly string IdentifierOpenQuote = "IdentifierOpenQuote";
		internal static readonly string IdentifierCloseQuote = "IdentifierCloseQuote";
		internal static readonly string ParameterPrefix = "ParameterPrefix";
		internal static readonly string ParameterPrefixInName = "ParameterPrefixInName";
		/// <summary>
		/// Unlike the other keys, this string's casing differs from the field name: it ends in
		/// "SQL", not "Sql".
		/// </summary>
		internal static readonly string SupportsVerifySql = "SupportsVerifySQL";
		internal static readonly string ColumnAliasSupported = "ColumnAliasSupported";
		internal static readonly string TableAliasSupported = "TableAliasSupported";
		internal static readonly string TableSupported = "TableSupported";
		internal static readonly string UserSupported = "UserSupported";
		internal static readonly string SchemaSupported = "SchemaSupported";
		internal static readonly string CatalogSupported = "CatalogSupported";
		internal static readonly string SupportedJoinOperators = "SupportedJoinOperators";
		internal static readonly string GroupByBehavior = "GroupByBehavior";
		internal static readonly string Dialect = "Dialect";
		internal static readonly string ParameterNamePattern = "ParameterNamePattern";
		internal static readonly string ParameterMarkerFormat = "ParameterMarkerFormat";
		internal static readonly string ParameterNameMaxLength = "ParameterNameMaxLength";
		internal static readonly string DataSourceProductName = "DataSourceProductName";
		internal static readonly string DataSourceProductVersion = "DataSourceProductVersion";
		internal static readonly string NumberOfIdentifierParts = "NumberOfIdentifierParts";
	}

	public class ProviderLimits
	{
		/// <summary>
		/// A reference-type box around an int, so several holders of one instance see each other's
		/// changes to Value, which starts at zero.
		/// </summary>
		internal sealed class ValueHolder
		{
			internal int Value;

			internal ValueHolder()
			{
			}
		}

		/// <summary>
		/// The default of 5 sits one above the minimum of 4.
		/// </summary>
		internal const int DefaultPageSize = 5;
		internal const int MinPageSize = 4;
	}
}
