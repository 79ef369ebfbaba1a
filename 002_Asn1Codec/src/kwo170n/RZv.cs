/*
 * Passes 4 as the third base argument and nests a holder pairing a string with an ObjectVector.
 */
namespace kwo170n
{
	internal sealed class RZv : RuQ
	{
		public RZv(object listener, object owner) : base(listener, owner, 4)
		{
		}

		internal sealed class ajw
		{
			internal string x;

			internal ObjectVector y;

			internal ajw()
			{
			}
		}
	}
}
