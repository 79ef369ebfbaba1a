/*
 * Gives IRsaEvents empty virtual handlers, so subclasses override only those they use.
 */
namespace kwo170n
{
	internal abstract class RsaEvents : IRsaEvents
	{
		public virtual void qx(int code, string text)
		{
		}

		public virtual void qe(long amount, int value)
		{
		}
	}
}
