namespace kwo170n
{
	internal sealed partial class Rkn
	{
		/// <summary>
		/// Holder of a socket's buffer size, callbacks, receive buffer and address state its owner keeps behind one field.
		/// </summary>
		internal sealed class k
		{
			internal int M;

			internal bool V;

			internal System.AsyncCallback c;

			internal System.AsyncCallback f;

			internal System.AsyncCallback g;

			internal byte[] h;

			internal System.Threading.WaitCallback j;

			internal System.Net.IPAddress l;

			internal bool t;

			internal System.Net.Sockets.AddressFamily y;
		}
	}
}
