/*
 * Keeps store-type codes 0 to 5 in native certificate-store handles and hands codes 6 and above to
 * the base CertificateStore, checking FormatCode first in most overrides. SendBytes and
 * OpenStoreOfType open a store into storeHandle. The private ThrowPendingErrors does the same by
 * building a temporary PFX store from ActiveKey and the selected certificate. Lookups such as
 * BuildCertificateInfo, GetTimeout and SetLimit select one certificate into certContext, which the
 * key, setting, export and delete methods then read. WriteCertificate, ExecuteLong and
 * ExecuteBytes build a CERT_INFO with BuildCertInfo, sign it with a new key or through
 * SignCertInfo, and add it to the store with ImportBlob. Disconnect frees certContext, deletes the
 * certificates of a store marked IsOpen, closes storeHandle and resets the fields; OpenStoreOfType
 * calls it before opening anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	/// <summary>
	/// Certificate store backed by the Windows CryptoAPI.
	/// </summary>
	internal sealed class CertStore : CertificateStore, IConnectionHost
	{
		/// <summary>
		/// Native store handle, zero when nothing is open. OpenStoreOfType and ThrowPendingErrors
		/// replace it, Disconnect closes and zeroes it, and GetSyncRoot exposes it.
		/// </summary>
		protected IntPtr storeHandle;
		/// <summary>
		/// Set to true only when a PFX store is opened (types 2 and 3, or the store built in
		/// ThrowPendingErrors). It makes Disconnect run DeleteCertificates on storeHandle before
		/// closing it.
		/// </summary>
		public bool IsOpen;
		/// <summary>
		/// The currently selected certificate context, read by most per-certificate methods for
		/// types below 6. BuildCertificateInfo, GetTimeout and SetLimit set it; Disconnect and
		/// SetLimit free it.
		/// </summary>
		private IntPtr certContext;

		/// <summary>
		/// Disconnect resets this to an empty string.
		/// </summary>
		internal string Label;
		private EntryList entryList;

		/// <summary>
		/// Starts with no store, no selected certificate, an empty label and no issuer holder in
		/// Certificate.
		/// </summary>
		public CertStore()
		{
			storeHandle = IntPtr.Zero;
			IsOpen = false;

			certContext = IntPtr.Zero;
			Label = "";
			entryList = new EntryList();
			Certificate = null;
		}

		/// <summary>
		/// Native handles are closed through Disconnect only when disposing is true; otherwise only
		/// the base cleanup runs.
		/// </summary>
		public override void ReleaseResources(bool disposing)
		{
			if (disposing)
			{
				Disconnect();
			}

			base.ReleaseResources(disposing);
		}

		/// <summary>
		/// Accepts codes 0 to 17. Any other value throws error 202 and leaves FormatCode unchanged.
		/// This class handles codes below 6 itself and passes higher codes to the base.
		/// </summary>
		public void SetStoreType(int storeType)
		{
			if (storeType < 0 || storeType >= 18)
			{
				throw new OpmlException(202, "Invalid cert store type.");
			}
			FormatCode = storeType;
		}

		/// <summary>
		/// Returns FormatCode, the store type code. WriteCertificate compares this value with 1 to
		/// choose its acquire flags.
		/// </summary>
		public int IsRunningOnMono()
		{
			return FormatCode;
		}

		/// <summary>
		/// A null array fails here on data.Length before SetData's own null check is reached.
		/// </summary>
		public void LoadBytes(byte[] data)
		{
			SetData(data, 0, data.Length);
		}

		/// <summary>
		/// ScratchBuffer is set before the branch, so it holds the new value even when the store is
		/// then closed. The empty test looks at the whole array, not at the offset/length slice.
		/// Non-empty data reopens the store through SendBytes, using the current FormatCode and
		/// KeyComment as the password.
		/// </summary>
		public void SetData(byte[] data, int offset, int length)
		{
			ScratchBuffer = BufferHelper.F(data, offset, length);

			if (data == null || data.Length == 0)
			{
				Disconnect();
			}
			else
			{
				SendBytes(FormatCode, ScratchBuffer, KeyComment);
			}
		}

		/// <summary>
		/// Returns ScratchBuffer, the data last given to SetData or OpenStoreOfType.
		/// </summary>
		public byte[] IsWindowsPlatform()
		{
			return ScratchBuffer;
		}

		/// <summary>
		/// KeyComment serves as both the store name and the password that SetData passes on.
		/// OpenStoreOfType overwrites it with the password it was given.
		/// </summary>
		public void SetStoreName(string name)
		{
			KeyComment = name;
		}

		/// <summary>
		/// Null is returned as an empty string.
		/// </summary>
		public string IsSecurityBypassed()
		{
			return KeyComment != null ? KeyComment : "";
		}

		/// <summary>
		/// For types 6 and above the base answers. For native types the result is -1 when a
		/// certificate is selected and 0 when none is. GetKeyAlgorithm reads the name of the key
		/// algorithm only when it gets -1.
		/// </summary>
		public override int GetPoolSize()
		{
			int result;

			if (FormatCode >= 6)
			{
				result = base.GetPoolSize();
			}
			else if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(certContext, IntPtr.Zero, '˸', 661))
			{
				result = -1;
			}
			else
			{
				result = 0;
			}

			return result;
		}

		/// <summary>
		/// Builds the chain for the certificate GetTimeout returns and collects each element as a
		/// CertificateHolder. With no certificate the result is an empty array.
		/// </summary>
		public override CertificateHolder[] GetTables(string options)
		{
			ArrayList chainCertificates = new ArrayList();

			IntPtr context = GetTimeout();
			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(context, IntPtr.Zero, 'Ώ', 994))
			{
				IntPtr chainContext = IntPtr.Zero;
				try
				{
					// Failure to get the chain is rethrown as error 274 with the formatted native
					// message.
					chainContext = MelmeTro.help.odata.pg_RSBsetc_rst.ResolveCertContext(context, 857, 876);
				}
				catch (NSSystemException ex)
				{
					throw new OpmlException(ex, 274, OperationDispatcher.GetExceptionMessage<Exception>(ex, 'Ϗ', 992));
				}

				try
				{
					IntPtr simpleChain = XmlTransform.ResolveChainHandle(chainContext, 602, 617);
					// chainCount bounds the outer loop over simple chains. Each simple chain's
					// element count bounds the inner loop, which also stops at the first element
					// whose certificate context does not differ from zero.
					int chainCount = TabularData.ResolveChainDepth(chainContext, 733, 692);

					for (int i = 0; i < chainCount; i++)
					{
						IntPtr chainElement = HttpHeaderItem.GetCertChainElement(simpleChain, 591, 549);
						int elementCount = CertificateObserver.GetChainLength(simpleChain, '\u0379', 'ͼ');

						for (int j = 0; j < elementCount && MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(MelmeTro.help.odata.pg_RSBsetc_rst.ResolveCertContext(chainElement, 771, 821), IntPtr.Zero, '˟', 690); j++)
						{
							IntPtr elementContext = MelmeTro.help.odata.pg_RSBsetc_rst.ResolveCertContext(chainElement, 21, 35);
							// Each holder wraps the TableInfo2 that ReadCertificateInfo fills from
							// the element's context.
							CertificateHolder holder = new CertificateHolder(ReadCertificateInfo(elementContext));
							EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(chainCertificates, holder, 79, 'Y');
							chainElement = HttpHeaderItem.GetCertChainElement(chainElement, 743, 652);
						}

						// Moves on to the next simple chain.
						simpleChain = MelmeTro.help.odata.pg_RSBsetc_rst.ResolveCertContext(simpleChain, 29, 42);
					}
				}
				finally
				{
					if (chainContext != IntPtr.Zero)
					{
						// The chain context is freed in finally, so an exception while reading
						// elements does not leave it allocated.
						WinSSL.CertFreeCertificateChain(chainContext);
					}
				}
			}
			return (CertificateHolder[])chainCertificates.ToArray(typeof(CertificateHolder));
		}

		/// <summary>
		/// Raw store handle, zero when the store is closed.
		/// </summary>
		internal IntPtr GetSyncRoot()
		{
			return storeHandle;
		}

		/// <summary>
		/// Native codes always open a writable store (readOnly false) through OpenStoreOfType.
		/// </summary>
		public override void SendBytes(int storeType, byte[] data, string password)
		{
			if (storeType >= 6)
			{
				base.SendBytes(storeType, data, password);
			}
			else
			{
				this.OpenStoreOfType(storeType, data, password, false);
			}
		}

		/// <summary>
		/// Disconnect runs first, so if opening throws, the previous store is already closed and
		/// FormatCode, ScratchBuffer and KeyComment keep their old values. Types 4 and 5 always
		/// throw 702. Null data opens nothing, yet the three fields at the end are still updated.
		/// </summary>
		internal void OpenStoreOfType(int storeType, byte[] data, string password, bool readOnly)
		{
			Disconnect();

			if (storeType == 4 || storeType == 5)
			{
				IEnumerable<char> message = MessageFormatter2.r<object, object, object>("Functionality not available: cannot open certificate store type \"", storeType, "\" in Windows.", 'ȗ', 'Ȟ');
				throw new OpmlException(702, (object)message as string);
			}

			if (data != null)
			{
				switch (storeType)
				{
				case 0:
				case 1:
					// Type 0 starts from DefaultBufferSize and type 1 from a fixed flag value.
					// readOnly adds one more bit, and the bit after that is always set.
					int flags = 0;

					if (storeType == 0)
					{
						flags |= DefaultBufferSize;
					}
					else
					{
						flags |= 131072;
					}

					if (readOnly)
					{
						flags |= 32768;
					}

					flags |= 16384;

					// IsOpen stays false for these two types, so Disconnect only closes the
					// handle.
					storeHandle = CertificateNative.CertificateHelper.OpenCertStore(flags, BufferHelper.UI(data));

					break;
				case 2:
				case 3:
					// PFX stores are refused with 702 when the platform is WinCE and the version
					// value read through ResponseListenerBase.s is below 5.
					ICloneable os = AsymmetricKeyBase3.GetOperatingSystem('Ū', 373);

					if (EvdeFen.Functions.STRTODATE.i<OperatingSystem>(os as OperatingSystem, 527, 'ɠ') == PlatformID.WinCE && ResponseListenerBase.s<Version>(HttpContextAdapter.c<OperatingSystem>((OperatingSystem)os, 707, 661), 247, 'Î') < 5)
					{
						throw new OpmlException(702, "Functionality not available: PFX stores are not supported on Windows CE before version 5.0.");
					}

					byte[] pfxData = data;

					// Only type 2 data is replaced by CertificateKeyExtractor.T's result; type 3
					// uses the bytes as given.
					if (storeType == 2)
					{
						pfxData = CertificateKeyExtractor.T(BufferHelper.UI(data));
					}

					// When BufferHelper.Ue rejects the bytes, BufferHelper.g(1, ...) replaces them
					// before the PFX import.
					if (!BufferHelper.Ue(pfxData))
					{
						pfxData = BufferHelper.g(1, pfxData);
					}

					try
					{
						// A native failure becomes error 271, carrying the formatted native
						// message.
						storeHandle = SecretSubkeyPacket.OpenKeyStore<string>(pfxData, password, 'Ϣ', 'Ρ');
					}
					catch (NSSystemException ex)
					{
						throw new OpmlException(ex, 271, OperationDispatcher.GetExceptionMessage<Exception>(ex, ']', 114));
					}

					// Marks the store so that Disconnect runs DeleteCertificates before closing
					// it.
					IsOpen = true;

					break;
				default:
					break;
				}
			}

			// Reached for any code that does not throw, including unhandled codes and null data.
			FormatCode = storeType;
			ScratchBuffer = data;
			KeyComment = password;
		}

		/// <summary>
		/// Issuer and serial are empty, so FindCertificateHandle takes the subject/hash path.
		/// </summary>
		public override TableInfo2 GetCredential(string subject, byte[] hash)
		{
			return BuildCertificateInfo("", "", subject, hash);
		}

		/// <summary>
		/// FindCertificateHandle uses issuer and serial only when both are non-empty. Otherwise it
		/// searches with an empty subject and no hash.
		/// </summary>
		public override TableInfo2 GetCredentialText(string issuer, string serialNumber)
		{
			return BuildCertificateInfo(issuer, serialNumber, "", null);
		}

		/// <summary>
		/// SubjectName and ResultBytes are stored first because SignCertInfo and GetTimeout read
		/// them later. For native types the found handle becomes certContext, the selection that
		/// later key and setting calls use.
		/// </summary>
		protected internal override TableInfo2 BuildCertificateInfo(string issuer, string serialNumber, string subject, byte[] hash)
		{
			SubjectName = subject;
			ResultBytes = BufferHelper.e(hash);

			object info;

			if (FormatCode >= 6)
			{
				info = base.BuildCertificateInfo(issuer, serialNumber, SubjectName, ResultBytes);
			}
			else
			{
				certContext = FindCertificateHandle(issuer, serialNumber, SubjectName, ResultBytes);
				info = ReadCertificateInfo(certContext);
			}

			return info as TableInfo2;
		}

		/// <summary>
		/// Issuer plus serial is used only when both strings are non-empty. Otherwise a non-empty
		/// hash is first passed through CertificateKeyExtractor.a, and the subject/hash search gets
		/// true only for PFX types 2 and 3. Any NSSystemException becomes error 272 with its
		/// message.
		/// </summary>
		public IntPtr FindCertificateHandle(string issuer, string serialNumber, string subject, byte[] hash)
		{
			IntPtr handle;

			try
			{
				if (ValueHelper.MeasureStringLength<string>(issuer, 152, 141) > 0 && ValueHelper.MeasureStringLength<string>(serialNumber, 597, 576) > 0)
				{
					handle = StaticHeaderTable.FindIssuerHandle<string, string>(storeHandle, issuer, serialNumber, 'Ù', 'Ð');
				}
				else
				{
					if (hash != null && hash.Length > 0)
					{
						hash = CertificateKeyExtractor.a(hash);
					}

					handle = EllipticCurveAlgorithm.FindCertificateHandle<string>(storeHandle, subject, hash, (FormatCode == 3) || (FormatCode == 2), 976, 'Ί');
				}
			}
			catch (NSSystemException ex)
			{
				throw new OpmlException(ex, 272, ex.Message);
			}
			return handle;
		}

		/// <summary>
		/// If the ReadItem.T check on context and IntPtr.Zero holds, an empty TableInfo2 is
		/// returned instead of throwing. Otherwise the fields are filled from the context, and the
		/// three values from CertificateKeyExtractor.d below are all computed over the same encoded
		/// bytes.
		/// </summary>
		private static TableInfo2 ReadCertificateInfo(IntPtr context)
		{
			TableInfo2 info = new TableInfo2();

			if (MelmeTro.BeldeVio.ReadItem.T(context, IntPtr.Zero, 'u', '\u000C'))
			{
				return info;
			}

			byte[] encoded = EvdeFen.Functions.TAN.GetDerEncoded(context, 918, 948);

			info.SetData(encoded);
			info.SetName(CertificateProviderBase.ReadCertificateField(context, 653, 676));
			info.SetTableName(DecryptionResult.U(context, 'Ĩ', 292));
			info.SetColumns(GetExtensions(context));
			info.SetSchemaName(MelmeTro.Formatters.substring2.X(context, 208, 255));
			info.SetCatalog(EventSinkBase.GetPublicKeyAlgorithmName(context, 367, 347));
			info.SetOrdinal(SocketClient.y(context, 468, 501));
			info.SetRemarks(StoredProcedureStatement.P(context, 202, 182));
			info.SetComment(CompressedDataPacket.ReadCertificateOid(context, 'Ł', 'ď'));
			info.SetDefault(StoredProcedureStatement.P(context, 562, 591));

			info.SetDescription(CertificateKeyExtractor.d("MD5", encoded));
			info.SetCategory(CertificateKeyExtractor.d("SHA1", encoded));
			info.SetKind(CertificateKeyExtractor.d("SHA256", encoded));

			info.SetTypeName(CertLib.GetVersion(context));
			info.SetDefaultValue(CertLib.GetFriendlyName(context));

			return info;
		}

		/// <summary>
		/// Key algorithm code of the selected certificate, as GetKeyAlgorithm computes it.
		/// </summary>
		public int GetTimeout2()
		{
			return GetKeyAlgorithm(certContext);
		}

		/// <summary>
		/// Starts from GetPoolSize, so for types 6 and above the base pool value is returned
		/// unchanged. With no selected certificate the result is 0. The name is read only for -1:
		/// null gives 0, RSA_RSA gives 1, X957_DSA gives 2, IdEcPublicKey gives 3 and any other
		/// name gives 255. Example: a type 0 store with a certificate whose name is X957_DSA gives
		/// -1, then the name match gives 2. The -1 test looks at certContext even when another
		/// context is passed in.
		/// </summary>
		private int GetKeyAlgorithm(IntPtr context)
		{
			int algorithm = GetPoolSize();

			if (algorithm == -1)
			{
				string algorithmName = EventSinkBase.GetPublicKeyAlgorithmName(context, 552, 540);

				if (algorithmName == null)
				{
					algorithm = 0;
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmName, "RSA_RSA", 544, 605))
				{
					algorithm = 1;
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmName, "X957_DSA", 645, 760))
				{
					algorithm = 2;
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(algorithmName, "IdEcPublicKey", 309, 328))
				{
					algorithm = 3;
				}
				else
				{
					algorithm = 255;
				}
			}

			return algorithm;
		}

		// returns the public key in crypto foundation raw format
		private byte[] GetPublicKeyBytes(IntPtr context)
		{
			// Stays empty when GetPublicKey yields null, for example with a zero context or an
			// algorithm other than RSA and DSA.
			byte[] keyBytes = SessionBase.EmptyBytes;
			IPublicKey key = GetPublicKey(context);

			if (key != null)
			{
				keyBytes = key.GetBytes();
			}

			return keyBytes;
		}

		/// <summary>
		/// Public key of the selected certificate, or null in the cases GetPublicKey describes.
		/// </summary>
		public IPublicKey GetError()
		{
			return this.GetPublicKey(certContext);
		}

		/// <summary>
		/// Builds a key only for algorithm codes 1 and 2. EC (3), other codes and a context that
		/// does not differ from zero return null.
		/// </summary>
		private IPublicKey GetPublicKey(IntPtr context)
		{
			IBytesSource key = null;

			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(context, IntPtr.Zero, '¦', 203))
			{
				CERT_PUBLIC_KEY_INFO keyInfo = SchemaElement.ReadPublicKeyInfo(context, 'Ϛ', 998);
				int algorithm = GetKeyAlgorithm(context);
				// keyData is used as-is for RSA and read as BER content for DSA.
				object keyData = UpdateCommandBase.GetPublicKeyBytes(keyInfo, 593, 'ȡ');

				if (algorithm == 1) // RSA
				{
					key = new RsaPublicKey((byte[])keyData, "").Q();
				}
				else if (algorithm == 2) // DSA
				{
					// Offset 0 (ASN Encoded Integer) contains public key
					BerCodec reader = new BerCodec(keyData as byte[]);
					BigNumber publicValue = new BigNumber(1, reader.ReadContent());
					// The algorithm parameters hold the P, Q and G fields
					object keyParameters = ByteStringField.ExtractPublicKey(keyInfo, 216, 149);
					reader = new BerCodec(keyParameters as byte[]);
					// Only after TrimToContent do the three reads that follow return P, Q and G in
					// that order.
					reader.TrimToContent();
					BigNumber prime = new BigNumber(1, reader.ReadContent());
					BigNumber subprime = new BigNumber(1, reader.ReadContent());
					BigNumber generator = new BigNumber(1, reader.ReadContent());
					EncryptionKeySpec keySpec = new EncryptionKeySpec(publicValue, prime, subprime, generator);
					object keyAlgorithm = AsymmetricAlgorithm2.T("DSA");
					key = (keyAlgorithm as AsymmetricAlgorithm2).ToPublicKey(keySpec as IKeyParameters);
				}
			}

			return (IPublicKey)key;
		}

		/// <summary>
		/// For native types the certificate is found by subject and hash without changing
		/// certContext. The key is then PEM-wrapped with an RSA or DSA label, and any other
		/// algorithm gets no label. GetKeyAlgorithm checks certContext, so with no selected
		/// certificate the code is 0, GetPublicKey returns null and the key bytes stay empty.
		/// </summary>
		public override string GetSessionText(string subject, byte[] hash)
		{
			if (FormatCode >= 6)
			{
				return base.GetSessionText(subject, hash);
			}

			IntPtr context = FindCertificateHandle("", "", subject, hash);
			byte[] keyBytes = GetPublicKeyBytes(context);
			int algorithm = GetKeyAlgorithm(context);

			if (algorithm == 1) // RSA key.
			{
				keyBytes = BufferHelper.PemEncode(keyBytes, "RSA PUBLIC KEY") as byte[];
			}
			else if (algorithm == 2) // DSA key
			{
				keyBytes = BufferHelper.PemEncode(keyBytes, "DSA PUBLIC KEY") as byte[];
			}

			return BufferHelper.Us(keyBytes);
		}

		/// <summary>
		/// The count comes from CertificateObserver.GetChainLength on the certificate. Each
		/// NextCertExtension call continues from the previous extension, starting from zero. Each
		/// extension becomes an Attachment of its OID, value and critical flag.
		/// </summary>
		private static EntryList GetExtensions(IntPtr context)
		{
			EntryList extensions = new EntryList();

			IntPtr extension = IntPtr.Zero;
			int count = CertificateObserver.GetChainLength(context, 'Ƿ', 'Ǳ');
			for (int i = 0; i < count; i++)
			{
				extension = MelmeTro.src.publish_mirorel.NextCertExtension(context, extension, '΅', 901);
				string oid = CompressedDataPacket.ReadCertificateOid(extension, '̦', 'ͩ');
				byte[] value = TbsCertificate.ReadExtensionValue(extension, 624, 'ȉ') as byte[];
				bool critical = MelmeTro.DbOps.ListColumns.IsCriticalExtension(extension, 383, 332);
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(extensions, new Attachment(oid, value, critical), 102, 'p');
			}
			return extensions;
		}

		/// <summary>
		/// Exports the selected certificate's private key through GetSession and PEM-wraps it with
		/// an RSA or DSA label. When GetSession yields null, the bytes given to BufferHelper.Us
		/// stay empty.
		/// </summary>
		public override string GetSetting(string password, string pin)
		{
			if (FormatCode >= 6)
			{
				return base.GetSetting(password, pin);
			}

			byte[] keyBytes = SessionBase.EmptyBytes;
			IKeyProvider privateKey = this.GetSession(password, pin);

			if (privateKey != null)
			{
				keyBytes = privateKey.GetBytes();
			}

			int algorithm = GetKeyAlgorithm(certContext);

			if (algorithm == 1) // RSA key.
			{
				keyBytes = BufferHelper.PemEncode(keyBytes, "RSA PRIVATE KEY") as byte[];
			}
			else if (algorithm == 2) // DSA key
			{
				keyBytes = BufferHelper.PemEncode(keyBytes, "DSA PRIVATE KEY") as byte[];
			}

			return BufferHelper.Us(keyBytes);
		}

		/// <summary>
		/// For native types this needs certContext. It acquires the certificate's provider and user
		/// key, exports the key blob in two CryptExportKey calls, and rebuilds the key from fixed
		/// offsets in the blob. Each failed step throws CryptoApiError, and a wrong blob tag throws
		/// 280.
		/// </summary>
		public override IKeyProvider GetSession(string password, string pin)
		{
			if (FormatCode >= 6)
			{
				return base.GetSession(password, pin);
			}

			object privateKey = null;

			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(certContext, IntPtr.Zero, 'ͻ', 790))
			{
				IntPtr keyHandle = IntPtr.Zero;
				bool callerFree = false;
				IntPtr cryptProvider = IntPtr.Zero;
				int keySpec = 0;
				int blobLength = 0;
				int algorithm = GetKeyAlgorithm(certContext);

				try
				{
					// Acquisition failure throws CryptoApiError before any key handle exists.
					if (!AsteriskExpander.TryAcquirePrivateKey(certContext, 1, ref cryptProvider, ref keySpec, ref callerFree, 792, '̺'))
					{
						throw new CryptoApiError(NameValidator.k('\u009E', 131), MelmeTro.Formatters.endswith.GetCurrentLocation('°', 155));
					}

					if (!WinSSL.CryptGetUserKey.Invoke(cryptProvider, keySpec, ref keyHandle))
					{
						throw new CryptoApiError(NameValidator.k('Σ', 958), MelmeTro.Formatters.endswith.GetCurrentLocation('˦', 717));
					}

					// The first call, with a null buffer, asks for the size. The key is reported
					// as not exportable only when this call fails and the length stays zero. If
					// the location text ends with GetHostInfo's suffix, its last two characters
					// are dropped before it goes into the message.
					if (!(WinSSL.CryptExportKey.Invoke(keyHandle, IntPtr.Zero, 7, 0, (byte[])null, ref blobLength) || blobLength != 0))
					{
						string keyName = MelmeTro.Formatters.endswith.GetCurrentLocation('ɠ', 587) as string;

						if (AuthenticatedAesStream.CheckSuffix<string, string>(keyName, MelmeTro.src.listSchemaColumns_mirorel.GetHostInfo(283, 'ĺ'), 640, 703))
						{
							keyName = Annotation.SliceText<string>(keyName, 0, ValueHelper.MeasureStringLength<string>(keyName, 1022, 1003) - 2, 532, 'Ɏ');
						}

						throw new CryptoApiError(NameValidator.k('̨', 821), MessageFormatter.y<string, string, string>("Failed to export private key: The private key must be marked as exportable (", keyName, ").", '\u0381', 941));
					}

					// The second call fills a buffer of exactly the size the first call reported.
					byte[] keyBlob = new byte[blobLength];

					if (!WinSSL.CryptExportKey.Invoke(keyHandle, IntPtr.Zero, 7, 0, keyBlob, ref blobLength))
					{
						throw new CryptoApiError(NameValidator.k('ɗ', 586), MelmeTro.Formatters.endswith.GetCurrentLocation('̖', 829));
					}

					object keyParameters = null;
					object keyAlgorithm = null;

					// Bytes 8 to 11 hold the tag checked below, bytes 12 to 15 the key size in
					// bits, and key material starts at offset 16.
					string blobMagic = BufferHelper.z(keyBlob, 8, 4);

					int bitLength = BridgeException.ReadInt32(keyBlob, 12, 644, 736);
					int byteLength = bitLength / 8;

					if (algorithm == 1)
					{
						if (ColumnOrdinalComparer.IsDifferentText<string, string>(blobMagic, "RSA2", 218, 183))
						{
							throw new OpmlException(280, "The certificate could not be decoded: corrupt RSA key blob.");
						}

						// Worked layout for a 2048-bit key: byteLength is 256 and primeLength 128.
						// The public exponent is at 16 (4 bytes), modulus at 20 (256 bytes),
						// prime1 at 276, prime2 at 404, exponent1 at 532, exponent2 at 660 and
						// coefficient at 788. The private exponent takes 256 bytes at 916, ending
						// at 1172.
						int primeLength = byteLength / 2;

						BigNumber publicExponent = new BigNumber(1, ReadReversed(keyBlob, 16, 4));
						BigNumber modulus = new BigNumber(1, ReadReversed(keyBlob, 20, primeLength * 2));
						BigNumber prime1 = new BigNumber(1, ReadReversed(keyBlob, 20 + primeLength * 2, primeLength));
						BigNumber prime2 = new BigNumber(1, ReadReversed(keyBlob, 20 + primeLength * 3, primeLength));
						BigNumber exponent1 = new BigNumber(1, ReadReversed(keyBlob, 20 + primeLength * 4, primeLength));
						BigNumber exponent2 = new BigNumber(1, ReadReversed(keyBlob, 20 + primeLength * 5, primeLength));
						BigNumber coefficient = new BigNumber(1, ReadReversed(keyBlob, 20 + primeLength * 6, primeLength));
						BigNumber privateExponent = new BigNumber(1, ReadReversed(keyBlob, 20 + primeLength * 7, primeLength * 2));

						keyParameters = new RsaPrivateCrtKeySpec(modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);
						keyAlgorithm = AsymmetricAlgorithm2.T("RSA");
					}
					else if (algorithm == 2)
					{
						// A tag other than DSS2 throws 280 before any offsets are read.
						if (ColumnOrdinalComparer.IsDifferentText<string, string>(blobMagic, "DSS2", 596, 569))
						{
							throw new OpmlException(280, "The certificate could not be decoded: corrupt DSA key blob.");
						}

						// Worked layout for a 1024-bit key: byteLength is 128. P is at 16 to 143,
						// Q (20 bytes) at 144 to 163, G at 164 to 291, and the 20-byte private
						// value at 292 to 311.
						BigNumber prime = new BigNumber(1, ReadReversed(keyBlob, 16, bitLength / 8));
						BigNumber subprime = new BigNumber(1, ReadReversed(keyBlob, 16 + byteLength, 20));
						BigNumber generator = new BigNumber(1, ReadReversed(keyBlob, 36 + byteLength, byteLength));
						BigNumber privateValue = new BigNumber(1, ReadReversed(keyBlob, 36 + byteLength * 2, 20));

						keyParameters = new DsaKeySpec(privateValue, prime, subprime, generator);
						keyAlgorithm = AsymmetricAlgorithm2.T("DSA");
					}

					// keyAlgorithm stays null for codes other than 1 and 2, so such certificates
					// yield a null key.
					if (keyAlgorithm as AsymmetricAlgorithm2 != null)
					{
						privateKey = (keyAlgorithm as AsymmetricAlgorithm2).ToPrivateKey((IKeyParameters)keyParameters);
					}
				}
				finally
				{
					// The user key handle is destroyed on every exit from the try, including the
					// throws above.
					if (keyHandle != IntPtr.Zero)
					{
						WinSSL.CryptDestroyKey.Invoke(keyHandle);
					}
				}
			}

			return privateKey as IKeyProvider;
		}

		/// <summary>
		/// Returns the segment taken from offset with length, after passing it to
		/// PostgreSqlDdlModifier.Q. GetSession reads every field of the exported blob this way.
		/// </summary>
		private byte[] ReadReversed(byte[] data, int offset, int length)
		{
			object segment = BufferHelper.F(data, offset, length);
			dbops.PostGreSQLDataAccess.PostgreSqlDdlModifier.Q<Array>(segment as byte[], 414, 437);

			return (byte[])segment;
		}

		/// <summary>
		/// For native types, the answer comes from querying only the size of certificate property 6
		/// with a null buffer: true when that size is positive. When the ReadItem.T check on
		/// certContext and IntPtr.Zero holds, the result is false.
		/// </summary>
		public override bool HasSetting(string name)
		{
			if (FormatCode >= 6)
			{
				return base.HasSetting(name);
			}

			if (MelmeTro.BeldeVio.ReadItem.T(certContext, IntPtr.Zero, 'ƒ', 'ǫ'))
			{
				return false;
			}

			int usageSize = 0;
			SymmetricCipherBase2.GetCertificateProperty(certContext, 6, IntPtr.Zero, ref usageSize, 'Τ', 1013);

			return usageSize > 0;
		}

		/// <summary>
		/// For native types this returns the same ReadCertificateField value that
		/// ReadCertificateInfo stores through SetName, read from certContext.
		/// </summary>
		public override string GetSettingText(string name)
		{
			if (FormatCode >= 6)
			{
				return base.GetSettingText(name);
			}

			return CertificateProviderBase.ReadCertificateField(certContext, 864, 842);
		}

		/// <summary>
		/// Adds an existing certificate context to this store with the given disposition. Native
		/// failures become error 282.
		/// </summary>
		internal void SetStoreProperty(IntPtr context, int disposition)
		{
			try
			{
				MelmeTro.help.odata.CalviLia_p_CacheMetadata_rst.ImportCertificate(storeHandle, context, disposition, 'ϛ', 928);
			}
			catch (NSSystemException ex)
			{
				throw new OpmlException(ex, 282, OperationDispatcher.GetExceptionMessage<Exception>(ex, 'ƍ', 418));
			}
		}

		/// <summary>
		/// Adds encoded certificate bytes to the store and hands back the new context through
		/// context. WriteCertificate and ExecuteBytes free that context in their finally blocks.
		/// </summary>
		internal void ImportBlob(byte[] data, int disposition, ref IntPtr context)
		{
			try
			{
				CertificateStoreBase.AddCertificateToStore(storeHandle, data, disposition, ref context, 80, 49);
			}
			catch (NSSystemException ex)
			{
				throw new OpmlException(ex, 282, OperationDispatcher.GetExceptionMessage<Exception>(ex, 'χ', 1000));
			}
		}

		/// <summary>
		/// One enumeration step. With a store handle, CertFindCertificateInStore returns the next
		/// match after previous. Without one, the result is certContext unless the ReadItem.T check
		/// on previous and certContext holds, in which case it is zero. That lets SetHandler's loop
		/// end after a single pass.
		/// </summary>
		internal IntPtr FindCertificateInStore(int encodingType, int findType, IntPtr previous)
		{
			IntPtr found;

			if (MelmeTro.BeldeVio.ReadItem.T(storeHandle, IntPtr.Zero, 'Ʌ', 'ȼ'))
			{
				found = MelmeTro.BeldeVio.ReadItem.T(previous, certContext, 'z', '\u0003') ? IntPtr.Zero : certContext;
			}
			else
			{
				found = WinSSL.CertFindCertificateInStore(storeHandle, encodingType, 0, findType, IntPtr.Zero, previous);
			}

			return found;
		}

		/// <summary>
		/// Error 287 when the native delete reports failure.
		/// </summary>
		internal void DeleteCertificate(IntPtr context)
		{
			if (!SecureClient.DeleteCertificate(context, '\u0008', 'c'))
			{
				throw new OpmlException(287, "Can't delete certificate.");
			}
		}

		/// <summary>
		/// For native types this deletes the selected certificate from its store, then clears
		/// certContext. With nothing selected it only clears the field.
		/// </summary>
		public override void SetServer(string value)
		{
			if (FormatCode >= 6)
			{
				base.SetServer(value);
				return;
			}

			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(certContext, IntPtr.Zero, 'Ŕ', 313))
			{
				if (!SecureClient.DeleteCertificate(certContext, 'Â', '©'))
				{
					throw new OpmlException(287, "Can't delete certificate.");
				}
			}

			certContext = IntPtr.Zero;
		}

		/// <summary>
		/// For native types every certificate is reported to manager as PEM text with subject,
		/// issuer, serial number, and whether property 6 has data. The base's pending-error check
		/// runs before each find and again before each found certificate is read.
		/// </summary>
		public override void SetHandler(CertificateManager manager)
		{
			if (FormatCode >= 6)
			{
				base.SetHandler(manager);
				return;
			}

			SetError(null);

			int encodingType = 65537; // X509_ASN_ENCODING | PKCS_7_ASN_ENCODING

			IntPtr context = IntPtr.Zero;
			IntPtr previous = IntPtr.Zero;
			while (true)
			{
				base.ThrowPendingErrors();

				// CertFindCertificateInStore frees the previous context passed to it, so feeding
				// each result back as previous walks the store without freeing contexts inside the
				// loop.
				context = FindCertificateInStore(encodingType, 0, previous);
				previous = context;
				if (MelmeTro.BeldeVio.ReadItem.T(context, IntPtr.Zero, 'Ǣ', 'ƛ'))
				{
					break;
				}

				base.ThrowPendingErrors();

				string subject = StoredProcedureStatement.P(context, 616, 533);
				string issuer = MelmeTro.Formatters.substring2.X(context, 530, 573);
				string serialNumber = StoredProcedureStatement.P(context, 425, 469);

				int usageSize = 0;
				SymmetricCipherBase2.GetCertificateProperty(context, 6, IntPtr.Zero, ref usageSize, 'ƕ', 452);

				byte[] encoded = EvdeFen.Functions.TAN.GetDerEncoded(context, 243, 209);

				encoded = BufferHelper.PemEncode(encoded, "CERTIFICATE");

				manager.LogKeyEntry(encoded, subject, issuer, serialNumber, usageSize > 0);
			}
		}

		/// <summary>
		/// Copies the certificate from GetTimeout into a fresh memory store and exports that store
		/// as PFX bytes protected by password. No certificate throws 272, a failed add throws 282
		/// and a failed export throws 288. The memory store is closed in finally.
		/// </summary>
		public override byte[] GetBytesFor(string password)
		{
			IntPtr memoryStore = BerCodec.ComputeStateMachine<string>(2, 0, IntPtr.Zero, 0, null, 337, 292);
			IntPtr context = GetTimeout();

			byte[] result;

			if (MelmeTro.BeldeVio.ReadItem.T(context, IntPtr.Zero, 'ş', 'Ħ'))
			{
				throw new OpmlException(272, "Cannot find certificate.");
			}

			if (!RdnSetCoder.TryAddCertToStore(memoryStore, context, 3, 603, 'Ȅ'))
			{
				throw new OpmlException(282, "Can't add certificate to store.");
			}

			try
			{
				CRYPT_BLOB pfxBlob = default(CRYPT_BLOB);
				byte[] exported = SessionBase.EmptyBytes;

				try
				{
					exported = CertificateImporter.ExportPfxStore<string>(SocketClient.y(context, 978, 1011) * 2, memoryStore, pfxBlob, password, 4u, 165, 'î') as byte[];
				}
				catch (NSSystemException ex)
				{
					throw new OpmlException(ex, 288, OperationDispatcher.GetExceptionMessage<Exception>(ex, 'Π', 911));
				}

				result = exported;
			}
			finally
			{
				if (memoryStore != IntPtr.Zero)
				{
					WinSSL.CertCloseStore(memoryStore, 0);
				}
			}
			return result;
		}

		/// <summary>
		/// PFX store types 2 and 3 are refused with 282. The text is opened in a temporary type 2
		/// store, the certificate is found by subject and added here with disposition, and the
		/// finally block frees the found context and closes the temporary store.
		/// </summary>
		public override void Execute(string certificateData, string password, string subject, int disposition)
		{
			if (2 == FormatCode || 3 == FormatCode)
			{
				throw new OpmlException(282, "Cannot import certificates into a PFX store.");
			}

			CertStore sourceStore = new CertStore();
			IntPtr sourceCert = IntPtr.Zero;

			try
			{
				sourceStore.SendBytes(2, BufferHelper.UL(certificateData), password);

				// With IsOpen cleared, the temporary store's Disconnect closes its handle without
				// the DeleteCertificates step used for open PFX stores.
				sourceStore.IsOpen = false;

				sourceCert = sourceStore.FindCertificateHandle("", "", subject, null);

				SetStoreProperty(sourceCert, disposition);
			}
			finally
			{
				if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(sourceCert, IntPtr.Zero, 'ʆ', 747))
				{
					HuffmanTree2.FreeCertContext(sourceCert, 652, 743);
				}
				sourceStore.Disconnect();
			}
		}

		/// <summary>
		/// Self-signed variant: WriteCertificate is called with selfSigned true.
		/// </summary>
		public override void OpenConnection(string subject, int serialNumber, int validFrom, int expireDays, CertificateHolder issuer, TableInfo2 issuerInfo, EntryList extensions, string providerName, int keyFlags, string signatureAlgorithm)
		{
			WriteCertificate(subject, serialNumber, validFrom, expireDays, providerName, keyFlags, true, signatureAlgorithm);
		}

		// Create a certificate and add it to a store.
		public override void OpenConnectionWithTimeout(string subject, int serialNumber, int validFrom, int expireDays, CertificateHolder issuer, TableInfo2 issuerInfo, EntryList extensions, string providerName, int keyFlags, string signatureAlgorithm)
		{
			// The issuer's name and hash go into SubjectName and ResultBytes, and the holder into
			// Certificate. SignCertInfo finds the issuer key from these three.
			SubjectName = issuer.Wx();
			ResultBytes = issuer.g();
			Certificate = issuer;

			WriteCertificate(subject, serialNumber, validFrom, expireDays, providerName, keyFlags, false, signatureAlgorithm);
		}

		/// <summary>
		/// Creates a key container named from the current tick count, generates a key in it, builds
		/// and signs a CERT_INFO, adds the result to the store and links the container to the new
		/// context. A self-signed certificate uses the subject name as issuer and the new key for
		/// signing. Otherwise SignCertInfo signs with the issuer's key.
		/// </summary>
		internal void WriteCertificate(string subject, int serialNumber, int validFrom, int expireDays, string providerName, int keyFlags, bool selfSigned, string signatureAlgorithm)
		{
			IntPtr context = IntPtr.Zero;
			object nameBlob = new CAPIBlob();
			object provider = new Ciphers.CryptoKeyContainer();
			int providerType = 1;
			CERT_INFO certInfo = default(CERT_INFO);

			try
			{
				string containerPrefix = "";
				DateTime now = DistinguishedNameWrapper.GetCurrentTime(382, 'Ķ');
				string containerName = ColumnVisitor.ConcatToString<object, object>(containerPrefix, CommandBase.GetTicks(ref now, 88, '_'), 969, 901) as string;

				uint acquireFlags = 8u;

				// The acquire flags change from 8 to 32 only when the store type code is 1.
				if (IsRunningOnMono() == 1)
				{
					acquireFlags = 32u;
				}

				(provider as Ciphers.CryptoKeyContainer).AcquireContextInternal(providerName, containerName, acquireFlags);
				(provider as Ciphers.CryptoKeyContainer).GenerateKey(providerType, (uint)keyFlags);

				try
				{
					// A failed subject-name encode throws 283.
					BinaryExpression.EncodeNameTo<string, CAPIBlob>(nameBlob as CAPIBlob, subject, 382, 'Ť');
				}
				catch (NSSystemException ex)
				{
					throw new OpmlException(ex, 283, OperationDispatcher.GetExceptionMessage<Exception>(ex, '̑', 830));
				}

				certInfo = BuildCertInfo(TextValue2.ToCryptBlob<CAPIBlob>((CAPIBlob)nameBlob, 717, 665), (long)serialNumber, validFrom, expireDays, CertificateKeyExtractor.hb(signatureAlgorithm));

				// ExportPublicKeyInfo receives encodedLength by value, so the encoded buffer below
				// is created with 3000 bytes.
				int encodedLength = 3000;
				try
				{
					MelmeTro.help.odata.pg_serverjavamft_rst.ExportPublicKeyInfo(encodedLength, (provider as Ciphers.CryptoKeyContainer).GetProviderHandle(), providerType, ref certInfo.SubjectPublicKeyInfo, 236, 207);
				}
				catch (NSSystemException ex)
				{
					throw new OpmlException(ex, 283, OperationDispatcher.GetExceptionMessage<Exception>(ex, 'Ò', 253));
				}

				byte[] encoded = new byte[encodedLength];

				if (selfSigned)
				{
					// For self-signed certificates the issuer blob is the encoded subject name.
					certInfo.Issuer = TextValue2.ToCryptBlob<CAPIBlob>(nameBlob as CAPIBlob, 864, 820);

					try
					{
						ConnectionSettings4.SignCertificate((provider as Ciphers.CryptoKeyContainer).GetProviderHandle(), providerType, certInfo, certInfo.SignatureAlgorithm, encoded, ref encodedLength, 112, 73);
					}
					catch (NSSystemException ex)
					{
						throw new OpmlException(ex, 283, OperationDispatcher.GetExceptionMessage<Exception>(ex, '0', 31));
					}
				}
				else
				{
					encoded = SignCertInfo(certInfo);
				}

				// The imported context is kept only long enough to link the key container, then
				// freed in finally.
				ImportBlob(encoded, 3, ref context);

				try
				{
					// The flag argument is 32 for store type 1 and 0 otherwise.
					EvdeFen.ADO.ADOParameterCollectionImpl.SetCertificateContextProperty<string, string>(containerName, providerName, (uint)(FormatCode == 1 ? 32 : 0), providerType, context, '͟', 801);
				}
				catch (NSSystemException ex)
				{
					throw new OpmlException(ex, 282, OperationDispatcher.GetExceptionMessage<Exception>(ex, '̐', 831));
				}
			}
			finally
			{
				// The zero test on pbData covers a throw before BuildCertInfo ran, when certInfo
				// still holds its default value.
				if (context != IntPtr.Zero)
				{
					WinSSL.CertFreeCertificateContext(context);
				}
				if (certInfo.SerialNumber.pbData != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(certInfo.SerialNumber.pbData);
				}
			}
		}

		/// <summary>
		/// Fills version, subject, serial, signature algorithm and validity, leaving the extension
		/// count at 0. SerialNumber.pbData is allocated here; WriteCertificate frees it in its
		/// finally block.
		/// </summary>
		private CERT_INFO BuildCertInfo(CRYPT_BLOB subjectName, long serialNumber, int validFrom, int expireDays, string signatureOid)
		{
			CERT_INFO certInfo = default(CERT_INFO);
			certInfo.dwVersion = 2;
			certInfo.cExtension = 0u;
			certInfo.Subject = subjectName;

			// A zero serial is replaced by the current tick value narrowed to int.
			if (serialNumber == 0L)
			{
				DateTime now = DistinguishedNameWrapper.GetCurrentTime(95, '\u0017');
				serialNumber = (int)CommandBase.GetTicks(ref now, 988, 'ϛ');
			}

			byte[] serialBytes = RollingFileWriter.LongToBytes(serialNumber, 243, 170) as byte[];

			certInfo.SerialNumber.pbData = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer(serialBytes.Length, 604, 628);

			BridgeException.CopyBytes(serialBytes, 0, certInfo.SerialNumber.pbData, serialBytes.Length, 178, 214);
			certInfo.SerialNumber.cbData = serialBytes.Length;

			// A trailing '\0' character is appended to the OID text before BufferHelper.Ux and the
			// decode into certInfo.
			byte[] signatureOidBytes = BufferHelper.Ux(ColumnVisitor.ConcatToString<object, object>(signatureOid, (object)'\0', 299, 359));

			AsnObjectIdentifier.DecodeCertInfo(signatureOidBytes, ref certInfo, 868, '͕');

			DateTime startTime = SystemClock.i('²', 164);

			// NotBefore is the current time moved by validFrom through CipherBase.AddInterval.
			DateTime notBefore = CipherBase.AddInterval(ref startTime, validFrom, 178, 'À');

			MYFILETIME fileTime = default(MYFILETIME);
			SYSTEMTIME systemTime = default(SYSTEMTIME);

			// The start time is copied part by part into SYSTEMTIME for conversion to FILETIME;
			// the expiry below fills the same fields from DateTime properties.
			systemTime.wYear = (short)RequestData.GetYear(ref notBefore, 289, 'Ń');
			systemTime.wMonth = (short)BearerAuthenticator.ReadDatePart(ref notBefore, '®', '\u008F');
			systemTime.wDay = (short)DateHourPart.l(ref notBefore, SessionBase.ReadErrorCode, 'ő');
			systemTime.wHour = (short)SecureClient.GetDateField(ref notBefore, 540, 527);
			systemTime.wMinute = (short)SecureClient.GetDateField(ref notBefore, 903, 915);
			systemTime.wSecond = (short)BearerAuthenticator.ReadDatePart(ref notBefore, 'ē', 'ı');
			systemTime.wMilliseconds = (short)JoinHelpers.ReadMilliseconds(ref notBefore, 790, '̓');
			systemTime.wDayOfWeek = (short)(int)VarAggregate.GetDayOfWeek(ref notBefore, 'ɟ', 'Ș');

			CacheChecker.CacheRecord.ConvertToFileTime(ref systemTime, ref fileTime, '̇', 879);
			certInfo.NotBefore = fileTime;

			// NotAfter is NotBefore plus expireDays whole days. For example, 365 gives the same
			// time of day 365 days later.
			DateTime expireDate = notBefore.AddDays((double)expireDays);

			systemTime.wYear = (short)expireDate.Year;
			systemTime.wMonth = (short)expireDate.Month;
			systemTime.wDay = (short)expireDate.Day;
			systemTime.wHour = (short)expireDate.Hour;
			systemTime.wMinute = (short)expireDate.Minute;
			systemTime.wSecond = (short)expireDate.Second;
			systemTime.wMilliseconds = (short)expireDate.Millisecond;
			systemTime.wDayOfWeek = (short)(int)expireDate.DayOfWeek;

			RtlLib.SystemTimeToFileTime(ref systemTime, ref fileTime);

			certInfo.NotAfter = fileTime;

			return certInfo;
		}

		/// <summary>
		/// Signs a certificate request. BufferHelper.P is tried with the NEW CERTIFICATE REQUEST
		/// label, and any exception retries with CERTIFICATE REQUEST. The decoded request info
		/// supplies the subject and public key, and SignCertInfo signs with the issuer. The result
		/// is returned as PEM CERTIFICATE text.
		/// </summary>
		public override string ExecuteLong(byte[] request, long serialNumber, int validFrom, int expireDays, string signatureAlgorithm)
		{
			byte[] requestData;
			try
			{
				requestData = BufferHelper.P(request, "NEW CERTIFICATE REQUEST") as byte[];
			}
			catch
			{
				requestData = BufferHelper.P(request, "CERTIFICATE REQUEST") as byte[];
			}

			// A fixed 2048-byte buffer receives the decoded request info; a failed decode throws
			// CSystemException.
			int requestInfoLength = 2048;
			byte[] requestInfoBuffer = new byte[requestInfoLength];

			if (!DsaComponentKeyPair.TryDecodeObject(65537, 4, requestData, requestData.Length, 0, requestInfoBuffer, ref requestInfoLength, 'Ϊ', 'Ο'))
			{
				throw new CSystemException();
			}

			CERT_REQUEST_INFO requestInfo = MelmeTro.Formatters.contains.BuildCertRequest(requestInfoBuffer, 340, 363);
			// Defaults to the same OID the sha1 branch picks, so an unmatched name ends up with
			// it. For example, a GetPathPart result of sha384 selects the OID ending in 1.12.
			string signatureOid = "1.2.840.113549.1.1.5";

			if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(signatureAlgorithm, 678, 657), "md2", 722, 687))
			{
				signatureOid = "1.2.840.113549.1.1.2";
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(signatureAlgorithm, 878, 857), "md5", 627, 526))
			{
				signatureOid = "1.2.840.113549.1.1.4";
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(signatureAlgorithm, 644, 691), "sha1", 338, 303))
			{
				signatureOid = "1.2.840.113549.1.1.5";
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(signatureAlgorithm, 647, 688), "sha256", 956, 961))
			{
				signatureOid = "1.2.840.113549.1.1.11";
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(signatureAlgorithm, 201, 254), "sha384", 775, 890))
			{
				signatureOid = "1.2.840.113549.1.1.12";
			}
			else if (MelmeTro.includes.infoModal_rst.GetPathPart<string>(signatureAlgorithm, 461, 506).Equals("sha512"))
			{
				signatureOid = "1.2.840.113549.1.1.13";
			}

			CERT_INFO certInfo = BuildCertInfo(requestInfo.Subject, serialNumber, validFrom, expireDays, signatureOid);
			certInfo.SubjectPublicKeyInfo = requestInfo.SubjectPublicKeyInfo;

			// SignCertInfo needs SubjectName and ResultBytes, or Certificate, set beforehand to
			// find the issuer.
			byte[] encoded = SignCertInfo(certInfo);

			byte[] certificateData = BufferHelper.PemEncode(encoded, "CERTIFICATE") as byte[];

			return BufferHelper.Us(certificateData);
		}

		// Sign a certificate - primarily to put a signature on a PKCS#10 request
		private byte[] SignCertInfo(CERT_INFO certInfo)
		{
			// The signed output buffer starts at 3000 bytes and is trimmed below to the length
			// reported back.
			int bufferLength = 3000;
			object signed = new byte[bufferLength];

			// The issuer is searched in Certificate's B() result when Certificate is set and that
			// result is a CertStore, and otherwise in this store. Any other B() result leaves
			// issuerCert zero, which leads to error 144.
			IConnectionHost issuerStore = Certificate != null ? Certificate.B() as CertStore : this;
			IntPtr issuerCert = IntPtr.Zero;

			if (issuerStore as CertStore != null)
			{
				issuerCert = (issuerStore as CertStore).FindCertificateHandle("", "", SubjectName, ResultBytes);
			}

			// The issuer must have a handle and certificate info; otherwise error 144 is thrown.
			bool issuerFound = !MelmeTro.BeldeVio.ReadItem.T(issuerCert, IntPtr.Zero, 'Ā', 'Ź') && !MelmeTro.BeldeVio.ReadItem.T(AesKeyStrength2.GetCertificateInfo(issuerCert, 628, 612), IntPtr.Zero, 'ƹ', 'ǀ');
			if (!issuerFound)
			{
				throw new OpmlException(144, "Can't find Issuer certificate.");
			}

			certInfo.Issuer = MelmeTro.includes.settingsServerForm_rst.IssuerBlob(issuerCert, 'ì', 196);

			IntPtr providerHandle = IntPtr.Zero;
			int keySpec = 0;
			bool callerFree = false;

			// Without the issuer's private key, signing cannot proceed, and error 286 is thrown.
			if (!AsteriskExpander.TryAcquirePrivateKey(issuerCert, 1, ref providerHandle, ref keySpec, ref callerFree, 363, 'ŉ'))
			{
				throw new OpmlException(286, "Cannot acquire Issuer private key.");
			}

			try
			{
				ConnectionSettings4.SignCertificate(providerHandle, keySpec, certInfo, certInfo.SignatureAlgorithm, (byte[])signed, ref bufferLength, 433, 392);
			}
			catch (NSSystemException ex)
			{
				throw new OpmlException(ex, 283, OperationDispatcher.GetExceptionMessage<Exception>(ex, 'Ŷ', 345));
			}

			// Copies only the bufferLength bytes SignCertificate reported.
			byte[] encoded = new byte[bufferLength];
			Array.Copy(signed as byte[], 0, encoded, 0, bufferLength);

			return encoded;
		}

		/// <summary>
		/// Adds a PEM certificate to the store and links it to a key container in providerName.
		/// keyType 2 selects provider type 2, and any other value selects type 1. With a container
		/// name, the container's public key is compared with the certificate's first. Any
		/// NSSystemException raised during that check is ignored, and the import goes on.
		/// </summary>
		public override void ExecuteBytes(byte[] certificate, string containerName, string providerName, int keyType)
		{
			IntPtr importedCert = IntPtr.Zero;
			int providerType = keyType == 2 ? 2 : 1;

			Ciphers.CryptoKeyContainer provider = new Ciphers.CryptoKeyContainer();

			try
			{
				provider.AcquireContextWithContainer(providerName, containerName);

				object certificateData = BufferHelper.P(certificate, "CERTIFICATE");

				if (!BufferHelper.IsNullOrEmpty(containerName))
				{
					try
					{
						// Make sure key and certificate match.
						int encodedLength = 3000;

						CERT_PUBLIC_KEY_INFO publicKeyInfo = default(CERT_PUBLIC_KEY_INFO);
						MelmeTro.help.odata.pg_serverjavamft_rst.ExportPublicKeyInfo(encodedLength, provider.GetProviderHandle(), providerType, ref publicKeyInfo, 23, 52);

						byte[] providerKey = UpdateCommandBase.GetPublicKeyBytes(publicKeyInfo, 516, 'ɴ') as byte[];

						CertificateChoiceEncoder certificateParser = new CertificateChoiceEncoder();
						certificateParser.ReadComplete((byte[])certificateData);

						object certificateKey = null;

						if (((object)certificateParser as CertificateChoiceEncoder).CertificateChoice != null)
						{
							byte[] keyBits = certificateParser.CertificateChoice.Content.SubjectPublicKeyInfo.PublicKey.content;
							// Starting at offset 1 leaves out the leading byte of the BIT STRING
							// content, its unused-bits count, before the comparison.
							certificateKey = BufferHelper.F(keyBits, 1, keyBits.Length - 1);
						}

						if (certificateKey as byte[] != null)
						{
							if (!BufferHelper.c(providerKey, certificateKey as byte[]))
							{
								throw new OpmlException(282, "The public key doesn't match!");
							}
						}
					}
					catch (NSSystemException)
					{
					}
				}

				// The imported context is freed in finally once the container property is set.
				ImportBlob((byte[])certificateData, 3, ref importedCert);

				try
				{
					EvdeFen.ADO.ADOParameterCollectionImpl.SetCertificateContextProperty<string, string>(containerName, providerName, 0u, providerType, importedCert, '̱', 847);
				}
				catch (NSSystemException ex)
				{
					throw new OpmlException(ex, 282, OperationDispatcher.GetExceptionMessage<Exception>(ex, 'ȴ', 539));
				}
			}
			finally
			{
				if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(importedCert, IntPtr.Zero, '¾', 211))
				{
					WinSSL.CertFreeCertificateContext(importedCert);
				}
			}
		}

		/// <summary>
		/// For native types the key comes from certContext rather than from a lookup by subject or
		/// hash.
		/// </summary>
		public override IPublicKey GetSessionBytes(string subject, byte[] hash)
		{
			IBytesSource key;

			if (FormatCode >= 6)
			{
				key = base.GetSessionBytes(subject, hash);
			}
			else
			{
				key = this.GetPublicKey(certContext);
			}

			return key as IPublicKey;
		}

		/// <summary>
		/// Text form: the string goes through CertificateKeyExtractor.T, then DecodeCertificate.
		/// </summary>
		protected internal static IntPtr DecodeCertificateString(string text)
		{
			return DecodeCertificate(CertificateKeyExtractor.T(text));
		}

		/// <summary>
		/// Null or empty data throws 280. Otherwise the data passes through
		/// CertificateKeyExtractor.a and is decoded into a new context. A failed decode throws 280
		/// with system information appended. GetTimeout stores the result in certContext.
		/// </summary>
		protected internal static IntPtr DecodeCertificate(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				throw new OpmlException(280, "The certificate could not be decoded: certificate data is empty.");
			}

			data = CertificateKeyExtractor.a(data);

			IntPtr encodedCert = XCD.P(65537, data, data.Length, 789, 856);

			if (MelmeTro.BeldeVio.ReadItem.T(encodedCert, IntPtr.Zero, 'ͣ', '̚'))
			{
				object message = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("The certificate could not be decoded: ", CipherUtilityBase.BuildSystemInfo(44, 47), 258, 'Ļ');
				throw new OpmlException(280, message as string);
			}

			return encodedCert;
		}

		/// <summary>
		/// Only acts for types 6 and above when the ReadItem.T check on certContext and zero holds.
		/// It takes the first entry whose common name equals SubjectName, decodes it into
		/// certContext, then passes ParseInteger's result for that name to SetLimit. Native types
		/// just get certContext back.
		/// </summary>
		public override IntPtr GetTimeout()
		{
			if (MelmeTro.BeldeVio.ReadItem.T(certContext, IntPtr.Zero, '̀', '̹') && FormatCode >= 6)
			{
				CertificateEntry match = null;

				for (int index = 0; index < ColumnVisitor.CountItems<ArrayList>(Entries, 'ǡ', 'Ǝ'); index++)
				{
					CertificateEntry entry = (CertificateEntry)Entries.PeekItem(index);

					if (MelmeTro.unauth_rst.StringsEqual<string, string>(CertificateStore.GetCommonName(entry.Certificate), SubjectName, 985, 932))
					{
						match = entry;
						break;
					}
				}

				if (match != null)
				{
					certContext = DecodeCertificate(base.GetEncodedCertificate(match.Certificate));

					// If no native store is open and ActiveKey is null, ParseInteger returns
					// certContext itself and SetLimit keeps it. Otherwise SetLimit frees the
					// decoded context and keeps a duplicate of the one found in the store
					// ThrowPendingErrors built.
					this.SetLimit(this.ParseInteger(CertificateStore.GetCommonName(match.Certificate)));
				}
			}

			return certContext;
		}

		/// <summary>
		/// Returns at once when the ReadItem.T check on certContext and the argument holds.
		/// Otherwise it frees the current context and keeps a duplicate of the argument, so the
		/// caller still owns what it passed. A zero argument simply clears the selection.
		/// </summary>
		public override void SetLimit(nint context)
		{
			if (MelmeTro.BeldeVio.ReadItem.T(certContext, context, 'ı', 'ň'))
			{
				return;
			}

			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(certContext, IntPtr.Zero, 'ũ', 260))
			{
				HuffmanTree2.FreeCertContext(certContext, 238, 133); // release context
			}

			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(context, IntPtr.Zero, 'Ȋ', 615))
			{
				context = WinSSL.CertDuplicateCertificateContext(context);
			}

			certContext = context;
		}

		/// <summary>
		/// Appends exactly length bytes. Data shorter than length is padded with trailing zero
		/// bytes, and longer data is cut to length. Example: 126 bytes with offset 0 and length 128
		/// appends the 126 bytes, then 2 zeros.
		/// </summary>
		private void AppendPadded(ByteBuilder builder, byte[] data, int offset, int length)
		{
			int padding = 0;

			if (data.Length - offset < length)
			{
				padding = length - (data.Length - offset);

				length -= padding;
			}

			builder.AppendSegment(data, offset, length);

			for (int i = 0; i < padding; i++)
			{
				builder.AppendByte((byte)0);
			}
		}

		/// <summary>
		/// Turns ActiveKey and certContext into an open PFX store. It builds an RSA or DSA key
		/// blob, imports it into a container named from the blob's hash code, and links the
		/// container to certContext. A memory store holding that certificate is then exported as
		/// PFX and reopened as storeHandle, with IsOpen set. In finally the memory store is closed
		/// and the container is acquired once more with bit 16 added.
		/// </summary>
		private void ThrowPendingErrors()
		{
			object provider = new Ciphers.CryptoKeyContainer();
			object cleanupProvider = new Ciphers.CryptoKeyContainer();

			IntPtr memoryStore = IntPtr.Zero;

			object nameBlob = new CAPIBlob();

			uint containerFlags = 0u;

			int providerType = 1;

			ICloneable osVersion = HttpContextAdapter.c<OperatingSystem>(AsymmetricKeyBase3.GetOperatingSystem('i', 118), 397, 475);

			// containerFlags becomes 32 when ResponseListenerBase.s gives 5 and Sha224Hash.Y gives
			// 0 for the OS version.
			if (ResponseListenerBase.s<Version>((object)osVersion as Version, 110, 'W') == 5 && Sha224Hash.Y<Version>((Version)(object)osVersion, 566, 'ȋ') == 0)
			{
				containerFlags = 32u;
			}

			string providerName = null;
			object keyBlob = null;

			if ((object)ActiveKey is RsaKeyBase)
			{
				IRootedNode rsaKey = (IRootedNode)(object)ActiveKey.Params;

				// modulusBits is the GetRoot().d() value rounded up to a multiple of 8. For
				// example, 2047 gives (2047 + 7) / 8 * 8 = 2048, so the full-size fields get 256
				// bytes and the half-size fields 128.
				int modulusBits = (rsaKey.GetRoot().d() + 7) / 8 * 8;

				ByteBuilder blob = new ByteBuilder();

				blob.Append(new byte[] { 7, 2, 0, 0, 0, 164, 0, 0 });
				// The layout matches what GetSession parses: the tag at 8, the bit length at 12,
				// the first child's value at 16, then the modulus and the half-size fields from
				// 20, with the leaf value last at full size.
				blob.Append(BufferHelper.Ux("RSA2"));
				blob.Append(AsnInteger.GetIntegerBytes(modulusBits, 984, 957));

				blob.Append(AsnInteger.GetIntegerBytes(rsaKey.GetFirstChild().HH(), 900, 993));

				AppendPadded(blob, ReverseBytes(rsaKey.GetRoot().HE()), 0, modulusBits / 8);
				AppendPadded(blob, ReverseBytes(rsaKey.GetSecondChild().HE()), 0, modulusBits / 16);
				AppendPadded(blob, ReverseBytes(rsaKey.GetThirdChild().HE()), 0, modulusBits / 16);
				AppendPadded(blob, ReverseBytes(rsaKey.GetFourthChild().HE()), 0, modulusBits / 16);
				AppendPadded(blob, ReverseBytes(rsaKey.GetFifthChild().HE()), 0, modulusBits / 16);
				AppendPadded(blob, ReverseBytes(rsaKey.GetSixthChild().HE()), 0, modulusBits / 16);
				AppendPadded(blob, ReverseBytes(rsaKey.GetLeaf().HE()), 0, modulusBits / 8);

				keyBlob = blob.ToArray();
			}
			else if ((object)ActiveKey is DsaKeyBase)
			{
				DsaKeyBase dsaKey = (DsaKeyBase)(object)ActiveKey;

				byte[] prime = CryptoHelper.TrimLeadingZero(dsaKey.PrimeP.HE());
				byte[] subprime = CryptoHelper.TrimLeadingZero(dsaKey.PrimeQ.HE());
				byte[] generator = CryptoHelper.TrimLeadingZero(dsaKey.Generator.HE());
				byte[] publicValue = CryptoHelper.TrimLeadingZero(dsaKey.PublicValue.HE());
				byte[] privateValue = CryptoHelper.TrimLeadingZero(dsaKey.PrivateValue.HE());

				ByteBuilder blob = new ByteBuilder();

				blob.Append(new byte[] { 7, 3, 0, 0, 0, 34, 0, 0 });
				// The tag here is DSS4, while GetSession accepts DSS2 for exported keys. The P, Q
				// and private-value bit lengths come next, then a 4-byte zero field, four 0xFF
				// bytes and the seed, and finally P, Q, G, the public value and the private value
				// at their trimmed lengths.
				blob.Append(BufferHelper.Ux("DSS4"));
				blob.Append(AsnInteger.GetIntegerBytes(prime.Length * 8, 676, 705));
				blob.Append(AsnInteger.GetIntegerBytes(subprime.Length * 8, 920, 1021));

				byte[] emptyLength = new byte[4];

				blob.Append(emptyLength);
				blob.Append(AsnInteger.GetIntegerBytes(privateValue.Length * 8, 1000, 909));
				blob.Append(new byte[] { 255, 255, 255, 255 });
				blob.Append(new byte[20]); // 20 empty bytes for the seed
				blob.AppendSegment(ReverseBytes(BufferHelper.e(prime)), 0, prime.Length);
				blob.AppendSegment(ReverseBytes(BufferHelper.e(subprime)), 0, subprime.Length);
				blob.AppendSegment(ReverseBytes(BufferHelper.e(generator)), 0, generator.Length);
				blob.AppendSegment(ReverseBytes(BufferHelper.e(publicValue)), 0, publicValue.Length);
				blob.AppendSegment(ReverseBytes(BufferHelper.e(privateValue)), 0, privateValue.Length);

				keyBlob = blob.ToArray();
				providerName = "Microsoft Base DSS Cryptographic Provider";
				// DSA switches to provider type 2 with a fixed provider name; RSA keeps the null
				// name and type 1, and both then go through GetProviderType.
				providerType = 2;
			}

			// The container name depends on the blob, so the same key always maps to the same
			// container name.
			string containerName = ColumnVisitor.ConcatToString<object, object>("pem_key_", RdnSequenceElement.GetHashCodeOf<object>((byte[])keyBlob, 440, 484), 886, 826);

			Ciphers.CryptoKeyContainer.GetProviderType(ref providerName);
			try
			{
				try
				{
					(provider as Ciphers.CryptoKeyContainer).AcquireContextInternal(providerName, containerName, containerFlags);
				}
				catch
				{
					// If the first acquire throws, it is retried once with flag 32. That flag is
					// then kept for the property link and for the acquire in finally.
					containerFlags = 32u;
					(provider as Ciphers.CryptoKeyContainer).AcquireContextInternal(providerName, containerName, containerFlags);
				}

				(provider as Ciphers.CryptoKeyContainer).ImportKeyInternal(keyBlob as byte[], 1u);

				EvdeFen.ADO.ADOParameterCollectionImpl.SetCertificateContextProperty<string, string>(containerName, providerName, containerFlags, providerType, certContext, '̴', 842);

				memoryStore = BerCodec.ComputeStateMachine<string>(2, 0, IntPtr.Zero, 0, null, 664, 749);

				// nameBlob is given 12000 bytes to receive the exported PFX data.
				execmodel.InsensitiveComparator.AllocateBlob<CAPIBlob>(nameBlob as CAPIBlob, 12000, 56, 'N');

				if (!RdnSetCoder.TryAddCertToStore(memoryStore, certContext, 3, 718, 'ʑ'))
				{
					throw new CryptoApiError(Sub.ComputeChecksum(931, 969), "Can't add certificate to store.");
				}

				CRYPT_BLOB pfxBlob = TextValue2.ToCryptBlob<CAPIBlob>((CAPIBlob)nameBlob, 402, 454);

				// The export and CertLib.OpenPFXStore below use the same fixed password, so the
				// reopened store is the data just written.
				if (!RsaPkcs1Key.ExportCertStore<string>(memoryStore, pfxBlob, "-", 4u, 162, 231))
				{
					throw new CryptoApiError(NSSystem.GetLastError(), "Can't export certificate.");
				}

				try
				{
					storeHandle = CertLib.OpenPFXStore(pfxBlob, "-");
				}
				catch (NSSystemException ex)
				{
					throw new OpmlException(ex, 271, ex.Message);
				}

				// Marks the store so that Disconnect runs DeleteCertificates before closing it.
				IsOpen = true;
			}
			finally
			{
				if (memoryStore != IntPtr.Zero)
				{
					WinSSL.CertCloseStore(memoryStore, 0);
				}
				(cleanupProvider as Ciphers.CryptoKeyContainer).AcquireContextInternal(providerName, containerName, containerFlags | 16u);
			}
		}

		/// <summary>
		/// Finds a certificate by subject in storeHandle. With no native store open, certContext is
		/// returned unchanged when nothing is selected or ActiveKey is null. Otherwise
		/// ThrowPendingErrors first builds a PFX store, which is then searched. Search failures
		/// become error 274.
		/// </summary>
		public IntPtr ParseInteger(string subject)
		{
			IntPtr found;

			if (MelmeTro.BeldeVio.ReadItem.T(storeHandle, IntPtr.Zero, 'ʖ', '˯'))
			{
				if (!MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(certContext, IntPtr.Zero, 'Ķ', 347) || ActiveKey == null)
				{
					return certContext;
				}

				this.ThrowPendingErrors();
			}

			try
			{
				found = CryptoApiError.FindCertificate<string>(storeHandle, subject, null, 547, 565);
			}
			catch (NSSystemException ex)
			{
				throw new OpmlException(ex, 274, ex.Message);
			}

			return found;
		}

		/// <summary>
		/// Hands the whole array to CompressedDataPacket.Q and returns the same array instance it
		/// was given.
		/// </summary>
		private static byte[] ReverseBytes(byte[] data)
		{
			CompressedDataPacket.Q<Array>(data, 0, data.Length, 'K', 113);

			return data;
		}

		/// <summary>
		/// Frees the selected context, runs DeleteCertificates on a store marked IsOpen, closes the
		/// store, then resets the handles, IsOpen and Label. A second call finds zero handles and
		/// IsOpen false, so it only resets the fields.
		/// </summary>
		public override void Disconnect()
		{
			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(certContext, IntPtr.Zero, 'Ȕ', 633))
			{
				HuffmanTree2.FreeCertContext(certContext, 50, 89);
			}

			if (IsOpen)
			{
				ConnectionSettings4.DeleteCertificates(storeHandle, 856, '̇');
			}

			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(storeHandle, IntPtr.Zero, 'ɗ', 570))
			{
				ReplicationJob.CloseCertificateStore(storeHandle, 0, 'x', 80);
			}

			storeHandle = IntPtr.Zero;
			IsOpen = false;
			certContext = IntPtr.Zero;
			Label = "";
		}
	}
}
