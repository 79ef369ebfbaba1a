/*
 * Treats an item as queued when the string z ends with ".queued" per Poly1305Mac.EndsWithText; the
 * FileNode is not consulted.
 */
namespace Asn1Codec
{
	internal sealed class QueueStatusChecker : IPermissionChecker
	{
		internal sealed class QueuedItem
		{
			internal string Key;

			internal string Value;

			internal string Path;

			internal int Count;
		}

		public bool IsQueued(FileNode a, string z)
		{
			bool result = Poly1305Mac.EndsWithText(z, ".queued", 'Υ', '\u038D');
			return result;
		}
	}
}
