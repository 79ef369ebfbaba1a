/*
 * Element with tag 3 whose Value is written through BerStream.WriteBitString when it is encoded.
 */
namespace Ciphers
{
    internal class CountSegment : Asn1Element
    {
        public CountSegment() =>
            Tag = 3;

        public CountSegment(System.Byte[] value)
        {
            Tag = 3;
            Value = value;
        }

        public override void Encode(BerStream stream) =>
            stream.WriteBitString(this.Value, this.Tag);
    }
}
