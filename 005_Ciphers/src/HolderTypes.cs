namespace Ciphers
{
	// Types the Ciphers classes declare fields of (TreeEncoder's entry table, TransferSession's
	// chunk trackers) without reading any member of them.

	internal sealed class TreeEntry
	{
	}

	internal sealed class ProgressTracker
	{
	}
}
