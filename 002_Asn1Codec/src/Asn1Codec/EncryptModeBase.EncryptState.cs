namespace Asn1Codec
{
	internal abstract partial class EncryptModeBase
	{
		/// <summary>The profile item's request (Owner), its operation and the profile values it last loaded.</summary>
		internal sealed class EncryptState
		{
			internal RequestContext Owner;
			internal MelmeTro.MIRORELOperation Operation;
			internal ObjectHashtable Values;
		}
	}
}
