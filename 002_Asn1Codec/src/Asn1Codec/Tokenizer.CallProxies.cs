namespace Asn1Codec
{
	internal sealed partial class Tokenizer
	{
		/// <summary>The next random number (MIME boundaries are made from it).</summary>
		internal static int NextRandomInt<T0>(T0 random, int key1, int key2) where T0 : System.Random
		{
			return random.Next();
		}
	}
}
