/*
 * Holds a DSA key as separate ByteBuffer3 values for P, Q, G, Y and the private X, with G, Y and
 * the private-export buffer kept on the ixj object. Setters go through AssignBuffer, which checks
 * the offset and length before storing. Text imports are first checked by ValidateKeyText, then
 * sent to PEM decoding or to DecodeParameters, and both paths end in ImportParameters. Exports
 * fill a DSAParameters through ExportParameters and render it in one of three forms chosen by the
 * encoding mode.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	/*
		* A holder for a DSA key. This kind of key is used with the DSA 
		* algorithm that only supports digital signatures, and not public key 
		* encryption.
	*/
	internal sealed partial class DsaKeyData : KeyBase
	{
		// DSA parameter 'P'
		private ByteBuffer3 primeP;
		// DSA parameter 'Q'
		private ByteBuffer3 subprimeQ;
		// DSA private key value 'X'
		private ByteBuffer3 privateX;
		/// <summary>
		/// Used only by ExportPublicKey; ExportPrivateKey writes into ixj.Q instead, so the two
		/// exports do not share an output buffer.
		/// </summary>
		private ByteBuffer3 exportBuffer;
		/// <summary>
		/// Encoding mode read by both exports: 0 selects ExportStored, 2 selects ExportRaw, and any
		/// other value selects ExportBlob. The default constructor sets it to 0.
		/// </summary>
		private int _KeyType;

		/// <summary>
		/// ixj must be created before its P, f and Q buffers are assigned, and Reset must run after
		/// every buffer exists because it calls l() on all seven.
		/// </summary>
		public DsaKeyData()
		{
			ixj = new AesGcmCipher.AesGcmDecryptor.GcmDecryptState();
			primeP = new ByteBuffer3();
			subprimeQ = new ByteBuffer3();
			ixj.P = new ByteBuffer3();
			ixj.f = new ByteBuffer3();
			privateX = new ByteBuffer3();
			exportBuffer = new ByteBuffer3();
			ixj.Q = new ByteBuffer3();
			this.Reset();
			this.SetEncodingMode(0);
		}

		/// <summary>
		/// Stores the arrays with F directly rather than through the setters, so AssignBuffer's
		/// null and range handling does not apply here.
		/// </summary>
		public DsaKeyData(byte[] p, byte[] q, byte[] g, byte[] y) : this()
		{
			primeP.F(p);
			subprimeQ.F(q);
			ixj.P.F(g);
			ixj.f.F(y);
		}

		public DsaKeyData(byte[] p, byte[] q, byte[] g, byte[] y, byte[] x)
		: this()
		{
			primeP.F(p);
			subprimeQ.F(q);
			ixj.P.F(g);
			ixj.f.F(y);
			privateX.F(x);
		}

		/// <summary>
		/// G is kept in ixj.P and Y in ixj.f, not in fields of this class.
		/// </summary>
		public byte[] GetG()
		{
			return this.ReadBuffer(ixj.P);
		}
		public void SetG(byte[] value)
		{
			this.AssignBuffer(ixj.P, value, 0, value == null ? 0: value.Length);
		}
		public void SetG(byte[] value, int offset, int length)
		{
			this.AssignBuffer(ixj.P, value, offset, length);
		}

		/// <summary>
		/// Returns the P buffer, whatever the name says.
		/// </summary>
		public byte[] ContributorUri()
		{
			return this.ReadBuffer(primeP);
		}
		public void SetP(byte[] value)
		{
			this.AssignBuffer(primeP, value, 0, value == null ? 0: value.Length);
		}
		public void SetP(byte[] value, int offset, int length)
		{
			this.AssignBuffer(primeP, value, offset, length);
		}

		/// <summary>
		/// Returns the Q buffer.
		/// </summary>
		public byte[] GetPassword()
		{
			return this.ReadBuffer(subprimeQ);
		}
		public void SetQ(byte[] value)
		{
			this.AssignBuffer(subprimeQ, value, 0, value == null ? 0: value.Length);
		}
		public void SetQ(byte[] value, int offset, int length)
		{
			this.AssignBuffer(subprimeQ, value, offset, length);
		}

		public byte[] GetX()
		{
			return this.ReadBuffer(privateX);
		}
		public void SetX(byte[] value)
		{
			this.AssignBuffer(privateX, value, 0, value == null ? 0: value.Length);
		}
		public void SetX(byte[] value, int offset, int length)
		{
			this.AssignBuffer(privateX, value, offset, length);
		}

		public byte[] GetY()
		{
			return this.ReadBuffer(ixj.f);
		}
		public void SetY(byte[] value)
		{
			this.AssignBuffer(ixj.f, value, 0, value == null ? 0: value.Length);
		}
		public void SetY(byte[] value, int offset, int length)
		{
			this.AssignBuffer(ixj.f, value, offset, length);
		}

		public int GetEncodingMode()
		{
			return _KeyType;
		}
		public void SetEncodingMode(int mode)
		{
			_KeyType = mode;
		}

		/// <summary>
		/// An empty key gives "" and not an exception. For a non-empty key, mode 0 goes to
		/// ExportStored, 2 to ExportRaw and anything else to ExportBlob.
		/// </summary>
		public string ExportPublicKey()
		{
			if (this.IsEmpty())
			{
				return "" ;
			}
			
			exportBuffer.l();
			
			if (_KeyType == 0)
			{
				this.ExportStored(false, exportBuffer);
			}
			else if (_KeyType == 2)
			{
				this.ExportRaw(false, exportBuffer);
			}
			else 
			{
				this.ExportBlob(false, exportBuffer);
			}
			
			return exportBuffer.o();
		}
		/// <summary>
		/// Null or empty text is ignored. Any other text that fails ValidateKeyText throws code 122
		/// before any decoding is attempted.
		/// </summary>
		public void ImportPublicKey(string key)
		{
			if (key == null || key.Length <= 0)
			{
				return;
			}
			
			ValidateKeyText(key, false);
			
			if (SignatureCryptoHelper.IsPemEncoded(key))
			{
				DecodeAndImport(key, false);
			}
			else
			{
				ImportEncoded(key, false);
			}
		}

		/// <summary>
		/// Returns "" when there is no X, because HasPublicKeyOnly also covers the empty case.
		/// </summary>
		public string ExportPrivateKey()
		{
			if (this.HasPublicKeyOnly())
			{
				return "" ;
			}
			
			ixj.Q.l();
			
			if (_KeyType == 0)
			{
				this.ExportStored(true, ixj.Q);
			}
			else if (_KeyType == 2)
			{
				this.ExportRaw(true, ixj.Q);
			}
			else 
			{
				this.ExportBlob(true, ixj.Q);
			}
			
			return ixj.Q.o();
		}
		public void ImportPrivateKey(string key)
		{
			if (key == null || key.Length <= 0)
			{
				return;
			}
			
			ValidateKeyText(key, true);
			
			if (SignatureCryptoHelper.IsPemEncoded(key))
			{
				DecodeAndImport(key, true);
			}
			else {
				ImportEncoded(key, true);
			}
		}

		public void ImportParameters(System.Security.Cryptography.DSAParameters dsaParameters)
		{
			ImportParameters(dsaParameters, true);
		}
		/// <summary>
		/// X is set only when toPrivate is true. Otherwise X keeps its earlier content, and that
		/// content is still trimmed below.
		/// </summary>
		public void ImportParameters(System.Security.Cryptography.DSAParameters dsaParameters, bool toPrivate)
		{
			SetP(dsaParameters.P);
			SetQ(dsaParameters.Q);
			SetG(dsaParameters.G);
			SetY(dsaParameters.Y);
			
			if (toPrivate)
			{
				SetX(dsaParameters.X);
			}
			
			// A null parameter reaches AssignBuffer as length 0, so the buffer is passed to l()
			// and not stored.
			SignatureCryptoHelper.TrimLeadingZeros(primeP);
			SignatureCryptoHelper.TrimLeadingZeros(subprimeQ);
			SignatureCryptoHelper.TrimLeadingZeros(ixj.P);
			SignatureCryptoHelper.TrimLeadingZeros(ixj.f);
			SignatureCryptoHelper.TrimLeadingZeros(privateX);
		}
		public void ExportParameters(ref System.Security.Cryptography.DSAParameters dsaParameters)
		{
			ExportParameters(ref dsaParameters, true);
		}
		/// <summary>
		/// Only buffers whose Q() is above 0 are written, so fields already present in the passed
		/// struct are kept for empty buffers. X is added only when fromPrivate is true.
		/// </summary>
		public void ExportParameters(ref System.Security.Cryptography.DSAParameters dsaParameters, bool fromPrivate)
		{
			if (primeP.Q() > 0)
			{
				dsaParameters.P = this.ContributorUri();
			}
			if (subprimeQ.Q() > 0)
			{
				dsaParameters.Q = this.GetPassword();
			}
			if (ixj.P.Q() > 0)
			{
				dsaParameters.G = GetG();
			}
			if (ixj.f.Q() > 0)
			{
				dsaParameters.Y = this.GetY();
			}
			if (fromPrivate && privateX.Q() > 0)
			{
				dsaParameters.X = GetX();
			}

			// Runs after all fields are filled, so callers receive whatever J leaves in the
			// struct.
			CertificateKeyExtractor.J(ref dsaParameters);
		}
		public void Reset()
		{
			primeP.l();
			subprimeQ.l();
			ixj.P.l();
			ixj.f.l();
			privateX.l();
			exportBuffer.l();
			ixj.Q.l();
		}

		public bool IsEmpty()
		{
			return (primeP.Q() <= 0 && subprimeQ.Q() <= 0
			&& ixj.P.Q() <= 0 && ixj.f.Q() <= 0
			&& privateX.Q() <= 0);
		}
		/// <summary>
		/// True for an empty key as well as for a key with P, Q, G or Y but no X.
		/// </summary>
		public bool HasPublicKeyOnly()
		{
			return (this.IsEmpty() || privateX.Q() <= 0);
		}
		/// <summary>
		/// Copies P, G, Q and Y only. This object's X and export buffers keep their values.
		/// </summary>
		public void CopyFrom(DsaKeyData other)
		{
			primeP.B(other.primeP.r(), other.primeP.Q());
			ixj.P.B(
				other.ixj.P.r(), other.ixj.P.Q());
			subprimeQ.B(other.subprimeQ.r(), other.subprimeQ.Q());
			ixj.f.B(
				other.ixj.f.r(), other.ixj.f.Q());
		}
		/// <summary>
		/// MemberwiseClone copies the references, so the clone and the original share the same
		/// ByteBuffer3 objects and the same ixj.
		/// </summary>
		public override Object Clone()
		{
			return base.MemberwiseClone();
		}

		private byte[] ReadBuffer(ByteBuffer3 buffer)
		{
			return buffer.r();
		}
		/// <summary>
		/// Null or a non-positive length resets the buffer with l(). Otherwise the range must fit:
		/// for example, value length 10 with offset 4 and length 8 gives 12 &gt; 10 and throws code
		/// 105.
		/// </summary>
		private void AssignBuffer(ByteBuffer3 buffer, byte[] value, int offset, int length)
		{
			if ( ! (value != null && length > 0))
			{
				buffer.l();
			}
			else if ((offset + length) > value.Length)
			{
				throw new OpmlException(105, "DSA key parameters incorrect.");
			}
			else
			{
				buffer.F(BufferHelper.F(value, offset, length));
			}
		}

		private void ExportStored(bool withPrivate, 
		ByteBuffer3 xbt)
		{
			System.Security.Cryptography.DSAParameters  p = new
			System.Security.Cryptography.DSAParameters();
			this.ExportParameters(ref p, withPrivate);
			StoreParameters(p, xbt);
		}

		/// <summary>
		/// The ByteBuffer3 only gates on Q() &gt; 0. Decoding is done on the original string.
		/// </summary>
		private void ImportEncoded(string key, bool toPrivate)
		{
			ByteBuffer3 xbt = new ByteBuffer3();
			xbt.x(key);
			if (xbt.Q() > 0)
			{
				System.Security.Cryptography.DSAParameters  dsaParameters  = 
				DecodeParameters(key);
				ImportParameters(dsaParameters , toPrivate);
			}
		}

		/// <summary>
		/// Unlike ExportStored and ExportRaw, this path throws code 102 when the key is empty.
		/// </summary>
		public void ExportBlob(bool withPrivate, ByteBuffer3 xbt)
		{
			if (this.IsEmpty())
			{
				throw new OpmlException(102, "No Key specified.");
			}
			System.Security.Cryptography.DSAParameters  dsaParameters  = new
			System.Security.Cryptography.DSAParameters();
			this.ExportParameters(ref dsaParameters , withPrivate);
			xbt.x(CertificateKeyExtractor.P(dsaParameters , withPrivate));
		}

		/// <summary>
		/// Used for PEM text. It differs from DecodeParameters only in the first CertificateHolder
		/// argument, 17 here against 7 there.
		/// </summary>
		public void DecodeAndImport(string key, bool toPrivate)
		{
			System.Security.Cryptography.DSAParameters  dsaParameters  = 
			(System.Security.Cryptography.DSAParameters) CertificateKeyExtractor.U(new CertificateHolder(17,
			key, "", "*"));
			this.ImportParameters(dsaParameters , toPrivate);
		}
		public void ExportRaw(bool withPrivate, ByteBuffer3 xbt)
		{
			System.Security.Cryptography.DSAParameters  dsaParameters  = new
			System.Security.Cryptography.DSAParameters();
			this.ExportParameters(ref dsaParameters , withPrivate);
			xbt.x(CertificateKeyExtractor.hv(dsaParameters ));
		}

		/// <summary>
		/// Private text passes on either "BEGIN ... PRIVATE" prefix, or on "&lt;DSAKeyValue&gt;"
		/// when an X element is also found. Public text passes on any of its three prefixes.
		/// </summary>
		private void ValidateKeyText(string key, bool isPrivate)
		{
			bool valid = false;

			ByteBuffer3 sb = new ByteBuffer3();
			sb.x(key);
			sb.e();

			if (isPrivate) 
			{
				string prefix1 = "-----BEGIN DSA PRIVATE";
				string prefix2 = "-----BEGIN PRIVATE";
				string prefix3 = "<DSAKeyValue>";
				valid = sb.hl(prefix1) || sb.hl(prefix2);

				// XML without an X element is rejected as a private key, even though it could be
				// accepted by the public check.
				if ( ! valid && sb.hl(prefix3) )
				{
					valid = sb.hi("<X>") > 0
						|| sb.hi("<x>") > 0;
				}
				
			}
			else 
			{
				string prefix1 = "-----BEGIN DSA";
				string prefix2 = "-----BEGIN PUBLIC";
				string prefix3 = "<DSAKeyValue>";
				valid = sb.hl(prefix1) || sb.hl(prefix2)
					|| sb.hl(prefix3);
			}

			if ( ! valid )
			{
				throw new OpmlException(122, "The specified key is invalid.");
			}
		}

		public static void StoreParameters(System.Security.Cryptography.DSAParameters dsaParameters , ByteBuffer3 xbt)
		{
			xbt.l(CertificateKeyExtractor.hD(dsaParameters));
		}
		/// <summary>
		/// Used by ImportEncoded for text that is not PEM.
		/// </summary>
		public static System.Security.Cryptography.DSAParameters DecodeParameters(string key)
		{
			return (System.Security.Cryptography.DSAParameters) CertificateKeyExtractor.U(new
			CertificateHolder(7, key, "", "*"));
		}
	}
}
