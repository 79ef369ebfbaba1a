namespace Asn1Codec
{
	internal sealed partial class QueuedFileMatcher
	{
		internal sealed class QueueEntry
		{
			internal string Name;

			internal byte[] Payload;

			internal byte[] Digest;

			internal int Flags;

			internal QueueEntry()
			{
			}
		}
	}
}
