namespace Asn1Codec
{
	internal sealed partial class VTimeZone
	{
		/// <summary>Call proxy: whether a message loop runs on this thread.</summary>
		internal static bool j(int key1, int key2)
		{
			return System.Windows.Forms.Application.MessageLoop;
		}
	}
}
