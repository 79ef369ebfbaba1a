namespace Ciphers
{
	internal sealed partial class HtmlResponseWriter
	{
		internal sealed class TagContext
		{
			internal string Text;

			internal TagContext()
			{
			}
		}
	}
}
