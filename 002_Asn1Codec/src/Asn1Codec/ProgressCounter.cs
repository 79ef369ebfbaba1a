/*
 * Turns a count into an integer percentage of a stored total (for example, 50 of 200 gives 25),
 * otherwise returning the previous percentage.
 */
namespace Asn1Codec
{
    partial class ProgressCounter {
		internal long total = 0L;
		private int percent = -1;

		public ProgressCounter()
		{
		}

		public void SetTotal(long c)
		{
			total = c;
		}

		public void Reset()
		{
			total = 0L;
			percent = -1;
		}

		internal int ComputePercent(long c)
		{
			if (total > 0L && c > 0L)
				percent = (int)(100L * c / total);
			return percent;
		}
    }
}
