namespace Asn1Codec
{
	internal sealed partial class SignatureInfoBuilder
	{
		/// <summary>Starts the thread.</summary>
		internal static void R<T0>(T0 thread, int key1, int key2)
		{
			((System.Threading.Thread)(object)thread).Start();
		}
	}
}
