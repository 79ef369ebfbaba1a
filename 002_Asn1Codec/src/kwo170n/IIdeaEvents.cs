namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; IdeaEvents is the adapter with empty bodies.
    /// </summary>
    internal interface IIdeaEvents
    {
        void ot(int code, string message);
        void oU(long count, int percent);
    }
}
