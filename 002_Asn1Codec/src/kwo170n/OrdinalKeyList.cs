/*
 * Gives Asn1Codec.LookupCollection a comparer over a Hashtable's keys. The keys are ordered by the
 * integer values stored against them.
 */
using System.Collections;

namespace kwo170n
{
    internal sealed partial class OrdinalKeyList : Asn1Codec.LookupCollection<string>
    {
        private Hashtable order;

        /// <summary>
        /// Holds the keys of order, to be sorted by the integer each maps to.
        /// </summary>
        public OrdinalKeyList(Hashtable order) : base(KeysOf(order))
        {
            this.order = order;
        }

        /// <summary>
        /// This is static because it runs inside the base constructor call, before the order field
        /// is assigned. The keys come out in the Hashtable's own enumeration order.
        /// </summary>
        private static string[] KeysOf(Hashtable order)
        {
            string[] keys = new string[order.Count];
            order.Keys.CopyTo(keys, 0);
            return keys;
        }

        public override int Compare(string key0, string key1)
        {
            // Each key's value is fetched from order through Log10Formatter.S and cast to int, and
            // only the sign of the difference is returned. Keys mapped to 3 and 7 give -1, and
            // equal values give 0.
            int num = (int)Log10Formatter.S<Hashtable, object>(this.order, key0, 'ɪ', 604);
            int num2 = (int)Log10Formatter.S<Hashtable, object>(this.order, key1, 'Ǖ', 483);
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

        protected internal override string GetKey(string key)
        {
            object result = null;
            return result as string;
        }

    }
}
