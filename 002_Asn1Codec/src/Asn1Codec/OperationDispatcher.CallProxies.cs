using System;

namespace Asn1Codec
{
	internal sealed partial class OperationDispatcher
	{
		/// <summary>Call proxy: the index of a character in a string from a start index.</summary>
		internal static int FindCharIndex<T0>(T0 d, char f, int k, char l, short n) where T0 : class
		{
			return (d as string).IndexOf(f, k);
		}

		/// <summary>Call proxy: the message of an exception.</summary>
		internal static string GetExceptionMessage(Exception e)
		{
			return e.Message;
		}

		internal static string GetExceptionMessage<T0>(T0 d, char f, short k) where T0 : Exception
		{
			return d.Message;
		}
	}
}
