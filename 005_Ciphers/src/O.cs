using Logger = Asn1Codec.DiagnosticLogger;
namespace Ciphers
{
	/// <summary>
	/// The logger the assembly scanner and cache report load failures to, set by the scanner.
	/// </summary>
	internal static class O
	{
		internal static Logger c;
	}
}
