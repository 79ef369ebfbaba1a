namespace Asn1Codec
{
	internal sealed partial class DsaKeyFromSequence
	{
		/// <summary>
		/// Holds the self-host's event target for the SSH gateway's forwarder and the site domain's
		/// relay (CHTTPServerRef); moved here unchanged out of TheCertificationCenter.cs, whose classes
		/// are repeats.
		/// </summary>
		internal sealed class SequenceHolder
		{
			internal ByteLookupTablesB Sequence;
		}
	}
}
