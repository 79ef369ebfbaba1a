namespace Asn1Codec
{
	internal static partial class SspiNameResolver
	{
		/// <summary>What an include keyword holds: the script's language, the working folder it resolves from and the file it names.</summary>
		internal sealed class IncludeState
		{
			internal string O;
			internal string kjj;
			internal FormatParser S;
		}
	}
}
