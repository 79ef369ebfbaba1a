namespace Asn1Codec
{
	public partial class BlockCipher3
	{
		internal static System.IO.TextWriter GetOutputWriter(int key1, int key2)
		{
			return System.Console.Out;
		}
	}
}
