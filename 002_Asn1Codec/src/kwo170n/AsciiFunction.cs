/*
 * Handles "ASCII": kF returns 0 when aR.h on the first argument's string gives zero or less,
 * otherwise the int RBg.m returns for that string and 0.
 */
namespace kwo170n
{
	public class AsciiFunction : nvi
	{
		public AsciiFunction()
			: base("ASCII", 11, 1, 1)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			object val = nvi.b.w(c[0], "\0");
			int result;
			if (aR.h<string>(val as string, 'Ʃ', 'ǌ') <= 0)
			{
				result = 0;
			}
			else
			{
				result = RBg.m<string>(val as string, 0, 'ϻ', 'Ϸ');
			}

			return result;
		}
	}
}
