using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	/// <summary>
	/// Wraps one JweWriter and routes its recipient certificate, algorithms, custom headers, input
	/// and output through public methods. Each setter turns an OpmlException into a
	/// CryptoWrapperException, so callers only see the wrapper type. Most getters call the writer
	/// directly and let its exceptions pass through unwrapped.
	/// </summary>
	public partial class JoseCryptoContext : CryptoContextBase, IDisposable
	{
		void CryptoContextBase.OnError(int errorCode, string description) { this.OnKeyRecordChanged(errorCode, description); }
		void CryptoContextBase.OnHeaderParam(string name, string value, int kind) { this.OnSignatureAdded(name, value, kind); }
		void CryptoContextBase.OnClaim(string name, string value) { this.OnSignatureChanged(name, value); }
		/// <summary>
		/// The CertStore* constants and the *Value constants carry the same numbers 0 to 5. The
		/// names from GetCertStoreTypeName and SetCertStoreTypeName use the same codes, so keep all
		/// three in step.
		/// </summary>
		public const int CertStoreUser = 0;

		public const int CertStoreMachine = 1;

		public const int CertStorePfxFile = 2;

		public const int CertStorePfxBlob = 3;

		public const int CertStoreJksFile = 4;

		public const int CertStoreJksBlob = 5;

		public const int CertStoreUserValue = 0;

		public const int CertStoreMachineValue = 1;

		public const int CertStorePfxFileValue = 2;

		public const int CertStorePfxBlobValue = 3;

		public const int CertStoreJksFileValue = 4;

		public const int CertStoreJksBlobValue = 5;

		/// <summary>
		/// Codes 6 to 16 continue the store type numbering used by the name switch. The name
		/// mapping also accepts 17 ("XMLBLOB"), which has no constant here.
		/// </summary>
		public const int PemKeyFileType = 6;

		public const int PemKeyBlobType = 7;

		public const int PublicKeyFileType = 8;

		public const int PublicKeyBlobType = 9;

		public const int SshPublicKeyBlobType = 10;

		public const int P7bFileType = 11;

		public const int P7bBlobType = 12;

		public const int SshPublicKeyFileType = 13;

		public const int PpkFileType = 14;

		public const int PpkBlobType = 15;

		public const int XmlFileType = 16;

		private JweWriter jwe = null;

		private CryptoEventListener eventListener = null;

		/// <summary>
		/// Builds a context with no listener, so every event callback does nothing until
		/// SetListener is called.
		/// </summary>
		public JoseCryptoContext() : this(null)
		{
		}

		/// <summary>
		/// The writer receives this object twice, so its callbacks come back into the virtual On*
		/// methods below.
		/// </summary>
		public JoseCryptoContext(CryptoEventListener listener)
		{
			eventListener = listener;
			try
			{
				// Puts the writer into a known empty state: algorithm codes 0, empty paths, empty
				// header and key bytes, empty strings, and overwrite off.
				jwe = new JweWriter(this, this);
				jwe.SetContentEncryptionAlgorithm(0);
				jwe.SetEncryptionAlgorithm(0);
				// Any OpmlException raised while setting these defaults is swallowed. The object
				// is then still returned, possibly with jwe null or partly set up, and later calls
				// may fail.
				jwe.SetInputPath("");
				jwe.WriteProtectedHeader(new byte[0]);
				jwe.SetKeyBytes(new byte[0]);
				jwe.SetKeyId("");
				jwe.SetPartyUInfo("");
				jwe.SetOutputPath("");
				jwe.SetOverwrite(false);
			}
			catch (OpmlException)
			{
			}
		}

		/// <summary>
		/// Safe to call more than once, because jwe is cleared after the first call. After disposal
		/// every other member dereferences a null jwe and throws NullReferenceException.
		/// </summary>
		public void Dispose()
		{
			bool isDisposed = jwe == null;
			if (!isDisposed)
			{
				jwe.Dispose();
				jwe = null;
			}
		}

		/// <summary>
		/// Replaces the listener at any time. Passing null turns event forwarding off.
		/// </summary>
		public void SetListener(CryptoEventListener listener)
		{
			eventListener = listener;
		}

		/// <summary>
		/// Clears the recipient certificate by passing null rather than an empty holder. Compare
		/// SetKeyStoreEmpty.
		/// </summary>
		public void ResetKeyStore()
		{
			try
			{
				jwe.SetRecipientCertificate(null);
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		/// <summary>
		/// Installs a default-constructed holder, which is different from having no certificate at
		/// all.
		/// </summary>
		public void SetKeyStoreEmpty()
		{
			try
			{
				jwe.SetRecipientCertificate(new CertificateHolder());
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetKeyStoreFlag(bool flag)
		{
			try
			{
				jwe.SetRecipientCertificate(new CertificateHolder(flag));
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetKeyStoreName(string name)
		{
			try
			{
				jwe.SetRecipientCertificate(new CertificateHolder(name));
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetKeyStoreNameWithFlag(string name, bool flag)
		{
			try
			{
				jwe.SetRecipientCertificate(new CertificateHolder(name, flag));
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		/// <summary>
		/// The array is copied before use, so later changes to the caller's buffer do not reach the
		/// stored certificate. A null array is passed on as null, not as an empty array.
		/// </summary>
		public void SetKeyStoreBytes(byte[] data)
		{
			try
			{
				jwe.SetRecipientCertificate(new CertificateHolder(data != null ? (byte[]) EncryptingStream.CloneValue<Array>(data, 908, 971) : null));
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetKeyStoreBytesWithFlag(byte[] data, bool flag)
		{
			try
			{
				jwe.SetRecipientCertificate(new CertificateHolder(data != null ? (byte[]) EncryptingStream.CloneValue<Array>(data, 455, 384) : null, flag));
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		/// <summary>
		/// storeType takes one of the CertStore* or file type codes declared above.
		/// </summary>
		public void SetKeyRecord(int storeType, string store, string password, string subject)
		{
			try
			{
				jwe.SetRecipientCertificate(new CertificateHolder(storeType, store, password, subject));
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetKeyRecordWithFlag(int storeType, string store, string password, string subject, bool flag)
		{
			try
			{
				jwe.SetRecipientCertificate(new CertificateHolder(storeType, store, password, subject, flag));
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetKeyRecordBytes(int storeType, string store, string password, byte[] data)
		{
			try
			{
				jwe.SetRecipientCertificate(new CertificateHolder(storeType, store, password, data != null ? (byte[]) EncryptingStream.CloneValue<Array>(data, 430, 489) : null));
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetKeyRecordBytesWithFlag(int storeType, string store, string password, byte[] data, bool flag)
		{
			try
			{
				jwe.SetRecipientCertificate(new CertificateHolder(storeType, store, password, data != null ? (byte[]) EncryptingStream.CloneValue<Array>(data, 35, 100) : null, flag));
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		/// <summary>
		/// Overload where the store itself is supplied as bytes rather than as a string. Those
		/// bytes are copied the same way, and null stays null.
		/// </summary>
		public void SetKeyRecordAlias(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				jwe.SetRecipientCertificate(new CertificateHolder(storeType, store != null ? (byte[]) EncryptingStream.CloneValue<Array>(store, 397, 458) : null, password, subject));
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetKeyRecordAliasWithFlag(int storeType, byte[] store, string password, string subject, bool flag)
		{
			try
			{
				jwe.SetRecipientCertificate(new CertificateHolder(storeType, store != null ? (byte[]) EncryptingStream.CloneValue<Array>(store, 162, 229) : null, password, subject, flag));
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		/// <summary>
		/// Both the store bytes and the data bytes are copied independently before the holder is
		/// built.
		/// </summary>
		public void SetKeyRecordBlob(int storeType, byte[] store, string password, byte[] data)
		{
			try
			{
				jwe.SetRecipientCertificate(new CertificateHolder(storeType, store != null ? (byte[]) EncryptingStream.CloneValue<Array>(store, 197, 130) : null, password, data != null ? (byte[]) EncryptingStream.CloneValue<Array>(data, 401, 470) : null));
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetKeyRecordBlobWithFlag(int storeType, byte[] store, string password, byte[] data, bool flag)
		{
			try
			{
				jwe.SetRecipientCertificate(new CertificateHolder(storeType, store != null ? (byte[]) EncryptingStream.CloneValue<Array>(store, 1015, 944) : null, password, data != null ? (byte[]) EncryptingStream.CloneValue<Array>(data, 550, 609) : null, flag));
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		/// <summary>
		/// This getter and the other recipient-certificate accessors assume a certificate is set.
		/// After ResetKeyStore the getter may return null, and calling members on it would then
		/// throw NullReferenceException.
		/// </summary>
		public string GetProviderName()
		{
			return jwe.GetRecipientCertificate().Wc();
		}

		public byte[] GetPayloadBytes()
		{
			return jwe.GetRecipientCertificate().P();
		}

		public void SetPayloadBytes(byte[] data)
		{
			try
			{
				// The bytes are copied here too. Unlike the setters above, this changes the
				// existing holder in place instead of replacing it.
				jwe.GetRecipientCertificate().K(data != null ? (byte[]) EncryptingStream.CloneValue<Array>(data, 174, 233) : null);
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		/// <summary>
		/// Stores only the range of count bytes starting at offset. Checking that the range lies
		/// inside the buffer is left to BufferHelper.F.
		/// </summary>
		public void SetPayloadSegment(byte[] buffer, int offset, int count)
		{
			try
			{
				jwe.GetRecipientCertificate().K(BufferHelper.F(buffer, offset, count));
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		/// <summary>
		/// Text is turned into bytes by BufferHelper.Ux before it is stored, so the same field can
		/// be set from bytes, a segment or a string.
		/// </summary>
		public void SetPayloadText(string text)
		{
			try
			{
				jwe.GetRecipientCertificate().K(BufferHelper.Ux(text));
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		/// <summary>
		/// Uses the "as" cast, so a non-string result comes back as null rather than throwing.
		/// Getters that use a direct cast would throw InvalidCastException instead.
		/// </summary>
		public string GetPayloadString()
		{
			return jwe.GetRecipientCertificate().Wo();
		}

		public string GetPayloadText()
		{
			return jwe.GetRecipientCertificate().WB();
		}

		public void SetPayloadEncoded(string value)
		{
			try
			{
				jwe.GetRecipientCertificate().l(value);
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public string GetPayloadFormat()
		{
			return jwe.GetRecipientCertificate().Tg();
		}

		public string GetPayloadLabel()
		{
			return jwe.GetRecipientCertificate().WP();
		}

		public string GetPayloadCharacters()
		{
			return jwe.GetRecipientCertificate().TQ();
		}

		public bool IsPayloadValid()
		{
			return jwe.GetRecipientCertificate().Wz();
		}

		public string GetPayloadData()
		{
			return jwe.GetRecipientCertificate().WF();
		}

		public string GetPayloadVersion()
		{
			return jwe.GetRecipientCertificate().TW();
		}

		public string GetPayloadEnumerable()
		{
			return jwe.GetRecipientCertificate().TB();
		}

		public void SetPayloadAlgorithm(string value)
		{
			try
			{
				jwe.GetRecipientCertificate().J(value);
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public int GetPayloadCount()
		{
			return jwe.GetRecipientCertificate().Tm();
		}

		public string GetPayloadIdentifier()
		{
			return jwe.GetRecipientCertificate().Ta();
		}

		public string GetPayloadSubject()
		{
			return jwe.GetRecipientCertificate().Tc();
		}

		public byte[] GetPayloadRaw()
		{
			return jwe.GetRecipientCertificate().c();
		}

		/// <summary>
		/// Writes the same holder field through c() as GetPayloadRaw reads, with the same copy and
		/// null rules as SetPayloadBytes.
		/// </summary>
		public void SetPayloadRawBytes(byte[] data)
		{
			try
			{
				jwe.GetRecipientCertificate().c(data != null ? (byte[]) EncryptingStream.CloneValue<Array>(data, 549, 610) : null);
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetPayloadRawSegment(byte[] buffer, int offset, int count)
		{
			try
			{
				jwe.GetRecipientCertificate().c(BufferHelper.F(buffer, offset, count));
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetPayloadRawText(string text)
		{
			try
			{
				jwe.GetRecipientCertificate().c(BufferHelper.Ux(text));
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public string GetPayloadIssuer()
		{
			return jwe.GetRecipientCertificate().o();
		}

		public void SetPayloadIssuer(string value)
		{
			try
			{
				jwe.GetRecipientCertificate().F(value);
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public int GetCertStoreType()
		{
			return jwe.GetRecipientCertificate().r();
		}

		/// <summary>
		/// Turns the numeric store type into its name. Any code outside 0 to 17 is reported as an
		/// invalid enum value, wrapped in CryptoWrapperException.
		/// </summary>
		public string GetCertStoreTypeName()
		{
			int type;
			object error;
			IConvertible name;
			try
			{
				type = GetCertStoreType();
				switch (type)
				{
				case 0:
					name = "USER";
					break;
				case 1:
					name = "MACHINE";
					break;
				case 2:
					name = "PFXFILE";
					break;
				case 3:
					name = "PFXBLOB";
					break;
				case 4:
					name = "JKSFILE";
					break;
				case 5:
					name = "JKSBLOB";
					break;
				case 6:
					name = "PEMKEY_FILE";
					break;
				case 7:
					name = "PEMKEY_BLOB";
					break;
				case 8:
					name = "PUBLIC_KEY_FILE";
					break;
				case 9:
					name = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					name = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					name = "P7BFILE";
					break;
				case 12:
					name = "P7BBLOB";
					break;
				case 13:
					name = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					name = "PPKFILE";
					break;
				case 15:
					name = "PPKBLOB";
					break;
				case 16:
					name = "XMLFILE";
					break;
				case 17:
					name = "XMLBLOB";
					break;
				default:
					throw new OpmlException("The Enum value '" + type + "' is invalid.");
				}
			}
			catch (OpmlException ex)
			{
				error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
			return (string) name;
		}

		public void SetCertStoreType(int type)
		{
			try
			{
				jwe.GetRecipientCertificate().a(type);
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		/// <summary>
		/// A null name is rejected before the lookup is tried. The name is normalized before the
		/// lookup, so spellings the normalizer maps to a key here are accepted.
		/// </summary>
		public void SetCertStoreTypeName(string name)
		{
			object error;
			try
			{
				bool hasName = !(name == null);
				if (!hasName)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				IEnumerable<char> normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 812, 890);
				if (normalized is string)
				{
					// The lookup table is built once, the first time it is needed, and then cached
					// in a shared static field. There is no lock, so two threads may each build
					// one, but both hold the same entries.
					if (EnumCache.TN == null)
					{
						Dictionary<string, int> lookup = new Dictionary<string, int>(18);
						lookup.Add("USER", 0);
						lookup.Add("MACHINE", 1);
						lookup.Add("PFXFILE", 2);
						lookup.Add("PFXBLOB", 3);
						lookup.Add("JKSFILE", 4);
						lookup.Add("JKSBLOB", 5);
						lookup.Add("PEMKEY_FILE", 6);
						lookup.Add("PEMKEY_BLOB", 7);
						lookup.Add("PUBLIC_KEY_FILE", 8);
						lookup.Add("PUBLIC_KEY_BLOB", 9);
						lookup.Add("SSHPUBLIC_KEY_BLOB", 10);
						lookup.Add("P7BFILE", 11);
						lookup.Add("P7BBLOB", 12);
						lookup.Add("SSHPUBLIC_KEY_FILE", 13);
						lookup.Add("PPKFILE", 14);
						lookup.Add("PPKBLOB", 15);
						lookup.Add("XMLFILE", 16);
						lookup.Add("XMLBLOB", 17);
						EnumCache.TN = lookup;
					}
					int index;
					// The switch repeats the dictionary's values one for one. Adding a name means
					// changing both the dictionary and the switch, or else the name falls through
					// to the invalid-value exception.
					if (EnumCache.TN.TryGetValue((string) normalized, out index))
					{
						switch (index)
						{
						case 0:
							SetCertStoreType(0);
							return;
						case 1:
							SetCertStoreType(1);
							return;
						case 2:
							SetCertStoreType(2);
							return;
						case 3:
							SetCertStoreType(3);
							return;
						case 4:
							SetCertStoreType(4);
							return;
						case 5:
							SetCertStoreType(5);
							return;
						case 6:
							SetCertStoreType(6);
							return;
						case 7:
							SetCertStoreType(7);
							return;
						case 8:
							SetCertStoreType(8);
							return;
						case 9:
							SetCertStoreType(9);
							return;
						case 10:
							SetCertStoreType(10);
							return;
						case 11:
							SetCertStoreType(11);
							return;
						case 12:
							SetCertStoreType(12);
							return;
						case 13:
							SetCertStoreType(13);
							return;
						case 14:
							SetCertStoreType(14);
							return;
						case 15:
							SetCertStoreType(15);
							return;
						case 16:
							SetCertStoreType(16);
							return;
						case 17:
							SetCertStoreType(17);
							return;
						}
					}
				}
				// Reached when the normalized result is not a string or the name is not in the
				// table.
				throw new OpmlException("The Enum string value '" + name + "' is invalid.");
			}
			catch (OpmlException ex)
			{
				error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public string GetCertStoreLocation()
		{
			return jwe.GetRecipientCertificate().Wx();
		}

		public void SetCertStoreLocation(string location)
		{
			try
			{
				jwe.GetRecipientCertificate().Y(location);
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public string GetCertStoreAlias()
		{
			return jwe.GetRecipientCertificate().WT();
		}

		public string GetCertStorePassword()
		{
			return jwe.GetRecipientCertificate().TE();
		}

		public string GetCertStoreSubject()
		{
			return jwe.GetRecipientCertificate().TD();
		}

		public string GetCertStoreThumbprint()
		{
			return jwe.GetRecipientCertificate().To();
		}

		public string GetCertStoreData()
		{
			return jwe.GetRecipientCertificate().Tr();
		}

		public void SetCertStoreData(string data)
		{
			try
			{
				jwe.GetRecipientCertificate().o(data);
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public int GetCertStoreFlags()
		{
			return jwe.GetRecipientCertificate().TH();
		}

		public void SetCertStoreFlags(int flags)
		{
			try
			{
				jwe.GetRecipientCertificate().P(flags);
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public string GetCertStoreSerial()
		{
			return jwe.GetRecipientCertificate().Tu();
		}

		/// <summary>
		/// "Encryption algorithm" here means the content encryption algorithm. Its codes 0 to 5
		/// match the dictionary in SetEncryptionAlgorithmName.
		/// </summary>
		public int GetEncryptionAlgorithmType()
		{
			return jwe.GetContentEncryptionAlgorithm();
		}

		public string GetEncryptionAlgorithmName()
		{
			int type;
			Exception error;
			IEnumerable<char> name;
			try
			{
				type = GetEncryptionAlgorithmType();
				switch (type)
				{
				case 0:
					name = "A128CBC_HS256";
					break;
				case 1:
					name = "A192CBC_HS384";
					break;
				case 2:
					name = "A256CBC_HS512";
					break;
				case 3:
					name = "A128GCM";
					break;
				case 4:
					name = "A192GCM";
					break;
				case 5:
					name = "A256GCM";
					break;
				default:
					throw new OpmlException("The Enum value '" + type + "' is invalid.");
				}
			}
			catch (OpmlException ex)
			{
				error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
			return name as string;
		}

		public void SetEncryptionAlgorithmType(int type)
		{
			try
			{
				jwe.SetContentEncryptionAlgorithm(type);
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetEncryptionAlgorithmName(string name)
		{
			object error;
			try
			{
				bool hasName = !(name == null);
				if (!hasName)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				// This method only checks that the normalized result is not null before the
				// lookup, whereas the two sibling methods check that it is a string. A non-string
				// result then gives a null key, and TryGetValue throws ArgumentNullException,
				// which this catch block does not wrap.
				IEnumerable normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 916, 962);
				if (normalized != null)
				{
					if (EnumCache.lkc == null)
					{
						Dictionary<string, int> lookup = new Dictionary<string, int>(6);
						lookup.Add("A128CBC_HS256", 0);
						lookup.Add("A192CBC_HS384", 1);
						lookup.Add("A256CBC_HS512", 2);
						lookup.Add("A128GCM", 3);
						lookup.Add("A192GCM", 4);
						lookup.Add("A256GCM", 5);
						EnumCache.lkc = lookup;
					}
					int index;
					if (EnumCache.lkc.TryGetValue(normalized as string, out index))
					{
						switch (index)
						{
						case 0:
							SetEncryptionAlgorithmType(0);
							return;
						case 1:
							SetEncryptionAlgorithmType(1);
							return;
						case 2:
							SetEncryptionAlgorithmType(2);
							return;
						case 3:
							SetEncryptionAlgorithmType(3);
							return;
						case 4:
							SetEncryptionAlgorithmType(4);
							return;
						case 5:
							SetEncryptionAlgorithmType(5);
							return;
						}
					}
				}
				throw new OpmlException("The Enum string value '" + name + "' is invalid.");
			}
			catch (OpmlException ex)
			{
				error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		/// <summary>
		/// The key algorithm is read from and written to the writer's encryption algorithm, not its
		/// content algorithm. The codes run from 0 to 16.
		/// </summary>
		public int GetKeyAlgorithmType()
		{
			return jwe.GetEncryptionAlgorithm();
		}

		public string GetKeyAlgorithmName()
		{
			int type;
			object error;
			IEnumerable<char> name;
			try
			{
				type = GetKeyAlgorithmType();
				switch (type)
				{
				case 0:
					name = "RSA1_5";
					break;
				case 1:
					name = "RSA_OAEP";
					break;
				case 2:
					name = "RSA_OAEP_256";
					break;
				case 3:
					name = "A128KW";
					break;
				case 4:
					name = "A192KW";
					break;
				case 5:
					name = "A256KW";
					break;
				case 6:
					name = "DIR";
					break;
				case 7:
					name = "ECDH_ES";
					break;
				case 8:
					name = "ECDH_ES_A128KW";
					break;
				case 9:
					name = "ECDH_ES_A192KW";
					break;
				case 10:
					name = "ECDH_ES_A256KW";
					break;
				case 11:
					name = "A128GCMKW";
					break;
				case 12:
					name = "A192GCMKW";
					break;
				case 13:
					name = "A256GCMKW";
					break;
				case 14:
					name = "PBES2_HS256_A128KW";
					break;
				case 15:
					name = "PBES2_HS384_A192KW";
					break;
				case 16:
					name = "PBES2_HS512_A256KW";
					break;
				default:
					throw new OpmlException("The Enum value '" + type + "' is invalid.");
				}
			}
			catch (OpmlException ex)
			{
				error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
			return (string) name;
		}

		public void SetKeyAlgorithmType(int type)
		{
			try
			{
				jwe.SetEncryptionAlgorithm(type);
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetKeyAlgorithmName(string name)
		{
			Exception error;
			try
			{
				bool hasName = !(name == null);
				if (!hasName)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				IConvertible normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 559, 633);
				if (normalized is string)
				{
					if (EnumCache.lkd == null)
					{
						Dictionary<string, int> lookup = new Dictionary<string, int>(17);
						lookup.Add("RSA1_5", 0);
						lookup.Add("RSA_OAEP", 1);
						lookup.Add("RSA_OAEP_256", 2);
						lookup.Add("A128KW", 3);
						lookup.Add("A192KW", 4);
						lookup.Add("A256KW", 5);
						lookup.Add("DIR", 6);
						lookup.Add("ECDH_ES", 7);
						lookup.Add("ECDH_ES_A128KW", 8);
						lookup.Add("ECDH_ES_A192KW", 9);
						lookup.Add("ECDH_ES_A256KW", 10);
						lookup.Add("A128GCMKW", 11);
						lookup.Add("A192GCMKW", 12);
						lookup.Add("A256GCMKW", 13);
						lookup.Add("PBES2_HS256_A128KW", 14);
						lookup.Add("PBES2_HS384_A192KW", 15);
						lookup.Add("PBES2_HS512_A256KW", 16);
						EnumCache.lkd = lookup;
					}
					int index;
					if (EnumCache.lkd.TryGetValue(normalized as string, out index))
					{
						switch (index)
						{
						case 0:
							SetKeyAlgorithmType(0);
							return;
						case 1:
							SetKeyAlgorithmType(1);
							return;
						case 2:
							SetKeyAlgorithmType(2);
							return;
						case 3:
							SetKeyAlgorithmType(3);
							return;
						case 4:
							SetKeyAlgorithmType(4);
							return;
						case 5:
							SetKeyAlgorithmType(5);
							return;
						case 6:
							SetKeyAlgorithmType(6);
							return;
						case 7:
							SetKeyAlgorithmType(7);
							return;
						case 8:
							SetKeyAlgorithmType(8);
							return;
						case 9:
							SetKeyAlgorithmType(9);
							return;
						case 10:
							SetKeyAlgorithmType(10);
							return;
						case 11:
							SetKeyAlgorithmType(11);
							return;
						case 12:
							SetKeyAlgorithmType(12);
							return;
						case 13:
							SetKeyAlgorithmType(13);
							return;
						case 14:
							SetKeyAlgorithmType(14);
							return;
						case 15:
							SetKeyAlgorithmType(15);
							return;
						case 16:
							SetKeyAlgorithmType(16);
							return;
						}
					}
				}
				throw new OpmlException("The Enum string value '" + name + "' is invalid.");
			}
			catch (OpmlException ex)
			{
				error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		/// <summary>
		/// The "signature" methods below act on the writer's header list of StringPair entries, not
		/// on signatures.
		/// </summary>
		public void RemoveSignatureAt(int index)
		{
			MelmeTro.includes.signup_rst.RemoveEntryAt<ArrayList>(jwe.GetHeaderList(), index, 'ɑ', 638);
		}

		public void ClearSignatures()
		{
			TableInfoCollection.ClearList<ArrayList>(jwe.GetHeaderList(), 822, 785);
		}

		public void AddEmptySignature()
		{
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(jwe.GetHeaderList(), new StringPair(), 684, 'ʺ');
		}

		public void AddSignature(string name, string value)
		{
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(jwe.GetHeaderList(), new StringPair(name, value), 389, 'Ɠ');
		}

		public void AddSignatureWithIndex(string name, string value, int count)
		{
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(jwe.GetHeaderList(), new StringPair(name, value, count), 208, 'Æ');
		}

		public int GetSignatureCount()
		{
			return ColumnVisitor.CountItems<ArrayList>(jwe.GetHeaderList(), 'ã', '\u008C');
		}

		public int GetSignatureIndexValue(int index)
		{
			// Assumes every item in the list is a StringPair. The cast throws InvalidCastException
			// otherwise, and that exception is not wrapped.
			int result = ((StringPair) FileAttachment.GetListItem<ArrayList>(jwe.GetHeaderList(), index, 'Ι', 1020)).GetCount();
			return result;
		}

		public void SetSignatureIndexValue(int index, int value)
		{
			try
			{
				((StringPair) FileAttachment.GetListItem<ArrayList>(jwe.GetHeaderList(), index, 'Ȩ', 589)).SetCount(value);
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public string GetSignatureName(int index)
		{
			return ((StringPair) FileAttachment.GetListItem<ArrayList>(jwe.GetHeaderList(), index, 'μ', 985)).GetRoot();
		}

		public void SetSignatureName(int index, string name)
		{
			try
			{
				((StringPair) FileAttachment.GetListItem<ArrayList>(jwe.GetHeaderList(), index, 'Ǟ', 443)).SetFirstValue(name);
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public string GetSignatureValue(int index)
		{
			return ((StringPair) FileAttachment.GetListItem<ArrayList>(jwe.GetHeaderList(), index, 'ƒ', 503)).GetSecondValue();
		}

		public void SetSignatureValue(int index, string value)
		{
			try
			{
				((StringPair) FileAttachment.GetListItem<ArrayList>(jwe.GetHeaderList(), index, 'ʛ', 766)).SetSecondValue(value);
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public string GetSignatureProvider()
		{
			// Despite the Get/Set naming, this reads a value from ThrowPendingErrors, while
			// SetSignatureProvider sets the input path.
			IComparable<string> result = jwe.ThrowPendingErrors();
			return result as string;
		}

		public void SetSignatureProvider(string provider)
		{
			try
			{
				jwe.SetInputPath(provider);
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public byte[] GetRawBytesOne()
		{
			// The result of IsWindowsPlatform is cast straight to byte[]. Any other type throws
			// InvalidCastException.
			object result = jwe.IsWindowsPlatform();
			return (byte[]) result;
		}

		public void SetRawBytesOne(byte[] data)
		{
			try
			{
				// Replaces the protected header bytes that the constructor set to an empty array.
				jwe.WriteProtectedHeader(data);
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetRawBytesSegment(byte[] buffer, int offset, int count)
		{
			try
			{
				jwe.WriteProtectedHeader(BufferHelper.F(buffer, offset, count));
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetRawTextEncrypted(string text)
		{
			try
			{
				// Text is encoded with the writer's current charset, so change the charset before
				// calling this if another encoding is needed.
				jwe.WriteProtectedHeader(TextBytes.F(text, jwe.GetCharset()));
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public byte[] GetRawBytesTwo()
		{
			return jwe.IsRunningOnMono();
		}

		public void SetRawBytesTwo(byte[] data)
		{
			try
			{
				// Sets the key bytes. Here the caller's array is handed over without the copy the
				// certificate setters make.
				jwe.SetKeyBytes(data);
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetRawBytesTwoSegment(byte[] buffer, int offset, int count)
		{
			try
			{
				jwe.SetKeyBytes(BufferHelper.F(buffer, offset, count));
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetRawTextTwoEncrypted(string text)
		{
			try
			{
				jwe.SetKeyBytes(TextBytes.F(text, jwe.GetCharset()));
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public string GetRawText()
		{
			return jwe.GetKeyId();
		}

		public void SetRawText(string text)
		{
			try
			{
				jwe.SetKeyId(text);
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public string GetRawTextTwo()
		{
			return jwe.GetTimeout2();
		}

		public void SetRawTextTwo(string text)
		{
			try
			{
				jwe.SetPartyUInfo(text);
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public string GetRawTextThree()
		{
			return jwe.GetOutputPath();
		}

		public void SetRawTextThree(string text)
		{
			try
			{
				jwe.SetOutputPath(text);
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public byte[] GetRawBytesThree()
		{
			return jwe.GetSecondaryHeader();
		}

		public bool IsRawFlagSet()
		{
			return jwe.GetOverwrite();
		}

		public void SetRawFlag(bool flag)
		{
			try
			{
				jwe.SetOverwrite(flag);
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SetRawTriple(string name, string value, int count)
		{
			try
			{
				// Adds a custom header through the writer, which is separate from the StringPair
				// list managed above.
				jwe.AddCustomHeader(name, value, count);
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public string GetRawLookup(string name)
		{
			object error;
			System.Collections.IEnumerable result;
			try
			{
				// Looks up a named property through the SessionBase view of the writer. The direct
				// string cast throws if the property value is not a string.
				result = ((SessionBase) jwe).QueryProperty(name);
			}
			catch (OpmlException ex)
			{
				error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
			return (string) result;
		}

		public void ResetRawOne()
		{
			try
			{
				// Despite its name, this runs decryption with whatever input, key and output are
				// set at that moment.
				jwe.Decrypt();
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void ResetRawTwo()
		{
			try
			{
				// Runs encryption. Set the algorithms, key and input and output before calling.
				jwe.Encrypt();
			}
			catch (OpmlException ex)
			{
				Exception error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void ResetRawThree()
		{
			try
			{
				// Parses compact serialized input without decrypting it.
				jwe.ParseCompact();
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void ResetRawFour()
		{
			try
			{
				// Goes through the writer's own Reset, which is separate from the defaults the
				// constructor applies.
				jwe.Reset();
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void LoadFromStream(Stream stream)
		{
			try
			{
				// Requires the stream to actually be a StreamAdapter. Any other Stream throws
				// InvalidCastException before the try block can wrap it.
				jwe.SetInputStream((StreamAdapter) stream);
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		public void SaveToStream(Stream stream)
		{
			try
			{
				jwe.SetOutputStream((StreamAdapter) stream);
			}
			catch (OpmlException ex)
			{
				object error = ex;
				throw new CryptoWrapperException(error as OpmlException);
			}
		}

		/// <summary>
		/// Virtual so a subclass can intercept the event. When no listener is set, the event is
		/// dropped.
		/// </summary>
		public virtual void OnKeyRecordChanged(int code, string message)
		{
			bool hasListener = eventListener != null;
			if (hasListener)
			{
				eventListener.OnInfo(code, message);
			}
		}

		public virtual void OnSignatureAdded(string name, string value, int count)
		{
			bool hasListener = eventListener != null;
			if (hasListener)
			{
				eventListener.OnItemCompleted(name, value, count);
			}
		}

		public virtual void OnSignatureChanged(string name, string value)
		{
			bool hasListener = eventListener != null;
			if (hasListener)
			{
				eventListener.OnWarning(name, value);
			}
		}

		internal sealed class NativeHandleHolder
		{
			internal StringList Handle;

			internal NativeHandleHolder()
			{
			}
		}
	}
}
