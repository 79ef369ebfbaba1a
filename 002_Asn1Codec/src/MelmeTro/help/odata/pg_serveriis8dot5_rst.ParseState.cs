namespace MelmeTro.help.odata {
    using Asn1Codec;

    internal sealed partial class pg_serveriis8dot5_rst {
        /// <summary>
        /// Holds a source builder and a delimiter character. The constructor sets nothing, so
        /// Source starts null and Delimiter starts as '\0' until a caller assigns them.
        /// </summary>
        internal sealed class ParseState {
            internal TextBuilder Source;
            internal char Delimiter;
            internal ParseState() {
            }
        }
    }
}
