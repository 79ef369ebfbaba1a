/*
 * Reuses FFg's behavior, but calls r(7) after FFg's constructor has called r(5).
 */
namespace kwo170n
{
	internal sealed class FFd : FFg
	{
		public FFd()
		{
			((FRS)this).r(7);
		}
	}
}
