/*
 * Gives ITeaEvents listeners empty virtual callbacks, so subclasses override only what they need.
 */
namespace kwo170n
{
	internal abstract class TeaEvents : ITeaEvents
	{
		public virtual void qR(int status, string e)
		{
		}

		public virtual void qY(long position, int totalbyteToSend)
		{
		}
	}
}
