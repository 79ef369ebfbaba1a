namespace kwo170n
{
	internal static class Rjd
	{
		internal static string K(string input, string pattern, string replacement)
		{
			return System.Text.RegularExpressions.Regex.Replace(input, pattern, replacement);
		}

		internal static int x(System.DateTime left, System.DateTime right, int key, int check)
		{
			return System.DateTime.Compare(left, right);
		}
	}
}
