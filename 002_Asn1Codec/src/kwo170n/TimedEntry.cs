/*
 * Pairs a value with a timestamp so its age can be checked.
 */
namespace kwo170n
{
	internal sealed class TimedEntry
	{
		public long Timestamp;

		public object Value;

		public bool IsExpired(int seconds)
		{
			long num = E.T() - this.Timestamp;
			// Strict comparison, so a difference of exactly seconds*1000 is not expired.
			bool result = num > seconds * 1000;
			return result;
		}
	}
}
