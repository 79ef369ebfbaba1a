using System;
using System.Runtime.InteropServices;
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class UnsetElement
	{
        internal static void SortList<T0>(T0 list, int key1, int key2) where T0 : System.Collections.ArrayList
        {
            list.Sort();
        }
	}
}
