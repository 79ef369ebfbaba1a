/*
 * Builds short identifiers from hash codes and RMO.v, and completes an address that has no '@'
 * with a suffix taken from a reference string.
 */
using System;

namespace kwo170n
{
    internal sealed class IdentifierUtil
    {
        public static string NewId(ComponentCore source)
        {
            return NewId(source, 6);
        }

        /// <summary>
        /// The seed mixes RMO.v with two hash codes. The decimal text of the source's hash code and
        /// the seed is encoded, passed through TextByteUtil.K with length and then 8, and decoded.
        /// </summary>
        public static string NewId(ComponentCore source, int length)
        {
            long seed = RMO.v() + source.GetHashCode() + new object().GetHashCode();
            object bytes = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("" + source.GetHashCode() + seed);
            return Asn1Codec.PemEncodingHelper.DecodeAsciiText(TextByteUtil.K(8, TextByteUtil.K(length, (byte[])bytes)));
        }

        public IdentifierUtil()
        {
        }

        public static string QualifyAddress(string address, string reference)
        {
            // A '<' anywhere, the first place included, selects the bracketed part.
            int start = reference.IndexOf("<") + 1;
            if (start > 0)
            {
                int end = reference.IndexOf(">", start);
                if (end > start)
                {
                    reference = TextByteUtil.Sk(reference, start, end);
                }
                else
                {
                    reference = TextByteUtil.BI(reference, start);
                }
            }
            if (address.IndexOf("@") < 0)
            {
                int at = reference.IndexOf("@");
                if (at > 0)
                {
                    reference = TextByteUtil.BI(reference, at);
                }
                else
                {
                    // With no '@' in the reference, one is prefixed: address "user" with reference
                    // "host" becomes "user@host". The suffix is not appended a second time.
                    reference = "@" + reference;
                }
                if (address.IndexOf(reference) < 0)
                {
                    address += reference;
                }
            }
            return address;
        }
    }
}
