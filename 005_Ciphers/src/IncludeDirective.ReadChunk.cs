namespace Ciphers {
  internal sealed partial class IncludeDirective {
    internal sealed class ReadChunk {
      internal byte[] Bytes;
      internal int Count;
      internal bool IsFinal;

      internal ReadChunk() {
      }
    }
  }
}
