/*
 * Serves a fixed property map and a logger to a data access implementation through
 * IDataConnection, and builds that connection's value converter on first request. Property lookups
 * lowercase the requested name, so the map needs lowercase keys, as ProxyDataAccess's
 * SetHelperProp produces. The catalog, schema, property-list and resolver getters return null.
 * Setting properties and the metadata and function lookups throw, and RegisterFunction does
 * nothing.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{

    internal class ProxyDataConnection : IDataConnection
	{
		private ILogger logger;
        private ValueConverter2 formatter;
        /// <summary>
        /// Replaced by the constructor with the caller's own map, which is kept by reference.
        /// </summary>
        private ExtraInfoMap _props = new ExtraInfoMap();


		public ProxyDataConnection(ExtraInfoMap props, ILogger logger)
		{
			this._props = props;
			this.logger = logger;
		}

        public String GetCatalogName()
		{
            String val = null;
			return val;
		}

        public String GetSchemaName()
		{
            String val = null;
			return val;
		}

        public ExpressionList<String> ListConnectionPropertyNames()
		{
            ExpressionList<String> propertyNames = null;
			return propertyNames;
		}

        public String GetConnectionProperty(String name)
		{
            // For example, asking for BooleanAsBit reads the key booleanasbit.
            String propertyValue = (String)this._props.Get(name.ToLower());
			return propertyValue;
		}

        public void SetConnectionProperty(String name, String value)
        {
            throw new Exception("Not implemented");
        }

        public TableInfo[] GetTables(String catalogName, String schemaName, String tableName)
		{
            throw new Exception("Not implemented");
        }

        public TableInfo[] GetViews(String catalogName, String schemaName, String tableName)
		{
            throw new Exception("Not implemented");
		}

        public ColumnInfo[] GetColumns(String catalogName, String schemaName, String tableName)
		{
            throw new Exception("Not implemented");
		}

        public SpInfo[] GetProcedures(String catalogName, String schemaName, String spName)
		{
            throw new Exception("Not implemented");
		}

        public SpParameterInfo[] GetProcedureParameters(String catalogName, String schemaName, String procName)
		{
            throw new Exception("Not implemented");
		}

        public void RegisterFunction(IFunction function)
		{
		}

        public IFunction ResolveFunction(String functionName)
		{
            throw new Exception("Not implemented");
		}

        public IFunctionResolver GetFunctionResolver()
		{
            IFunctionResolver functionResolver = null;
            return functionResolver;
		}

        public ILogger GetLogger()
		{
            ILogger currentLogger = logger;
			return currentLogger;
		}

        /// <summary>
        /// Built once and then cached. A clone of the shared converter is configured here, not the
        /// shared instance itself. The single convertdatetimetogmt property controls GMT handling
        /// on both read and write. A failure resolving the culture is ignored, and a missing or
        /// empty DateTimeStringFormat falls back to the fixed pattern below.
        /// </summary>
        public ValueConverter2 GetCacheOptions()
		{
            if (formatter == null)
            {
                formatter = ValueConverter2.Instance.Clone();
                formatter.SetUseGmtForDates(MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.UseGMTForDates, false));
                formatter.SetGmtOnRead(GetBooleanProperty("convertdatetimetogmt", false));
                formatter.SetGmtOnWrite(GetBooleanProperty("convertdatetimetogmt", false));
                try
                {
                    formatter.SetCulture(ValueConverter2.ResolveCurrentCulture("Current"));
                }
                catch (Exception)
                {
                }

                String dateTimeFormat = GetConnectionProperty("DateTimeStringFormat");
                if (Utilities.IsNullOrEmpty(dateTimeFormat))
                {
                    dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
                }

                formatter.SetDateTimeFormat(dateTimeFormat);
                formatter.SetPreferredDateFormats(new String[0]);
                formatter.SetDateKind(ValueConverter2.DateKind.Unspecified);
                formatter.SetBooleanAsBit(GetBooleanProperty("BooleanAsBit", false));
            }

            ValueConverter2 currentFormatter = formatter;
            return currentFormatter;
		}

        /// <summary>
        /// A value that fails to parse, or any other error while reading it, yields the default
        /// rather than an exception.
        /// </summary>
        private bool GetBooleanProperty(String name, bool defaultValue)
        {
            try
            {
                return Utilities.ParseBool(GetConnectionProperty(name), defaultValue);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
	}

}
