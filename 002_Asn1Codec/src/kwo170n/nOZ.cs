/*
 * Returns yU of the parsed date plus one, the same value DATEPART's weekday case starts from.
 */
namespace kwo170n
{
    public class nOZ : nvi
    {
        public nOZ()
            : base("DAYOFWEEK", 12, 1, 1)
        {
        }
        public override object kF(object[] c)
        {
            this.T(c);
            object date = nvi.b.C(c[0], new EHa());
            return (((EHa)date).yU() + 1);
        }
    }
}
