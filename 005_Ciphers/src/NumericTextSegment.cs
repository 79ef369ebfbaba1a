/*
 * Element with tag 4 that writes its Value as raw octets under its current Tag, so a subclass that
 * only changes Tag keeps the same encoding.
 */
namespace Ciphers
{
    internal class NumericTextSegment : Asn1Element
    {
        public NumericTextSegment() =>
            Tag = 4;

        public NumericTextSegment(System.Byte[] value)
        {
            Tag = 4;
            Value = value;
        }

        public override void Encode(BerStream stream)
        {
            stream.WriteRawOctets(this.Value, this.Tag);
        }
        /// <summary>
        /// Plain holder grouping two ArrayList fields with two ObjectList fields.
        /// </summary>
        internal struct ListPair
        {
            internal System.Collections.ArrayList A;
            internal System.Collections.ArrayList P;
            internal ObjectList First;
            internal ObjectList Second;
        }
    }
}
