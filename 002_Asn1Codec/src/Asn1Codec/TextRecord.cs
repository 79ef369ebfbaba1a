/*
 * Pairs a name with a string value, the value stored as Payload in a FtpSession.ScratchHolder; the
 * parameterless constructor sets both to empty strings. Copy returns null for null and otherwise
 * builds a new record, and AreEqual treats a null side as an empty record.
 */
namespace Asn1Codec {
    internal sealed class TextRecord {
        private FtpSession.ScratchHolder holder = new FtpSession.ScratchHolder ();
        private string name;

        public TextRecord() : this ("", "") {
        }

        public TextRecord(string name, string value) {
            this.name = name;
            this.holder.Payload = value;
        }

        public string GetName() {
            return this.name;
        }

        public string GetValue() {
            return this.holder.Payload;
        }

        public object Clone() {
            return this.MemberwiseClone ();
        }

        public static TextRecord Copy(object source) {
            if (source == null) {
                return null;
            }

            TextRecord copy = new TextRecord();
            TextRecord original = source as TextRecord;
            if (original != null) {
                copy.name = original.name;
                copy.holder.Payload = original.holder.Payload;
            }

            return copy;
        }

        /// <summary>
        /// Compares the name first, then the value, through StringsEqual. An argument that is
        /// neither null nor a TextRecord throws at the cast.
        /// </summary>
        public static bool AreEqual(object first, object second) {
            TextRecord left = first == null ? new TextRecord() : (TextRecord) first;
            TextRecord right = second == null ? new TextRecord() : (TextRecord) second;
            return MelmeTro.unauth_rst.StringsEqual<string, string>(left.name, right.name, 146, 239) && MelmeTro.unauth_rst.StringsEqual<string, string>(left.holder.Payload, right.holder.Payload, 10, 119);
        }
    }
}
