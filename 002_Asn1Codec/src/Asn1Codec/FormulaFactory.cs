namespace Asn1Codec
{
    /// <summary>
    /// The SQL functions a connection knows: the built-in ones (EvdeFen.Functions.DbFunctions)
    /// and, when the connection allows custom functions, those registered on it. Names match
    /// without regard to case; a custom function comes before a built-in one of the same name.
    /// </summary>
    internal class FormulaFactory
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
            if (allowCustom && custom.ContainsKey(key))
                return custom.Get2(key);
            TypedHashtable<string, EvdeFen.Sql.IFunction> builtIn = EvdeFen.Functions.DbFunctions.GetFunctions();
            return builtIn.ContainsKey(key) ? builtIn.Get2(key) : null;
        }
    }
}
