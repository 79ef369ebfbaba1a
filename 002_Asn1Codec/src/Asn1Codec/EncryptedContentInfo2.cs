/*
 * Encodes and decodes a PKCS #12-style bag. It is a SEQUENCE (tag 48) of a bag-type OID, an
 * explicit context tag 0 holding the bag value, and an optional SET (tag 49) of attributes. The
 * OID decides how the explicit element is decoded, and attribute presence is decided by peeking at
 * the next tag byte.
 */
using System.Threading;

namespace Asn1Codec
{
    internal sealed class EncryptedContentInfo2 : AsnValue
    {
        public EncryptedContentInfo2()
        {
            this.expectedTag = 48;
        }

        public override void Encode(BerStream d)
        {
            BerStream ne = new BerStream();
            this.bagKeyPart.Encode(ne);
            this.bags.Encode(ne);
            // The attribute set's tag is forced to 49 before it is encoded.
            if (this.attributes.GetFlag())
            {
                this.attributes.SetExpectedTag(49);
                this.attributes.Encode(ne);
            }
            ne.SetTag(this.expectedTag);
            d.WriteEncoded(ne.ReadValue());
        }

        protected internal override int DecodeValue(byte[] d, int n)
        {
            n = this.bagKeyPart.DecodeContents(d, n);
            int result;
            if (!this.bagKeyPart.complete)
            {
                result = n;
            }
            else
            {
                // Each of two fixed bag-type OIDs selects a different inner decoder. For any other
                // OID the explicit element is not decoded here, and the attribute check runs at
                // the position right after the OID.
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.bagKeyPart.oid, "1.2.840.113549.1.12.10.1.2", 1016, 901))
                {
                    n = this.bags.DecodeWith(d, n, new SocketStateEncoder());
                    if (!this.bags.complete)
                    {
                        result = n;
                        return result;
                    }
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.bagKeyPart.oid, "1.2.840.113549.1.12.10.1.3", 449, 444))
                {
                    n = this.bags.DecodeWith(d, n, new X509ExtensionEncoder());
                    if (!this.bags.complete)
                    {
                        result = n;
                        return result;
                    }
                }
                // Attributes are looked for only while bytes remain; the check runs once and is
                // recorded in attributesChecked.
                if (n < d.Length)
                {
                    if (!this.attributesChecked)
                    {
                        this.CheckAttributes(d, n);
                    }
                    if (this.attributes.GetFlag())
                    {
                        n = this.attributes.DecodeContents(d, n);
                    }
                }
                n = base.DecodeEndOfContents(d, n);
                result = n;
            }
            return result;
        }

        /// <summary>
        /// A SET tag 49 at n marks the attributes as present; any other byte marks them absent.
        /// </summary>
        private void CheckAttributes(byte[] d, int n)
        {
            if (this.ReadByteAt(d, n) == 49)
            {
                this.attributes.SetFlag(true);
            }
            else
            {
                this.attributes.SetFlag(false);
            }
            this.attributesChecked = true;
        }

        internal DbParameterFactory bagKeyPart = new DbParameterFactory();

        /// <summary>
        /// 160 is the constructed context-specific tag 0.
        /// </summary>
        internal ExplicitElement bags = new ExplicitElement(160);

        internal Pkcs12AttributeSet attributes = new Pkcs12AttributeSet();

        private bool attributesChecked = false;

        internal sealed class PendingResult
        {
            internal PendingResult()
            {
            }

            internal object resultValue;

            internal ManualResetEvent WaitHandle;

            internal bool isComplete;
        }
    }
}
