namespace Asn1Codec {

  public partial class SymmetricCipher2 {
      /// <summary>
      /// Auto layout lets the runtime order these fields as it likes, so the struct must not be
      /// passed to native code that expects a fixed layout.
      /// </summary>
      [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
      internal struct PendingState {
        internal int Position;
        internal string Key;
        internal string Iv;
        internal string Alias;
        internal string Label;
        internal bool Enabled;
      }
  }
}
