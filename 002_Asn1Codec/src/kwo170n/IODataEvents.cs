namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; FaM is the adapter with empty bodies.
    /// </summary>
    internal interface IODataEvents
    {
        void de(int b, string c);
        void dc(int b, string c);
        void llA(int b);
        void lll(string b);
        void eq(string b, string c, string e, string f);
        void dI(int b, string c);
        void dR(string b, string c);
        void kW(int b, string c, string e);
        void kp(string b, string c, bool e);
        void lY(string b, string c, string e, string f, string h, bool j);
        void xW(byte[] b, string c, string e, string f, bool[] h);
        void llx(string b);
        void lle(int b);
        void kn(string b, int c, string e);
        void eG(int b, long c, int e, byte[] f);
    }
}
