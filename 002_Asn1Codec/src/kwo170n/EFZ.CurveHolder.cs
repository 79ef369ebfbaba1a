namespace kwo170n
{
	internal static partial class EFZ
	{
		/// <summary>
		/// The curve name and parameters of a key, held by Rvd.
		/// </summary>
		internal sealed class Y
		{
			internal string O;

			internal Asn1Codec.EcDomainParameters h;
		}
	}
}
