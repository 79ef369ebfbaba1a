using System;
using System.Threading;

namespace Ciphers
{
	internal sealed partial class EventQueue
	{
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct StateHolder
        {
            internal CipherKey snapshot;
        }
	}
}
