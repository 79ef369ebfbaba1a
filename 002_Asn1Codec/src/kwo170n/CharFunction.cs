/*
 * Handles "CHAR": kF returns ConcatProxy.K's value for the NUL character when the argument is
 * null, for the character with that code when nvi.b.T gives 0 to 255, and null otherwise.
 */
namespace kwo170n
{
	public class CharFunction : nvi
	{
		public CharFunction()
			: base("CHAR", 16, 1, 1)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			object result;
			if (c[0] == null)
			{
				result = ConcatProxy.K<object, object>("", (object)'\0', '\u000B', 't');
			}
			else
			{
				int key = nvi.b.T(c[0], -1);
				if (key >= 0 && key <= 255)
				{
					result = ConcatProxy.K<object, object>("", (object)(char)key, 'ǔ', 'ƫ');
				}
				else
				{
					result = null;
				}
			}
			return result;
		}
	}
}
