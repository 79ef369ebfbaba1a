/*
 * Encrypts and decrypts a packet with no version byte and no integrity trailer, made of a random
 * prefix followed by the data, under a CFB transform. Setup mirrors FgS. S decrypts the header
 * with a zero IV and checks the repeated prefix bytes, while D builds the prefix and encrypts it
 * into base.r. Both then rebuild the transform, passing TextByteUtil.S of the ciphertext from
 * offset 2 where the zero IV was. All later data goes through that rebuilt transform. r and w
 * handle whole buffers, Vz streams decryption, and zA and zl stream encryption.
 */
using System;
using MelmeTro;
using System.Security.Cryptography;

namespace kwo170n {
	internal sealed class Fgd : FRv {
		#region Fields
		/// <summary>
		/// cipherSettings.A holds FgL.a(algorithm) / 8, the divisor for every whole-block
		/// calculation below; S or D must set it before Vz, zA or zl run.
		/// </summary>
		private JsonWriterState.q cipherSettings;
		/// <summary>
		/// Replaced once the prefix is handled, so all data goes through the second transform.
		/// </summary>
		private System.Security.Cryptography.ICryptoTransform transform;
		/// <summary>
		/// Ciphertext read while streaming but not yet decrypted, starting with the header bytes
		/// after the prefix.
		/// </summary>
		private GrowableByteBuffer pendingData;
		/// <summary>
		/// On decryption, holds the undecrypted header bytes after the prefix; on encryption, holds
		/// the plaintext prefix.
		/// </summary>
		private GrowableByteBuffer prefix;
		#endregion
		#region Constructors and Destructors
		public Fgd() {
			this.cipherSettings = new JsonWriterState.q();
			this.prefix = new GrowableByteBuffer();
			this.pendingData = new GrowableByteBuffer();
			base.r = new GrowableByteBuffer();
			r(9);
		}
		#endregion
		#region Methods
		public override  int VV() {
			int result;
			result = 0;
			return result;
		}
		public   byte[] y() {
			((FRS)this).E();
			byte[] result;
			result = base.r.w();
			return result;
		}
		public   int N() {
			((FRS)this).E();
			int result;
			result = base.r.O();
			return result;
		}
		public   void S(byte[] key, int reserved, int algorithmId) {
			try {
				SymmetricAlgorithm algorithm;
				algorithm = (SymmetricAlgorithm)FgL.K(algorithmId);
				FgL.L(algorithm, CipherMode.CFB);
				FgL.O(algorithm, PaddingMode.None);
				this.cipherSettings.A = FgL.a(algorithm) / 8;
				// The first transform uses an all-zero IV and serves only to check the prefix.
				this.transform = ColumnDescription.I<SymmetricAlgorithm>(algorithm, key, new byte[this.cipherSettings.A], 829, 790);
				
				int prefixLength;
				prefixLength = this.cipherSettings.A + 2;
				
				int length;
				// With cipherSettings.A = 8, 16 header bytes are read and the prefix is 10 bytes.
				length = this.cipherSettings.A * 2;
				
				byte[] header;
				header = new byte[length];
				if (this.H()) {
					int read;
					read = 0;
					read = this.Q(header, length);
					length = FgL.WO(length, read);
				} else {
					length = FgL.WO(length, ((FRS)this).O());
					FgL.lV(this.v(), 0, header, 0, length);
				}
				if (length < prefixLength) {
					throw new CodedException(130, "No enought data.");
				}
				
				GrowableByteBuffer decryptedHeader;
				decryptedHeader = new GrowableByteBuffer();
				
				byte[] output;
				output = new byte[length];
				this.transform.TransformBlock(header, 0, length, output, 0);
				decryptedHeader.SR(output);
				// The last two prefix bytes must repeat the two before them, the pattern D writes.
				if ((decryptedHeader.Sp(prefixLength - 3) != decryptedHeader.Sp(prefixLength - 1)) || (decryptedHeader.Sp(prefixLength - 4) != decryptedHeader.Sp(prefixLength - 2))) {
					throw new CodedException(130, "The key is invalid.");
				}
				// The data transform is rebuilt from the key and the ciphertext header at offset
				// 2, so the bytes after the prefix must be decrypted again with it rather than
				// taken from the first output.
				this.transform = ColumnDescription.I<SymmetricAlgorithm>(algorithm, key, TextByteUtil.S(header, 2, this.cipherSettings.A), 629, 606);
				// prefix stores the ciphertext header, not the decrypted one, and keeps only what
				// follows the prefix (6 bytes in the example).
				this.prefix.g(header, length);
				this.prefix.Sz(prefixLength);
				
				// When streaming, those ciphertext bytes become the start of pendingData so Vz
				// decrypts them first.
				if (this.H()) {
					this.pendingData.SN(this.prefix);
					this.prefix.D();
				}
			} catch (Exception ex) {
				throw new CodedException(ex, 130, FgL.pH(130));
			}
		}
		public   void r(byte[] key, int reserved, int algorithmId, GrowableByteBuffer output) {
			try {
				this.S(key, reserved, algorithmId);
				// Decryption restarts at offset A + 2 with the rebuilt transform, just after the
				// prefix.
				output.SR(this.transform.TransformFinalBlock(this.v(), this.cipherSettings.A + 2, ((FRS)this).O() - this.cipherSettings.A - 2));
			} catch (Exception ex) {
				throw new CodedException(ex, 130, FgL.pH(130));
			}
		}
		public   void D(byte[] key, int reserved, int algorithmId) {
			try {
				SymmetricAlgorithm algorithm;
				algorithm = (SymmetricAlgorithm)FgL.K(algorithmId);
				FgL.L(algorithm, CipherMode.CFB);
				FgL.O(algorithm, PaddingMode.None);
				this.cipherSettings.A = FgL.a(algorithm) / 8;
				
				GrowableByteBuffer randomPrefix;
				randomPrefix = new GrowableByteBuffer();
				// Prefix of A + 2 bytes whose last two repeat the two before them, which S checks.
				FgL.a(randomPrefix, this.cipherSettings.A + 2);
				randomPrefix.T(randomPrefix.O() - 1, randomPrefix.Sp(randomPrefix.O() - 3));
				randomPrefix.T(randomPrefix.O() - 2, randomPrefix.Sp(randomPrefix.O() - 4));
				this.prefix.SN(randomPrefix);
				this.transform = CreateEncryptorProxy.C<SymmetricAlgorithm>(algorithm, key, new byte[this.cipherSettings.A], 'z', 27);
				// base.r starts with the prefix encrypted under the zero-IV transform.
				base.r.SR(this.transform.TransformFinalBlock(this.prefix.w(), 0, this.prefix.O()));
				// The data transform takes the ciphertext just written, from offset 2, matching
				// what S does on decryption.
				this.transform = CreateEncryptorProxy.C<SymmetricAlgorithm>(algorithm, key, TextByteUtil.S(base.r.w(), 2, this.cipherSettings.A), 'Þ', 191);
			} catch (Exception ex) {
				throw new CodedException(ex, 130, FgL.pH(130));
			}
		}
		public   void w(byte[] key, int reserved, int algorithmId, byte[] data, int length) {
			try {
				this.D(key, reserved, algorithmId);
				// The data's ciphertext follows the prefix in base.r.
				base.r.D(this.transform.TransformFinalBlock(data, 0, length));
			} catch (Exception ex) {
				throw new CodedException(ex, 130, FgL.pH(130));
			}
		}
		protected internal override   void Vz() {
			// Unlike FgS, decrypted bytes go straight into L at P, with no tail held back because
			// there is no trailer.
			this.i = 0;
			this.P = 0;
			
			byte[] chunk;
			chunk = new byte[131072];
			bool finished;
			finished = !base.N();
			int read;
			read = this.Q(chunk, 131072);
			if (!finished && this.T() == 0) {
				finished = true;
			}
			if (read > 0) {
				this.pendingData.u(chunk, read);
			}
			
			if (this.pendingData.O() > 0) {
				try {
					int blockBytes;
					// With A = 8 and 20 pending bytes, 16 are decrypted now and 4 stay in
					// pendingData.
					blockBytes = this.pendingData.O() / this.cipherSettings.A * this.cipherSettings.A;
					
					GrowableByteBuffer decrypted;
					decrypted = new GrowableByteBuffer();
					// The final transform, which also takes a partial block, runs only once input
					// is finished and the whole blocks stay under 131072.
					if (finished && ((blockBytes + this.P) < 131072)) {
						decrypted.SR(this.transform.TransformFinalBlock(this.pendingData.w(), 0, this.pendingData.O()));
						this.pendingData.D();
						FgL.lV(decrypted.w(), 0, this.L, this.P, decrypted.O());
						this.P = this.P + decrypted.O();
					} else {
						this.transform.TransformBlock(this.pendingData.w(), 0, blockBytes, this.L, this.P);
						this.pendingData.Sz(blockBytes);
						this.P = this.P + blockBytes;
					}
				} catch (Exception ex) {
					throw new CodedException(ex, 130, FgL.pH(130));
				}
			}
		}
		protected internal override   void zA() {
			// D already encrypted the prefix into base.r, so streaming encryption just discards
			// it.
			if (this.prefix.O() > 0) {
				this.prefix.D();
			}
			
			int blockBytes;
			// For example, with A = 8 and P = 21, 16 bytes are encrypted now and 5 are kept.
			blockBytes = this.P / this.cipherSettings.A * this.cipherSettings.A;
			if (blockBytes > 0) {
				
				byte[] output;
				output = new byte[blockBytes];
				try {
					this.transform.TransformBlock(this.L, 0, blockBytes, output, 0);
				} catch (Exception ex) {
					throw new CodedException(ex, 123, FgL.pH(123));
				}
				
				this.J(output, blockBytes);
			}
			this.P = this.P - blockBytes;
			// The remainder moves to the front of L for the next call or for zl.
			FgL.lV(this.L, blockBytes, this.L, 0, this.P);
		}
		protected internal override   void zl() {
			
			GrowableByteBuffer result;
			result = new GrowableByteBuffer();
			try {
				
				GrowableByteBuffer remaining;
				remaining = new GrowableByteBuffer();
				// Whatever is left, possibly nothing, goes through the final transform.
				if (this.P > 0) {
					remaining.u(this.L, this.P);
				}
				result.SR(this.transform.TransformFinalBlock(remaining.w(), 0, remaining.O()));
			} catch (Exception ex) {
				throw new CodedException(ex, 123, FgL.pH(123));
			}
			this.J(result.w(), result.O());
		}
		protected internal override   void zY(GrowableByteBuffer output) {
			// An empty ciphertext is rejected with code 113 unless B() holds.
			if (!this.B() && (base.r.O() <= 0)) {
				throw new CodedException(113, FgL.pH(113));
			}
			output.u(base.r.w(), base.r.O());
		}
		protected internal override   void VF() {
			// The whole body is ciphertext; unlike FgS, there is no version byte to read.
			base.r.D();
			this.N(base.r, -1);
		}
		public override   string ToString() {
			base.ToString();
			((FRS)this).a.S("\r\n\tEncrypted Data: ");
			// While streaming, or when B() holds, the ciphertext is not dumped; streaming shows
			// T() as the length instead.
			if (this.H() || this.B()) {
				((FRS)this).a.S("[Dynamic Data]");
				if (this.H()) {
					((FRS)this).a.S(", len = ");
					((FRS)this).a.T(this.T());
				}
			} else {
				FgL.dd(this.v(), ((FRS)this).O(), ((FRS)this).a);
			}
			
			return ((FRS)this).a.i();
		}
		#endregion
	}
}
