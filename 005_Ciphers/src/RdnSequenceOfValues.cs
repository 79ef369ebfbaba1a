using System;
using System.Data.Common;

namespace Ciphers
{
    internal sealed class RdnSequenceOfValues : SegmentGroup
    {
        public RdnSequenceOfValues()
        {
            Tag = 49;
        }

        public override void Encode(BerStream output)
        {
            object stream = new BerStream();
            for (int i = 0; i < Children.Y(); i++)
            {
                if (!(Children.x(i) is RdnSequenceComponent))
                {
                    throw new CodecException(222, "Type validation error in RDNSequence.");
                }

                ((RdnSequenceComponent)Children.x(i)).Encode(stream as BerStream);
            }

            ((BerStream)stream).SetTag(this.Tag);
            output.WriteSegment(((BerStream)stream).BuildEncoded());
        }

        protected internal override Asn1Element CreateItem()
        {
            object item = new RdnSequenceComponent();
            return item as Asn1Element;
        }

        internal static object GetReaderValue<T0, T1>(T1 reader, T0 name, short check1, char check2) where T0 : class where T1 : DbDataReader
        {
            return ((DbDataReader)reader)[(string)(object)name];
        }

        internal static bool TryParseByte<T0>(T0 text, ref byte value, short check1, char check2) where T0 : class
        {
            return byte.TryParse((string)(object)text, out value);
        }
    }
}
