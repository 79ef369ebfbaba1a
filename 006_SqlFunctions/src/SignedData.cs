/*
 * Models a signed-data SEQUENCE: a version, a SET of digest algorithms, the encapsulated
 * ContentInfo, optional certificates under [0], an optional Crls field under [1], and a SET of
 * signer infos. Decoding reads the fields in that order and probes one byte before each optional
 * field to decide whether it is present. The byte sink given to the second constructor reaches
 * only the encapsulated ContentInfo. Writing emits the optional fields only when they are marked
 * definite.
 */
namespace SqlFunctions {
    internal sealed class SignedData : Asn1Element {
        internal Asn1Integer Version = new Asn1Integer(); // Always written as 1.
        internal DigestAlgorithmSet DigestAlgorithms = new DigestAlgorithmSet();

        internal ContentInfo EncapContent = new ContentInfo();

        internal CertificateSet Certificates = new CertificateSet();

        internal UncheckedElement Crls = new UncheckedElement();
        internal SignerInfoSet SignerInfos = new SignerInfoSet();
        /// <summary>
        /// Each flag records that its probe has run, so a later ReadContent call reaches the
        /// optional field without probing again.
        /// </summary>
        private bool certificatesChecked, crlsChecked;

        public SignedData() {
            Tag = 48;

            // The certificate set carries context tag 160 (0xA0) instead of its SET tag 49.
            Certificates.Tag = 160;

            // Start by omitting the CRLs:
            Crls.SetDefinite(false);
        }

        public SignedData(IByteSink c) {
            EncapContent = new ContentInfo(c);

            Tag = 48;
            Certificates.Tag = 160;
            Crls.SetDefinite(false);
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            // Version is set to 1 on every write, whatever value was read.
            Version.Value = 1;
            Version.WriteTo(e);
            DigestAlgorithms.WriteTo(e);
            EncapContent.WriteTo(e);
            if (Certificates.IsDefinite()) {
                Certificates.SetTag(160);
                Certificates.WriteTo(e);
            }

            if (Crls.IsDefinite()) {
                Crls.SetTag(161);
                Crls.WriteTo(e);
            }

            SignerInfos.WriteTo(e);
            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            e = Version.ReadFrom(c, e);
            int g;
            if (!Version.Complete) {
                g = e;
            } else {
                e = DigestAlgorithms.ReadFrom(c, e);
                if (!DigestAlgorithms.Complete) {
                    g = e;
                } else {
                    e = EncapContent.ReadFrom(c, e);
                    if (!EncapContent.Complete) {
                        g = e;
                    } else {
                        if (!certificatesChecked) {
                            // If the input ends right after the encapsulated content, the optional
                            // fields cannot be decided yet, so the offset is returned as it
                            // stands.
                            if (e >= c.Length) {
                                return e;
                            }

                            CheckCertificates(c, e);
                        }

                        // The Crls probe below runs at whatever offset this certificate read
                        // returns.
                        if (Certificates.IsDefinite()) {
                            e = Certificates.ReadFrom(c, e);
                        }

                        if (!crlsChecked) {
                            if (e >= c.Length) {
                                return e;
                            }

                            CheckCrls(c, e);
                        }

                        if (Crls.IsDefinite()) {
                            e = Crls.ReadFrom(c, e);
                        }

                        e = SignerInfos.ReadFrom(c, e);
                        if (!SignerInfos.Complete) {
                            g = e;
                        } else {
                            e = ReadEndOfContents(c, e);
                            g = e;
                        }
                    }
                }
            }

            return g;
        }

        private void CheckCertificates(byte[] c, int e) {
            // Only an exact 160 marks the certificates present; CheckCrls uses 161 the same way.
            if (ReadByteAt(c, e) == 160) {
                Certificates.SetDefinite(true);
            } else {
                Certificates.SetDefinite(false);
            }

            certificatesChecked = true;
        }

        private void CheckCrls(byte[] c, int e) {
            if (ReadByteAt(c, e) == 161) {
                Crls.SetDefinite(true);
            } else {
                Crls.SetDefinite(false);
            }

            crlsChecked = true;
        }
    }
}
