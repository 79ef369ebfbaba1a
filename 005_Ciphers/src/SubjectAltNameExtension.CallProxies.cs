namespace Ciphers {
	internal sealed partial class SubjectAltNameExtension {
		internal static long GetPosition<T0>(T0 stream, int key1, int key2) where T0 : System.IO.Stream
		{
			return stream.Position;
		}
	}
}
