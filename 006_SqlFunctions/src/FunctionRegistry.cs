using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// The SQL functions a connection knows: the built-in ones (EvdeFen.Functions.DbFunctions) and, when the
    /// connection allows custom functions, those registered on it or for every connection
    /// (MySQLConnection.RegisterFunction). Names match without regard to case; a custom function
    /// comes before a built-in one of the same name.
    /// </summary>
    internal class FunctionRegistry : IFunctionResolver
    {
        private static TypedHashtable<string, IFunction> shared = new TypedHashtable<string, IFunction>();
        private TypedHashtable<string, IFunction> custom = new TypedHashtable<string, IFunction>();
        private bool allowCustom = false;

        /// <summary>
        /// Registers a function for every connection.
        /// </summary>
        public static void Register(IFunction function)
        {
            lock (shared) {
                shared.Replace(function.GetName().ToUpperInvariant(), function);
            }
        }

        /// <summary>
        /// Registers a function on this connection.
        /// </summary>
        public void g(IFunction function)
        {
            custom.Replace(function.GetName().ToUpperInvariant(), function);
        }

        /// <summary>
        /// Whether the registered (custom) functions are used.
        /// </summary>
        public void n(bool allow)
        {
            allowCustom = allow;
        }

        public IFunction ResolveFunction(string name)
        {
            if (name == null)
                return null;
            string key = name.ToUpperInvariant();
            if (allowCustom) {
                if (custom.ContainsKey(key))
                    return custom.Get(key);
                lock (shared) {
                    if (shared.ContainsKey(key))
                        return shared.Get(key);
                }
            }
            Asn1Codec.TypedHashtable<string, IFunction> builtIn = EvdeFen.Functions.DbFunctions.GetFunctions();
            return builtIn.ContainsKey(key) ? builtIn.Get2(key) : null;
        }

        /// <summary>
        /// The function registered on this connection or for every connection, not a built-in one.
        /// </summary>
        public IFunction GetRegisteredFunction(string name)
        {
            if (name == null)
                return null;
            string key = name.ToUpperInvariant();
            if (custom.ContainsKey(key))
                return custom.Get(key);
            lock (shared) {
                return shared.ContainsKey(key) ? shared.Get(key) : null;
            }
        }

        void IFunctionResolver.Register(IFunction function)
        {
            g(function);
        }

        /// <summary>
        /// A registered function runs in the engine; every other name is left to the server.
        /// </summary>
        public bool IsServerSideFunction(string source, string name)
        {
            return GetRegisteredFunction(name) == null;
        }
    }
}
