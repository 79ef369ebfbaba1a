namespace kwo170n
{
    internal sealed partial class IssuerAndSerialNumberElement
    {
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct R
        {
            internal bool t;
            internal bool f;
            internal bool P;
            internal bool W;
            internal RLH D;
            internal string h;
            internal bool V;
            internal string Y;
            internal string o;
            internal string b;
            internal bool E;
            internal bool x;
            internal bool r;
            internal bool l;
            internal bool a;
            internal bool I;
            internal Rjd j;
            internal string K;
            internal Rjd c;
            internal Rjd u;
            internal bool n;
            internal bool s;
            internal bool M;
        }
    }
}
