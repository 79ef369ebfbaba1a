/*
 * Declares a sealed TarHeader subclass whose constructors pass their arguments to the base, plus a
 * helper that reports stream writability only under one condition.
 */
using System.IO;

namespace Asn1Codec
{
    internal sealed class IEntryMetadata : TarHeader
    {
        #region Constructors
        public IEntryMetadata() { }
        public IEntryMetadata(string p) : base(p) { }
        public IEntryMetadata(string p, string ac) : base(p, ac) { }
        public IEntryMetadata(string p, StreamAdapter ac) : base(p, ac) { }
        #endregion Constructors

        #region Methods
        internal static bool IsStreamWritable<T0>(T0 stream, short key, char check) where T0 : Stream
        {
            // Only when check XOR key is 77 (for example key 7 with check 74) is CanWrite read;
            // any other pair returns true.
            if ((check ^ key) - 77 == 0)
            {
                return stream.CanWrite;
            }

            return true;
        }
        #endregion Methods
    }
}
