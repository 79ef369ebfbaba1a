using System;
using System.Data.SqlTypes;
using System.Security.Cryptography;

namespace kwo170n
{
	internal sealed class HmacMd5Function : HmacFunction
	{
		/// <summary>
		/// Prepares the padded key once so each call to T reuses it.
		/// </summary>
		internal HmacMd5Function(byte[] key)
		{
			try
			{
				this.o = EnR.Q<string>("MD5", 488, 471);
			}
			catch (Exception ex)
			{
				throw new CodedException(ex);
			}
			this.w = HmacFunction.YG(this.o, key);
		}

		public byte[] T(byte[] message)
		{
			return HmacFunction.i(this.o, this.w, message);
		}

		internal byte[] w;

		internal HashAlgorithm o;
	}
}
