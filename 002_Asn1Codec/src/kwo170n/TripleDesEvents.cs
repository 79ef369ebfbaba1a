/*
 * Gives ITripleDesEvents listeners empty virtual callbacks, so subclasses override only what they
 * need.
 */
namespace kwo170n
{
	internal abstract class TripleDesEvents : ITripleDesEvents
	{
		public virtual void qk(int status, string e)
		{
		}

		public virtual void qt(long position, int totalbyteToSend)
		{
		}
	}
}
