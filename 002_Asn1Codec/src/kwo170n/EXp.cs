/*
 * Fills a caller-supplied buffer and a single-buffer descriptor and hands them to the security
 * context calls in EMj and EOM. Q applies a four-byte token, h applies an alert token and then
 * runs the server or client step chosen by isServer, and T, J and w query context data into the
 * caller's structures.
 */
using Eii = nsoftware.Sys.Internal.Public.SecHandle;
using System;

namespace kwo170n
{
	internal sealed class EXp
	{
		public EXp() {}
		unsafe internal static int Q(ref EiB buffer, ref Eii context)
		{
			EiO bufferDesc = default(EiO);
			uint token = 1u;
			int result;
			// fixed pins the caller's buffer so its address can go into the descriptor for the
			// duration of the call.
			fixed (EiB* ptr = &buffer)
			{
				buffer.b = (byte*)(&token);
				buffer.f = 2u;
				buffer.e = 4;
				bufferDesc.v = 1u;
				bufferDesc.t = ptr;
				bufferDesc.R = 0u;
				result = EMj.T(context, ref bufferDesc);
			}
			return result;
		}
		unsafe internal static int h(ref EiB buffer, Eii credential, Eii context, uint contextFlags, bool isServer, bool isFatal, uint alertNumber)
		{
			EiO bufferDesc = default(EiO);
			int result;
			EiX alertToken = default(EiX);
			alertToken.j = 2u;
			// A fatal alert stores 2 in t and any other alert stores 1.
			alertToken.t = (uint)((isFatal != false) ? 2 : 1);
			alertToken.M = alertNumber;
			fixed (EiB* ptr = &buffer)
			{
				buffer.b = (byte*)(&alertToken);
				buffer.f = 2u;
				buffer.e = sizeof(EiX);
				bufferDesc.v = 1u;
				bufferDesc.t = ptr;
				bufferDesc.R = 0u;
				int hr = EMj.T(context, ref bufferDesc);
				// A negative result means the token was not applied, so the second call is skipped
				// and that code is returned.
				if (hr < 0)
				{
					result = hr;
				}
				else
				{
					uint contextAttributes = 0u;
					ulong expiry = 0ul;
					if (isServer != false)
					{
						hr = EOM.j(credential, context, null, contextFlags, 16u, null, &bufferDesc, ref contextAttributes, ref expiry);
					}
					else
					{
						hr = EOM.t(credential, context, (string)null, contextFlags, 0u, 16u, null, 0u, (Eii)null, &bufferDesc, ref contextAttributes, ref expiry);
					}
					result = hr;
				}
			}
			return result;
		}
		unsafe internal static IntPtr r(EiB buffer)
		{
			IntPtr result = (IntPtr)buffer.b;
			return result;
		}
		unsafe internal static void C(EiB buffer)
		{
			EOM.r(buffer.b);
		}
		unsafe internal static int T(Eii context, ref Eiu connectionInfo)
		{
			int result;
			fixed (Eiu* ptr = &connectionInfo)
			{
				result = EOM.ez(context, 90u, ptr);
			}
			return result;
		}
		unsafe internal static int J(Eii context, ref EiZ streamSizes)
		{
			int result;
			fixed (EiZ* ptr = &streamSizes)
			{
				result = EOM.ez(context, 4u, ptr);
			}
			return result;
		}
		unsafe internal static int w(Eii context, ref IntPtr certificate)
		{
			ECd* certificatePtr;
			// The incoming certificate value seeds the pointer, and whatever the query writes back
			// replaces it.
			ECd* initial = (ECd*)((void*)XT.b(certificate, 808, 864));
			certificatePtr = initial;
			int result = EOM.ez(context, 83u, &certificatePtr);
			certificate = (IntPtr)((void*)certificatePtr);
			return result;
		}
	}
}
