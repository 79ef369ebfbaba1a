namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; JweEvents is the adapter with empty bodies.
    /// </summary>
    internal interface IJweEvents
    {
        void oW(int code, string message);
        void YW(string name, string value, int code);
        void op(string name, string value);
    }
}
