using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// The SQL functions a connection knows: the built-in ones (FunctionRegistry2) and, when the
    /// connection allows custom functions, those registered on it or for every connection
    /// (MySQLConnection.RegisterFunction). Names match without regard to case; a custom function
    /// comes before a built-in one of the same name.
    /// </summary>
    internal class FunctionRegistry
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
            TypedHashtable<string, IFunction> builtIn = FunctionRegistry2.GetFunctions();
            return builtIn.ContainsKey(key) ? builtIn.Get(key) : null;
        }
    }
}
