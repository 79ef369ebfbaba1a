/*
 * Implements HMAC (RFC 2104) over a hash chosen by name. The constructor sets the block size,
 * creates separate inner and outer hash objects, and derives the inner and outer padded keys.
 * SetKey is refused once hashing has begun. HashCore feeds the inner padded key on its first call,
 * then buffers input and passes full blocks to the inner hash. HashFinal hashes what remains, then
 * runs the outer hash over the outer padded key and the inner digest. Initialize clears the
 * started flag so the next message begins again with the inner padded key.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace kwo170n {
	internal abstract class HmacAlgorithm : KeyedHashAlgorithm {
		/// <summary>
		/// HMAC inner and outer pad bytes, 0x36 and 0x5C.
		/// </summary>
		private const int InnerPad = 54;
		private const int OuterPad = 92;
		private int blockSize = 64;
		HashAlgorithm innerHash;
		private HashAlgorithm outerHash;
		string hashName;
		private byte[] innerKey;
		private byte[] rawKey;
		private byte[] buffer;
		int bufferCount;
		/// <summary>
		/// This class sets state.y when hashing starts and clears it in Initialize and SetHashName.
		/// state.u holds the outer padded key.
		/// </summary>
		private nkO.k state;
		public static new HashAlgorithm Create() {
			return(HashAlgorithm)Create("HMACSHA1");
		}
		
		/// <summary>
		/// Names are compared through TextByteUtil.Be in this order. HMACSHA256, HMACSHA384 and
		/// HMACSHA512 map to RkZ, Rnk and Rnn, and an unmatched name throws.
		/// </summary>
		public static new HashAlgorithm Create(string algName) {
			if(TextByteUtil.Be(algName, "HMACSHA1"))
				return new HmacSha1();
			if(TextByteUtil.Be(algName, "HMACMD5"))
				return new HmacMd5();
			if(TextByteUtil.Be(algName, "HMACSHA224"))
				return new HmacSha224();
			if(TextByteUtil.Be(algName, "HMACSHA256"))
				return new RkZ();
			if(TextByteUtil.Be(algName, "HMACSHA384"))
				return new Rnk();
			if(TextByteUtil.Be(algName, "HMACSHA512"))
				return new Rnn();
			if(TextByteUtil.Be(algName, "HMACRIPEMD160"))
				return new HmacRipemd160();
			throw new CryptographicException(RvB.J<System.String, System.String, System.String>("Keyed hash algorithm ", algName, " is not supported.", 'Ē', 292));
		}
		
		protected HmacAlgorithm(string name) : this(name, null) {}
		/// <summary>
		/// SetBlockSize must run first because it allocates the pad arrays that SetKey writes.
		/// SetHashName must come before SetKey because a long key is hashed with innerHash.
		/// </summary>
		protected HmacAlgorithm(string name, byte[] key) {
			state = new nkO.k();
			this.state.y = false;
			innerHash = null;
			this.outerHash = null;
			buffer = null;
			bufferCount = 0;
			SetBlockSize(name);
			SetHashName(name);
			SetKey(key);
		}
		
		public void SetBlockSize(string name) {
			if(TextByteUtil.Be(name, "SHA1"))
				blockSize = 64;
			else if(TextByteUtil.Be(name, "SHA224"))
				blockSize = 64;
			else if(TextByteUtil.Be(name, "SHA256"))
				blockSize = 64;
			else if(TextByteUtil.Be(name, "SHA384"))
				blockSize = 128;
			else if(TextByteUtil.Be(name, "SHA512"))
				blockSize = 128;
			else if(TextByteUtil.Be(name, "MD5"))
				blockSize = 64;
			else if(TextByteUtil.Be(name, "RIPEMD160"))
				blockSize = 64;
			else
				throw new CryptographicException(RvB.J<System.String, System.String, System.String>("Keyed hash algorithm ", name, " is not supported.", '˒', 740));
			// Reallocating the pads discards the previous padded key, which is why the HashName
			// setter reapplies rawKey.
			innerKey = new byte[blockSize];
			this.state.u = new byte[blockSize];
		}
		
		public string GetHashName() {
			return(string)hashName;
		}
		
		public void SetHashName(string name) {
			hashName = name;
			innerHash = CreateHash(hashName);
			this.outerHash = CreateHash(hashName);
			this.state.y = false;
			HashSizeValue = EZd.yF(this.outerHash);
			// HashSizeValue counts bits, so a 160-bit hash gives a 20-byte HashValue.
			HashValue = new byte[HashSizeValue / 8];
		}
		
		protected virtual HashAlgorithm CreateHash(string name) {
			return(HashAlgorithm)EZd.yW(name);
		}
		
		public override byte[] Key {
			get {
				return(byte[])base.Key;
			}
			set {
				SetKey(value);
			}
		}
		
		public void SetKey(byte[] key) {
			int c;
			// The key stays fixed from the first HashCore call until Initialize clears the flag.
			if(this.state.y)
				throw new CryptographicException("Cannot set key once hashing has begun.");
			// The clone keeps the caller's bytes so that a later HashName change can rebuild the
			// pads.
			rawKey = key == null ? null : (byte[])key.Clone();
			if(key == null)
				KeyValue = new byte[0];
			else if(key.Length > blockSize)
				KeyValue = ComputeHashProxy.t<HashAlgorithm>(innerHash, key, 416, 438);
			else
				KeyValue = (byte[])ndF.T<System.Array>(key, 'ʿ', 'ʅ');
			for(c = 0; c < blockSize; c++) {
				innerKey[c] = (byte)(state.u[c] = 0);
			}
			// Worked example: a 20-byte key with a 64-byte block leaves bytes 20 to 63 at zero.
			// After the XOR, those bytes read 0x36 in innerKey and 0x5C in state.u.
			nFj.x<System.Array, System.Array>(KeyValue, 0, innerKey, 0, KeyValue.Length, 147, 195);
			nFj.x<System.Array, System.Array>(KeyValue, 0, state.u, 0, KeyValue.Length, 754, 674);
			for(c = 0; c < blockSize; c++) {
				innerKey[c] ^= 54;
				state.u[c] ^= 92;
			}
		}
		
		public string HashName {
			get {
				return(string)GetHashName();
			}
			set {
				SetBlockSize(value);
				SetHashName(value);
				SetKey(rawKey);
			}
		}
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Resetting bufferCount drops any partial block.
		/// </summary>
		public override void Initialize() {
			this.state.y = false;
			bufferCount = 0;
			innerHash.Initialize();
			this.outerHash.Initialize();
		}
		
		protected override void HashCore(byte[] array, int ibStart, int cbSize) {
			int j, m;
			// The inner padded key is fed once per message, before any data, and buffer is
			// allocated here with blockSize bytes.
			if(!this.state.y) {
				innerHash.Initialize();
				innerHash.TransformBlock(innerKey, 0, blockSize, innerKey, 0);
				buffer = new byte[blockSize];
				this.state.y = true;
			}
			for(j = 0; j < cbSize; j += m) {
				m = MathMinProxy.j(buffer.Length - bufferCount, cbSize - j, 421, 471);
				nFj.x<System.Array, System.Array>(array, ibStart + j, buffer, bufferCount, m, 403, 451);
				bufferCount += m;
				// A full buffer goes to the inner hash at once, so at most blockSize - 1 bytes
				// wait for HashFinal.
				if(bufferCount == buffer.Length) {
					innerHash.TransformBlock(buffer, 0, buffer.Length, buffer, 0);
					bufferCount = 0;
				}
			}
		}
		
		/// <summary>
		/// The inner digest b is read before the outer hash is reset. The outer pass takes the
		/// outer padded key block, then b, and the first HashSizeValue / 8 bytes of its hash become
		/// the result.
		/// </summary>
		protected override byte[] HashFinal() {
			innerHash.TransformFinalBlock(buffer, 0, bufferCount);
			bufferCount = 0;
			byte[] b = innerHash.Hash;
			this.outerHash.Initialize();
			
			this.outerHash.TransformBlock(state.u, 0, blockSize, state.u, 0);
			this.outerHash.TransformFinalBlock(b, 0, b.Length);
			Array.Copy(this.outerHash.Hash, 0, HashValue, 0, HashSizeValue / 8);
			byte[] c = HashValue;
			return(byte[])c;
		}
		
	}
}
