using Ciphers;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Collections;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Timers;
using System.Web;
using System.Xml.Schema;
using System;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys.Internal;

namespace Ciphers
{
	internal sealed partial class PublicEcKeyReader
	{
		/// <summary>
		/// Returns the DER bytes only when (check2 ^ check1) equals 93.
		/// </summary>
		internal static byte[] GetDerBytes(IntPtr certificateHandle, char check1, short check2)
		{
			byte[] result = null;
			int num = 0;
			switch ((check2 ^ check1) - 93 ^ num)
			{
				case 0:
					result = CertLib.GetDEREncoded(certificateHandle);
					break;
			}
			return result;
		}
		/// <summary>
		/// Dequeues only when (check2 ^ check1) equals 93; otherwise returns null and leaves the
		/// queue unchanged.
		/// </summary>
		internal static object DequeueItem<T0>(T0 queue, char check1, short check2) where T0 : Queue
		{
			object result = null;
			int num = 0;
			switch ((check2 ^ check1) - 93 ^ num)
			{
				case 0:
					result = queue.Dequeue();
					break;
			}
			return result;
		}
	}
}
