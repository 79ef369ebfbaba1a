using System.Collections;

namespace kwo170n
{
    /// <summary>
    /// Comparer that orders keys by the integer each one maps to in order. Both keys must be
    /// present and map to ints.
    /// </summary>
    internal sealed partial class nQi : npT<string>
    {
        private Hashtable order;

        public override int eo(string key0, string key1)
        {
            int num = (int)Eku.S<Hashtable, object>(this.order, key0, 'ɪ', 604);
            int num2 = (int)Eku.S<Hashtable, object>(this.order, key1, 'Ǖ', 483);
            int result;
            if (num > num2)
            {
                result = 1;
            }
            else
            {
                if (num < num2)
                {
                    result = -1;
                }
                else
                {
                    result = 0;
                }
            }
            return result;
        }

        protected internal override string tj(string key)
        {
            object result = null;
            return result as string;
        }

    }
}
