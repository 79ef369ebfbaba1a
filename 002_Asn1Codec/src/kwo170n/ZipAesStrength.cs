/*
 * Maps the strength codes 1, 2 and 3 to key lengths of 16, 24 and 32 bytes, with a salt half as
 * long (8, 12 or 16). Any other code throws IOException. i returns the key length and w the salt
 * length. The n helper returns every value stored under one key of a NameValueCollection.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Collections.Specialized;
using System.IO;
using System.Management;
using System.Web;

namespace kwo170n
{
	internal sealed class ZipAesStrength
	{
		public ZipAesStrength(int strength)
		{
			this.keyInfo = new JsonWriterState.q();
			this.keyInfo.A = 0;
			this.saltLength = 0;
			if (strength == 3)
			{
				this.keyInfo.A = 32;
			}
			else
			{
				if (strength == 2)
				{
					this.keyInfo.A = 24;
				}
				else
				{
					if (strength == 1)
					{
						this.keyInfo.A = 16;
					}
					else
					{
						throw new IOException("Unknown level of AES encryption strength.");
					}
				}
			}
			// Code 2 gives a 24-byte key and a 12-byte salt.
			this.saltLength = this.keyInfo.A / 2;
		}

		public int i()
		{
			return this.keyInfo.A;
		}

		public int w()
		{
			return this.saltLength;
		}

		internal static string[] n<T0, T1>(T1 collection, T0 name, int token, short seed) where T0 : class where T1 : NameValueCollection
		{
			return collection.GetValues((string)(object)name);
		}

		private int saltLength;

		private JsonWriterState.q keyInfo;
	}
}
