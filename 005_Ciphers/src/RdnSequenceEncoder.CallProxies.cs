namespace Ciphers {
	internal sealed partial class RdnSequenceEncoder {
        static internal int ReadFromStream<T0>(T0 stream, byte[] buffer, int offset, int count, short key1, char key2) where T0 : System.IO.Stream {
            return stream.Read(buffer, offset, count);
        }
	}
}
