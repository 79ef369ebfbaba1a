namespace Asn1Codec
{
	internal sealed partial class ClauseScopedModifier
	{
		internal sealed class ModifierState
		{
			internal JsonWriter State;
		}
	}
}
