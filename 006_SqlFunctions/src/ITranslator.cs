namespace SqlFunctions
{
    /// <summary>
    /// Gives the text of a message in a culture; the message catalogs implement it.
    /// </summary>
    internal interface ITranslator
    {
        string v(string culture, string text);
    }
}
