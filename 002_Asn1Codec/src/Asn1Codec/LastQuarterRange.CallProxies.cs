namespace Asn1Codec
{
	internal sealed partial class LastQuarterRange
	{
		internal static int CompareStrings<T0, T1>(object left, object right, bool ignoreCase, int key1, char key2)
		{
			return string.Compare((string)left, (string)right, ignoreCase);
		}

		internal static void WaitWithMessagePump(int key1, int key2)
		{
			if (((key1 ^ key2) - 29) == 0)
			{
				System.Windows.Forms.Application.DoEvents();
			}
		}
	}
}
