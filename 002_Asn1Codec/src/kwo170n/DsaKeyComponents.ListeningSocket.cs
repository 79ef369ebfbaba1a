namespace kwo170n
{
	internal sealed partial class DsaKeyComponents
	{
		/// <summary>
		/// The listening socket of the server Ruk.
		/// </summary>
		internal sealed class ListenerSocketHolder
		{
			internal System.Net.Sockets.Socket a;
		}
	}
}
