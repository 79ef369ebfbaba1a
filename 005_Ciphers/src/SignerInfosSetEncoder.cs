using FormatTemplate = Asn1Codec.FormatParser;
namespace Ciphers
{
	/// <summary>
	/// Holder of a print keyword's collected text and the template made from it.
	/// </summary>
	internal sealed class SignerInfosSetEncoder
	{
		internal struct SetEntry
		{
			internal TextBuilder Identifier;
			internal FormatTemplate Payload;
		}
	}
}
