/*
 * Keccak224, Keccak256 and Keccak384 each fix the digest length in bits and the rate (BlockSize,
 * in bytes absorbed per permutation) on top of KeccakHash's sponge. For example, 224 bits at a
 * rate of 144 bytes leaves 56 bytes of the 200-byte state as capacity. Duplicate forks a running
 * hash by building a fresh instance and copying the lanes, buffer and sizes into it.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
	// following classes only set the digest length and block size
	
	internal sealed class Keccak224:KeccakHash
	{
		public Keccak224()
		{
			HashSizeValue = 224;
			BlockSize = 144;
			try
			{
				// Any exception thrown while resetting is swallowed, so construction itself never
				// fails here.
				Initialize();
			}
			catch (Exception)
			{
			}
		}
		
		public override object Duplicate()
		{
			Keccak224 c = new Keccak224();
			CopyStateTo(c);
			return (object) c;
		}
	}
	
	internal sealed class Keccak256:KeccakHash
	{
		public Keccak256()
		{
			HashSizeValue = 256;
			BlockSize = 136;
			try
			{
				Initialize();
			}
			catch (Exception)
			{
			}
		}
		
		public override object Duplicate()
		{
			Keccak256 c = new Keccak256();
			CopyStateTo(c);
			return (object) c;
		}
	}
	
	internal sealed class Keccak384:KeccakHash
	{
		public Keccak384()
		{
			HashSizeValue = 384;
			BlockSize = 104;
			try
			{
				Initialize();
			}
			catch (Exception)
			{
			}
		}
		
		public override object Duplicate()
		{
			Keccak384 c = new Keccak384();
			CopyStateTo(c);
			return (object) c;
		}
	}
}
