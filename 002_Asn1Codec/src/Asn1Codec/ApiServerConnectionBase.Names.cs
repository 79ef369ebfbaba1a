namespace Asn1Codec
{
    /// <summary>
    /// The short names the scripted data access (ForwardingConnection, ScriptedDataProvider) and
    /// the meta query provider call for members this class has under readable names; the 006
    /// copies of the same callers name them GetSchemaLocation, GetLocation, GetBooleanProperty,
    /// SetAttribute, IsUpperCaseIdentifiers, GetTableSet, GetViewSet, ...
    /// </summary>
    public abstract partial class ApiServerConnectionBase
    {
        internal string UG() { return GetSchemaPath(); }
        internal string UD() { return GetLocation(); }
        /// <summary>The folder the local scripts are read from when no Location is set (006's twin is GetWorkingDirectory).</summary>
        internal string Uf() { return (string)GetRawConnectionProperty("_defaultlocation"); }
        internal bool P(string name, bool defaultValue) { return GetConnectionBool(name, defaultValue); }
        internal void AR(string message, int level) { LogMessage(message, level); }
        internal bool Uh() { return UsesUpperCaseIdentifiers(); }
        internal string[] B() { return GetCatalogNames(); }
        internal EvdeFen.Sql.SchemaInfo[] x(string catalog) { return GetSchemas2(catalog); }
        internal TableInfoCollection d(string catalog, string schema, string table) { return FindTables(catalog, schema, table); }
        internal TableInfoCollection w(string catalog, string schema, string view) { return FindViews(catalog, schema, view); }
        internal ColumnInfoCollection S(string catalog, string schema, string table) { return FindColumns(catalog, schema, table); }
        internal AuthResult Q(string catalog, string schema, string procedure) { return FindProcedures(catalog, schema, procedure); }
        internal IParameterRows o(string catalog, string schema, string procedure) { return FindProcedureParameters(catalog, schema, procedure); }
        internal SqlCacheManager UB() { return GetSchemaCache(); }
        internal string Bs(bool cacheKeyOnly) { return GetConnectionString(cacheKeyOnly); }
    }
}
