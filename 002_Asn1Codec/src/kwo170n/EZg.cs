/*
 * Defines four integer constants, 2800 to 2803, and a nested holder class p with five string
 * fields and one int field; neither type has any behaviour.
 */
namespace kwo170n
{
    internal sealed class EZg
    {
        internal const int x = 2800;
        internal const int y = 2801;
        internal const int k = 2802;
        internal const int F = 2803;

        public EZg() { }

        internal sealed class p
        {
            internal string b;
            internal string a;
            internal string L;
            internal string h;
            internal int i;
            internal string W;

            internal p() { }
        }
    }
}
