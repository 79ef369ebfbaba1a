namespace Asn1Codec
{
	internal sealed partial class VTimeZone
	{
		internal static bool j(char key1, char key2)
		{
			if (((key1 ^ key2) - 25) == 0)
			{
				return System.Windows.Forms.Application.MessageLoop;
			}
			return false;
		}
	}
}
