/*
 * Holds three public byte counters (allocated, freed, total) with no logic of its own.
 */
namespace Ciphers
{
	internal sealed class AllocationStats
	{
		public long AllocatedBytes;

		public long FreedBytes;

		public long TotalBytes;

		public AllocationStats()
		{
		}
	}
}
