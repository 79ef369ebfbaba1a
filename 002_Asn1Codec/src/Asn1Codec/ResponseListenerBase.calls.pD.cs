namespace Asn1Codec
{
	public abstract partial class ResponseListenerBase
	{
		/// <summary>Call proxy: a value as text.</summary>
		internal static string s<T0>(T0 value, int key1, int key2)
		{
			return value.ToString();
		}
	}
}
