namespace kwo170n
{
	internal sealed partial class MemoryStreamWrapper
	{
		internal static bool R<T0>(T0 text, int key, int check)
		{
			return string.IsNullOrEmpty((string) (object) text);
		}
	}
}
