namespace kwo170n {
	internal sealed partial class AtomDocument {
		internal static long r<T0>(T0 stream, int key, int check) where T0 : System.IO.Stream {
			return stream.Length;
		}

		internal static System.Net.EndPoint m<T0>(T0 socket, int key, int check) where T0 : System.Net.Sockets.Socket {
			return socket.RemoteEndPoint;
		}
	}
}
