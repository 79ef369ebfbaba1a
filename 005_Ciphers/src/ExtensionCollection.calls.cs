namespace Ciphers
{
	internal sealed partial class ExtensionCollection
	{
		internal static bool IsDigitChar(char c, int key1, int key2)
		{
			return char.IsDigit(c);
		}
	}
}
