using MelmeTro;

namespace Asn1Codec
{
	internal sealed class ProfileEntry
	{

		public ProfileEntry()
		{
		}

		public string Name;

		public string Value;
	}
}
