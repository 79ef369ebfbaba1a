namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; FjE is the adapter with empty bodies.
    /// </summary>
    internal interface Fjn
    {
        void ot(int code, string message);
        void oU(long count, int percent);
    }
}
