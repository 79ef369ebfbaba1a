using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class WideBlockCipher
	{
        internal sealed class SecureHandleState
        {
            internal nsoftware.Sys.Internal.Public.SecHandle Handle;
            internal bool IsInitialized;
            internal int Length;
            internal string Name;
            internal IntPtr Pointer;

            internal SecureHandleState()
            {
            }
        }
	}
}
