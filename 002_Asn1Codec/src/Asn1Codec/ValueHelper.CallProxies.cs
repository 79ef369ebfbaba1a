using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
    internal sealed partial class ValueHelper
    {
        internal static int MeasureStringLength<T0>(T0 text, int key1, int key2) {
            return ((string)(object)text).Length;
        }

        /// <summary>The same call without the key arguments (TokenReader calls it so).</summary>
        internal static int MeasureStringLength(string text) {
            return text.Length;
        }

		/// <summary>Call proxy: the extension enumerator's current extension.</summary>
		internal static X509Extension A<T0>(T0 enumerator, int key1, char key2)
		{
			return ((X509ExtensionEnumerator)(object)enumerator).Current;
		}
    }
}
