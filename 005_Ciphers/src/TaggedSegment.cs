/*
 * Element with tag 12 that encodes its Value as raw octets.
 */
namespace Ciphers
{
    internal sealed class TaggedSegment : Asn1Element
    {
        public TaggedSegment() =>
            Tag = 12;

        public TaggedSegment(System.Byte[] value)
        {
            Tag = 12;
            Value = value;
        }

        public override void Encode(BerStream stream) =>
            stream.WriteRawOctets(this.Value, this.Tag);
        /// <summary>
        /// Holder pairing an array of offsets with a CipherKey owner.
        /// </summary>
        internal sealed class SlotInfo
        {
            internal int[] Offsets;
            internal CipherKey Owner;
        }
    }
}
