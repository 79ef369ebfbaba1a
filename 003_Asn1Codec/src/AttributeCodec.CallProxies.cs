using System;

namespace Asn1Codec
{
	internal sealed partial class AttributeCodec
	{
		/// <summary>
		/// Returns the message only when key1 XOR key2 is 82. Otherwise it returns null.
		/// </summary>
		internal static string ExtractErrorMessage<T>(T exception, int key1, int key2) where T : Exception
		{
			string result = null;
			bool flag = ((key1 ^ key2) - 82) == 0;
			if (flag)
			{
				result = exception.Message;
			}
			return result;
		}
	}
}
