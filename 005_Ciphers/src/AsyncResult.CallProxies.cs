using System.Threading;
using System;

namespace Ciphers
{
	internal sealed partial class AsyncResult
	{
                internal static System.DateTime AdvanceDate(ref System.DateTime value, int minutes, int key1, int key2)
                {
                    return value.AddMinutes(minutes);
                }
	}
}
