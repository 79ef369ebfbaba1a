/*
 * RuQ subclass that only passes 9 to its base constructor.
 */
namespace kwo170n
{
	internal sealed class Fkn: RuQ
	{
		public Fkn(object arg_besE,object arg_V12):base(arg_besE,arg_V12,9)
		{
		}
	}
}
