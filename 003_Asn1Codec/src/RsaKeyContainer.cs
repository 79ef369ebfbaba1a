using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// RSA key class.
	/// </summary>
	internal sealed class RsaKeyContainer : ConnectionBase
	{
		private ByteBuffer dq;

		private ByteBuffer inverseQ;

		private int keyFormat;

		private RsaKeyFromParameters.KeyComponents components;

		/// <summary>
		/// Create or initialize a new instance of <see cref="T:Asn1Codec.RsaKeyContainer" />.
		/// </summary>
		public RsaKeyContainer()
		{
			CreateBuffers();
			ClearKeys();
			keyFormat = 0;
		}

		private void CreateBuffers()
		{
			components = new RsaKeyFromParameters.KeyComponents();
			components.Exponent = new ByteBuffer();
			ThirdLink = new ByteBuffer();
			components.Modulus = new ByteBuffer();
			components.PrivateExponentPart = new ByteBuffer();
			components.PrimeP = new ByteBuffer();
			dq = new ByteBuffer();
			inverseQ = new ByteBuffer();
			FourthLink = new ByteBuffer();
			components.PrimeQ = new ByteBuffer();
			components.InverseQ = new ByteBuffer();
		}

		/// <summary>
		/// Create or initialize a new instance of <see cref="T:Asn1Codec.RsaKeyContainer" />.
		/// </summary>
		/// <param name="modulus">The byte array of modulus.</param>
		/// <param name="publicExponent">The byte array of public exponent.</param>
		public RsaKeyContainer(byte[] modulus, byte[] publicExponent)
			: this()
		{
			ThirdLink.u(modulus);
			components.Exponent.u(publicExponent);
		}

		/// <summary>
		/// Create or initialize a new instance of <see cref="T:Asn1Codec.RsaKeyContainer" />.
		/// </summary>
		/// <param name="modulus">The byte array of modulus.</param>
		/// <param name="privateExponent">The byte array of private exponent D.</param>
		/// <param name="privateP">The byte array of private P.</param>
		/// <param name="privateQ">The byte array of private Q.</param>
		/// <param name="privateDP">The byte array of private DP.</param>
		/// <param name="privateDQ">The byte array of private DQ.</param>
		public RsaKeyContainer(byte[] modulus, byte[] privateExponent, byte[] privateP, byte[] privateQ, byte[] privateDP, byte[] privateDQ)
			: this()
		{
			ThirdLink.u(modulus);
			FourthLink.u(privateExponent);
			components.Modulus.u(privateP);
			components.PrivateExponentPart.u(privateQ);
			components.PrimeP.u(privateDP);
			dq.u(privateDQ);
		}

		/// <summary>
		/// Get the byte array of public exponent.
		/// </summary>
		/// <returns>The byte array of public exponent.</returns>
		public byte[] GetOsMajor()
		{
			object obj = ToBytes(components.Exponent);
			return obj as byte[];
		}

		/// <summary>
		/// Set the byte array of public exponent.
		/// </summary>
		/// <param name="value">The byte array of public exponent.</param>
		public void SetExponent(byte[] value)
		{
			StoreRange(components.Exponent, value, 0, (value != null) ? value.Length : 0);
		}

		/// <summary>
		/// Set the byte array of public exponent.
		/// </summary>
		/// <param name="value">The byte array of public exponent.</param>
		/// <param name="index">The starting position for value.</param>
		/// <param name="count">The number of bytes value.</param>
		public void SetExponentRange(byte[] value, int index, int count)
		{
			StoreRange(components.Exponent, value, index, count);
		}

		/// <summary>
		/// Get the byte array of modulus.
		/// </summary>
		/// <returns>The byte array of modulus.</returns>
		public byte[] GetModulus()
		{
			object obj = ToBytes(ThirdLink);
			return obj as byte[];
		}

		/// <summary>
		/// Set the byte array of modulus.
		/// </summary>
		/// <param name="value">The byte array of modulus.</param>
		public void SetModulus(byte[] value)
		{
			StoreRange(ThirdLink, value, 0, (value != null) ? value.Length : 0);
		}

		/// <summary>
		/// Set the byte array of modulus.
		/// </summary>
		/// <param name="value">The byte array of modulus.</param>
		/// <param name="index">The starting position for value.</param>
		/// <param name="count">The number of bytes value.</param>
		public void SetModulusRange(byte[] value, int index, int count)
		{
			StoreRange(ThirdLink, value, index, count);
		}

		/// <summary>
		/// Get the byte array of private Q.
		/// </summary>
		/// <returns>The byte array of private Q.</returns>
		public byte[] GetQ()
		{
			object obj = ToBytes(components.PrivateExponentPart);
			return obj as byte[];
		}

		/// <summary>
		/// Set the byte array of private Q.
		/// </summary>
		/// <param name="value">The byte array of private Q.</param>
		public void SetQ(byte[] value)
		{
			StoreRange(components.PrivateExponentPart, value, 0, (value != null) ? value.Length : 0);
		}

		/// <summary>
		/// Set the byte array of private Q.
		/// </summary>
		/// <param name="value">The byte array of private Q.</param>
		/// <param name="index">The starting position for value.</param>
		/// <param name="count">The number of bytes value.</param>
		public void SetQRange(byte[] value, int index, int count)
		{
			StoreRange(components.PrivateExponentPart, value, index, count);
		}

		/// <summary>
		/// Get the byte array of private P.
		/// </summary>
		/// <returns>The byte array of private P.</returns>
		public byte[] GetP()
		{
			object obj = ToBytes(components.Modulus);
			return obj as byte[];
		}

		/// <summary>
		/// Set the byte array of private P.
		/// </summary>
		/// <param name="value">The byte array of private P.</param>
		public void SetP(byte[] value)
		{
			StoreRange(components.Modulus, value, 0, (value != null) ? value.Length : 0);
		}

		/// <summary>
		/// Set the byte array of private P.
		/// </summary>
		/// <param name="value">The byte array of private P.</param>
		/// <param name="index">The starting position for value.</param>
		/// <param name="count">The number of bytes value.</param>
		public void SetPRange(byte[] value, int index, int count)
		{
			StoreRange(components.Modulus, value, index, count);
		}

		/// <summary>
		/// Get the byte array of private DP.
		/// </summary>
		/// <returns>The byte array of private DP.</returns>
		public byte[] GetDP()
		{
			object obj = ToBytes(components.PrimeP);
			return obj as byte[];
		}

		/// <summary>
		/// Set the byte array of private DP.
		/// </summary>
		/// <param name="value">The byte array of private DP.</param>
		public void SetDP(byte[] value)
		{
			StoreRange(components.PrimeP, value, 0, (value != null) ? value.Length : 0);
		}

		/// <summary>
		/// Set the byte array of private DP.
		/// </summary>
		/// <param name="value">The byte array of private DP.</param>
		/// <param name="index">The starting position for value.</param>
		/// <param name="count">The number of bytes value.</param>
		public void SetDPRange(byte[] value, int index, int count)
		{
			StoreRange(components.PrimeP, value, index, count);
		}

		/// <summary>
		/// Get the byte array of private DQ.
		/// </summary>
		/// <returns>The byte array of private DQ.</returns>
		public byte[] GetTag()
		{
			object obj = ToBytes(dq);
			return obj as byte[];
		}

		/// <summary>
		/// Set the byte array of private DQ.
		/// </summary>
		/// <param name="value">The byte array of private DQ.</param>
		public void SetDQ(byte[] value)
		{
			StoreRange(dq, value, 0, (value != null) ? value.Length : 0);
		}

		/// <summary>
		/// Set the byte array of private DQ.
		/// </summary>
		/// <param name="value">The byte array of private DQ.</param>
		/// <param name="index">The starting position for value.</param>
		/// <param name="count">The number of bytes value.</param>
		public void SetDQRange(byte[] value, int index, int count)
		{
			StoreRange(dq, value, index, count);
		}

		/// <summary>
		/// Get the byte array of private InverseQ.
		/// </summary>
		/// <returns>The byte array of private InverseQ.</returns>
		public byte[] GetDnTag()
		{
			object obj = ToBytes(inverseQ);
			return obj as byte[];
		}

		/// <summary>
		/// Set the byte array of private InverseQ.
		/// </summary>
		/// <param name="value">The byte array of private InverseQ.</param>
		public void SetInverseQ(byte[] value)
		{
			StoreRange(inverseQ, value, 0, (value != null) ? value.Length : 0);
		}

		/// <summary>
		/// Set the byte array of private InverseQ.
		/// </summary>
		/// <param name="value">The byte array of private InverseQ.</param>
		/// <param name="index">The starting position for value.</param>
		/// <param name="count">The number of bytes value.</param>
		public void SetInverseQRange(byte[] value, int index, int count)
		{
			StoreRange(inverseQ, value, index, count);
		}

		/// <summary>
		/// Get the byte array of private D to perform the private key operation.
		/// </summary>
		/// <returns>The byte array of private D to perform the private key operation.</returns>
		public byte[] GetD()
		{
			object obj = ToBytes(FourthLink);
			return obj as byte[];
		}

		/// <summary>
		/// Set the byte array of private D to perform the private key operation.
		/// </summary>
		/// <param name="value">The byte array of private D to perform the private key operation.</param>
		public void SetD(byte[] value)
		{
			StoreRange(FourthLink, value, 0, (value != null) ? value.Length : 0);
		}

		/// <summary>
		/// Set the byte array of private D to perform the private key operation.
		/// </summary>
		/// <param name="value">The byte array of private D to perform the private key operation.</param>
		/// <param name="index">The starting position for value.</param>
		/// <param name="count">The number of bytes value.</param>
		public void SetDRange(byte[] value, int index, int count)
		{
			StoreRange(FourthLink, value, index, count);
		}

		/// <summary>
		/// Get the key text format.
		/// </summary>
		/// <returns>Key text format.</returns>
		public int GetKeyFormat()
		{
			int result = keyFormat;
			return result;
		}

		/// <summary>
		/// Set the key text format.
		/// </summary>
		/// <param name="value">Key text format.</param>
		public void SetKeyFormat(int value)
		{
			keyFormat = value;
		}

		/// <summary>
		/// Get the RSA public key as text.
		/// </summary>
		/// <returns>RSA public key text, or an empty string if there is no key.</returns>
		public string ExportPublicKey()
		{
			string result;
			if (IsEmpty())
			{
				result = "";
			}
			else
			{
				// The buffer is cleared first so the text from an earlier export is not kept under
				// the new one.
				components.PrimeQ.K();
				// Format 0 writes a key blob, format 2 writes PEM, and every other value,
				// including 1, falls through to XML.
				if (keyFormat == 0)
				{
					ExportBlob(false, components.PrimeQ);
				}
				else if (keyFormat == 2)
				{
					ExportPem(false, components.PrimeQ);
				}
				else
				{
					FillXmlBuffer(false, components.PrimeQ);
				}
				result = components.PrimeQ.Q();
			}
			return result;
		}

		/// <summary>
		/// Set the RSA public key from text.
		/// </summary>
		/// <param name="value">RSA public key text.</param>
		public void ImportPublicKey(string value)
		{
			// Null or empty text is ignored and leaves the current key as it is; no exception is
			// raised.
			if (value == null || StringUtil.LengthOf<string>(value, 792, 827) <= 0)
			{
				return;
			}
			// Text that starts with no recognised header throws before any key part is changed.
			ValidateKeyText(value, false);
			if (BufferUtil.W(value))
			{
				ImportXmlKey(value, false);
			}
			else
			{
				ImportKeyText(value, false);
			}
		}

		/// <summary>
		/// Get the RSA private key as text.
		/// </summary>
		/// <returns>RSA private key text, or an empty string if there is no private key.</returns>
		public string ExportPrivateKey()
		{
			string result;
			if (IsIncomplete())
			{
				result = "";
			}
			else
			{
				// This buffer holds private key text apart from the public export buffer, so
				// exporting one never overwrites the text of the other.
				components.InverseQ.K();
				if (keyFormat == 0)
				{
					ExportBlob(true, components.InverseQ);
				}
				else if (keyFormat == 2)
				{
					ExportPem(true, components.InverseQ);
				}
				else
				{
					FillXmlBuffer(true, components.InverseQ);
				}
				result = components.InverseQ.Q();
			}
			return result;
		}

		/// <summary>
		/// Set the RSA private key from text.
		/// </summary>
		/// <param name="value">RSA private key text.</param>
		public void ImportPrivateKey(string value)
		{
			// As with the public key, null or empty text returns at once without changing the key.
			if (value == null || StringUtil.LengthOf<string>(value, 780, 815) <= 0)
			{
				return;
			}
			// Private text must carry a private PEM header, or be XML that holds a D element.
			ValidateKeyText(value, true);
			if (BufferUtil.W(value))
			{
				ImportXmlKey(value, true);
			}
			else
			{
				ImportKeyText(value, true);
			}
		}

		/// <summary>
		/// Import the RSA key.
		/// </summary>
		/// <param name="rsaParameters">RSA key.</param>
		public void ImportParameters(RSAParameters rsaParameters)
		{
			ImportParameters(rsaParameters, true);
		}

		/// <summary>
		/// Import the RSA key.
		/// </summary>
		/// <param name="rsaParameters">RSA key.</param>
		/// <param name="hasPrivate">Is there a private key?</param>
		public void ImportParameters(RSAParameters rsaParameters, bool hasPrivate)
		{
			SetExponent(rsaParameters.Exponent);
			SetModulus(rsaParameters.Modulus);
			if (hasPrivate)
			{
				SetD(rsaParameters.D);
				SetP(rsaParameters.P);
				SetQ(rsaParameters.Q);
				SetDP(rsaParameters.DP);
				SetDQ(rsaParameters.DQ);
				SetInverseQ(rsaParameters.InverseQ);
			}
		}

		/// <summary>
		/// Export the RSA key.
		/// </summary>
		/// <param name="rsaParameters">RSA key.</param>
		public void ExportParameters(ref RSAParameters rsaParameters)
		{
			ExportParameters(ref rsaParameters, true);
		}

		/// <summary>
		/// Export the RSA key.
		/// </summary>
		/// <param name="rsaParameters">RSA key.</param>
		/// <param name="hasPrivate">Is there a private key?</param>
		public void ExportParameters(ref RSAParameters rsaParameters, bool hasPrivate)
		{
			// Empty parts are skipped, so fields of the caller's structure that are already set
			// keep their values instead of being set to null.
			if (components.Exponent.S() > 0)
			{
				rsaParameters.Exponent = GetOsMajor();
			}
			if (ThirdLink.S() > 0)
			{
				rsaParameters.Modulus = GetModulus();
			}
			if (hasPrivate)
			{
				if (FourthLink.S() > 0)
				{
					rsaParameters.D = GetD();
				}
				if (components.Modulus.S() > 0)
				{
					rsaParameters.P = GetP();
				}
				if (components.PrivateExponentPart.S() > 0)
				{
					rsaParameters.Q = GetQ();
				}
				if (components.PrimeP.S() > 0)
				{
					rsaParameters.DP = GetDP();
				}
				if (dq.S() > 0)
				{
					rsaParameters.DQ = GetTag();
				}
				if (inverseQ.S() > 0)
				{
					rsaParameters.InverseQ = GetDnTag();
				}
			}
			// Runs after every field has been filled, so it sees both the public and the private
			// parts together.
			CertificateHelper.NormalizeRsaParameters(ref rsaParameters);
		}

		/// <summary>
		/// Clear the key.
		/// </summary>
		public void ClearKeys()
		{
			components.Exponent.K();
			ThirdLink.K();
			components.Modulus.K();
			components.PrivateExponentPart.K();
			components.PrimeP.K();
			dq.K();
			inverseQ.K();
			FourthLink.K();
			components.PrimeQ.K();
			components.InverseQ.K();
		}

		/// <summary>
		/// Check whether the key is empty.
		/// </summary>
		/// <returns>If true, it is empty.</returns>
		public bool IsEmpty()
		{
			bool result;
			// A key with no modulus still counts as present if any other part is stored; only when
			// every part is empty is the key empty.
			if (ThirdLink.S() <= 0)
			{
				result = ((components.Exponent.S() <= 0 && components.Modulus.S() <= 0 && components.PrivateExponentPart.S() <= 0 && components.PrimeP.S() <= 0 && dq.S() <= 0 && inverseQ.S() <= 0 && FourthLink.S() <= 0) ? true : false);
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Check whether the key lacks the private parts needed for the private key operation.
		/// </summary>
		/// <returns>If true, it is not a usable private key.</returns>
		public bool IsIncomplete()
		{
			// A key with D counts as usable; without D it needs P, Q, DP and DQ. InverseQ is never
			// checked.
			return IsEmpty() || (FourthLink.S() <= 0 && (components.Modulus.S() <= 0 || components.PrivateExponentPart.S() <= 0 || components.PrimeP.S() <= 0 || dq.S() <= 0));
		}

		/// <summary>
		/// Copies public key information.
		/// </summary>
		/// <param name="source">The source.</param>
		public void CopyPublicFrom(RsaKeyContainer source)
		{
			// Copies only the modulus and the public exponent; the private parts of this instance
			// stay as they were.
			ThirdLink.X(source.ThirdLink.j(), source.ThirdLink.S());
			components.Exponent.X(source.components.Exponent.j(), source.components.Exponent.S());
		}

		/// <summary>
		/// Copies key information.
		/// </summary>
		/// <param name="source">The source.</param>
		public void CopyFrom(RsaKeyContainer source)
		{
			// The private parts are copied first and the public parts last, through the same copy
			// used by the public-only path.
			FourthLink.jX(source.FourthLink);
			components.Modulus.jX(source.components.Modulus);
			components.PrivateExponentPart.jX(source.components.PrivateExponentPart);
			components.PrimeP.jX(source.components.PrimeP);
			dq.jX(source.dq);
			inverseQ.jX(source.inverseQ);
			CopyPublicFrom(source);
		}

		private byte[] ToBytes(ByteBuffer buffer)
		{
			object obj = buffer.j();
			return obj as byte[];
		}

		private void StoreRange(ByteBuffer buffer, byte[] value, int index, int count)
		{
			// A null value or a non-positive count clears the buffer instead of storing anything,
			// so passing null to any setter erases that key part.
			if (value == null || count <= 0)
			{
				buffer.K();
			}
			else
			{
				// Rejects a range that runs past the end of the value, e.g. index 4 and count 8 on
				// a 10-byte array, before any bytes are copied.
				if (index + count > value.Length)
				{
					throw new CryptoException(105, "RSA key parameters incorrect.");
				}
				buffer.u(TextCodec3.CopySegment(value, index, count));
			}
		}

		private void ExportBlob(bool includePrivate, ByteBuffer target)
		{
			RSAParameters parameters = default(RSAParameters);
			ExportParameters(ref parameters, includePrivate);
			WriteKeyBlob(parameters, target);
		}

		private void ImportKeyText(string text, bool hasPrivate)
		{
			ByteBuffer buffer = new ByteBuffer();
			buffer.i(text);
			if (buffer.S() > 0)
			{
				RSAParameters parameters = ParseRsaParameters(text);
				ImportParameters(parameters, hasPrivate);
			}
		}

		/// <summary>
		/// Export RSA key information as XML.
		/// </summary>
		/// <param name="includePrivate">If true, the private parts are included.</param>
		/// <param name="target">Receives the key information.</param>
		/// <exception cref="T:CryptoException">No key specified</exception>
		public void FillXmlBuffer(bool includePrivate, ByteBuffer target)
		{
			// Throws when no part is stored, where the public and private exports return an empty
			// string instead.
			if (IsEmpty())
			{
				throw new CryptoException(102, "No Key specified.");
			}
			RSAParameters parameters = default(RSAParameters);
			ExportParameters(ref parameters, includePrivate);
			target.i(CertificateHelper.RsaToXml(parameters, includePrivate));
		}

		/// <summary>
		/// Import RSA key information from key text.
		/// </summary>
		/// <param name="text">Key text.</param>
		/// <param name="hasPrivate">Is there a private key?</param>
		public void ImportXmlKey(string text, bool hasPrivate)
		{
			Certificate certificate = new Certificate(17, text, "", "*");
			RSAParameters key = (RSAParameters)CertificateHelper.f(certificate);
			ImportParameters(key, hasPrivate);
		}

		private void ExportPem(bool includePrivate, ByteBuffer target)
		{
			RSAParameters parameters = default(RSAParameters);
			ExportParameters(ref parameters, includePrivate);
			target.i(CertificateHelper.Bw(parameters));
		}

		private void ValidateKeyText(string text, bool isPrivate)
		{
			bool valid = false;
			ByteBuffer buffer = new ByteBuffer();
			buffer.i(text);
			// The copy of the text is changed here before the header checks, so the original
			// string passed in stays as it was.
			buffer.Y();
			if (isPrivate)
			{
				string rsaPrefix = "-----BEGIN RSA PRIVATE";
				string pkcs8Prefix = "-----BEGIN PRIVATE";
				string xmlPrefix = "<RSAKeyValue>";
				// The XML form is accepted as private only when it has a D element in upper or
				// lower case; the modulus alone is not enough.
				valid = buffer.jc(rsaPrefix) || buffer.jc(pkcs8Prefix) || (buffer.jc(xmlPrefix) && (buffer.jS("<D>") > 0 || buffer.jS("<d>") > 0));
			}
			else
			{
				string rsaPrefix = "-----BEGIN RSA";
				string spkiPrefix = "-----BEGIN PUBLIC";
				string xmlPrefix = "<RSAKeyValue>";
				// Public text may be RSA PEM, SubjectPublicKeyInfo PEM or XML; the shorter RSA
				// prefix also matches RSA private PEM text.
				valid = buffer.jc(rsaPrefix) || buffer.jc(spkiPrefix) || buffer.jc(xmlPrefix);
			}
			if (!valid)
			{
				throw new CryptoException(122, "The specified key is invalid.");
			}
		}

		/// <summary>
		/// Write RSA key information as a key blob.
		/// </summary>
		/// <param name="parameters">RSA key.</param>
		/// <param name="target">Receives the key blob.</param>
		public static void WriteKeyBlob(RSAParameters parameters, ByteBuffer target)
		{
			target.O(CertificateHelper.ExportRsaPublicPem(parameters));
		}

		/// <summary>
		/// Get RSA key information from key text.
		/// </summary>
		/// <param name="text">Key text.</param>
		/// <returns>RSA key.</returns>
		public static RSAParameters ParseRsaParameters(string text)
		{
			Certificate certificate = new Certificate(7, text, "", "*");
			RSAParameters key = (RSAParameters)CertificateHelper.f(certificate);
			return key;
		}

		public override object Clone()
		{
			// MemberwiseClone is shallow, so the clone gets its own buffers and component holder
			// below, and the key parts are then copied into them.
			RsaKeyContainer copy = (RsaKeyContainer)MemberwiseClone();
			copy.CreateBuffers();
			copy.CopyFrom(this);
			return copy;
		}
	}
}
