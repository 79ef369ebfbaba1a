/*
 * Prepares a target table for inserting and then writes rows into it, with table creation and
 * schema changes allowed only when the driver reports DDL support. PrepareColumns reads that flag
 * through GetCapabilityFlag, which looks in a cache that GetCapabilities fills once from
 * SYS_OPTIONS. With DDL support, it syncs an existing table or creates a missing one and returns
 * the table's fresh column metadata. Without it, the caller's columns are returned unchanged.
 * ProcessQuery inserts the rows using the column list held in the base class's cache state.
 */
namespace SqlFunctions
{
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

internal sealed class DriverCapabilityHandler : SchemaSyncer
{
    /// <summary>
    /// Pairs a capability's name, spelled as the driver gave it, with its raw text value; the name
    /// is kept for the log message when the value will not parse.
    /// </summary>
    internal sealed class CapabilityEntry
    {
        public readonly string Name;
        public readonly string Value;
        public CapabilityEntry(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }

    /// <summary>
    /// Keyed by lowercased capability name; stays null until the first GetCapabilities call.
    /// </summary>
    TypedHashtable<string, CapabilityEntry> capabilityCache;
    public DriverCapabilityHandler(ProviderMetadataDriver driver, EvdeFen.Sql.ILogger logger) : base(driver, logger, 2)
    {}

    protected internal override ColumnInfo[] PrepareColumns(SchemaSyncer.TableCacheState tableMapper, SqlTable tableName, ColumnInfo[] columnList, ExecutionOptions options)
    {
        // Changes below go to this clone, not to the caller's options; SyncSchema receives the
        // clone.
        ExecutionOptions aMinus4 = options.Clone();
        TypedHashtable<string, CapabilityEntry> capabilities = GetCapabilities();
        // The capability is looked up by the enum member's name, SupportDDL, which
        // GetCapabilityFlag lowercases. A missing entry or a failed SYS_OPTIONS read yields false,
        // so the table is then left untouched.
        bool bSupportsCreateTable = GetCapabilityFlag(capabilities, System.Enum.GetName(typeof(EvdeFen.Sql.DbOptions), EvdeFen.Sql.DbOptions.SupportDDL), false);

        if (bSupportsCreateTable == false)
        {
            // If 'DROP EXISTING' or 'TRUNCATE TABLE' is found and the backing store does not support DDL, ignore it.
            if (aMinus4.HasScope(1))
            {
                aMinus4.ScopeFlags &= ~1;
                if (logger != null)
                {
                    logger.Log(DataAccessBase3.TraceLogLevel, "", "Ignore 'DROP EXISTING' options.");
                }
            }
            if (aMinus4.HasScope(1))
            {
                aMinus4.ExcludedFlags &= ~1;
                if (logger != null)
                {
                    logger.Log(DataAccessBase3.TraceLogLevel, "", "Ignore 'WITH TRUNCATE' options.");
                }
            }
            // Without DDL support, the caller's columns come back as given; the target table is
            // neither checked, created nor altered.
            return columnList;
        }

        ColumnInfo[] targetTableMetadata;
        try
        {
            // Any failure reading the metadata is treated the same as an empty result, so the
            // table counts as missing and is created below.
            targetTableMetadata = database.GetColumns(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName()); // Use outside instance to call overriden methods in driver.
        }
        catch (Exception)
        {
            targetTableMetadata = null;
        }

        bool bTargetTableExists = (targetTableMetadata != null && targetTableMetadata.Length > 0);
        ColumnInfo[] columns1 = columnList; // May need changes if table is modified.
        bool bModifiedTable = false;
        if (bTargetTableExists) {
            // A true result from SyncSchema marks the table as changed, so its metadata is read
            // again.
            if (SyncSchema(tableName, columns1, targetTableMetadata, aMinus4))
            {
                bModifiedTable = true;
            }
        }
        else {
            // CreateTable returns the table reference used from here on, including for the
            // metadata re-read; tableCreated records the creation on the shared cache state.
            tableName = CreateTable(tableName, columns1);
            bModifiedTable = true;
            tableMapper.tableCreated = true;
        }
        if (bModifiedTable)
        {
            // Re-reading makes the returned columns describe the table as it is after creation or
            // sync; otherwise the first read is returned.
            targetTableMetadata = database.GetColumns(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName()); // Use outside instance to call overriden methods in driver.
        }
        ColumnInfo[] columns2 = targetTableMetadata;
        return columns2;
    }

