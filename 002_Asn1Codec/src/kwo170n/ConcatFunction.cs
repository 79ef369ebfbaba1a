/*
 * Handles "CONCAT": kF runs every argument, in order, through nvi.b.w into a string array of the
 * same length and returns what StringTools.RK makes of it.
 */
namespace kwo170n
{
	public class ConcatFunction : nvi
	{
		public ConcatFunction()
			: base("CONCAT", 16, 2, -1)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			string[] obj = new string[c.Length];
			for (int i = 0; i < c.Length; i++)
			{
				object data = c[i];
				obj[i] = nvi.b.w(data, "");
			}
			object result = StringTools.RK("", obj);
			return result;
		}
	}
}
