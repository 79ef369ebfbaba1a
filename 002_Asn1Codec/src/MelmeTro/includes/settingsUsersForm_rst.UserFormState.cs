namespace MelmeTro.includes {
    using Asn1Codec;

    internal sealed partial class settingsUsersForm_rst {
        /// <summary>The state of Asn1Codec.KeyringCommandHandler: two text buffers, its import-all and mark flags and a position.</summary>
        internal sealed class UserFormState {
            internal ByteBuffer3 First;
            internal ByteBuffer3 Second;
            internal bool IsEnabled;
            internal bool IsMarked;
            internal int Position;
        }
    }
}
