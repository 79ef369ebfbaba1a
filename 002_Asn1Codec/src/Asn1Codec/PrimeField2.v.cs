namespace Asn1Codec
{
	internal sealed partial class PrimeField2
	{
		/// <summary>
		/// The engine holder of DataAccessBase, a nested type of PrimeField2 (not among the field's
		/// own members): the script engine it makes on first use.
		/// </summary>
		internal sealed class v
		{
			internal MelmeTro.MIRORELEngine l;
		}
	}
}
