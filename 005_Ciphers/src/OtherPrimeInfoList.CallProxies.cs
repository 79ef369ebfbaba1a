using System;

namespace Ciphers
{
	internal sealed partial class OtherPrimeInfoList
	{
  internal static string FormatText<T0>(T0 text, int key1, int key2) where T0 : class
  {
    return ((string)(object)text).ToUpper();
  }
	}
}
