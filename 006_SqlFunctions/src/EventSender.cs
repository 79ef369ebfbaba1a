namespace SqlFunctions
{
    /// <summary>
    /// Receives the items an operation or a script outputs, one at a time.
    /// </summary>
    internal interface EventSender
    {
        void AddRow(Binding item);
    }
}
