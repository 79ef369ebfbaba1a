/*
 * Encrypts and decrypts a version 1 packet whose plaintext is a random prefix, the data and a
 * 22-byte trailer, using a CFB transform built from a key and an algorithm id. On encryption, u
 * builds a prefix whose last two bytes repeat the two before them. v then hashes the prefix, the
 * data and the two trailer header bytes through A, appends the digest, and encrypts everything as
 * one final block. On decryption, P decrypts the header and checks the repeated bytes. Q (whole
 * buffer) or Vz (streamed) then decrypts the rest, hashing everything except the last 22 bytes,
 * which stay in state.e for X to verify. zA and zl form the streaming encrypt path and carry
 * partial blocks in base.L between calls.
 */
using System;
using MelmeTro;
using System.Security.Cryptography;

namespace kwo170n {
	internal sealed class FgS : FRv {
		#region Fields
		/// <summary>
		/// Hash state for one packet; P and u each replace it with FgL.B(2), and the prefix, the
		/// data and the trailer header bytes are fed to it in that order.
		/// </summary>
		internal System.Security.Cryptography.HashAlgorithm A;
		/// <summary>
		/// Per-packet state: G is the version, L the prefix or the decrypted header bytes after it,
		/// e the decrypted bytes still held back, h the CFB transform.
		/// </summary>
		private nFn.D state;
		/// <summary>
		/// Count of ciphertext bytes waiting in jbl from earlier Vz calls; only whole blocks leave
		/// jbl, except on the final call, which empties it.
		/// </summary>
		private int bufferedLength;
		#endregion
		#region Constructors and Destructors
		public FgS() {
			this.state = new nFn.D();
			this.t = new GrowableByteBuffer();
			
			GrowableByteBuffer prefixData;
			prefixData = new GrowableByteBuffer();
			this.state.L = prefixData;
			
			GrowableByteBuffer decryptedData;
			decryptedData = new GrowableByteBuffer();
			this.state.e = decryptedData;
			// Twice the 131072-byte read chunk, so a full chunk plus the less-than-one-block
			// leftover from the previous Vz call fits.
			this.jbl = new byte[262144];
			r(18);
			
			int version;
			version = 1;
			this.state.G = version;
			// Stays zero until P or u sets it from the algorithm; Vz, zA and zl divide by it, so
			// one of those must run first.
			base.a = 0;
			this.bufferedLength = 0;
		}
		#endregion
		#region Methods
		public   int a() {
			((FRS)this).E();
			int result;
			result = this.state.G;
			return result;
		}
		public   byte[] m() {
			((FRS)this).E();
			byte[] result;
			result = this.t.w();
			return result;
		}
		public   int B() {
			((FRS)this).E();
			int result;
			result = this.t.O();
			return result;
		}
		public override   int VV() {
			int result;
			result = 1;
			return result;
		}
		public   void P(byte[] key, int reserved, int algorithmId) {
			try {
				SymmetricAlgorithm algorithm;
				algorithm = (SymmetricAlgorithm)FgL.K(algorithmId);
				FgL.L(algorithm, CipherMode.CFB);
				FgL.O(algorithm, PaddingMode.None);
				// FgL.a(algorithm) / 8 also sizes the zero IV below; for example, 128 gives 16.
				base.a = FgL.a(algorithm) / 8;
				this.state.h = ColumnDescription.I<SymmetricAlgorithm>(algorithm, key, new byte[base.a], 202, 225);
				
				GrowableByteBuffer decryptedHeader;
				decryptedHeader = new GrowableByteBuffer();
				
				int prefixLength;
				// With base.a = 16, the prefix is 18 bytes and 32 header bytes are read, leaving
				// 14 bytes of data after the prefix.
				prefixLength = base.a + 2;
				
				int length;
				length = base.a * 2;
				
				byte[] header;
				header = new byte[length];
				if (this.H()) {
					int read;
					read = 0;
					read = this.Q(header, length);
					length = FgL.WO(length, read);
				} else {
					length = FgL.WO(length, this.B());
					FgL.lV(this.m(), 0, header, 0, length);
				}
				// The bytes checked below lie inside the prefix, so a header shorter than the
				// prefix cannot be validated.
				if (length < prefixLength) {
					throw new CodedException(130, "No enought data.");
				}
				
				byte[] output;
				output = new byte[length];
				this.state.h.TransformBlock(header, 0, length, output, 0);
				decryptedHeader.SR(output);
				// u copies the bytes at prefixLength - 4 and prefixLength - 3 into the last two
				// prefix positions, so a mismatch here means the header did not decrypt correctly
				// with this key.
				if ((decryptedHeader.Sp(prefixLength - 3) != decryptedHeader.Sp(prefixLength - 1)) || (decryptedHeader.Sp(prefixLength - 4) != decryptedHeader.Sp(prefixLength - 2))) {
					throw new CodedException(130, "The key is invalid.");
				}
				// A fresh hash starts with the prefix plaintext, matching the order in which v
				// hashes on encryption.
				this.A = FgL.B(2);
				FgL.f(this.A, decryptedHeader.w(), prefixLength);
				// Afterwards L holds only what follows the prefix (14 bytes in the example), which
				// is why Q adds L's count back to prefixLength.
				this.state.L.SN(decryptedHeader);
				this.state.L.Sz(prefixLength);
				
				// When streaming, those already decrypted bytes move to e so Vz emits them ahead
				// of the rest of the stream, and L is emptied.
				if (this.H()) {
					this.state.e.SN(this.state.L);
					this.state.L.D();
				}
			} catch (Exception ex) {
				throw new CodedException(ex, 130, FgL.pH(130));
			}
		}
		public   void Q(byte[] key, int reserved, int algorithmId, GrowableByteBuffer output) {
			try {
				this.P(key, reserved, algorithmId);
				int offset;
				// With base.a = 16 and 14 bytes in L, offset is 14 + 18 = 32, the first ciphertext
				// byte that P has not yet decrypted.
				offset = this.state.L.O() + base.a + 2;
				output.SN(this.state.L);
				output.D(this.state.h.TransformFinalBlock(this.m(), offset, this.B() - offset));
				// Only the data before the trailer is hashed here; X hashes the trailer's two header
				// bytes. The last 22 bytes are then split off for X to verify.
				FgL.f(this.A, output.w(), output.O() - 22);
				this.state.e.g(output.Sm(output.O() - 22), 22);
				output.SI(output.O() - 22);
			} catch (Exception ex) {
				throw new CodedException(ex, 130, FgL.pH(130));
			}
		}
		public   void u(byte[] key, int reserved, int algorithmId) {
			try {
				SymmetricAlgorithm algorithm;
				algorithm = (SymmetricAlgorithm)FgL.K(algorithmId);
				FgL.L(algorithm, CipherMode.CFB);
				FgL.O(algorithm, PaddingMode.None);
				base.a = FgL.a(algorithm) / 8;
				
				GrowableByteBuffer randomPrefix;
				randomPrefix = new GrowableByteBuffer();
				// The prefix has base.a + 2 bytes, for example 18 for a 16-byte block.
				FgL.a(randomPrefix, base.a + 2);
				// These two steps make the last two bytes repeat the two before them, the pattern
				// P checks on decryption.
				randomPrefix.T(randomPrefix.O() - 1, randomPrefix.Sp(randomPrefix.O() - 3));
				randomPrefix.T(randomPrefix.O() - 2, randomPrefix.Sp(randomPrefix.O() - 4));
				this.state.L.SN(randomPrefix);
				// The IV is new byte[base.a], all zeros, the same IV P uses on decryption.
				this.state.h = CreateEncryptorProxy.C<SymmetricAlgorithm>(algorithm, key, new byte[base.a], 'Ε', 1012);
				this.A = FgL.B(2);
			} catch (CryptographicException ex) {
				throw new CodedException(ex, 130, FgL.pH(130));
			}
		}
		public   void v(byte[] key, int reserved, int algorithmId, byte[] data, int length) {
			try {
				this.u(key, reserved, algorithmId);
				// Hashing order is prefix, data, then the two trailer header bytes; X and the
				// streaming path follow the same order.
				FgL.f(this.A, this.state.L.w(), this.state.L.O());
				FgL.f(this.A, data, length);
				byte[] trailer;
				trailer = new byte[2];
				trailer[0] = 211;
				trailer[1] = 20;
				FgL.r(this.A, trailer, 2);
				
				GrowableByteBuffer plain;
				plain = new GrowableByteBuffer();
				plain.u(this.state.L.w(), this.state.L.O());
				plain.u(data, length);
				plain.u(trailer, 2);
				// The digest from A is appended after the trailer header, so the plaintext ends in
				// the 22-byte trailer that Q and Vz hold back and X checks.
				FgL.v(this.A, plain);
				// Prefix, data and trailer are encrypted together as one final block and stored in
				// t.
				this.t.SR(this.state.h.TransformFinalBlock(plain.w(), 0, plain.O()));
			} catch (Exception ex) {
				throw new CodedException(ex, 130, FgL.pH(130));
			}
		}
		public   void X() {
			
			bool modified;
			modified = true;
			// The held-back tail must be exactly 22 bytes and start with 211, 20; otherwise
			// modified stays true and the packet is rejected.
			if ((this.state.e.O() == 22)) {
				if (((this.state.e.Sp(0) == 211) && (this.state.e.Sp(1) == 20))) {
					try {
						// e.O() - 20 is 2 here, so only the trailer header bytes are hashed,
						// completing the sequence that v hashed.
						FgL.r(this.A, this.state.e.w(), this.state.e.O() - 20);
					} catch (Exception ex) {
						throw new CodedException(ex, 130, FgL.pH(130));
					}
					this.state.e.Sz(2);
					
					GrowableByteBuffer hash;
					hash = new GrowableByteBuffer();
					FgL.v(this.A, hash);
					
					// The remaining 20 bytes must equal the computed digest.
					modified = !hash.X(this.state.e.w(), this.state.e.O());
				}
			}
			if (modified) {
				throw new CodedException(123, "The decrypted data was modified.");
			}
			// e is cleared only after the trailer has verified.
			this.state.e.D();
		}
		protected internal override   void zY(GrowableByteBuffer output) {
			// The version goes out as a single byte before the ciphertext.
			FRS.O(output, this.state.G, 1);
			// An empty ciphertext is rejected with code 113 unless base.B() holds.
			if (!base.B() && (this.t.O() <= 0)) {
				throw new CodedException(113, FgL.pH(113));
			}
			output.u(this.t.w(), this.t.O());
		}
		protected internal override   void VF() {
			// Only version 1 is accepted; everything after the version byte is read into t.
			this.state.G = this.B(1);
			if ((this.state.G != 1)) {
				GrowableByteBuffer message;
				message = new GrowableByteBuffer();
				message.m("Do not support version ");
				message.T(this.state.G);
				message.S(" symmetrically encrypted integrity protected data packet.");
				throw new CodedException(108, message.i());
			}
			this.t.D();
			this.N(this.t, -1);
		}
		protected internal override   void Vz() {
			// Decrypts the next input chunk while streaming, appends the plaintext at base.L and
			// keeps the last 22 decrypted bytes in e so the trailer never reaches the output.
			this.i = 0;
			base.P = 0;
			
			byte[] chunk;
			chunk = new byte[131072];
			bool finished;
			// Input counts as finished when N() is false, or when T() returns 0 after this read.
			finished = !this.N();
			int read;
			read = this.Q(chunk, 131072);
			if (!finished && this.T() == 0) {
				finished = true;
			}
			if (read > 0) {
				FgL.lV(chunk, 0, this.jbl, this.bufferedLength, read);
				this.bufferedLength = this.bufferedLength + read;
			}
			if (this.bufferedLength > 0) {
				try {
					
					int blockBytes;
					// Rounds down to whole blocks: with base.a = 16 and 40 buffered bytes, 32 are
					// decrypted now and 8 wait for the next call.
					blockBytes = this.bufferedLength / base.a * base.a;
					// The final transform runs only once input is finished and the whole blocks
					// stay under 131072, and it also takes the partial block; base.P was zeroed
					// above.
					if (finished && ((blockBytes + base.P) < 131072)) {
						this.state.e.D(this.state.h.TransformFinalBlock(this.jbl, 0, this.bufferedLength));
						this.bufferedLength = 0;
					} else {
						
						byte[] output;
						output = new byte[blockBytes];
						this.state.h.TransformBlock(this.jbl, 0, blockBytes, output, 0);
						this.state.e.u(output, blockBytes);
						if (blockBytes < this.bufferedLength) {
							// The leftover partial block moves to the front of jbl.
							FgL.lV(this.jbl, blockBytes, this.jbl, 0, this.bufferedLength - blockBytes);
							this.bufferedLength = this.bufferedLength - blockBytes;
						} else {
							this.bufferedLength = 0;
						}
					}
				} catch (Exception ex) {
					throw new CodedException(ex, 130, FgL.pH(130));
				}
			}
			// Only bytes beyond the last 22 are released; for example, 100 bytes in e puts 78 into
			// base.L and hashes them, keeping 22 for X.
			if (this.state.e.O() > 22) {
				FgL.lV(this.state.e.w(), 0, base.L, base.P, this.state.e.O() - 22);
				base.P = base.P + (this.state.e.O() - 22);
				try {
					FgL.f(this.A, this.state.e.w(), this.state.e.O() - 22);
				} catch (CryptographicException ex) {
					throw new CodedException(ex, 130, FgL.pH(130));
				}
				this.state.e.Sz(this.state.e.O() - 22);
			}
		}
		protected internal override   void zA() {
			
			// Encrypts the buffered plaintext in base.L while streaming; the prefix in state.L
			// goes first, only once, and is then cleared.
			GrowableByteBuffer joined;
			joined = new GrowableByteBuffer();
			byte[] data;
			data = base.L;
			int count;
			count = base.P;
			if (this.state.L.O() > 0) {
				joined.u(this.state.L.w(), this.state.L.O());
				this.state.L.D();
				joined.u(base.L, base.P);
				data = joined.w();
				count = joined.O();
			}
			
			int blockBytes;
			// Only whole blocks are hashed and encrypted: 18 prefix bytes plus 100 data bytes with
			// base.a = 16 gives 112 bytes now, with 6 carried over in base.L.
			blockBytes = count / base.a * base.a;
			if (blockBytes > 0) {
				
				byte[] output;
				output = new byte[blockBytes];
				try {
					FgL.f(this.A, data, blockBytes);
					this.state.h.TransformBlock(data, 0, blockBytes, output, 0);
				} catch (Exception ex) {
					throw new CodedException(ex, 123, FgL.pH(123));
				}
				
				this.J(output, blockBytes);
			}
			base.P = count - blockBytes;
			// The remainder is copied to the front of base.L for the next call or for zl.
			FgL.lV(data, blockBytes, base.L, 0, base.P);
		}
		protected internal override   void zl() {
			
			// Finishes encryption: hashes the remaining bytes and the trailer header, appends the
			// digest, and encrypts all of it as the final block.
			GrowableByteBuffer result;
			result = new GrowableByteBuffer();
			try {
				
				GrowableByteBuffer remaining;
				remaining = new GrowableByteBuffer();
				if (base.P > 0) {
					remaining.u(base.L, base.P);
					FgL.f(this.A, base.L, base.P);
				}
				
				byte[] trailer;
				trailer = new byte[2];
				trailer[0] = 211;
				trailer[1] = 20;
				FgL.r(this.A, trailer, 2);
				remaining.u(trailer, 2);
				FgL.v(this.A, remaining);
				result.SR(this.state.h.TransformFinalBlock(remaining.w(), 0, remaining.O()));
			} catch (Exception ex) {
				throw new CodedException(ex, 123, FgL.pH(123));
			}
			this.J(result.w(), result.O());
		}
		public override   string ToString() {
			base.ToString();
			((FRS)this).a.S("\r\n\tVersion: ");
			((FRS)this).a.T(this.a());
			((FRS)this).a.S("\r\n\tEncrypted Data: ");
			// While streaming, or when base.B() holds, the ciphertext is not dumped; streaming
			// shows T() as the length instead.
			if (this.H() || base.B()) {
				((FRS)this).a.S("[Dynamic Data]");
				if (this.H()) {
					((FRS)this).a.S(", len = ");
					((FRS)this).a.T(this.T());
				}
			} else {
				FgL.dd(this.m(), this.B(), ((FRS)this).a);
			}
			
			return ((FRS)this).a.i();
		}
		#endregion
	}
}
