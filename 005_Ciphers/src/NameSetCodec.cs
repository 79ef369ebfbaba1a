using System;
using System.IO;
using System.Reflection;

namespace Ciphers
{
    internal sealed partial class NameSetCodec : SegmentGroup
    {
        public NameSetCodec()
        {
            Tag = 48;
        }

        public override void Encode(BerStream output)
        {
            object stream = new BerStream();
            for (int i = 0; i < Children.Y(); i++)
            {
                if (!(Children.x(i) is RdnSequenceOfValues))
                {
                    throw new CodecException(222, "Type validation error in RDNSequence.");
                }

                ((RdnSequenceOfValues)Children.x(i)).Encode((BerStream)stream);
            }

            (stream as BerStream).SetTag(this.Tag);
            output.WriteSegment(((BerStream)stream).BuildEncoded());
        }

        protected internal override Asn1Element CreateItem()
        {
            object item = new RdnSequenceOfValues();
            return item as Asn1Element;
        }



        internal sealed class ExtensionInfo
        {
            internal ExtensionInfo()
            {
            }

            internal string Oid;

            internal string Name;

            internal EntryMetadata Tag;

            internal IRemoteStore Parameters;

            internal bool IsCritical;
        }

        internal sealed class NameComponent
        {
            internal NameComponent()
            {
            }

            internal CipherKey Type;

            internal CipherKey Value;

            internal int Length;
        }
    }
}
