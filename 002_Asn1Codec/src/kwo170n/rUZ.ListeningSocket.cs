namespace kwo170n
{
	internal sealed partial class RuZ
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
