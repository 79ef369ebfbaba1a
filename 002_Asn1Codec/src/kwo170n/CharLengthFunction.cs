/*
 * Handles "CHAR_LENGTH": a string first argument goes to aR.h, while any other value, null
 * included, is passed with all arguments to a new nMB's kF.
 */
namespace kwo170n
{
	public class CharLengthFunction : nvi
	{
		public CharLengthFunction()
			: base("CHAR_LENGTH", 8, 1, 1)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			object result;
			if (c[0] is string)
			{
				result = aR.h<string>((string)c[0], 'ı', 'Ŕ');
			}
			else
			{
				nMB lengthFunction = new nMB();
				result = lengthFunction.kF(c);
			}
			return result;
		}
	}
}
