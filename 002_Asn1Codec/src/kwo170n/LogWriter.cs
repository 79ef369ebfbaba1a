/*
 * Holds only two integer level constants, 4 and 5.
 */
namespace kwo170n
{
	internal class LogWriter
	{
		public LogWriter()
		{
		}

		internal const int Level4 = 4;
		internal const int Level5 = 5;
	}
}
