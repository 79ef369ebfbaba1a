/*
 * Converts radians to degrees by multiplying by 180 / π, written out as 57.29577951308232, so π
 * gives 180.
 */
namespace kwo170n
{
    public class nXE : nvi
    {
        public nXE()
            : base("DEGREES", 8, 1, 1)
        { 
        }
        public override object kF(object[] c)
        {
            this.T(c);
            double radians = nvi.b.g(c[0], 0d);
            return (radians * 57.29577951308232);
        }
    }
}
