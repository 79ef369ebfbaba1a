namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; ImapEvents is the adapter with empty bodies.
    /// </summary>
    internal interface IImapEvents
    {
        void kl(string name, int index, string value);
        void lAo(int index);
        void GR(int index, string value);
        void GY(string name, string value);
        void Gk(string name, bool[] flags);
        void kx(string name, string type, string value);
        void ke(string name, string type, string value);
        void lc(string name, string type, string value, string schema, string table, long size);
        void k(string name, long size, string type, string value, string schema, string table, string catalog, string owner, string description);
        void Gt(int index, string value);
        void xI(byte[] data, string name, string type, string value, bool[] flags);
        void lAq(string name);
        void lAG(int index);
        void et(int index, long position, int length, string value);
    }
}
