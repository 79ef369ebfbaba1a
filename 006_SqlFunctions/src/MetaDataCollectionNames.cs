/*
 * Defines the names of schema metadata collections: data source information, data types, reserved
 * words, restrictions, connection properties, tables, columns, views, procedures, indexes and
 * foreign keys. Each value equals its field name, and all fields are static readonly strings.
 */
using System;
namespace SqlFunctions
{
internal class MetaDataCollectionNames
{
public static readonly String DataSourceInformation = "DataSourceInformation";
public static readonly String DataTypes = "DataTypes";
public static readonly String MetaDataCollections = "MetaDataCollections";
public static readonly String ReservedWords = "ReservedWords";
public static readonly String Restrictions = "Restrictions";
public static readonly String ConnectionProperties = "ConnectionProperties";
public static readonly String Tables = "Tables";
public static readonly String Columns = "Columns";
public static readonly String Views = "Views";
public static readonly String ViewColumns = "ViewColumns";
public static readonly String Procedures = "Procedures";
public static readonly String ProcedureParameters = "ProcedureParameters";
public static readonly String Indexes = "Indexes";
public static readonly String IndexColumns = "IndexColumns";
public static readonly String ForeignKeys = "ForeignKeys";
/// <summary>
/// This public constructor allows instances, though every member is static.
/// </summary>
public MetaDataCollectionNames() {}
}
}
