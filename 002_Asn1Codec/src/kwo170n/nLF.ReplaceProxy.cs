namespace kwo170n
{
	internal sealed partial class nLF
	{
		internal static string n<T0>(T0 text, char oldChar, char newChar, int key, int check)
		{
			return ((string)(object)text).Replace(oldChar, newChar);
		}
	}
}
