/*
 * Same packet as FFR, except its constructor sets FRS.r to 14 instead of 6.
 */
namespace kwo170n
{
	internal sealed class FFF : FFR
	{		
		public FFF() : base()
		{
			((FRS) this).r(14);
		}
	}
}
