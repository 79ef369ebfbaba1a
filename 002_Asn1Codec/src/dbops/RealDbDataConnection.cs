/*
 * Serves as the connection handed to an inner data-access object: it answers property lookups from
 * a table filled by the proxy and builds the value converter. Catalog, schema, the property-name
 * list and the function resolver return null, several metadata and function methods throw, and
 * RegisterFunction ignores its argument. The converter is built on first request from global
 * configuration plus the stored date and boolean settings, then kept for later calls.
 */
namespace dbops {
    using Asn1Codec;
    using EvdeFen.Sql;
    using MelmeTro;
    using System;

    public class RealDbDataConnection : EvdeFen.Sql.IDataConnection {
        private EvdeFen.Sql.ILogger logger;
        private SqlValueConverter converter;
        /// <summary>
        /// The initializer is replaced by the constructor's argument, so lookups see only the
        /// properties passed in.
        /// </summary>
        private ObjectHashtable osm_property = new ObjectHashtable();

        public RealDbDataConnection(ObjectHashtable properties, EvdeFen.Sql.ILogger logger) {
            this.osm_property = properties;
            this.logger = logger;
        }

        public string GetCatalogName() {
            return null;
        }

        public string GetSchemaName() {
            return null;
        }

        public TypedList<string> ListConnectionPropertyNames() {
            return null;
        }

        public string GetConnectionProperty(string name) {
            // The name is transformed by GetPathPart before the lookup, so callers such as
            // GetBoolProperty pass plain setting names.
            return (string) this.osm_property.Get(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 716, 763));
        }

        public void SetConnectionProperty(string name, string value) {
            throw new Exception("Not implemented");
        }

        public EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table) {
            throw new Exception("Not implemented");
        }

        public EvdeFen.Sql.TableInfo[] GetViews(string catalog, string schema, string table) {
            throw new Exception("Not implemented");
        }

        public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            throw new Exception("Not implemented");
        }

        public EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
            throw new Exception("Not implemented");
        }

        public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            throw new Exception("Not implemented");
        }

        public void RegisterFunction(EvdeFen.Sql.IFunction function) {
        }

        public EvdeFen.Sql.IFunction ResolveFunction(string name) {
            throw new Exception("Not implemented");
        }

        public EvdeFen.Sql.IFunctionResolver GetFunctionResolver() {
            return null;
        }

        public EvdeFen.Sql.ILogger GetLogger() {
            return this.logger;
        }

        public SqlValueConverter GetClientTypeConverter() {
            // Built once and cached; later calls return the same instance.
            if ((this.converter == null)) {
                this.converter = SqlValueConverter.Default.Clone();
                this.converter.SetUseGmtForDates(ConfigReader.Instance.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseGMTForDates, false));
                // The convertdatetimetogmt setting drives both the reporting flag and the
                // conversion flag, while the GMT-for-dates flag comes from global configuration
                // with false as default.
                this.converter.SetReportsGmtTime(this.GetBoolProperty("convertdatetimetogmt", false));
                this.converter.SetConvertDateTimeToGmt(this.GetBoolProperty("convertdatetimetogmt", false));
                try {
                    // A failure to set the culture is ignored, and the clone keeps whatever
                    // culture it already had.
                    this.converter.SetCulture(SqlValueConverter.GetCultureFromName("Current"));
                } catch (Exception) {
                }

                string dateTimeFormat = this.GetConnectionProperty("DateTimeStringFormat");
                // A missing or empty DateTimeStringFormat falls back to a pattern with date, time,
                // milliseconds and offset.
                if (StringUtil.IsNullOrEmpty(dateTimeFormat)) {
                    dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
                }

                this.converter.SetDateTimeStringFormat(dateTimeFormat);
                this.converter.SetPreferredDateFormats(new string[0]);
                this.converter.SetDateHandling(SqlValueConverter.DateHandlingMode.None);
                this.converter.SetBooleanAsBit(this.GetBoolProperty("BooleanAsBit", false));
            }

            return this.converter;
        }

        /// <summary>
        /// Any exception from the lookup or the parse yields defValue.
        /// </summary>
        private bool GetBoolProperty(string property, bool defValue) {
            try {
                return StringUtil.ParseBool(this.GetConnectionProperty(property), defValue);
            } catch (Exception) {
                return defValue;
            }
        }
    };
}
