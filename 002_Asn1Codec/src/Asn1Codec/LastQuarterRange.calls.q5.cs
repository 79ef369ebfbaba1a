namespace Asn1Codec
{
	internal sealed partial class LastQuarterRange
	{
		internal static void WaitWithMessagePump(int key1, int key2)
		{
			if (((key1 ^ key2) - 29) == 0)
			{
				System.Windows.Forms.Application.DoEvents();
			}
		}
	}
}
