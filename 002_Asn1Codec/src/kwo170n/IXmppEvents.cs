namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; XmppEvents is the adapter with empty bodies.
    /// </summary>
    internal interface IXmppEvents
    {
        void oG(int b);
        void Rb(int b, string c);
        void eF(string b, int c, string f);
        void Rs(int b, string c);
        void lc(int b, string c, string f, bool h);
        void Rh(int b, string c);
        void lx(string b, string c, string f, string h, bool[] j);
        void e(string b, string c, string f, string h, int j, string m, string n, string o, string q, string s);
        void RM(int b, string c);
        void le(string b, string c, string f, int h, string j);
        void qG();
        void lc(byte[] b, string c, string f, string h, bool[] j);
        void od(string b);
        void l(int b, string c, string f, string h, string j, string[] m, string n, long o, bool[] q);
        void eV(string b, string c, bool[] f);
        void qd();
        void l(int b, string c, string f, long h, int j, byte[] m, bool[] n);
    }
}
