using System;
using System.Data.SqlTypes;
using System.Security.Cryptography;

namespace kwo170n
{
	internal sealed class RvH : RvL
	{
		/// <summary>
		/// Prepares the padded key once so each call to T reuses it.
		/// </summary>
		internal RvH(byte[] key)
		{
			try
			{
				this.o = EnR.Q<string>("MD5", 488, 471);
			}
			catch (Exception ex)
			{
				throw new CodedException(ex);
			}
			this.w = RvL.YG(this.o, key);
		}

		public byte[] T(byte[] message)
		{
			byte[] result = RvL.i(this.o, this.w, message);
			return result;
		}

		internal byte[] w;

		internal HashAlgorithm o;
	}
}
