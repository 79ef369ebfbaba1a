using System.IO;

namespace kwo170n
{
	internal static class QM
	{
		internal static void R<T0>(T0 writer, int key, int check) where T0 : TextWriter
		{
			writer.WriteLine();
		}
	}
}
