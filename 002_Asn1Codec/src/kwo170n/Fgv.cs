/*
 * Holds a version 4 packet carrying a symmetric algorithm id, an Fgw object and optional encrypted
 * session key bytes in A. K passes the passphrase and FgL.pS(T) to the Fgw object, which fills
 * sessionKey. When A has bytes, those are decrypted in CFB with a zero IV under that key and
 * replace sessionKey. zY and VF write and read the fields in the same order: version, algorithm,
 * Fgw, then A.
 */
using System;
using MelmeTro;
using System.Security.Cryptography;

namespace kwo170n {
	internal sealed class Fgv : FRS {
		#region Fields
		private niE.acy keyInfo;
		#endregion
		#region Constructors and Destructors
		public Fgv() {
			this.keyInfo = new niE.acy();
			
			Fgw stringToKey;
			stringToKey = new Fgw();
			this.keyInfo.t = stringToKey;
			this.A = new GrowableByteBuffer();
			r(3);
			
			int version;
			version = 4;
			this.keyInfo.j = version;
			// The algorithm id defaults to 3 until a(byte) or VF changes it.
			this.T = 3;
		}
		#endregion
		#region Methods
		public   int P() {
			this.E();
			int result;
			result = this.keyInfo.j;
			return result;
		}
		public   byte u() {
			byte result;
			result = this.T;
			return result;
		}
		public   void a(byte algorithmId) {
			
			bool changed;
			changed = this.T != algorithmId;
			// vR runs only when the id actually changes.
			if (changed) {
				this.T = algorithmId;
				this.vR();
			}
		}
		public   Fgw L() {
			this.E();
			
			Fgw result;
			result = this.keyInfo.t;
			
			return result;
		}
		public   byte[] i() {
			this.E();
			byte[] result;
			result = this.A.w();
			return result;
		}
		public   int r() {
			this.E();
			int result;
			result = this.A.O();
			return result;
		}
		public   void K(string passphrase, GrowableByteBuffer sessionKey) {
			try {
				this.L().y(sessionKey, passphrase, FgL.pS(this.T));
				// With no encrypted bytes, the key filled in by the Fgw object is used as the
				// session key itself.
				if (((this.i() != null) && (this.r() > 0))) {
					
					SymmetricAlgorithm algorithm;
					algorithm = (SymmetricAlgorithm)FgL.K(this.T);
					FgL.L(algorithm, CipherMode.CFB);
					FgL.O(algorithm, PaddingMode.None);
					
					ICryptoTransform decryptor;
					decryptor = ColumnDescription.I<SymmetricAlgorithm>(algorithm, sessionKey.w(), new byte[FgL.a(algorithm) / 8], 367, 324);
					sessionKey.SR(decryptor.TransformFinalBlock(this.i(), 0, this.r()));
				}
			} catch (Exception ex) {
				throw new CodedException(ex, 130, FgL.pH(130));
			}
		}
		protected internal override   void zY(GrowableByteBuffer output) {
			FRS.O(output, this.keyInfo.j, 1);
			FRS.O(output, this.T & 255, 1);
			FRS.K(output, this.keyInfo.t);
			if (this.A.O() >= 0) {
				output.u(this.A.w(), this.A.O());
			}
		}
		protected internal override   void VF() {
			this.keyInfo.j = this.B(1);
			this.T = (byte)this.B(1);
			this.C(this.keyInfo.t);
			this.A.D();
			this.N(this.A, -1);
			// The version is checked only after all fields have been read.
			if ((this.keyInfo.j != 4)) {
				GrowableByteBuffer message;
				message = new GrowableByteBuffer();
				message.m("Do not support version ");
				message.T(this.keyInfo.j);
				message.S(" symmetric key encrypted session key packet.");
				throw new CodedException(108, message.i());
			}
		}
		public override   string ToString() {
			base.ToString();
			base.a.S("\r\n\tVersion: ");
			base.a.T(this.P());
			base.a.S("\r\n\tSymmetric Algorithm: ");
			base.a.S(FgL.Qx(this.u()));
			base.a.S("\r\n\tS2K: ");
			base.a.S(nXk.Y<object>(this.keyInfo.t, 812, '͡'));
			base.a.S("\r\n\tEncrypted Session Key: ");
			FgL.dd(this.i(), this.r(), base.a);
			
			return base.a.i();
		}
		#endregion
	}
}
