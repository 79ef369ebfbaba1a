/*
 * Returns the first name from the OptionKey.RD string list that EwT.t accepts against b.g(), or
 * null when the option is unset or nothing matches.
 */
using MelmeTro;
namespace kwo170n
{
	internal class njL : njv
	{
		public override string Ue(EgS b)
		{
			object names = ProcessOptions.A.J(OptionKey.RD);
			if ((string[])names != null)
			{
				object target = b.g();
				string[] candidates = (string[])names;
				for (int i = 0; i < candidates.Length; i++)
				{
					object candidate = candidates[i];
					if (EwT.t<object, object>(target as Egd, candidate as string, 158, 163))
					{
						return (string)candidate;
					}
				}
			}
			return null;
		}
	}
}
