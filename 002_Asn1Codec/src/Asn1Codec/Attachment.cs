/*
 * Holds a named attachment: the constructor keeps the name and puts the content bytes and the
 * inline flag into a DnsResolver.ResolverState, where Buffer carries the content and IsDone the
 * inline flag, and the getters read those back.
 */
namespace Asn1Codec {
    using System;

    internal sealed partial class Attachment : KeyBase {
        private string name;
        private DnsResolver.ResolverState state = new DnsResolver.ResolverState();

        public Attachment(string name, byte[] content, bool inline) {
            this.name = "";
            this.state.Buffer = new byte [0];
            this.state.IsDone = false;
            this.name = name;
            this.state.Buffer = content;
            this.state.IsDone = inline;
        }

        public string GetDivFlag() {
            return this.name;
        }

        public byte[] GetContent() {
            return this.state.Buffer;
        }

        public bool IsInline() {
            return this.state.IsDone;
        }

        /// <summary>
        /// Stores the result of BufferHelper.e on content; the constructor, by contrast, stores the
        /// content argument as given.
        /// </summary>
        public void SetContent(byte[] content) {
            this.state.Buffer = BufferHelper.e (content);
        }

        public override object Clone() {
            return this.MemberwiseClone ();
        }
    }
}
