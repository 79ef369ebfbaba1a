using System.IO;

namespace kwo170n
{
	internal static class RwE
	{
		internal static TextWriter l(int key, int check)
		{
			return System.Console.Out;
		}
	}
}
