namespace SqlFunctions {
    /// <summary>
    /// What an expression rewriter is inside: nothing yet, the outermost column or condition, or a
    /// function's arguments.
    /// </summary>
    internal enum RewriteState {
        None,
        Column,
        Condition,
        Formula
    }
}