    /// <summary>
    /// Writes the input rows to the table through a new InsertRowWriter, using the column list held
    /// in cacheState.
    /// </summary>
    protected internal override BatchResult ProcessQuery(IResultSet inputTable, SqlTable tableName, ExecutionOptions options)
    {
        RowWriterBase tableMapper = new InsertRowWriter(database, logger);
        BatchResult outputTable = tableMapper.Write(inputTable, tableName, cacheState.cachedColumns, options);
        return outputTable;
    }

    /// <summary>
    /// Returns bDefaultValue when the name is absent or its value cannot be parsed, and logs the
    /// parse failure. For example, SupportDDL is looked up as supportddl.
    /// </summary>
    private bool GetCapabilityFlag(TypedHashtable<string, CapabilityEntry> capabilities, string capName, bool bDefaultValue)
    {
        // Normalize capability name.
        String normCapName = capName.ToLower();

        if (capabilities.ContainsKey(normCapName) == false)
        {
            return bDefaultValue;
        }

        CapabilityEntry capObj = capabilities.Get(normCapName);
        bool bVal;
        try
        {
            bVal = Utilities.ParseBool(capObj.Value, bDefaultValue);
        }
        catch (System.Exception)
        {
            if (logger != null)
            {
                logger.Log(DataAccessBase3.TraceLogLevel, "", "Invalid driver capability {0}={1}. Unable to convert the {1} to boolean.", new string[] { capObj.Name, capObj.Value });
            }
            return bDefaultValue;
        }
        return bVal;
    }

    /// <summary>
    /// Runs the SYS_OPTIONS query only once. The cache is assigned before the query, so after a
    /// failure the empty table is kept and later lookups fall back to their defaults.
    /// </summary>
    private TypedHashtable<string, CapabilityEntry> GetCapabilities()
    {
        if (capabilityCache == null)
        {
            capabilityCache = new TypedHashtable<string, CapabilityEntry>();
            // Get driver's capabilities
            EvdeFen.Sql.SQLQuery q = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse("SELECT * FROM SYS_OPTIONS"), 1);
            EvdeFen.Sql.IResultSet iresultset1 = null;
            try
            {
                iresultset1 = database.ExecuteQuery(q, new EvdeFen.Sql.QueryParameterCollection(), 0);
                ColumnInfoCollection resultsetMetadataWrapper = new ColumnInfoCollection(iresultset1.GetMetadata());
                int nameColIndex = resultsetMetadataWrapper.FindColumnIndex("NAME", null);
                int valueColIndex = resultsetMetadataWrapper.FindColumnIndex("VALUE", null);
                // If the result lacks a NAME or VALUE column, no rows are read and the cache stays
                // empty.
                if (nameColIndex > -1 && valueColIndex > -1)
                {
                    while (iresultset1.Next())
                    {
                        string name = (string)iresultset1.GetValue(nameColIndex, 16);
                        string value = (string)iresultset1.GetValue(valueColIndex, 16);
                        if (Utilities.IsNullOrEmpty(name) == false)
                        {
                            capabilityCache.Replace(name.ToLower(), new CapabilityEntry(name, value));
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                if (logger != null)
                {
                    logger.Log(DataAccessBase3.TraceLogLevel, "", "Unable to get the capabilities from the evdefen driver. Error: {0}", new string[] { e.Message });
                }
            }
            finally
            {
                // Errors from Close are swallowed so they cannot replace the query's outcome.
                try
                {
                    if (iresultset1 != null)
                    {
                        iresultset1.Close();
                    }
                }
                catch (System.Exception) { }
            }
        }
        return capabilityCache;
    }
}
}
