/*
 * Defines the names of provider capability keys: ANSI-92 and verify-SQL support, identifier quote
 * characters and part count, parameter prefix, name pattern, marker format and maximum name
 * length. It also names alias support, table, user, schema and catalog support, join operators,
 * group-by behaviour, dialect, and product name and version. Each value equals its field name.
 */
using System;
namespace SqlFunctions
{
 internal sealed class ProviderCapabilityNames
{
internal static readonly String SupportsAnsi92Sql = "SupportsAnsi92Sql";
internal static readonly String SupportsQuotedIdentifierParts = "SupportsQuotedIdentifierParts";
internal static readonly String IdentifierOpenQuote = "IdentifierOpenQuote";
internal static readonly String IdentifierCloseQuote = "IdentifierCloseQuote";
internal static readonly String ParameterPrefix = "ParameterPrefix";
internal static readonly String ParameterPrefixInName = "ParameterPrefixInName";
internal static readonly String SupportsVerifySQL = "SupportsVerifySQL";
internal static readonly String ColumnAliasSupported = "ColumnAliasSupported";
internal static readonly String TableAliasSupported = "TableAliasSupported";
internal static readonly String TableSupported = "TableSupported";
internal static readonly String UserSupported = "UserSupported";
internal static readonly String SchemaSupported = "SchemaSupported";
internal static readonly String CatalogSupported = "CatalogSupported";
internal static readonly String SupportedJoinOperators = "SupportedJoinOperators";
internal static readonly String GroupByBehavior = "GroupByBehavior";
internal static readonly String Dialect = "Dialect";
internal static readonly String ParameterNamePattern = "ParameterNamePattern";
internal static readonly String ParameterMarkerFormat = "ParameterMarkerFormat";
internal static readonly String ParameterNameMaxLength = "ParameterNameMaxLength";
internal static readonly String DataSourceProductName = "DataSourceProductName";
internal static readonly String DataSourceProductVersion = "DataSourceProductVersion";
internal static readonly String NumberOfIdentifierParts = "NumberOfIdentifierParts";
/// <summary>
/// The constructor is public, but the class is internal and sealed, so only this assembly can
/// create instances.
/// </summary>
public ProviderCapabilityNames() {}
}
}
