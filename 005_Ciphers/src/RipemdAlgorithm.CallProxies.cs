using System.Text;

namespace Ciphers
{
	internal sealed partial class RipemdAlgorithm
	{
        /// <summary>
        /// Returns BigEndianUnicode only when first XOR second equals 18, for example with 16 and
        /// 2. Otherwise returns null.
        /// </summary>
        internal static Encoding GetBigEndianEncoding(int first, int second)
        {
            if ((second ^ first) - 18 != 0)
            {
                return null;
            }

            return Encoding.BigEndianUnicode;
        }
	}
}
