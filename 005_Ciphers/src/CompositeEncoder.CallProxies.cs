using System;

namespace Ciphers
{
	internal sealed partial class CompositeEncoder
	{
        internal static void CollectGarbage(int code, short flag)
        {
            if ((flag ^ code) == 81)
            {
                GC.Collect();
            }
        }
	}
}
