namespace Asn1Codec
{
	internal sealed partial class Rc2CipherHelper
	{
		internal sealed class CipherStreamPair
		{
			internal EntryList First;
			internal EntryList Second;

			internal CipherStreamPair()
			{
			}
		}
	}
}
