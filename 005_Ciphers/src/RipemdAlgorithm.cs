using System.Text;

namespace Ciphers
{
    /// <summary>
    /// HMAC over RIPEMD-160 with a 64-byte block.
    /// </summary>
    internal sealed class RipemdAlgorithm : KeyedHashBase
    {
        public RipemdAlgorithm() : this(null)
        {
        }


        public RipemdAlgorithm(byte[] key) : base("RIPEMD160", key)
        {
        }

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

        internal sealed class RipemdContext
        {
            internal ObjectList Items;
            internal int Count;
            
            internal RipemdContext()
            {
            }
        }

        internal sealed class RipemdFeed
        {
            internal MelmeTro.MIRORELFeedFormatter Formatter;
            
            internal RipemdFeed()
            {
            }
        }
    }
}
