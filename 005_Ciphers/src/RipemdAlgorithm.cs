/*
 * Binds KeyedHashBase to the "RIPEMD160" hash with a 64-byte block; the parameterless form passes
 * a null key, which SetKey turns into an empty one. The two nested classes only hold fields.
 */
using System.Text;

namespace Ciphers
{
    internal sealed partial class RipemdAlgorithm : KeyedHashBase
    {
        public RipemdAlgorithm() : this(null)
        {
        }


        public RipemdAlgorithm(byte[] key) : base("RIPEMD160", key)
        {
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
