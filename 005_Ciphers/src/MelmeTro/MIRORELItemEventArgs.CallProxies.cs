namespace MelmeTro
{
	public partial class MIRORELItemEventArgs
	{
		/// <summary>Call proxy: the last index of a character in a text, -1 when absent.</summary>
		internal static int J<T0>(T0 text, char value, int key1, int key2) where T0 : class
		{
			return ((string)(object)text).LastIndexOf(value);
		}
	}
}
