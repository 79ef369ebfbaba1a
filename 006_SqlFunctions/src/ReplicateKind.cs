namespace SqlFunctions {
    /// <summary>
    /// The kind of replication gate ReplicateFactory builds; the default, CS, is the table lock of
    /// the replicate command.
    /// </summary>
    internal enum ReplicateKind {
        CS,
        REPLICATE
    }
}
