namespace Asn1Codec
{
	internal sealed partial class ComponentDisposer
	{
		/// <summary>The owner slot of CipherSettings: the CipherConfig that gets its notices (K), none when null.</summary>
		internal struct t
		{
			internal CipherConfig K;
		}
	}
}
