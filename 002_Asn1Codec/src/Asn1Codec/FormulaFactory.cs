namespace Asn1Codec
{
    /// <summary>
    /// The SQL functions a connection knows: the built-in ones (EvdeFen.Functions.DbFunctions)
    /// and those registered on it: the query engine's aggregates (evaluated by the source) always,
    /// the others when the connection allows custom functions. Names match without regard to
    /// case; a registered function comes before a built-in one of the same name.
    /// It is the connection's function resolver (006's twin is SqlFunctions.FunctionRegistry).
    /// </summary>
    internal class FormulaFactory : EvdeFen.Sql.IFunctionResolver
    {
        private TypedHashtable<string, EvdeFen.Sql.IFunction> custom = new TypedHashtable<string, EvdeFen.Sql.IFunction>();
        private bool allowCustom = false;

        /// <summary>
        /// Registers a function on this connection.
        /// </summary>
        public void i(EvdeFen.Sql.IFunction function)
        {
            custom.Put(function.GetName().ToUpperInvariant(), function);
        }

        /// <summary>
        /// Whether the registered (custom) functions are used.
        /// </summary>
        public void e(bool allow)
        {
            allowCustom = allow;
        }

        public EvdeFen.Sql.IFunction ResolveFunction(string name)
        {
            if (name == null)
                return null;
            string key = name.ToUpperInvariant();
            if (custom.ContainsKey(key) && (allowCustom || custom.Get2(key).IsEvaluatedOnServer()))
                return custom.Get2(key);
            TypedHashtable<string, EvdeFen.Sql.IFunction> builtIn = EvdeFen.Functions.DbFunctions.GetFunctions();
            return builtIn.ContainsKey(key) ? builtIn.Get2(key) : null;
        }

        /// <summary>
        /// The function registered on this connection, not a built-in one.
        /// </summary>
        public EvdeFen.Sql.IFunction GetRegisteredFunction(string name)
        {
            if (name == null)
                return null;
            string key = name.ToUpperInvariant();
            return custom.ContainsKey(key) ? custom.Get2(key) : null;
        }

        void EvdeFen.Sql.IFunctionResolver.Register(EvdeFen.Sql.IFunction function)
        {
            i(function);
        }

        /// <summary>
        /// A registered function runs in the engine, unless it is evaluated by the source (the
        /// query engine's aggregates); every other name is left to the server.
        /// </summary>
        public bool IsServerSideFunction(string source, string name)
        {
            EvdeFen.Sql.IFunction registered = GetRegisteredFunction(name);
            return registered == null || registered.IsEvaluatedOnServer();
        }
    }
}
