/*
 * Holds request counts for one script, one counter per HTTP method group, plus success and failure
 * arrays with one slot per time window. SplitText is a guarded string split.
 */
using System;

namespace Asn1Codec
{
    internal sealed partial class UsageStats
    {
        public string Label = null;
        public int GetCount = 0;
        public int PostCount = 0;
        public int PutCount = 0;
        public int DeleteCount = 0;
        public int[] SuccessCounts = null;
        public int[] FailureCounts = null;

        /// <summary>
        /// Returns null unless key XOR seed equals 65. Otherwise text is cast to string, which
        /// throws if it is any other class type.
        /// </summary>
        internal static string[] SplitText<T0>(T0 text, string[] separators, StringSplitOptions options, int key, short seed)
            where T0 : class
        {
            string[] _parts = null;
            if (((key ^ seed) - 65) == 0)
            {
                _parts = ((string)(object)text).Split(separators, options);
            }

            return _parts;
        }
    }
}
