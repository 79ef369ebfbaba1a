namespace SqlFunctions
{
    /// <summary>
    /// The kind of a piece of query metadata the planner groups. Unknown comes last, so the
    /// planner's smallest-kind-seen starts from it.
    /// </summary>
    internal enum WartyMetadataType
    {
        Criteria,
        Formula,
        Join,
        Orders,
        Unknown
    }
}
