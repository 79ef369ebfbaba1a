namespace kwo170n
{
    /// <summary>
    /// The events a component raises to its listener; Pop3Events is the adapter with empty bodies.
    /// </summary>
    internal interface IPop3Events
    {
        void eb(string b, int c, string e);
        void es(int b, string c, int e);
        void lA(int b, long c, int e, byte[] f, bool h);
        void ot(int b);
        void oU(string b);
        void oW(int b);
        void RG(int b, string c);
        void Ro(int b, string c);
        void Rq(string b, string c);
        void z(byte[] b, string c, string e, string f, bool[] h);
    }
}
