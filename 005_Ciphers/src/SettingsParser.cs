/*
 * Parses line-oriented "name;param=value:content" text into a SettingsStore. ParseText unfolds
 * continuation lines, splits on CRLF and sends each trimmed line to ParseLine. ParseLine uses one
 * shared token reader, first on ':' to split the head from the value, then on ';' to split the
 * head into the property name and its parameters. Parameters pass through ParseParameter into
 * StringLiteral, so their values are unescaped before AddParameter.
 */
using MelmeTro;

namespace Ciphers {
    internal sealed class SettingsParser {
        private SettingsStore store;
        private FeedProcessor.FeedState state = new FeedProcessor.FeedState();
        public SettingsParser(SettingsStore store) {
            this.store = store;
            state.Target = new Asn1Codec.TokenReader();
        }
        public void ParseText(string text) {
            // A CRLF followed by a space marks a folded line; removing it joins the pieces before
            // splitting.
            text = FormatPart.ReplaceText<string, string, string>(text, "\r\n ", "", 103, 17);
            int start = 0;
            int end = 0;
            while (start < text.Length) {
                // Example: "A:1\r\nB:2" gives "A:1", and from start 5 no CRLF is found, so the
                // last line runs to the end. A trailing CRLF adds no empty line.
                end = SignedDataSequence.FindIndex<string, string>(text, "\r\n", start, 'ɫ', 589);
                if (end == -1) {
                    end = AtomFeedWriter3.GetStringLength<string>(text, 'ɥ', 537);
                }
                string line = ByteConverter.Substring(text, start, end);
                line = ValidateTag.TrimText<string>(line, 426, 'ǉ');
                this.ParseLine(line);
                start = end + 2;
            }
        }
        private void ParseLine(string line) {
            this.state.Target.SetSeparator(':');
            this.state.Target.SetText(line);
            string head = this.state.Target.ReadToken();
            // The value is read before the shared reader is pointed at the head.
            string value = this.state.Target.ReadRemainder();
            this.state.Target.SetSeparator(';');
            this.state.Target.SetText(head);
            // With a null store, nothing is kept. The first token is the property name, added
            // before its parameters.
            if (this.store != null) {
                if (this.state.Target.HasMore()) {
                    this.store.AddProperty(this.state.Target.ReadToken(), value);
                }
                while (this.state.Target.HasMore()) {
                    StringLiteral parameter = ParseParameter(this.state.Target.ReadToken(), '=');
                    this.store.AddParameter(parameter.Key, parameter.Unescape());
                }
            }
        }
        private StringLiteral ParseParameter(string text, char separator) {
            // A fresh reader leaves the shared one at its place in the head. Key stays null for
            // empty text.
            Asn1Codec.TokenReader scanner = new Asn1Codec.TokenReader();
            StringLiteral literal = new StringLiteral();
            scanner.SetSeparator(separator);
            scanner.SetText(text);
            if (scanner.HasMore()) {
                literal.Key = scanner.ReadToken();
            }
            literal.RawValue = scanner.ReadRemainder();
            return literal;
        }
        internal static int ControlSocket<T0>(T0 socket, int code, byte[] input, byte[] output, char l, short m) where T0 : System.Net.Sockets.Socket {
            return socket.IOControl(code, input, output);
        }
        internal static void O<T0, T1>(T0 source, int sourceIndex, T1 target, int targetIndex, int length, int key1, int key2) where T0 : class where T1 : class
        {
            System.Array.Copy((System.Array)(object)source, sourceIndex, (System.Array)(object)target, targetIndex, length);
        }
    }
}
