namespace SqlFunctions
{
    /// <summary>
    /// Chooses the directory entries FileHandle lists.
    /// </summary>
    internal interface IEntryFilter
    {
        bool Matches(FileHandle file, string name);
    }
}
