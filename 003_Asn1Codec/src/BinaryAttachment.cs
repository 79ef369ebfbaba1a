/*
 * Holds a label, a byte payload and an inline flag. The payload and the flag live in the inherited
 * Payload and IsSecure members, and GetData and IsInline read them back.
 */
namespace Asn1Codec {
    internal sealed class BinaryAttachment : ConnectionBase {
        private string label;
        /// <summary>
        /// The defaults set first are all overwritten by the arguments, so a null label is stored
        /// as is.
        /// </summary>
        public BinaryAttachment(string label, byte[] data, bool inline) {
            this.label = "";
            Payload = new byte[0];
            IsSecure = false;
            this.label = label;
            Payload = data;
            IsSecure = inline;
        }
        public string GetLabel() {
            return label;
        }
        public byte[] GetData() {
            return Payload;
        }
        public bool IsInline() {
            return IsSecure;
        }
        public void SetData(byte[] data) {
            Payload = PemEncodingHelper.CopyBytesOrEmpty(data);
        }
        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone refers to the same label string and
        /// payload array as the original.
        /// </summary>
        public override object Clone() {
            return MemberwiseClone();
        }
        internal sealed class RenderContext {
            internal AtomFeedBase owner;
            internal StaticHeaderTable context;
            internal int level;
            internal int offset;
            internal int length;
            internal string text;
            internal RenderContext() {
            }
        }
    }
}
