namespace Ciphers {
	internal sealed partial class PatternFilter {
 internal static long SeekStream<T0>(T0 stream, long offset, System.IO.SeekOrigin origin, int key1, int key2) where T0 : System.IO.Stream
 {
  return stream.Seek(offset, origin);
 }
	}
}
