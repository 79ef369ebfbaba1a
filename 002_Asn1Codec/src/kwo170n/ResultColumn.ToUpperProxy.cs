namespace kwo170n
{
	public sealed partial class ResultColumn
	{
		internal static string F<T0>(T0 value, int key, char check)
		{
			return ((string) (object) value).ToUpper();
		}
	}
}
