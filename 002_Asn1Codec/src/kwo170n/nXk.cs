namespace kwo170n
{
    public class nXk : nvi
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

        internal static string Y<T0>(T0 value, int key, int check)
        {
            return ((object)value).ToString();
        }
    }
}
