using System;

namespace Asn1Codec
{
	internal sealed partial class MiscCommand
	{
		/// <summary>Call proxy: the date moved by a number of years.</summary>
		internal static DateTime AddYearsToDate(ref DateTime value, int years, char key1, char key2)
		{
			return value.AddYears(years);
		}

		/// <summary>Call proxy: sets an integer option on the socket.</summary>
		internal static void SetSocketOption<T0>(T0 socket, System.Net.Sockets.SocketOptionLevel level, System.Net.Sockets.SocketOptionName name, int value, char key1, int key2) where T0 : System.Net.Sockets.Socket
		{
			socket.SetSocketOption(level, name, value);
		}
	}
}
