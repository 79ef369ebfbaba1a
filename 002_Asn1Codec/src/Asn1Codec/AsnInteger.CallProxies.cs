namespace Asn1Codec
{
	internal partial class AsnInteger
	{
		
        internal static byte[] GetIntegerBytes(int x, int num, short u)
        {
            return System.BitConverter.GetBytes(x);
        }
	}
}
