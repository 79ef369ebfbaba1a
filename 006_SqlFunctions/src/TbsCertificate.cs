/*
 * Models the signed body of a certificate: an optional [0] version, then the serial number,
 * signature algorithm, issuer, validity, subject and public key info. After these come three
 * optional blocks under [1], [2] and [3], kept as UncheckedElement. Reading handles the version by
 * peeking at the first byte, then reads the mandatory fields in order and returns the current
 * offset as soon as one is incomplete. Each trailing optional block is probed once at its position
 * and read only when its exact tag is found. Writing emits the version and each optional block
 * only when marked definite.
 */
namespace SqlFunctions {
    internal sealed class TbsCertificate : Asn1Element {
        internal ContextTaggedElement Version = new ContextTaggedElement(160);
        internal SerialNumberElement SerialNumber = new SerialNumberElement();

        internal AlgorithmBase Signature = new AlgorithmBase(); // Signature algorithm.
        internal NameElement Issuer = new NameElement();
        internal ValidityPeriod Validity = new ValidityPeriod();
        internal NameElement Subject = new NameElement();
        internal SubjectPublicKeyInfo PublicKeyInfo = new SubjectPublicKeyInfo(); // SubjectPublicKeyInfo

        internal UncheckedElement IssuerUniqueId = new UncheckedElement(); // Issuer UniqueID
        internal UncheckedElement SubjectUniqueId = new UncheckedElement(); // Subject UniqueID
        internal UncheckedElement Extensions = new UncheckedElement(); // Extensions

        /// <summary>
        /// These flags mark that each probe has run, so a repeated ReadContent call does not probe
        /// again.
        /// </summary>
        private bool issuerUniqueIdChecked, subjectUniqueIdChecked, extensionsChecked;
        public
        TbsCertificate() {
            Tag = 48;

            // Sets the choice numbers:
            IssuerUniqueId.SetTag(161);
            SubjectUniqueId.SetTag(162);
            Extensions.SetTag(163);

            // All three optional blocks start absent; only a matching probe byte turns one on.
            IssuerUniqueId.SetDefinite(false);
            SubjectUniqueId.SetDefinite(false);
            Extensions.SetDefinite(false);

            // Version content is an INTEGER inside the [0] wrapper.
            Version.Inner = new Asn1Integer();
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            if (Version.Definite) {
                Version.WriteTo(e);
            }

            SerialNumber.WriteTo(e);
            Signature.WriteTo(e);
            Issuer.WriteTo(e);
            Validity.WriteTo(e);
            Subject.WriteTo(e);
            PublicKeyInfo.WriteTo(e);

            e.SetTagValue(Tag);

            // Each optional block has its context tag set again right before it is written.
            if (IssuerUniqueId.IsDefinite()) {
                IssuerUniqueId.SetTag(161);
                IssuerUniqueId.WriteTo(e);
            }

            if (SubjectUniqueId.IsDefinite()) {
                SubjectUniqueId.SetTag(162);
                SubjectUniqueId.WriteTo(e);
            }

            if (Extensions.IsDefinite()) {
                Extensions.SetTag(163);
                Extensions.WriteTo(e);
            }

            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            if (e >= c.Length) {
                // When no input remains, the offset is returned with nothing read.
                return e;
            }

            // A first byte of 160 (0xA0) means a version is present; otherwise Version is marked
            // absent and reading starts at the serial number.
            if (ReadByteAt(c, e) == 160) {
                e = Version.ReadFrom(c, e);
            } else {
                Version.SetDefinite(false);
            }

            // From here, each mandatory field must complete before the next is tried; a partial
            // field returns its offset.
            e = SerialNumber.ReadFrom(c, e);
            if (!SerialNumber.Complete) {
                return e;
            }

            e = Signature.ReadFrom(c, e);
            if (!Signature.Complete) {
                return e;
            }

            e = Issuer.ReadFrom(c, e);
            if (!Issuer.Complete) {
                return e;
            }

            e = Validity.ReadFrom(c, e);
            if (!Validity.Complete) {
                return e;
            }

            e = Subject.ReadFrom(c, e);
            if (!Subject.Complete) {
                return e;
            }

            e = PublicKeyInfo.ReadFrom(c, e);
            if (!PublicKeyInfo.Complete) {
                return e;
            }

            if (!issuerUniqueIdChecked) {
                // If the input ends after the public key info, the offset is returned and the
                // optional blocks stay undecided.
                if (e >= c.Length) {
                    return e;
                }

                CheckIssuerUniqueId(c, e);
            }

            if (IssuerUniqueId.IsDefinite()) {
                e = IssuerUniqueId.ReadFrom(c, e);
            }

            if (!subjectUniqueIdChecked) {
                if (e >= c.Length) {
                    return e;
                }

                CheckSubjectUniqueId(c, e);
            }

            if (SubjectUniqueId.IsDefinite()) {
                e = SubjectUniqueId.ReadFrom(c, e);
            }

            if (!extensionsChecked) {
                if (e >= c.Length) {
                    return e;
                }

                CheckExtensions(c, e);
            }

            if (Extensions.IsDefinite()) {
                e = Extensions.ReadFrom(c, e);
            }

            // ReadEndOfContents is reached only after all three optional probes have run.
            e = ReadEndOfContents(c, e);
            return e;
        }

        // Internal routines:
        private void CheckIssuerUniqueId(byte[] c, int e) {
            // A byte other than 161 leaves the block as it was, which the constructor made absent.
            if (ReadByteAt(c, e) == 161) {
                IssuerUniqueId.SetDefinite(true);
            }

            issuerUniqueIdChecked = true;
        }

        private void CheckSubjectUniqueId(byte[] c, int e) {
            if (ReadByteAt(c, e) == 162) {
                SubjectUniqueId.SetDefinite(true);
            }

            subjectUniqueIdChecked = true;
        }

        private void CheckExtensions(byte[] c, int e) {
            if (ReadByteAt(c, e) == 163) {
                Extensions.SetDefinite(true);
            }

            extensionsChecked = true;
        }
    }
}
