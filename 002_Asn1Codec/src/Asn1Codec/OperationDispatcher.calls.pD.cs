using System;

namespace Asn1Codec
{
	internal sealed partial class OperationDispatcher
	{
		/// <summary>Call proxy: the message of an exception.</summary>
		internal static string GetExceptionMessage(Exception e)
		{
			return e.Message;
		}
	}
}
