using MelmeTro.FeedOps;
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Ciphers
{
	internal sealed partial class DefaultCodeBuilder
	{
    internal static void ReleaseAndSignal<T0>(T0 target, int tag, int mask)
    {
      // The caller must already hold the monitor on target. All waiters are woken before the lock
      // is released.
      Monitor.PulseAll((object) target);
      Monitor.Exit((object) target);
    }
	}
}
