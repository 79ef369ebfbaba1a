/*
 * DAYOFYEAR parses its one argument into an EHa and returns yW, the same call DATEPART makes for
 * dayofyear.
 */
namespace kwo170n
{
    public partial class nXk : nvi
    {
        public nXk()
        : base("DAYOFYEAR", 12, 1, 1)
        { 
        }

        public override object kF(object[] c)
        {
            this.T(c);
            object date = nvi.b.C(c[0], new EHa());
            return ((EHa)date).yW();
        }
    }
}
