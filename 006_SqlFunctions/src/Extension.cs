/*
 * Models an extension SEQUENCE of an OID, an optional critical flag and a value octet string.
 * While reading, the byte after the OID is probed once: a byte of 1 makes the flag present, and
 * any other byte leaves it out. Writing mirrors this and emits the flag only when it is marked
 * definite.
 */
namespace SqlFunctions {
    internal sealed class Extension : Asn1Element {
        internal Asn1ObjectIdentifier Id = new Asn1ObjectIdentifier(); // Extension OID type
        internal Asn1Element Critical = new Asn1Element(); // Critical, type boolean. Default value leads to no encoding.
        internal Asn1OctetString Value = new Asn1OctetString(); // The value, captured as an unparsed block.
        /// <summary>
        /// Records that the probe after the OID has run, so a later ReadContent call does not probe
        /// again.
        /// </summary>
        private bool criticalChecked;

        public Extension() {
            Tag = 48; // Universal SEQUENCE tag

            Critical.SetTag(1); // Universal boolean tag
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            this.Id.WriteTo(e);
            if (Critical.IsDefinite()) {
                Critical.WriteTo(e);
            }

            Value.WriteTo(e);
            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            e = this.Id.ReadFrom(c, e);
            int g;
            if (!this.Id.Complete) {
                g = e;
            } else {
                if (!criticalChecked) {
                    // With no byte after the OID, the flag cannot be decided yet, so the offset is
                    // returned and nothing more is read.
                    if (e >= c.Length) {
                        return e;
                    }

                    CheckCritical(c, e);
                }

                if (Critical.IsDefinite()) {
                    e = Critical.ReadFrom(c, e);
                    if (!Critical.Complete) {
                        return e;
                    }
                }

                e = Value.ReadFrom(c, e);
                if (!Value.Complete) {
                    g = e;
                } else {
                    e = ReadEndOfContents(c, e);
                    g = e;
                }
            }

            return g;
        }

        private void CheckCritical(byte[] c, int e) {
            if (ReadByteAt(c, e) == 1) {
                Critical.SetDefinite(true);
            } else {
                Critical.SetDefinite(false);
            }

            criticalChecked = true;
        }
    }
}
