/*
 * DAYOFMONTH passes its arguments unchanged to a private nOi created with each instance, so it
 * returns exactly what DAY returns.
 */
namespace kwo170n
{
    public class nOu : nvi
    {
        private nOi dcg;

        public nOu() : 
            base("DAYOFMONTH", 12, 1, 1)
        {
            dcg = new nOi();
        }

        public override object kF(object[] c)
        {
            object result = dcg.kF(c);
            return result;
        }
    }
}
