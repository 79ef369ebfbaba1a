/*
 * Stands for either a plain certificate or an extended one, picked by the byte at the read
 * position. Reading creates only the chosen alternative. It then copies that alternative's header
 * length, content length and completion flag onto itself, so containers treat the choice as one
 * element. Writing emits whichever alternative is set and prefers the plain certificate when both
 * are set.
 */
namespace SqlFunctions {
    internal sealed class CertificateChoice : GenericElement {
        internal Certificate PlainCertificate = null;
        internal ExtendedCertificate ExtendedCertificateValue = null;
        /// <summary>
        /// Set once the leading byte has been matched to one of the two alternatives.
        /// </summary>
        private bool choiceDetected = false;

        public CertificateChoice() {
        }

        public override void WriteTo(Asn1Stream c) {
            if (this.PlainCertificate == null && ExtendedCertificateValue == null) {
                throw new AuthException(226,
                    "None of the choices were specified in ExtendedCertificateOrCertificate.");
            }

            if (this.PlainCertificate != null) {
                this.PlainCertificate.WriteTo(c);
            } else if (ExtendedCertificateValue != null) {
                ExtendedCertificateValue.WriteTo(c);
            }
        }

        public override int ReadFrom(byte[] c, int e) {
            int g;
            if (!Complete) {
                this.PlainCertificate = null;
                ExtendedCertificateValue = null;
                if (!choiceDetected) {
                    // With no byte left to inspect, the offset is returned unchanged and no
                    // alternative is chosen yet.
                    if (e >= c.Length) {
                        return e;
                    }

                    // 160 is 0xA0, the context-specific constructed [0] tag, and 48 is 0x30, a
                    // universal SEQUENCE; any other leading byte throws error 222.
                    if (ReadByteAt(c, e) == 160) // [0] extended certificate
                    {
                        ExtendedCertificateValue = new ExtendedCertificate();
                        choiceDetected = true;
                    } else if (ReadByteAt(c, e) == 48) // x.509 certificate
                    {
                        this.PlainCertificate = new Certificate();
                        choiceDetected = true;
                    } else {
                        throw new AuthException(222,
                            "Unrecognized ASN type found in ExtendedCertificateOrCertificate.");
                    }
                }

                // Lengths and Complete are mirrored from the alternative because this override
                // parses no header of its own.
                if (ExtendedCertificateValue != null) {
                    e = ExtendedCertificateValue.ReadFrom(c, e);
                    HeaderLength = ExtendedCertificateValue.HeaderLength;
                    this.ContentLength = ExtendedCertificateValue.ContentLength;
                    Complete = ExtendedCertificateValue.Complete;
                } else if (this.PlainCertificate != null) {
                    e = this.PlainCertificate.ReadFrom(c, e);
                    HeaderLength = this.PlainCertificate.HeaderLength;
                    this.ContentLength = this.PlainCertificate.ContentLength;
                    Complete = this.PlainCertificate.Complete;
                }

                g = e;
            } else {
                g = e;
            }

            return g;
        }
    }
}
