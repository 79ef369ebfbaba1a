namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; HashEvents is the adapter with empty bodies.
    /// </summary>
    internal interface IHashEvents
    {
        void oY(int code, string message);
        void ok(long count, int percent);
    }
}
