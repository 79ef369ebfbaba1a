namespace Asn1Codec
{
	internal sealed partial class KeyDerivation2
	{
		/// <summary>What a continue keyword holds: the script node it was read from.</summary>
		internal sealed class Holder
		{
			internal PathNode2 Value;
		}
	}
}
