namespace Asn1Codec
{
	internal partial class BufferHelper
	{
		/// <summary>The byte as two lowercase hex digits.</summary>
		internal static string UU(byte value)
		{
			return value.ToString("x2");
		}

		/// <summary>The bytes as ISO-8859-1 text, trimmed.</summary>
		internal static string Ut(byte[] data)
		{
			return Latin1.GetString(data).Trim();
		}
	}
}
