namespace Ciphers
{
	internal sealed partial class IdleFilter
	{
		internal static bool IsMessageLoopRunning(short check1, short check2)
		{
			// When the checks do not XOR to 18, reports true without asking Windows Forms.
			if ((check2 ^ check1) - 18 != 0)
			{
				return true;
			}
			return System.Windows.Forms.Application.MessageLoop;
		}
		internal static string ConcatStrings<T0, T1, T2, T3>(T3 first, T0 second, T2 third, T1 fourth, short check1, int check2) where T0 : class where T1 : class where T2 : class where T3 : class
		{
			// Each argument is cast to string, so a non-string argument throws at the cast.
			if ((check2 ^ check1) - 35 != 0)
			{
				return null;
			}
			return string.Concat((string)(object)first, (string)(object)second, (string)(object)third, (string)(object)fourth);
		}
	}
}
