/*
 * Overridable hook that takes a connection; the base version does nothing.
 */
namespace kwo170n { 
	public class njM
	{
		public virtual void y(nvL Connection)
		{}
	}
}
