namespace Asn1Codec
{
	internal sealed partial class SignatureInfoBuilder
	{
		internal static string FormatValue<T>(ref uint value, T format, int key1, int key2) where T : class
		{
			return value.ToString(format as string);
		}

		/// <summary>Starts the thread.</summary>
		internal static void R<T0>(T0 thread, int key1, int key2)
		{
			((System.Threading.Thread)(object)thread).Start();
		}
	}
}
