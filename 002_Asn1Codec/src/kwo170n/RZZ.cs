/*
 * RuQ subclass built with 7; S and w forward to HV and YQ.
 */
namespace kwo170n
{
	internal sealed class RZZ: RuQ
	{
		public RZZ(object arg_besE,object arg_V12):base(arg_besE,arg_V12,7)
		{
		}
		
		public void S(int e)
		{
			HV(e);
		}
		
		public int w()
		{
			int a = YQ();
			return a;
		}
	}
}
