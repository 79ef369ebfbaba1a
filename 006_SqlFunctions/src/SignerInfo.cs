/*
 * Models one signer entry: a version, a signer identifier, a digest algorithm, optional signed
 * attributes under [0], a signature algorithm, a trailing octet-string field, and optional
 * unsigned attributes under [1]. Both attribute blocks start out absent. Reading turns a block on
 * only when the byte at its position carries the expected tag, and writing emits a block only when
 * it is definite. Reading stops and returns the current offset at the first mandatory field left
 * incomplete.
 */
namespace SqlFunctions {
    internal sealed class SignerInfo : Asn1Element {
        internal Asn1Integer Version = new Asn1Integer();
        internal IssuerAndSerialNumber Sid = new IssuerAndSerialNumber();
        internal AlgorithmIdentifier DigestAlgorithm = new AlgorithmIdentifier();
        internal AttributeCollection2 SignedAttributes = new AttributeCollection2();
        internal AlgorithmBase SignatureAlgorithm = new AlgorithmIdentifier();
        internal NullElement TrailingNull = new NullElement();
        internal UncheckedElement UnsignedAttributes = new UncheckedElement();
        /// <summary>
        /// Each flag records that its probe has run, so a later ReadContent call does not repeat
        /// it.
        /// </summary>
        private bool signedAttributesChecked, unsignedAttributesChecked;

        public SignerInfo() {
            Tag = 48;
            SignedAttributes.SetDefinite(false);
            UnsignedAttributes.SetDefinite(false);
            SignedAttributes.Tag = 160;
            UnsignedAttributes.Tag = 161;
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            Version.WriteTo(e);
            Sid.WriteTo(e);
            DigestAlgorithm.WriteTo(e);
            if (SignedAttributes.IsDefinite()) {
                // The tag is set again right before writing, so the block goes out under [0]
                // whatever Tag held.
                SignedAttributes.SetTag(160);
                SignedAttributes.WriteTo(e);
            }

            SignatureAlgorithm.WriteTo(e);
            TrailingNull.WriteTo(e);
            if (UnsignedAttributes.IsDefinite()) {
                UnsignedAttributes.SetTag(161);
                UnsignedAttributes.WriteTo(e);
            }

            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            e = Version.ReadFrom(c, e);
            int g;
            if (!Version.Complete) {
                g = e;
            } else {
                e = Sid.ReadFrom(c, e);
                if (!Sid.Complete) {
                    g = e;
                } else {
                    e = DigestAlgorithm.ReadFrom(c, e);
                    if (!DigestAlgorithm.Complete) {
                        g = e;
                    } else {
                        if (!signedAttributesChecked) {
                            // With no byte after the digest algorithm, the signed-attribute probe
                            // cannot run, so the offset is returned as it stands.
                            if (e >= c.Length) {
                                return e;
                            }

                            ReadHeader(c, e);
                        }

                        if (SignedAttributes.IsDefinite()) {
                            e = SignedAttributes.ReadFrom(c, e);
                        }

                        e = SignatureAlgorithm.ReadFrom(c, e);
                        if (!SignatureAlgorithm.Complete) {
                            g = e;
                        } else {
                            e = TrailingNull.ReadFrom(c, e);
                            if (!TrailingNull.Complete) {
                                g = e;
                            } else {
                                // The unsigned attributes are probed only while bytes remain; at
                                // the end of input they stay absent and ReadEndOfContents follows
                                // directly.
                                if (e < c.Length) {
                                    if (!unsignedAttributesChecked) {
                                        this.ApplyUnsignedAttributesTag(c, e);
                                    }

                                    if (UnsignedAttributes.IsDefinite()) {
                                        e = UnsignedAttributes.ReadFrom(c, e);
                                    }
                                }

                                e = ReadEndOfContents(c, e);
                                g = e;
                            }
                        }
                    }
                }
            }

            return g;
        }

        protected internal void ReadHeader(byte[] c, int e) {
            // This probe needs the exact byte 160.
            if (ReadByteAt(c, e) == 160) {
                SignedAttributes.SetDefinite(true);
            } else {
                SignedAttributes.SetDefinite(false);
            }

            signedAttributesChecked = true;
        }

        protected internal void ApplyUnsignedAttributesTag(byte[] c, int e) {
            // This probe masks with 160, so any byte with both bits 0x80 and 0x20 set passes. 161
            // (0xA1) gives 161 & 160 = 160, and 160 (0xA0) gives 160 & 160 = 160.
            if ((ReadByteAt(c, e) & 160) == 160) {
                UnsignedAttributes.SetDefinite(true);
            } else {
                UnsignedAttributes.SetDefinite(false);
            }

            unsignedAttributesChecked = true;
        }
    }
}
