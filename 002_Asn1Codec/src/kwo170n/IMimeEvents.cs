namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; MimeEvents is the adapter with empty bodies.
    /// </summary>
    internal interface IMimeEvents
    {
        void ek(string name, int index, string value);
        void ol(int index);
        void Rx(int index, string value);
        void Re(int index, string value);
        void M(byte[] data, string name, string type, string value, bool[] flags);
        void ox(string name);
        void oe(int index);
        void et(int index, long position, int length);
    }
}
