using System;
using System.IO;
using System.Net;

namespace Asn1Codec
{
	public partial class ConnectionSettings4
	{
		/// <summary>Call proxy: the writer flushes after every write.</summary>
		internal static void ConfigureWriter<T0>(T0 writer, bool autoFlush, int key1, int key2) where T0 : StreamWriter
		{
			writer.AutoFlush = autoFlush;
		}
	}

	public partial class RssPanelEventArgs
	{
		/// <summary>Call proxy: the exception's type.</summary>
		internal static Type GetExceptionType<T0>(T0 error, int key1, int key2) where T0 : Exception
		{
			return error.GetType();
		}
	}

	internal static partial class SchemaDataAccess
	{
		/// <summary>Call proxy: an IP address from its text form.</summary>
		internal static IPAddress ParseIpAddress<T0>(string text, int key1, char key2)
		{
			return IPAddress.Parse(text);
		}
	}
}
