namespace Asn1Codec
{
	public partial class ItemComparer
	{
		/// <summary>The zip file engine's record of the archive file's creation time (ZipArchiveFile2 keeps it here):
		/// whether it is kept, and the ticks read when the archive was opened.</summary>
		internal struct SortSlot
		{
			internal bool IsSet;
			internal long Amount;
		}
	}
}
