/*
 * RuQ subclass passing 8 to its base, then calling u(192).
 */
namespace kwo170n
{
	internal sealed class Fkk: RuQ
	{
		public Fkk(object arg_besE,object arg_V12):base(arg_besE,arg_V12,8)
		{
			u(192);
		}
	}
}
