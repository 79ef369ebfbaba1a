using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
	internal sealed class XteaEncryptor:EncryptorBase
	{
		private uint[] key = new uint[4];
		
		// default number of rounds
		private int rounds = 32;
		
		/// <summary>
		/// Both the block size and the feedback size are 8 bytes. The key must be at least 16
		/// bytes, because LoadKey reads four words.
		/// </summary>
		internal XteaEncryptor(byte[] c, byte[] e, CipherMode g, PaddingMode h, int l):base(e, 8, 8, g, h)
		{
			
			// Convert key to ints
			
			XteaCore.LoadKey(c, this.key);
			
			// Determine number of rounds to perform on block
			
			rounds = l;
			
			this.t = true;
			
			bql = true;
		}
		
		protected override void xZ()
		{
			XteaCore.EncryptBlock(bqn, this.key, rounds);
		}
	}
	
	internal sealed class XteaDecryptor:DecryptorBase
	{
		private uint[] key = new uint[4];
		
		// default number of rounds
		private int rounds = 32;
		
		internal XteaDecryptor(byte[] c, byte[] e, CipherMode g, PaddingMode h, int l):base(e, 8, 8, g, h)
		{
			
			// Convert key to ints
			
			XteaCore.LoadKey(c, key);
			
			// Determine number of rounds to perform on block
			
			rounds = l;
			
			this.t = true;
			
			bql = true;
		}
		
		protected override void OG()
		{
			// Stream modes run the cipher in encrypt direction
			if (bqo != CipherMode.CFB && bqo != CipherMode.OFB)
			{
				// decrypt vector
				XteaCore.DecryptBlock(bqn, key, rounds);
			}
			else
			{
				// Encrypt vector
				XteaCore.EncryptBlock(bqn, key, rounds);
			}
		}
	}
}
