namespace Asn1Codec
{
	internal sealed partial class Sha224Hash
	{
		internal static int Y<T0>(T0 version, int key1, char key2)
		{
			if (((key1 ^ key2) - 61) == 0)
			{
				return ((System.Version)(object)version).Minor;
			}
			return 0;
		}
	}
}
