namespace Asn1Codec
{
	internal sealed partial class LastQuarterRange
	{
		/// <summary>Call proxy: processes the waiting window messages.</summary>
		internal static void WaitWithMessagePump(int key1, int key2)
		{
			System.Windows.Forms.Application.DoEvents();
		}
	}
}
