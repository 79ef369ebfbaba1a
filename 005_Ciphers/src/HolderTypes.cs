namespace Ciphers
{
	// Types the Ciphers classes declare fields of (TreeEncoder's entry table, DsaAsn1Key's
	// parameters, TransferSession's chunk trackers) without reading any member of them.

	internal sealed class TreeEntry
	{
	}

	internal sealed class AsnBodyField
	{
	}

	internal sealed class ProgressTracker
	{
	}
}
