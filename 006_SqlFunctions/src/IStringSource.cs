namespace SqlFunctions {
    /// <summary>
    /// A named source of values a script reads as one item (the connection's properties, the
    /// statement's parts): its name, the names it answers and each value, plain or substituted.
    /// </summary>
    internal interface IStringSource {
        string GetText();
        string[] GetNames();
        string GetAlias(string name);
        string Substitute(string name, string value);
    }
}
