namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; FaZ is the adapter with empty bodies.
    /// </summary>
    internal interface Fau
    {
        void dn(string b, string c);
        void dp(string b, bool[] c);
        void dt(int b, string c);
        void dU(string b, string[] c);
        void dW(string b, string c);
        void dY(int b, string c);
        void dk(int b, string c);
        void eb(int b, long c, int e, byte[] f);
        void ed(string b, string c, string e, bool f);
        void ej(string b, string c, string e, bool f);
        void kG(string b, int c, string e);
        void ko(string b, int c, string e);
        void kq(int b, string c, string e);
        void lk(string b, string c, string e, string f, string h, bool j);
        void llc(string b);
        void llI(string b);
        void llk(string b);
        void llp(int b);
        void llR(string b);
        void llt(string b);
        void llU(string b);
        void llW(string b);
        void llY(int b);
        void xp(byte[] b, string c, string e, string f, bool[] h);
    }
}
