/*
 * Keeps a 256-byte array, a capacity of -1 and the default encoding's web name, and offers a
 * static byte-array equality check.
 */
namespace SqlFunctions
{
	internal sealed class Rc4Cipher
	{
        internal Rc4Cipher()
        {
            this.data = new byte[256];
			this.capacity = -1;
        }

		/// <summary>
		/// Either array being null gives false, even when both are; otherwise lengths and bytes
		/// must match, and the loop stops at the first mismatch.
		/// </summary>
		internal static bool SequenceEquals(byte[] bytes1, byte[] bytes2)
		{
			bool v;

			if ((bytes1 == null || bytes2 == null) || bytes1.Length != bytes2.Length)
			{
				v = false;
			}
			else
			{
                int i = 0;
				v = true;
				while (i < bytes1.Length)
				{
					if (bytes1[i] != bytes2[i])
					{
						v = false;
						break;
					}
					i++;
				}
			}

			return v;
		}

        private byte[] data;
		private int capacity;
        private string name = StringUtil.DefaultEncoding().WebName;
		private bool isdirty = false;
	}
}
