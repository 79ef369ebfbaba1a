using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
namespace kwo170n
{
	internal sealed class RRS : EuH
	{
		private uint[] firstKeySchedule;
		/// <summary>
		/// Holds the third key schedule; for a 16-byte key it points at the first schedule.
		/// </summary>
		private L.D thirdKeyHolder;
		internal RRS(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding)
		{
			this.thirdKeyHolder = new L.D();
			this.firstKeySchedule = new uint[32];
			this.p = new uint[32];
			this.thirdKeyHolder.K = new uint[32];
			EZw.ce(key, 0, this.firstKeySchedule);
			EZw.ce(key, 8, this.p);
			bool twoKeys = key.Length != 24;
			if (!twoKeys)
			{
				this.thirdKeyHolder.K = new uint[32];
				EZw.ce(key, 16, this.thirdKeyHolder.K);
			}
			else
			{
				// Shares the array instead of copying, so key1 is used again as the third key.
				this.thirdKeyHolder.K = this.firstKeySchedule;
			}
			this.fun = true;
			this.fuo = true;
		}
		protected override void dG()
		{
			// CFB and OFB generate keystream with the forward cipher even when decrypting, so only
			// the other modes use the inverse.
			bool blockMode = this.fut != CipherMode.CFB && this.fut != CipherMode.OFB;
			if (!blockMode)
			{
				RRv.L(this.fur, this.firstKeySchedule, this.p, this.thirdKeyHolder.K);
			}
			else
			{
				RRv.E(this.fur, this.firstKeySchedule, this.p, this.thirdKeyHolder.K);
			}
		}
		internal static Exception x<T0>(T0 exception, short check1, int check2) where T0 : Exception
		{
			return exception.GetBaseException();
		}
		internal static PropertyInfo y<T0, T1>(T1 type, T0 name, BindingFlags flags, short check1, int check2) where T0 : class where T1 : Type
		{
			return type.GetProperty((string)(object)name, flags);
		}
		internal static string k(IntPtr pointer, short check1, short check2)
		{
			return Marshal.PtrToStringAuto(pointer);
		}
	}
}
