/*
 * Encodes and decodes a SEQUENCE (tag 48) of a UriPathElement, a ContentTypeDispatcher and an
 * optional DataBundle. The DataBundle counts as present when the byte after the second element is
 * the SEQUENCE tag 48. This is decided once per instance and recorded in sectionChecked.
 */
namespace Asn1Codec
{
    internal sealed class EncryptedContentBundle : AsnValue
    {
        public EncryptedContentBundle()
        {
            this.expectedTag = 48;
        }

        public override void Encode(BerStream d)
        {
            BerStream ne = new BerStream();
            this.firstSection.Encode(ne);
            this.secondSection.Encode(ne);
            if (this.thirdSection.GetFlag())
            {
                this.thirdSection.Encode(ne);
            }
            ne.SetTag(this.expectedTag);
            d.WriteEncoded(ne.ReadValue());
        }

        /// <summary>
        /// Returns the position reached as soon as either required section is incomplete. The
        /// end-of-contents step runs only after both sections finish and the optional section, if
        /// flagged, is decoded.
        /// </summary>
        protected internal override int DecodeValue(byte[] d, int n)
        {
            n = this.firstSection.DecodeContents(d, n);
            int result;
            if (!this.firstSection.complete)
            {
                result = n;
            }
            else
            {
                n = this.secondSection.DecodeContents(d, n);
                if (!this.secondSection.complete)
                {
                    result = n;
                }
                else
                {
                    if (!this.sectionChecked)
                    {
                        // With no byte left to peek at, returns without recording the check.
                        if (n >= d.Length)
                        {
                            result = n;
                            return result;
                        }
                        this.CheckOptionalSection(d, n);
                    }
                    if (this.thirdSection.GetFlag())
                    {
                        n = this.thirdSection.DecodeContents(d, n);
                    }
                    n = base.DecodeEndOfContents(d, n);
                    result = n;
                }
            }
            return result;
        }

        /// <summary>
        /// Only ever sets the flag to true; if the byte is not 48, the flag keeps the value it had.
        /// </summary>
        private void CheckOptionalSection(byte[] d, int n)
        {
            if (this.ReadByteAt(d, n) == 48)
            {
                this.thirdSection.SetFlag(true);
            }
            this.sectionChecked = true;
        }

        internal UriPathElement firstSection = new UriPathElement();

        internal ContentTypeDispatcher secondSection = new ContentTypeDispatcher();

        internal DataBundle thirdSection = new DataBundle();

        private bool sectionChecked = false;
    }
}
