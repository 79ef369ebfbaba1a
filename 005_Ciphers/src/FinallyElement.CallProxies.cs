using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Ciphers
{
	internal sealed partial class FinallyElement
	{
        internal static DateTime ParseDate<T0, T1, T2>(T1 text, T0 format, T2 provider, short dummy1, int dummy2) where T0 : class where T1 : class where T2 : IFormatProvider
        {
            return DateTime.ParseExact((string)(object)text, (string)(object)format, (IFormatProvider)provider);
        }
        internal static Match MatchPattern<T0, T1>(T0 regex, T1 input, char dummy1, int dummy2) where T0 : Regex where T1 : class
        {
            return regex.Match((string)(object)input);
        }
        internal static int AppendItem<T0, T1>(T1 list, T0 item, short dummy1, char dummy2) where T1 : ArrayList
        {
            return list.Add((object)item);
        }
	}
}
