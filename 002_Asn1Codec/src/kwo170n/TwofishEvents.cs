/*
 * Gives ITwofishEvents listeners empty virtual callbacks, so subclasses override only what they
 * need.
 */
namespace kwo170n
{
	internal abstract partial class TwofishEvents : ITwofishEvents
	{
		public virtual void qU(int status, string e)
		{
		}

		public virtual void qW(long position, int totalbyteToSend)
		{
		}

	}
}
