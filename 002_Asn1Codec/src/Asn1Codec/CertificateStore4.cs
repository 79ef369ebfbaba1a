/*
 * Exposes Windows certificate stores through the SshCertificateStore API. Store types below 6 are
 * handled here with native CryptoAPI store and certificate-context handles, while many overrides
 * pass types 6 and above straight to the base class. OpenStore, reached through Load or
 * LoadCertificateRange, resets the instance and opens storeHandle. SearchCertificate or SetHandle
 * then selects one certificate into state.Size, which the key, chain, export and delete methods
 * read. CreateStore, ConfigureStore, ReadBlock, WriteBytes and WriteRecord build, sign or import
 * certificates into storeHandle, and Reset releases both handles before each reopen and on
 * disposal.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	/// <summary>
	/// Holds two native handles at once: storeHandle for the open store and state.Size for the
	/// currently selected certificate context. Reset is the one place that releases both together.
	/// </summary>
	internal sealed class CertificateStore4 : SshCertificateStore, ICertificateStore
	{
		/// <summary>
		/// Set by OpenStore for types 0 to 3 and by ImportCurrentKey. IntPtr.Zero means no store is
		/// open, which FindCertificate and GetCertificateHandle test before doing any native
		/// search.
		/// </summary>
		protected IntPtr storeHandle;
		/// <summary>
		/// Set to true only after a PFX-type store is opened, either types 2 and 3 in OpenStore or
		/// the PFX built by ImportCurrentKey. When it is true, Reset runs DeleteCertificates on the
		/// store before closing it.
		/// </summary>
		public bool storeOpened;
		/// <summary>
		/// Cleared to an empty string by the constructor and by Reset.
		/// </summary>
		internal string stateText;
		/// <summary>
		/// Shared per-instance state. Size carries the selected certificate context, Buffer the
		/// optional issuer Certificate recorded by CreateStore, and Source an ObjectStack2 created
		/// in the constructor.
		/// </summary>
		private MelmeTro.error_rst.ErrorPageState state;

		/// <summary>
		/// Starts with both handles at IntPtr.Zero and no issuer certificate, which is the same
		/// handle state that Reset restores later.
		/// </summary>
		public CertificateStore4()
		{
			state = new MelmeTro.error_rst.ErrorPageState();
			storeHandle = IntPtr.Zero;
			storeOpened = false;

			IntPtr t_null = IntPtr.Zero;
			state.Size = t_null;
			stateText = "";

			ObjectStack2 t_coolCertificates;
			t_coolCertificates = new ObjectStack2();

			state.Source = t_coolCertificates as ObjectStack2;

			Object t_null2 = null;
			state.Buffer = (Certificate)t_null2;
		}


		/// <summary>
		/// Only a call with p true releases the native handles through Reset; the base disposal
		/// runs in both cases.
		/// </summary>
		public override void Dispose(bool p)
		{
			if (p == true)
			{
				this.Reset();
			}
			base.Dispose(p);
		}


		public void SetStoreType(int p)
		{
			// Valid store types are 0 through 17. Any other value raises error 202 and leaves
			// Format unchanged.
			if (p < 0 || p >= 18)
			{
				throw new MimeCodecException(202, "Invalid cert store type.");
			}
			// Only records the type. No store is reopened until Load or LoadCertificateRange runs,
			// and OpenStore overwrites Format again when it does.
			this.Format = p;
		}


		public int GetStoreType()
		{
			int t_return = Format;
			return t_return;
		}


		public void LoadCertificate(byte[] p)
		{
			// Loads the whole array, from offset 0 for p.Length bytes.
			this.LoadCertificateRange(p, 0, p.Length);
		}


		public void LoadCertificateRange(byte[] p, int t_start, int t_length)
		{
			// The copied range is stored in EmptyBuffer before the empty check, so
			// GetCertificateData returns it even when the call only resets the store.
			byte[] t_range = PemEncodingHelper.CopyRange(p, t_start, t_length) as byte[];
			EmptyBuffer = t_range;
			// The test looks at the whole array p rather than t_length, so a zero-length range of
			// a non-empty array still goes on to Load.
			if (p == null || p.Length == 0)
			{
				this.Reset();
			}
			else
			{
				// Opens with the current Format and Label, so SetStoreType and SetPassword have to
				// be called before the data is loaded.
				this.Load(Format, t_range, Label);
			}
		}


		public byte[] GetCertificateData()
		{
			// Returns the bytes last recorded by LoadCertificateRange or OpenStore, not data read
			// back from the native store.
			Object t_return = EmptyBuffer;
			return (Byte[])t_return;
		}


		public void SetPassword(string p)
		{
			Label = p;
		}


		public string GetPassword()
		{
			// A null Label is reported as an empty string.
			IEnumerable t_tempIEnumerable = (Label != null ? Label : "");
			return t_tempIEnumerable as string;
		}


		public override int GetKeyType()
		{
			int t_return;
			// Types 6 and above use the base implementation.
			if (Format >= 6)
			{
				return base.GetKeyType();
			}
			// For native types, a selected certificate context gives -1, which GetKeyAlgorithm
			// takes as the signal to inspect the certificate's public key algorithm. With no
			// selected context the result is 0.
			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(state.Size, IntPtr.Zero, '͉', 804))
			{
				return -1;
			}
			t_return = 0;
			return t_return;
		}


		/// <summary>
		/// Walks the native chain built for the selected certificate and returns its certificates
		/// in walk order. If GetHandle yields no certificate, the result is an empty array.
		/// </summary>
		public override Certificate[] GetCertificateChain(string p)
		{
			IList list = new ArrayList();

			IntPtr t_intPtr = this.GetHandle();
			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(t_intPtr, IntPtr.Zero, '͞', 819))
			{
				IntPtr t_intPtr2 = IntPtr.Zero;
				try
				{
					// A failure to obtain the chain context is rethrown as error 274 carrying the
					// native message.
					t_intPtr2 = MelmeTro.help.odata.pg_RSBsetc_rst.ResolveCertContext(t_intPtr, 580, 625);
				}
				catch (NSSystemException ex)
				{
					throw new MimeCodecException((Exception)(ex as NSSystemException), 274, OperationDispatcher.GetExceptionMessage(ex as NSSystemException, '΅', 938));
				}
				try
				{
					// certChain steps through the outer chain elements, t_cChain times. For each
					// one, the inner loop starts from that element's first entry.
					IntPtr certChain = XmlTransform.ResolveChainHandle(t_intPtr2, 449, 498);
					int t_cChain = TabularData.ResolveChainDepth(t_intPtr2, 604, 565);
					for (int i = 0; i < t_cChain; i++)
					{
						IntPtr t_intPtr3 = HttpHeaderItem.GetCertChainElement(certChain, 222, 180);

						int t_cSimpleChain = CertificateObserver.GetChainLength(certChain, 'Ŝ', 'ř');
						// The inner loop stops at the count from GetChainLength, or earlier when
						// an entry has no certificate context.
						for (int i2 = 0; i2 < t_cSimpleChain && MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(MelmeTro.help.odata.pg_RSBsetc_rst.ResolveCertContext(t_intPtr3, 128, 182), IntPtr.Zero, '˰', 669); i2++)
						{
							IntPtr certContext = MelmeTro.help.odata.pg_RSBsetc_rst.ResolveCertContext(t_intPtr3, 413, 427);
							// Each entry's context is turned into an ArchiveEntry by
							// ReadCertificateInfo and wrapped in a Certificate.
							Certificate obj = new Certificate(ReadCertificateInfo(certContext));
							EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(list as ArrayList, obj, 619, 'ɽ');
							t_intPtr3 = HttpHeaderItem.GetCertChainElement(t_intPtr3, 522, 609);
						}
						certChain = MelmeTro.help.odata.pg_RSBsetc_rst.ResolveCertContext(certChain, 424, 415);
					}
				}
				finally
				{
					// The chain context is freed on every exit, including when reading an element
					// throws.
					if (t_intPtr2 != IntPtr.Zero)
					{
						WinSSL.CertFreeCertificateChain(t_intPtr2);
					}
				}
			}
			// The typed ToArray call gives a Certificate[]; an empty list yields a zero-length
			// array rather than null.
			Certificate[] t_return = (Certificate[])(list as ArrayList).ToArray(typeof(Certificate));
			return t_return;
		}


		internal IntPtr GetStoreHandle()
		{
			IntPtr t_return = storeHandle;
			return t_return;
		}


		/// <summary>
		/// Types 6 and above go to the base loader. Lower types reopen the native store with p4
		/// false, so OpenStore leaves the 32768 bit out of the open flags.
		/// </summary>
		public override void Load(int p, byte[] p2, string s)
		{
			if (p >= 6)
			{
				base.Load(p, p2, s);
				return;
			}
			this.OpenStore(p, p2, s, false);
		}


		internal void OpenStore(int p, byte[] p2, string s, bool p4)
		{
			// Resets first, so the previous store and selected certificate are released even if
			// the open below then fails.
			this.Reset();
			// Types 4 and 5 are rejected with a MimeCodecException before any handle is opened.
			if(p == 4 || p == 5)
			{
				object t_temp = MessageFormatter2.r<object, object, object>("Functionality not available: cannot open certificate store type \"", p, "\" in Windows.", '̪', '̣');
				throw new MimeCodecException(A, t_temp as string);
			}
			// A null p2 opens nothing but still records Format, EmptyBuffer and Label below,
			// leaving storeHandle at IntPtr.Zero.
			if (p2 != null)
			{
				switch (p)
				{
				case 0:
				case 1:
					// The open flags are built bit by bit: 65536 for type 0 or 131072 for type 1,
					// then 32768 only when p4 is true, then 16384 always. For example, type 1 with
					// p4 false gives 131072 | 16384 = 147456.
					int num = 0;
					if (p == 0)
					{
						num |= 65536;
					}
					else
					{
						num |= 131072;
					}
					if (p4)
					{
						num |= 32768;
					}
					num |= 16384;
					// p2 is decoded to text by DecodeTrimmedNull and passed with the flags to
					// OpenCertificateStore.
					this.storeHandle = CertificateImporter.OpenCertificateStore(num, PemEncodingHelper.DecodeTrimmedNull(p2));
					break;
				case 2:
				case 3:
				{
					Object t_os = AsymmetricKeyBase3.GetOperatingSystem('\u0010', 15);
					// The check combines the platform ID with a version value compared against 5,
					// and raises before any PFX data is read.
					if (EvdeFen.Functions.STRTODATE.i((OperatingSystem)t_os, 903, 'Ϩ') == System.PlatformID.WinCE && ResponseListenerBase.s<Version>(HttpContextAdapter.c<OperatingSystem>((OperatingSystem)t_os, 442, 492), 495, 'ǖ') < 5)
					{
						//Functionality not supported on Compact Framework
						string t_temp = "Functionality not available: PFX stores are not supported on Windows CE before version 5.0.";
						throw new MimeCodecException(A, t_temp);
					}
					Object data = p2;
					// For type 2, p2 is decoded to a string and the ReadFileBytes result replaces
					// the data; type 3 keeps p2 itself as the PFX bytes.
					if (p == 2)
					{
						data = KeyFormatUtil.ReadFileBytes(PemEncodingHelper.DecodeTrimmedNull(p2));
					}
					// Data made only of ASCII bytes goes through RunTransform(1, …) first; data
					// containing non-ASCII bytes reaches OpenKeyStore unchanged.
					if (!PemEncodingHelper.ContainsNonAscii(data as Byte[]))
					{
						data = PemEncodingHelper.RunTransform(1, data as byte[]);
					}
					try
					{
						// s is handed to OpenKeyStore along with the bytes, and open failures
						// become error 271 with the native message.
						storeHandle = SecretSubkeyPacket.OpenKeyStore((Byte[])data, s, 'ı', 'Ų');
					}
					catch (NSSystemException ex)
					{
						throw new MimeCodecException((Exception)ex, 271, OperationDispatcher.GetExceptionMessage(ex, 'Ǣ', 461));
					}
					// Marks the store so that Reset runs DeleteCertificates on it before closing.
					storeOpened = true;
					break;
				}
				}
			}
			// These fields are set only after a successful open or when p2 is null. A throw above
			// therefore leaves the previous Format, EmptyBuffer and Label in place, even though
			// Reset has already closed the handles.
			Format = p;
			EmptyBuffer = p2;
			Label = s;
		}


		public override ArchiveEntry GetCertificateByData(string issuer, byte[] passwords)
		{
			// Serial and subject are passed empty, so GetHandle always takes its issuer-and-data
			// search path.
			Object t_temiTrust = this.SearchCertificate("", "", issuer, passwords);
			return t_temiTrust as ArchiveEntry;
		}


		public override ArchiveEntry GetCertificate(string serial, string subjectName)
		{
			// Passes an empty issuer and null data. GetHandle uses the serial/subject lookup only
			// when both strings are non-empty; otherwise it falls back to the issuer search with
			// an empty issuer.
			Object cert = this.SearchCertificate(serial, subjectName, "", null);

			return (ArchiveEntry)cert;
		}


		protected internal override ArchiveEntry SearchCertificate(string serial, string subjectname, string issuer, byte[] passwords)
		{
			// Alias and a copy of passwords are kept on the instance before the type check,
			// because SignCertInfo and the parameterless GetHandle later read Alias, and
			// SignCertInfo also reads OutputBlob.
			this.Alias = issuer;
			this.OutputBlob = PemEncodingHelper.CloneBytes(passwords);
			
			if (Format >= 6)
			{
				return base.SearchCertificate(serial, subjectname, this.Alias, this.OutputBlob) as ArchiveEntry;
			}
			// The found context becomes the selected certificate used by the key, export, property
			// and delete methods.
			state.Size = this.GetHandle(serial, subjectname, this.Alias, this.OutputBlob);
			// When no certificate matched, ReadCertificateInfo receives that handle and returns an
			// entry with no fields set rather than null.
			return ReadCertificateInfo(state.Size);
		}


		public IntPtr GetHandle(string p, string p2, string issuer, byte[] t_passwords)
		{
			try 
			{
				// Serial and subject must both be non-empty for the FindIssuerHandle lookup; if
				// either is empty, the issuer search runs instead.
				if (ValueHelper.MeasureStringLength(p, 501, 480) > 0 && ValueHelper.MeasureStringLength(p2, 828, 809) > 0)
				{
					return StaticHeaderTable.FindIssuerHandle(storeHandle, p, p2, '˳', '˺');
				}
				// Non-empty data is passed through NormalizeDerBytes before the search; null or
				// empty data is passed as it is.
				if (t_passwords != null && t_passwords.Length > 0)
				{
					t_passwords = KeyFormatUtil.NormalizeDerBytes(t_passwords);
				}
				// The boolean argument is true only for the PFX types 2 and 3.
				return EllipticCurveAlgorithm.FindCertificateHandle(storeHandle, issuer, t_passwords, Format == 3 || Format == 2, 256, 'Ś');
			} 
			catch(NSSystemException ex) 
			{
				// Native lookup failures surface as error 272 carrying the native message.
				throw new MimeCodecException(ex, 272, ex.Message);
			}
		}


		/// <summary>
		/// Copies fields of a native certificate context into a new ArchiveEntry for
		/// SearchCertificate and GetCertificateChain.
		/// </summary>
		private static ArchiveEntry ReadCertificateInfo(IntPtr p)
		{
			ArchiveEntry t_temiTrust;
			t_temiTrust = new ArchiveEntry();

			// When ReadItem.T is true for p against IntPtr.Zero, the entry is returned with none
			// of its fields set.
			if (MelmeTro.BeldeVio.ReadItem.T(p, IntPtr.Zero, 'ʵ', 'ˌ'))
			{
				return t_temiTrust as ArchiveEntry;
			}
			// The DER bytes are read once and reused, both as the entry's bytes and as the input
			// to the MD5, SHA1 and SHA256 values set further down.
			object t_array = EvdeFen.Functions.TAN.GetDerEncoded(p, 859, 889);
			(t_temiTrust as ArchiveEntry).SetBytes(t_array as byte[]);
			(t_temiTrust as ArchiveEntry).SetFileName(CertificateProviderBase.ReadCertificateField(p, 139, 162));
			(t_temiTrust as ArchiveEntry).SetCaption(DecryptionResult.U(p, 'è', 228));
			(t_temiTrust as ArchiveEntry).SetItems(ReadExtensions(p));
			t_temiTrust.SetDescription(MelmeTro.Formatters.substring2.X(p, 1010, 989));
			t_temiTrust.SetSource(EventSinkBase.GetPublicKeyAlgorithmName(p, 718, 762));
			t_temiTrust.SetIndex(SocketClient.y(p, 843, 874));
			t_temiTrust.SetVersion(StoredProcedureStatement.P(p, 786, 878));
			t_temiTrust.SetChecksum(CompressedDataPacket.ReadCertificateOid(p, 'ę', 'ŗ'));
			t_temiTrust.SetComment(StoredProcedureStatement.P(p, 416, 477));
			(t_temiTrust as ArchiveEntry).SetLabel(KeyFormatUtil.e("MD5", t_array as byte[]));
			(t_temiTrust as ArchiveEntry).SetExtra(KeyFormatUtil.e("SHA1", t_array as byte[]));
			(t_temiTrust as ArchiveEntry).SetTag(KeyFormatUtil.e("SHA256", t_array as byte[]));
			(t_temiTrust as ArchiveEntry).SetDetails(nsoftware.Sys.Internal.Public.CertLib.GetVersion(p));
			(t_temiTrust as ArchiveEntry).SetNote(nsoftware.Sys.Internal.Public.CertLib.GetFriendlyName(p));
			return (t_temiTrust as ArchiveEntry);
		}
	
	
		/// <summary>
		/// Key algorithm of the selected certificate, using the numbering of GetKeyAlgorithm.
		/// </summary>
		public int GetKeyType2()
		{
			int t_return = this.GetKeyAlgorithm(state.Size);
			return t_return;
		}


		/// <summary>
		/// Returns GetKeyType's value unless it is -1. In that case the certificate's algorithm
		/// name decides: RSA_RSA gives 1, X957_DSA gives 2, IdEcPublicKey gives 3, a null name
		/// gives 0, and any other name gives 255.
		/// </summary>
		private int GetKeyAlgorithm(IntPtr certContext)
		{
			int t_return;

			// The -1 test looks at state.Size, not certContext, so with no selected certificate
			// the result is 0 whatever certContext holds.
			int t_APILevel = this.GetKeyType();
			if (t_APILevel != -1)
			{
				t_return = t_APILevel;
				return t_return;
			}
			System.Collections.Generic.IEnumerable<char> algorithm = EventSinkBase.GetPublicKeyAlgorithmName(certContext, 508, 456);
			if (algorithm as string == null)
			{
				t_return = 0;
				return t_return;
			}
			if (MelmeTro.unauth_rst.StringsEqual((string)algorithm, "RSA_RSA", 375, 266))
			{
				t_return = 1;
				return t_return;
			}
			if (MelmeTro.unauth_rst.StringsEqual((string)algorithm, "X957_DSA", 459, 438))
			{
				t_return = 2;
				return t_return;
			}
			if (MelmeTro.unauth_rst.StringsEqual((string)algorithm, "IdEcPublicKey", 806, 859))
			{
				t_return = 3;
				return t_return;
			}
			t_return = 255;
			return t_return;
		}


		private byte[] ReadPublicKeyBytes(IntPtr cert)
		{
			// Starts from EmptyByteArrays.bcg, which is returned unchanged when no key can be
			// built from cert.
			Object tempArray = EmptyByteArrays.bcg;

			Object t_tempJKey = ReadPublicKey(cert);

			if((IPublicKey2)t_tempJKey != null)
                tempArray = ((IPublicKey2)t_tempJKey).GetEncoded();

			Object t_temiTrust = (Byte[])tempArray;
			return t_temiTrust as byte[];
		}
		
		
		public IPublicKey2 GetPublicKey()
		{
			Object t_temiTrust = ReadPublicKey(state.Size);
			return t_temiTrust as IPublicKey2;
		}
		
		
		/// <summary>
		/// Only algorithms 1 (RSA) and 2 (DSA) are rebuilt into key objects; other algorithms or a
		/// failed handle check return null.
		/// </summary>
		private IPublicKey2 ReadPublicKey(IntPtr p)
		{
			Object t_null = null;
	
			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(p, IntPtr.Zero, 'ϖ', 955))
			{
				CERT_PUBLIC_KEY_INFO t_cERT_PUBLIC_KEY_INFO;
				t_cERT_PUBLIC_KEY_INFO = SchemaElement.ReadPublicKeyInfo(p, 'ʊ', 694);
				int t_algorithm = this.GetKeyAlgorithm(p);
				System.Array t_array = UpdateCommandBase.GetPublicKeyBytes(t_cERT_PUBLIC_KEY_INFO, 786, '͢');
				if (t_algorithm == 1)
				{
					// RSA: the raw public key bytes are passed to RsaPkcs1Key, and its g() result
					// is returned as the key.
					t_null = new RsaPkcs1Key(t_array as byte[], "").g();
					IPublicKey2 t_temiTrust = (IPublicKey2)t_null;
					return t_temiTrust;
				}
				if (t_algorithm == 2)
				{
					// DSA: the first integer comes from the public key bytes, and the next three
					// are read in order from the ExtractPublicKey blob after TrimToContent.
					// DsaPublicKeySpec receives them in that order.
					BerStream t_n = new BerStream((Byte[])t_array);
					BigNumber t_p = new BigNumber(1, (t_n as BerStream).ReadContentBytes());
					System.Array t_d = ByteStringField.ExtractPublicKey(t_cERT_PUBLIC_KEY_INFO, 544, 621);
					t_n = new BerStream((Byte[])t_d);
					(t_n as BerStream).TrimToContent();
					BigNumber t_j1 = new BigNumber(1, t_n.ReadContentBytes());
					BigNumber t_j2 = new BigNumber(1, t_n.ReadContentBytes());
					BigNumber t_j3 = new BigNumber(1, t_n.ReadContentBytes());
					DsaPublicKeySpec t_k = new DsaPublicKeySpec(t_p as BigNumber, t_j1 as BigNumber, t_j2 as BigNumber, t_j3 as BigNumber);
					Object t_tempJService = AsymmetricKeyFactory.Create("DSA");
					t_null = (t_tempJService as AsymmetricKeyFactory).CreatePublicKey(t_k);
					IPublicKey2 t_temiTrust = (IPublicKey2)t_null;
					return t_temiTrust;
				}
			}
			IPublicKey2 t_temiTrust2 = (IPublicKey2)t_null;
			return t_temiTrust2;
		}
		
		
		/// <summary>
		/// Looks up a certificate by issuer and data, wraps its encoded public key in an RSA or DSA
		/// PUBLIC KEY PEM label, and returns the text produced by DecodeDefault. Other algorithms
		/// are returned without a label.
		/// </summary>
		public override string ExportPublicKey(string t_key, byte[] t_data)
		{
			if (Format >= 6)
			{
				return base.ExportPublicKey(t_key, t_data);
			}
			// This handle is used only for this export and is not stored in state.Size.
			IntPtr cert = this.GetHandle("", "", t_key, t_data);
			System.Array t_array = ReadPublicKeyBytes(cert);
			// GetKeyAlgorithm first consults state.Size, so labelling depends on a certificate
			// already being selected.
			int t_algorithm = this.GetKeyAlgorithm(cert);
			if (t_algorithm == 1)
			{
				t_array = PemEncodingHelper.WrapPemLabel(t_array as byte[], "RSA PUBLIC KEY");
			}
			else if (t_algorithm == 2)
			{
				t_array = PemEncodingHelper.WrapPemLabel(t_array as byte[], "DSA PUBLIC KEY");
			}
			Object t_return = PemEncodingHelper.DecodeDefault(t_array as byte[]);
			return (string)t_return;
		}


		/// <summary>
		/// Builds one ContentBlock per extension, holding its OID, value bytes and critical flag.
		/// The count comes from GetChainLength, and each step passes the previous extension pointer
		/// to NextCertExtension.
		/// </summary>
		private static ObjectStack2 ReadExtensions(IntPtr thisCertContext)
		{
			object t_leClient = new ObjectStack2();

			IntPtr t_null = IntPtr.Zero;
			int t_cNumOID = CertificateObserver.GetChainLength(thisCertContext, '˰', '˶');
			for (int i = 0; i < t_cNumOID; i++)
			{
				t_null = MelmeTro.src.publish_mirorel.NextCertExtension(thisCertContext, t_null, 'ʞ', 670);
				Object t_gak = CompressedDataPacket.ReadCertificateOid(t_null, 'ɴ', 'Ȼ');
				System.Array t_array = TbsCertificate.ReadExtensionValue(t_null, 239, '\u0096');
				bool t_fcb = MelmeTro.DbOps.ListColumns.IsCriticalExtension(t_null, 218, 233);
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(t_leClient as ObjectStack2, new ContentBlock((string)t_gak, t_array as byte[], t_fcb), 144, '\u0086');
			}
			Object t_temiTrust = (ObjectStack2)t_leClient;
			return t_temiTrust as ObjectStack2;
		}
	
	
		/// <summary>
		/// Encodes GetPrivateKey's result and, when the selected certificate's algorithm is 1 or 2,
		/// wraps it with an RSA or DSA PRIVATE KEY label before converting it to text.
		/// </summary>
		public override string ExportPrivateKey(string t_key, string t_source)
		{
			if (Format >= 6)
			{
				return base.ExportPrivateKey(t_key, t_source);
			}
			Object t_array = EmptyByteArrays.bcg;
			Object t_temiTrust = GetPrivateKey(t_key, t_source);
			if ((t_temiTrust as PrivateKeyBase) != null)
			{
				t_array = (t_temiTrust as PrivateKeyBase).GetEncoded();
			}
			int t_algorithm = this.GetKeyAlgorithm(state.Size);
			if (t_algorithm == 1)
			{
				t_array = PemEncodingHelper.WrapPemLabel((Byte[])t_array as byte[], "RSA PRIVATE KEY");
			}
			else if (t_algorithm == 2)
			{
				t_array = PemEncodingHelper.WrapPemLabel((Byte[])t_array as byte[], "DSA PRIVATE KEY");
			}
			Object t_return = PemEncodingHelper.DecodeDefault(t_array as byte[]);
			return (string)t_return;
		}
		
		
		/// <summary>
		/// Exports the selected certificate's private key from its provider as a key blob and
		/// rebuilds an RSA or DSA private key from it. With no selected context, the method returns
		/// null.
		/// </summary>
		public override PrivateKeyBase GetPrivateKey(string t_key, string t_source)
		{
			if (Format >= 6)
			{
				return base.GetPrivateKey(t_key, t_source);
			}
			Object t_null = null;
			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(state.Size, IntPtr.Zero, '̤', 841))
			{
				IntPtr pObject = IntPtr.Zero;
				bool t_bool = false;
				IntPtr t_null2 = IntPtr.Zero;
				int t_cspType = 0;
				int t_outLen = 0;
				int t_algorithm = this.GetKeyAlgorithm(state.Size);

				try
				{
					// Each of the three native steps (acquire the provider, get the user key,
					// export) throws a CryptoException when it fails.
					bool t_bool2 = AsteriskExpander.TryAcquirePrivateKey(state.Size, 1, ref t_null2, ref t_cspType, ref t_bool, 944, 'Β');
					if(!t_bool2)
					{
                        throw new CryptoException(NameValidator.k('˂', 735), MelmeTro.Formatters.endswith.GetCurrentLocation('ˤ', 719));
					}
					t_bool2 = WinSSL.CryptGetUserKey(t_null2, t_cspType, ref pObject);
					if(!t_bool2)
					{
                        throw new CryptoException(NameValidator.k('ŧ', 378), MelmeTro.Formatters.endswith.GetCurrentLocation('Ȳ', 537));
					}
					// The first export passes a null buffer to learn the size; a non-zero t_outLen
					// counts as success even when the call itself returned false.
					t_bool2 = WinSSL.CryptExportKey(pObject, IntPtr.Zero, 7, 0, null, ref t_outLen) || t_outLen != 0;
					if(!t_bool2)
					{
						Object t_temp = MelmeTro.Formatters.endswith.GetCurrentLocation('ɳ', 600);
                        // When the location text ends with the GetHostInfo suffix, its last two
                        // characters are cut before it goes into the exportable-key message.
                        if (AuthenticatedAesStream.CheckSuffix(t_temp as string, MelmeTro.src.listSchemaColumns_mirorel.GetHostInfo(875, '͊'), 23, 40))
                        {
                            t_temp = Annotation.SliceText((string)t_temp, 0, ValueHelper.MeasureStringLength(t_temp as string, 342, 323) - 2, 889, '̣');
                        }
                        throw new CryptoException(NameValidator.k('Q', 76), MessageFormatter.y("Failed to export private key: The private key must be marked as exportable (", t_temp as string, ").", 'ˡ', 717));
					}
					Byte[] byteArray = new Byte[t_outLen];
					// The second export fills a buffer of exactly the reported size.
					t_bool2 = WinSSL.CryptExportKey(pObject, IntPtr.Zero, 7, 0, byteArray, ref t_outLen);
					if(!t_bool2)
					{
                        throw new CryptoException(NameValidator.k('͎', 851), MelmeTro.Formatters.endswith.GetCurrentLocation('¯', 132));
					}
                    object sequenceAsn = null;
                    object keyFactory = null;
                    // The blob is read at fixed offsets. Four bytes at offset 8 name the key type
                    // (RSA2 or DSS2 is expected), a 32-bit bit length sits at offset 12, and
                    // chunklen is that length in bytes.
                    object capibOID = PemEncodingHelper.DecodeRangeDefault(byteArray, 8, 4);
                    int t_bitlen = BridgeException.ReadInt32(byteArray, 12, 198, 162);
                    int chunklen = t_bitlen / 8;
                    if (t_algorithm == 1)
                    {
                        if (ColumnOrdinalComparer.IsDifferentText(capibOID as string, "RSA2", 560, 605))
                        {
                            throw new MimeCodecException(280, "The certificate could not be decoded: corrupt RSA key blob.");
                        }
                        // RSA example: with bitlen 2048, chunklen is 256 and unit_size_bytes is
                        // 128. The 4-byte value at 16 is followed by a 256-byte field at 20,
                        // 128-byte fields at 276, 404, 532, 660 and 788, and a 256-byte field at
                        // 916, each read as a positive BigNumber.
                        int unit_size_bytes = chunklen / 2;
                        object iB = new BigNumber(1, ReadReversed(byteArray, 16, 4));
                        object iB2 = new BigNumber(1, ReadReversed(byteArray, 20, unit_size_bytes * 2));
                        object iB3 = new BigNumber(1, ReadReversed(byteArray, 20 + unit_size_bytes * 2, unit_size_bytes));
                        object iB4 = new BigNumber(1, ReadReversed(byteArray, 20 + unit_size_bytes * 3, unit_size_bytes));
                        object iB5 = new BigNumber(1, ReadReversed(byteArray, 20 + unit_size_bytes * 4, unit_size_bytes));
                        object iB6 = new BigNumber(1, ReadReversed(byteArray, 20 + unit_size_bytes * 5, unit_size_bytes));
                        object iB7 = new BigNumber(1, ReadReversed(byteArray, 20 + unit_size_bytes * 6, unit_size_bytes));
                        object iB8 = new BigNumber(1, ReadReversed(byteArray, 20 + unit_size_bytes * 7, unit_size_bytes * 2));
                        // The order passed to RsaCrtKeySpec differs from the blob order: the field
                        // at 20 first, then the 4-byte value, then the last full-size field, then
                        // the five half-size fields.
                        sequenceAsn = new RsaCrtKeySpec(iB2 as BigNumber, iB as BigNumber, iB8 as BigNumber, iB3 as BigNumber, iB4 as BigNumber, iB5 as BigNumber, iB6 as BigNumber, iB7 as BigNumber);
                        keyFactory = AsymmetricKeyFactory.Create("RSA");
                    }
                    else if (t_algorithm == 2)
                    {
                        if (ColumnOrdinalComparer.IsDifferentText(capibOID as string, "DSS2", 310, 347))
                        {
                            throw new MimeCodecException(280, "The certificate could not be decoded: corrupt DSA key blob.");
                        }
                        // DSA example: for bitlen 1024 (chunklen 128) the fields sit at 16 (128
                        // bytes), 144 (20), 164 (128) and 292 (20). DsaPrivateKeySpec receives the
                        // last one first.
                        object iB3 = new BigNumber(1, ReadReversed(byteArray, 16, t_bitlen / 8));
                        object iB4 = new BigNumber(1, ReadReversed(byteArray, 16 + chunklen, 20));
                        object pMinusOne = new BigNumber(1, ReadReversed(byteArray, 36 + chunklen, chunklen));
                        object iB7 = new BigNumber(1, ReadReversed(byteArray, 36 + chunklen * 2, 20));
                        sequenceAsn = new DsaPrivateKeySpec(iB7 as BigNumber, iB3 as BigNumber, iB4 as BigNumber, pMinusOne as BigNumber);
                        keyFactory = AsymmetricKeyFactory.Create("DSA");
                    }
                    // No factory is chosen for other algorithms, so the result stays null.
                    if (keyFactory as AsymmetricKeyFactory != null)
                    {
                        t_null = (keyFactory as AsymmetricKeyFactory).CreatePrivateKey(sequenceAsn as IKeySpec);
                    }
				}
				finally
				{
					// The exported key handle is destroyed on every exit, including when parsing
					// throws.
					if(pObject != IntPtr.Zero)
					{
						WinSSL.CryptDestroyKey(pObject);
					}
				}
			}
			PrivateKeyBase t_temiTrust = (PrivateKeyBase)t_null;
			return t_temiTrust;
		}


		private byte[] ReadReversed(byte[] item, int t_start, int t_length)
		{
			// Copies t_length bytes starting at t_start and hands the copy to
			// PostgreSqlDdlModifier.Q before returning it. GetPrivateKey reads every multi-byte
			// field of the exported blob through this method.
			System.Array s_array = PemEncodingHelper.CopyRange(item, t_start, t_length);
			dbops.PostGreSQLDataAccess.PostgreSqlDdlModifier.Q<System.Array>(s_array as byte[], 173, 134);
			Object t_return = (Byte[])s_array;
			return t_return as byte[];
		}


		public override bool HasPrivateKey(string p)
		{
			if (Format >= 6)
			{
				return base.HasPrivateKey(p);
			}
			// When ReadItem.T is true for state.Size against IntPtr.Zero, false is returned
			// without any native call.
			if (MelmeTro.BeldeVio.ReadItem.T(state.Size, IntPtr.Zero, 'ě', 'Ţ'))
			{
				return false;
			}
			int t_len = 0;
			// Property 6 is queried with a null buffer, so only its length is filled in; a
			// positive length means true.
			SymmetricCipherBase2.GetCertificateProperty(state.Size, 6, IntPtr.Zero, ref t_len, 'ƻ', 490);
			return t_len > 0;
		}


		public override string GetPassphraseHint(string p)
		{
			if (Format >= 6)
			{
				return base.GetPassphraseHint(p);
			}
			// Native types read a text field of the selected certificate.
			return CertificateProviderBase.ReadCertificateField(state.Size, 286, 308) as string;
		}


		internal void SetCertificateProperty(IntPtr p, int p2)
		{
			try
			{
				// Failures from ImportCertificate on storeHandle become error 282 carrying the
				// native message.
				MelmeTro.help.odata.CalviLia_p_CacheMetadata_rst.ImportCertificate(storeHandle, p, p2, 'ę', 354);
			}
			catch (NSSystemException ex)
			{
				throw new MimeCodecException(ex, 282, OperationDispatcher.GetExceptionMessage(ex, 'ˡ', 718));
			}
		}


		internal void AddToStore(byte[] item, int p3, ref IntPtr phCertContext)
		{
			try
			{
				// The added certificate's context comes back through phCertContext, and the caller
				// has to free it (BuildCertificate and WriteBytes do so in finally).
				CertificateStoreBase.AddCertificateToStore(storeHandle, item, p3, ref phCertContext, 173, 204);
			}
			catch (NSSystemException ex)
			{
				throw new MimeCodecException(ex, 282, OperationDispatcher.GetExceptionMessage(ex, 'ϼ', 979));
			}
		}


		internal IntPtr FindCertificate(int dwFindType, int t_token, IntPtr intPtr)
		{
			IntPtr t_return;
			// When ReadItem.T is true for storeHandle against IntPtr.Zero, no native search runs.
			// The selected context is returned, unless T is also true for intPtr against
			// state.Size, in which case IntPtr.Zero is returned.
			if (MelmeTro.BeldeVio.ReadItem.T(storeHandle, IntPtr.Zero, 'Ů', 'ė'))
			{
				t_return = MelmeTro.BeldeVio.ReadItem.T(intPtr, state.Size, '§', 'Þ') ? IntPtr.Zero : state.Size;
				return t_return;
			}
			// Passing the previous context as intPtr continues the search from it, which is how
			// SaveEntries steps through the store.
			t_return = WinSSL.CertFindCertificateInStore(storeHandle, dwFindType, 0, t_token, IntPtr.Zero, intPtr);
			return t_return;
		}


		internal void DeleteCertificate(IntPtr impl)
		{
			// Throws error 287 when the native delete reports failure.
			if (!SecureClient.DeleteCertificate(impl, 'Ö', '½'))
			{
                throw new MimeCodecException(287, "Can't delete certificate.");
			}
		}


		public override void RemoveCertificate(string p)
		{
			if (Format >= 6)
			{
				base.RemoveCertificate(p);
				return;
			}
			// Deletes the selected certificate from its store when one is set; state.Size is
			// cleared in every case.
			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(state.Size, IntPtr.Zero, 'Ç', 170))
			{
				if (!SecureClient.DeleteCertificate(state.Size, 'ɩ', 'Ȃ'))
				{
                    Object t_temp = "Can't delete certificate.";
					throw new MimeCodecException(287, t_temp as string);
				}
			}
			state.Size = IntPtr.Zero;
		}


		/// <summary>
		/// Writes each certificate that FindCertificate yields into p as a CERTIFICATE PEM block,
		/// with three text fields and a flag that is true when property 6 has a positive length.
		/// </summary>
		public override void SaveEntries(CertificateStore3 p)
		{
			if (Format >= 6)
			{
				base.SaveEntries(p);
				return;
			}
			this.c(null);
			int num = 65537;
			IntPtr ppvContext = IntPtr.Zero;
			IntPtr pCertContext = IntPtr.Zero;
			// Each pass feeds the previous context back into FindCertificate. The loop ends when
			// the result passes the ReadItem.T check against IntPtr.Zero.
			while (true)
			{
				Z();
				ppvContext = this.FindCertificate(num, 0, pCertContext);
				pCertContext = ppvContext;
				if (MelmeTro.BeldeVio.ReadItem.T(ppvContext, IntPtr.Zero, 'Ơ', 'Ǚ'))
				{
					break;
				}
				Z();
				Object t_esperaClient = StoredProcedureStatement.P(ppvContext, 508, 385);
				Object t_temiTrust = MelmeTro.Formatters.substring2.X(ppvContext, 131, 172);
				Object fc = StoredProcedureStatement.P(ppvContext, 278, 362);
				int t_leTrust = 0;
				SymmetricCipherBase2.GetCertificateProperty(ppvContext, 6, IntPtr.Zero, ref t_leTrust, 'ϫ', 954);
				Object t_data = EvdeFen.Functions.TAN.GetDerEncoded(ppvContext, 780, 814);
				t_data = PemEncodingHelper.WrapPemLabel(t_data as byte[], "CERTIFICATE");
				p.WriteCertificateLineWithFlag(t_data as byte[], t_esperaClient as string, t_temiTrust as string, fc as string, t_leTrust > 0);
			}
		}
		
		
		/// <summary>
		/// Exports the selected certificate as a PFX blob protected by t_password. The certificate
		/// is added to a temporary store handle from ComputeStateMachine, that store is exported,
		/// and it is closed in finally.
		/// </summary>
		public override byte[] ReadPayload(string t_password)
		{
			IntPtr t_null = BerCodec.ComputeStateMachine<string>(2, 0, IntPtr.Zero, 0, null, 635, 526);
			IntPtr intPtr = this.GetHandle();
			// No certificate from GetHandle, which for types 6 and above includes its lookup by
			// Alias, raises error 272 before the temporary store is used.
			if (MelmeTro.BeldeVio.ReadItem.T(intPtr, IntPtr.Zero, 'ÿ', '\u0086'))
			{
                throw new MimeCodecException(272, "Cannot find certificate.");
			}
			if (!RdnSetCoder.TryAddCertToStore(t_null, intPtr, 3, 341, 'Ċ'))
			{
                throw new MimeCodecException(282, "Can't add certificate to store.");
			}
			Byte[] array;
			try
			{
				CRYPT_BLOB cRYPT_BLOB = new CRYPT_BLOB();
				Object t_return = EmptyByteArrays.bcg;
				try
				{
					t_return = CertificateImporter.ExportPfxStore(SocketClient.y(intPtr, 992, 961) * 2, t_null, cRYPT_BLOB, t_password, 4U, 10, 'A');
				}
				catch (NSSystemException ex)
				{
					// Export failures become error 288 carrying the native message.
					throw new MimeCodecException(ex, 288, OperationDispatcher.GetExceptionMessage(ex as NSSystemException, 'ǩ', 454));
				}
				array = t_return as byte[];
			}
			finally
			{
				if (t_null != IntPtr.Zero)
				{
					WinSSL.CertCloseStore(t_null, 0);
				}
			}
			return array;
		}
		
		
		/// <summary>
		/// Imports one certificate from a PFX file into this store. p is encoded and loaded as type
		/// 2 with password p2 into a temporary CertificateStore4, the certificate is found by
		/// issuer s1, and SetCertificateProperty adds it here with p4.
		/// </summary>
		public override void WriteRecord(string p, string p2, string s1, int p4)
		{
			// PFX stores (types 2 and 3) cannot receive imports and raise error 282.
			if (Format == 2 || Format == 3)
			{
                Object t_temp = "Cannot import certificates into a PFX store.";
				throw new MimeCodecException(282, (string)t_temp);
			}
			CertificateStore4 importStore = new CertificateStore4();
			IntPtr intPtr = IntPtr.Zero;
			try
			{
				importStore.Load(2, PemEncodingHelper.EncodeWithSpecialCharset(p), p2);
				// storeOpened is cleared so that importStore.Reset below closes the temporary
				// store without running DeleteCertificates on it.
				importStore.storeOpened = false;
				intPtr = importStore.GetHandle("", "", s1, null);
				this.SetCertificateProperty(intPtr, p4);
			}
			finally
			{
				// The found context and the temporary store are both released even when the import
				// throws.
				if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(intPtr, IntPtr.Zero, 'Ō', 289))
				{
					HuffmanTree2.FreeCertContext(intPtr, 867, 776);
				}
				importStore.Reset();
			}
		}
		
		
		public override void ConfigureStore(string subject, int serialNumber, int startOffset, int validDays, Certificate key, ArchiveEntry certInfo, ObjectStack2 extensions, string providerName, int keyFlags, string hashAlgorithm)
		{
			// Self-signed path: BuildCertificate signs with the key it generates itself.
			BuildCertificate(subject, serialNumber, startOffset, validDays, providerName, keyFlags, true, hashAlgorithm);
		}
		
		
		public override void CreateStore(string subject, int serialNumber, int startOffset, int validDays, Certificate key, ArchiveEntry certInfo, ObjectStack2 extensions, string providerName, int keyFlags, string hashAlgorithm)
		{
			// Issuer-signed path: the issuer is located by the fW() and c() results of key, and
			// key is kept in state.Buffer so SignCertInfo can pick the issuer's store from it.
			this.Alias = key.fW();
			this.OutputBlob = key.c();
			state.Buffer = key;
			BuildCertificate(subject, serialNumber, startOffset, validDays, providerName, keyFlags, false, hashAlgorithm);
		}
		

		/// <summary>
		/// Generates a key pair in a new container, builds a CERT_INFO for subject, signs it
		/// (self-signed or by the issuer), adds the result to storeHandle, and links the added
		/// context to the container and provider.
		/// </summary>
		internal void BuildCertificate(string subject, int serialNumber, int startOffset, int validDays, string providerName, int keyFlags, bool selfSigned, string hashAlgorithm)
		{
			IntPtr intPtr = IntPtr.Zero;
			CAPIBlob cAPIBlob;
			cAPIBlob = new CAPIBlob();
			CryptoKeyContainer keyContainer;
			keyContainer = new CryptoKeyContainer();
			// num is the key spec used for key generation, public key export, self-signing and the
			// context property, so all four calls refer to the same key.
			int num = 1;
			CERT_INFO t_resultszClient;
			t_resultszClient = default(CERT_INFO);
			try
			{
                string t_temp = "";
                DateTime t_temp2 = DistinguishedNameWrapper.GetCurrentTime(969, '\u0381');
                // The container name is the current tick count converted to text.
                object t_computedKey2 = ColumnVisitor.ConcatToString<object, object>(t_temp, CommandBase.GetTicks(ref t_temp2, 1014, 'ϱ'), 730, 662);
                uint t_cspFlags;
                t_cspFlags = 8U;

                // Store type 1 switches the provider flags from 8 to 32; Format 1 likewise passes
                // 32 when the context property is set below.
                if (this.GetStoreType() == 1)
                {
                    t_cspFlags = 32U;
                }
                keyContainer.AcquireContext(providerName, t_computedKey2 as string, t_cspFlags);
                keyContainer.GenerateKey(num, (uint)keyFlags);
                try
                {
                    BinaryExpression.EncodeNameTo(cAPIBlob, subject, 729, '˃');
                }
                catch (NSSystemException ex)
                {
                    throw new MimeCodecException(ex, 283, OperationDispatcher.GetExceptionMessage(ex, '˨', 711));
                }
                t_resultszClient = this.CreateCertInfo(TextValue2.ToCryptBlob(cAPIBlob, 618, 574), (long)serialNumber, startOffset, validDays, KeyFormatUtil.MapHashToSignatureOid(hashAlgorithm));
                // 3000 serves both as the size hint for the public key export and as the capacity
                // of the signature buffer; SignCertificate updates chunklen by ref.
                int chunklen = 3000;
                try
                {
                    MelmeTro.help.odata.pg_serverjavamft_rst.ExportPublicKeyInfo(chunklen, keyContainer.GetProviderHandle(), num, ref t_resultszClient.SubjectPublicKeyInfo, 440, 411);
                }
                catch (NSSystemException ex2)
                {
                    throw new MimeCodecException(ex2, 283, OperationDispatcher.GetExceptionMessage(ex2 as NSSystemException, 'ȴ', 539));
                }
                byte[] t_capacity = new byte[chunklen];
                if (selfSigned)
                {
                    // Self-signed: the issuer is set to the same encoded name blob as the subject.
                    t_resultszClient.Issuer = TextValue2.ToCryptBlob(cAPIBlob, 294, 370);
                    try
                    {
                        ConnectionSettings4.SignCertificate(keyContainer.GetProviderHandle(), num, t_resultszClient, t_resultszClient.SignatureAlgorithm, t_capacity, ref chunklen, 945, 904);
                    }
                    catch (NSSystemException ex3)
                    {
                        throw new MimeCodecException(ex3, 283, OperationDispatcher.GetExceptionMessage(ex3 as NSSystemException, 'Ϟ', 1009));
                    }
                }
                else
                {
                    // SignCertInfo sets the issuer itself and returns a buffer trimmed to the
                    // signed length.
                    t_capacity = SignCertInfo(t_resultszClient);
                }
				// AddToStore returns the new context in intPtr. The property call links it to the
				// container, and the finally block frees it.
				this.AddToStore(t_capacity, 3, ref intPtr);
                try
                {
                    EvdeFen.ADO.ADOParameterCollectionImpl.SetCertificateContextProperty(t_computedKey2 as string, providerName, (uint)(Format == 1 ? 32 : 0), num, intPtr, 'Ư', 465);
                }
                catch (NSSystemException ex4)
                {
                    throw new MimeCodecException(ex4 as NSSystemException, 282, OperationDispatcher.GetExceptionMessage(ex4 as NSSystemException, 'ϋ', 996));
                }
			}
			finally
			{
				if (intPtr != IntPtr.Zero)
				{
					WinSSL.CertFreeCertificateContext(intPtr);
				}
				// The serial number buffer allocated by CreateCertInfo is released here, whether
				// or not signing succeeded.
				if(t_resultszClient.SerialNumber.pbData != IntPtr.Zero)
				{
					System.Runtime.InteropServices.Marshal.FreeHGlobal(t_resultszClient.SerialNumber.pbData);
				}
			}
		}
		
		
		private CERT_INFO CreateCertInfo(CRYPT_BLOB t_host, long serialNumber, int startOffset, int validDays)
		{
			// Defaults to 1.2.840.113549.1.1.5, the PKCS #1 SHA-1 with RSA signature OID.
			return CreateCertInfo(t_host, serialNumber, startOffset, validDays, "1.2.840.113549.1.1.5");
		}
		
		
		/// <summary>
		/// Fills a CERT_INFO with version field 2, no extensions, the given subject, a serial
		/// number, a signature algorithm and a validity window.
		/// </summary>
		private CERT_INFO CreateCertInfo(CRYPT_BLOB t_host, long serialNumber, int startOffset, int validDays, string p5)
		{
			CERT_INFO t_cERT_INFO;
			t_cERT_INFO = default(CERT_INFO);
			t_cERT_INFO.dwVersion = 2U;
			t_cERT_INFO.cExtension = 0U;
			t_cERT_INFO.Subject = t_host;
			// A zero serial is replaced by the current tick count cast to int, which keeps only
			// its low 32 bits.
			if(serialNumber == 0L)
			{
                DateTime t_date = DistinguishedNameWrapper.GetCurrentTime(69, '\r');
				serialNumber = (int)CommandBase.GetTicks(ref t_date, 864, 'ͧ');
			}
			Object t_randomSerial = RollingFileWriter.LongToBytes(serialNumber, 41, 112);
            // The serial bytes are copied into native memory that the caller frees afterwards, as
            // BuildCertificate does in its finally block.
            t_cERT_INFO.SerialNumber.pbData = MelmeTro.help.odata.pg_op_xmldomsearch_rst.AllocateBuffer((t_randomSerial as byte[]).Length, 746, 706);
            BridgeException.CopyBytes(t_randomSerial as byte[], 0, t_cERT_INFO.SerialNumber.pbData, (t_randomSerial as byte[]).Length, 436, 464);
			t_cERT_INFO.SerialNumber.cbData = (t_randomSerial as byte[]).Length;
			// The OID text gets a '\0' appended before encoding, and DecodeCertInfo fills the
			// CERT_INFO from it by ref.
			System.Array t_calAlg = PemEncodingHelper.EncodeDefault(ColumnVisitor.ConcatToString<object, object>(p5, '\0', 18, 94));
			AsnObjectIdentifier.DecodeCertInfo(t_calAlg as byte[], ref t_cERT_INFO, 704, '˱');
            DateTime t_dateTime = SystemClock.i('˨', 766);
			// NotBefore is the value of SystemClock.i shifted by startOffset through AddInterval,
			// and NotAfter adds validDays to that shifted time.
			DateTime t_result = CipherBase.AddInterval(ref t_dateTime, startOffset, 615, 'ȕ');

			MYFILETIME t_time;
			t_time = default(MYFILETIME);
            SYSTEMTIME systemTime = default(SYSTEMTIME);
            systemTime.wYear = (short)RequestData.GetYear(ref t_result, 173, 'Ï');
            systemTime.wMonth = (short)BearerAuthenticator.ReadDatePart(ref t_result, '\u00AD', '\u008C');
            systemTime.wDay = (short)DateHourPart.l(ref t_result, 744, 'ʤ');
            systemTime.wHour = (short)SecureClient.GetDateField(ref t_result, 361, 378);
            systemTime.wMinute = (short)SecureClient.GetDateField(ref t_result, 35, 55);
            systemTime.wSecond = (short)BearerAuthenticator.ReadDatePart(ref t_result, 'ß', 'ý');
            systemTime.wMilliseconds = (short)JoinHelpers.ReadMilliseconds(ref t_result, 186, 'ï');
            systemTime.wDayOfWeek = (short)(int)VarAggregate.GetDayOfWeek(ref t_result, '\\', '\u001B');
			// Each time value passes through a SYSTEMTIME to a FILETIME; the same two structs are
			// reused for NotAfter.
			CacheChecker.CacheRecord.ConvertToFileTime(ref systemTime, ref t_time, '\u0381', 1001);
			t_cERT_INFO.NotBefore = t_time;
            DateTime t_tempTime3 = t_result.AddDays((double)validDays);
            systemTime.wYear = (short)t_tempTime3.Year;
            systemTime.wMonth = (short)t_tempTime3.Month;
            systemTime.wDay = (short)t_tempTime3.Day;
            systemTime.wHour = (short)t_tempTime3.Hour;
            systemTime.wMinute = (short)t_tempTime3.Minute;
            systemTime.wSecond = (short)t_tempTime3.Second;
            systemTime.wMilliseconds = (short)t_tempTime3.Millisecond;
            systemTime.wDayOfWeek = (short)(int)t_tempTime3.DayOfWeek;
			RtlLib.SystemTimeToFileTime(ref systemTime, ref t_time);
			t_cERT_INFO.NotAfter = t_time;
			CERT_INFO t_return = t_cERT_INFO;
			return t_return;
		}
		
		
		/// <summary>
		/// Signs a PEM certificate request. Its subject and public key are copied into a new
		/// CERT_INFO, signed through SignCertInfo, and returned as CERTIFICATE PEM text.
		/// </summary>
		public override string ReadBlock(byte[] certRequest, long serialNumber, int startOffset, int validDays, string signAlg)
		{
			Object temiTrust;

			try {
				temiTrust = PemEncodingHelper.ExtractPemBlock(certRequest, "NEW CERTIFICATE REQUEST");
			} catch {
				temiTrust = PemEncodingHelper.ExtractPemBlock(certRequest, "CERTIFICATE REQUEST");
			}
			int len = 2048;
			System.Array t_array = new byte[len];
			// The request is decoded into a 2048-byte buffer, and a failed decode throws
			// CSystemException.
			if (!DsaComponentKeyPair.TryDecodeObject(65537, 4, temiTrust as byte[], (temiTrust as byte[]).Length, 0, t_array as byte[], ref len, 'o', 'Z'))
			{
				throw new CSystemException();
			}
			CERT_REQUEST_INFO cRI = MelmeTro.Formatters.contains.BuildCertRequest(t_array as byte[], 897, 958);
			// SHA-1 with RSA is the default. The GetPathPart result of signAlg selects MD2, MD5,
			// SHA-1, SHA-256, SHA-384 or SHA-512 with RSA; for example "sha256" gives
			// 1.2.840.113549.1.1.11.
			IConvertible algorithm = "1.2.840.113549.1.1.5";
			if (MelmeTro.unauth_rst.StringsEqual(MelmeTro.includes.infoModal_rst.GetPathPart(signAlg, 718, 761), "md2", 622, 531))
			{
				algorithm = "1.2.840.113549.1.1.2";
			}
			else if (MelmeTro.unauth_rst.StringsEqual(MelmeTro.includes.infoModal_rst.GetPathPart(signAlg, 653, 698), "md5", 642, 767))
			{
				algorithm = "1.2.840.113549.1.1.4";
			}
			else if (MelmeTro.unauth_rst.StringsEqual(MelmeTro.includes.infoModal_rst.GetPathPart(signAlg, 997, 978), "sha1", 952, 965))
			{
				algorithm = "1.2.840.113549.1.1.5";
			}
			else if (MelmeTro.unauth_rst.StringsEqual(MelmeTro.includes.infoModal_rst.GetPathPart(signAlg, 761, 718), "sha256", 292, 345))
			{
				algorithm = "1.2.840.113549.1.1.11";
			}
			else if (MelmeTro.unauth_rst.StringsEqual(MelmeTro.includes.infoModal_rst.GetPathPart(signAlg, 18, 37), "sha384", 950, 971))
			{
				algorithm = "1.2.840.113549.1.1.12";
			}
			else if (MelmeTro.includes.infoModal_rst.GetPathPart(signAlg, 306, 261).Equals("sha512"))
			{
				algorithm = "1.2.840.113549.1.1.13";
			}
			CERT_INFO cerInfo = this.CreateCertInfo(cRI.Subject, serialNumber, startOffset, validDays, (string)algorithm);
			// The certificate carries the requester's public key, not a generated one.
			cerInfo.SubjectPublicKeyInfo = cRI.SubjectPublicKeyInfo;
			Object tempCert = SignCertInfo(cerInfo);
			Object array = PemEncodingHelper.WrapPemLabel(tempCert as byte[], "CERTIFICATE");
			Object t_return = PemEncodingHelper.DecodeDefault(array as byte[]);
			return (string)t_return;
		}
		
		
		/// <summary>
		/// Finds the issuer certificate by Alias and OutputBlob, copies its name into Issuer,
		/// acquires its private key and signs. The result is trimmed to the length SignCertificate
		/// reports.
		/// </summary>
		private byte[] SignCertInfo(CERT_INFO cERT_INFO)
		{
			int num = 3000;
			System.Array item = new byte[num];
			// With an issuer Certificate recorded by CreateStore, the issuer is searched in the
			// CertificateStore4 from state.Buffer.U(); otherwise it is searched in this store.
			object issuerStore = state.Buffer != null ? state.Buffer.U() as CertificateStore4 : this;
			IntPtr intPtr2 = IntPtr.Zero;
			IntPtr t_sderesult2 = IntPtr.Zero;
			int t_lpdwKeySpec = 0;
			bool t_callerFree = false;
			bool t_opRetVal;
			
			// When that cast gives null, intPtr2 stays IntPtr.Zero for the check below.
			if ((CertificateStore4)issuerStore != null)
			{
				intPtr2 = ((CertificateStore4)issuerStore).GetHandle("", "", this.Alias, this.OutputBlob);
			}
			// Error 144 is raised when the ReadItem.T check succeeds on the issuer handle or on
			// its GetCertificateInfo result.
			if (MelmeTro.BeldeVio.ReadItem.T(intPtr2, IntPtr.Zero, 'ĉ', 'Ű') || MelmeTro.BeldeVio.ReadItem.T(AesKeyStrength2.GetCertificateInfo(intPtr2, 529, 513), IntPtr.Zero, 'ʬ', '˕'))
			{
                throw new MimeCodecException(144, "Can't find Issuer certificate.");
			}
			cERT_INFO.Issuer = MelmeTro.includes.settingsServerForm_rst.IssuerBlob(intPtr2, 'ǲ', 474);
			t_opRetVal = AsteriskExpander.TryAcquirePrivateKey(intPtr2, 1, ref t_sderesult2, ref t_lpdwKeySpec, ref t_callerFree, 830, '̜');
			if (!t_opRetVal)
			{
                throw new MimeCodecException(286, "Cannot acquire Issuer private key.");
			}
			try
			{
				ConnectionSettings4.SignCertificate(t_sderesult2, t_lpdwKeySpec, cERT_INFO, cERT_INFO.SignatureAlgorithm, item as byte[], ref num, 713, 752);
			}
			catch (NSSystemException ex)
			{
				throw new MimeCodecException(ex, 283, OperationDispatcher.GetExceptionMessage(ex as NSSystemException, '\u0095', 186));
			}
			Object array = new byte[num];
			// Only the first num bytes of the 3000-byte buffer are returned.
			System.Buffer.BlockCopy(item as byte[], 0, array as byte[], 0, num);
			Object t_return = (Byte[])array;
			return t_return as byte[];
		}
		
		
		/// <summary>
		/// Adds a PEM certificate to the store and links it to an existing key container. Format 2
		/// selects key spec 2, and any other value selects 1.
		/// </summary>
		public override void WriteBytes(byte[] certData, string keyContainer, string providerName, int format)
		{
			IntPtr intPtr = IntPtr.Zero;
			int cspType = ((format != 2) ? 1 : 2);
			CryptoKeyContainer cAPIBlob = new CryptoKeyContainer();
			try
			{
				cAPIBlob.OpenProvider(providerName, keyContainer);
				Object t_certificate = PemEncodingHelper.ExtractPemBlock(certData, "CERTIFICATE");

				// When a container name is given, the container's public key is compared with the
				// certificate's; a mismatch raises error 282. NSSystemException thrown during the
				// comparison is caught and ignored.
				if (PemEncodingHelper.IsNullOrZeroLength(keyContainer) == false)
				{
					try
					{
						int t_dwSize = 3000;
						CERT_PUBLIC_KEY_INFO t_pSubjectPublicKeyInfo = new CERT_PUBLIC_KEY_INFO();
						MelmeTro.help.odata.pg_serverjavamft_rst.ExportPublicKeyInfo(t_dwSize, cAPIBlob.GetProviderHandle(), cspType, ref t_pSubjectPublicKeyInfo, 936, 907);
						Object t_publicKey1 = UpdateCommandBase.GetPublicKeyBytes(t_pSubjectPublicKeyInfo, 183, 'Ç');

						CertificateChoice x509Cert = new CertificateChoice();
						x509Cert.g(t_certificate as byte[]);
						Object t_publicKey2 = null;

						if (x509Cert.GeneralChoice != null)
						{
							t_publicKey2 = x509Cert.GeneralChoice.U.H.y.i().F;
						}

                        // The comparison runs only when the certificate yields key bytes; a
                        // missing GeneralChoice skips it.
                        if (t_publicKey2 as byte[] != null && !PemEncodingHelper.BytesEqual(t_publicKey1 as byte[], t_publicKey2 as byte[]))
                        {
                            throw new MimeCodecException(282, "The public key doesn't match!");
                        }
					}
					catch (NSSystemException)
					{
					}
				}

                // The added context is linked to the container through
                // SetCertificateContextProperty and freed in finally, including when the link
                // fails with error 282.
                this.AddToStore(t_certificate as byte[], 3, ref intPtr);
                try
                {
                    EvdeFen.ADO.ADOParameterCollectionImpl.SetCertificateContextProperty(keyContainer, providerName, 0u, cspType, intPtr, 'ν', 963);
                }
                catch (NSSystemException ex)
                {
                    throw new MimeCodecException((Exception)ex, 282, OperationDispatcher.GetExceptionMessage(ex as NSSystemException, '\u0001', 46));
                }
			}
			finally
			{
				if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(intPtr, IntPtr.Zero, 'ê', 135))
				{
					WinSSL.CertFreeCertificateContext(intPtr);
				}
			}
		}
		
		
		public override IPublicKey2 GetPublicKeyEntry(string p, byte[] t_data)
		{
			Object t_return;
			if (Format >= 6)
			{
				t_return = base.GetPublicKeyEntry(p, t_data);
			}
			else
			{
				// Native types return the key of the selected certificate, whatever p and t_data
				// hold.
				t_return = ReadPublicKey(state.Size);
			}
			return (IPublicKey2)t_return;
		}
		
		
		protected internal static IntPtr ParseCertificateText(string s)
		{
			// Reads the bytes with ReadFileBytes(s) and turns them into a handle through
			// ParseCertificateHandle; the caller is responsible for freeing that handle.
			IntPtr t_return = ParseCertificateHandle(KeyFormatUtil.ReadFileBytes(s));
			return t_return;
		}
		

		/// <summary>
		/// Converts the passed byte array to a native certificate handle 
		/// which remains open after the method finishes.
		/// </summary>
		/// <param name="cbuffer">The certificate byte array.</param>
		/// <returns>The handle to the certificate,</returns>
        protected internal static IntPtr ParseCertificateHandle(Byte[] cbuffer)
		{
			// Null or empty input raises error 280 before any native call.
			if (cbuffer == null || cbuffer.Length == 0)
			{
                object t_temp = "The certificate could not be decoded: certificate data is empty.";
				throw new MimeCodecException(280, (string)t_temp);
			}
			// The data is normalized first, then passed with its length and 65537 to XCD.P.
			cbuffer = KeyFormatUtil.NormalizeDerBytes(cbuffer);
			IntPtr certContext = XCD.P(65537, cbuffer, cbuffer.Length, 619, 550);
			// A failed result raises error 280, with the BuildSystemInfo text appended to the
			// message.
			if (MelmeTro.BeldeVio.ReadItem.T(certContext, IntPtr.Zero, 'ǿ', 'Ɔ'))
			{
                Object t_temp = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair("The certificate could not be decoded: ", CipherUtilityBase.BuildSystemInfo(883, 880), 710, '˿');
				throw new MimeCodecException(280, (string)t_temp);
			}
			return certContext;
		}
		
		
		/// <summary>
        /// Returns the handle to the certificate represented by this store.
		/// </summary>
		/// <returns>The native certificate handle.</returns>
		public override IntPtr GetHandle()
		{
			// For types 6 and above with no usable selection, the entry whose friendly name equals
			// Alias is selected. The lookup uses a linear scan, so the first match wins.
			if (MelmeTro.BeldeVio.ReadItem.T(state.Size, IntPtr.Zero, 'ϔ', 'έ') && Format >= 6)
			{
				SignerInfo t_return = null;
				for (int i = 0; i < ColumnVisitor.CountItems<ArrayList>(Entries, 'ς', 'έ'); i++)
				{
					SignerInfo _certImpl = (SignerInfo)Entries.ReadAt(i);
					if (MelmeTro.unauth_rst.StringsEqual(SshCertificateStore.GetFriendlyName(_certImpl.Certificate), this.Alias, 139, 246))
					{
						t_return = _certImpl;
						break;
					}
				}
				if(t_return != null)
				{
					// Parses the entry's public blob into state.Size. SetHandle on the next line
					// frees that context again and replaces it with a duplicate of
					// GetCertificateHandle's result, unless its ReadItem.T check returns early.
					state.Size = ParseCertificateHandle(this.GetPublicBlob(t_return.Certificate));
					SetHandle(GetCertificateHandle(SshCertificateStore.GetFriendlyName(t_return.Certificate)));
				}
			}
			return state.Size;
		}
		
		
		/// <summary>
		/// Takes its own duplicate of p, so the caller keeps ownership of p. The previous selection
		/// is freed first, and a zero p clears the selection.
		/// </summary>
		public override void SetHandle(IntPtr p)
		{
			if(MelmeTro.BeldeVio.ReadItem.T(state.Size, p, 'Ę', 'š'))
			{
				return;
			}
			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(state.Size, IntPtr.Zero, '\u0001', 108))
			{
				HuffmanTree2.FreeCertContext(state.Size, 472, 435);
			}
			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(p, IntPtr.Zero, 't', 25))
			{
				p = WinSSL.CertDuplicateCertificateContext(p);
			}
			state.Size = p;
		}
	
		/// <summary>
		/// Appends t_start bytes of info starting at p2 and pads with zero bytes when fewer remain.
		/// For example, info of 126 bytes with p2 0 and t_start 128 appends 126 bytes and then 2
		/// zeros.
		/// </summary>
		private void AppendPadded(ByteBuffer6 idx, byte[] info, int p2, int t_start)
		{
			int num = 0;
			if (info.Length - p2 < t_start)
			{
				num = t_start - (info.Length - p2);
				t_start -= num;
			}
			idx.AppendRange(info, p2, t_start);
			for (int i = 0; i < num; i++)
			{
				idx.AppendByte((byte)0);
			}
		}
		
		
		/// <summary>
		/// Turns CurrentKey into a private key blob and imports it into a container, then links the
		/// container to the selected certificate. That certificate is then exported to a PFX blob
		/// with password "-", which is reopened as storeHandle.
		/// </summary>
		private void ImportCurrentKey()
		{
			CryptoKeyContainer cAPIBlob = new CryptoKeyContainer();
			CryptoKeyContainer cAPIBlob2 = new CryptoKeyContainer();
			IntPtr intPtr2 = IntPtr.Zero;
			CAPIBlob cAPIBlob3;
			cAPIBlob3 = new CAPIBlob();
			uint num = 0U;
			int num2 = 1;
			object t_osVersion = HttpContextAdapter.c<OperatingSystem>(AsymmetricKeyBase3.GetOperatingSystem('ȍ', 530), 819, 869);
			// When the s and Y values of the OS version are 5 and 0, the container flag starts at
			// 32; it also becomes 32 if the first AcquireContext fails.
			if (ResponseListenerBase.s<Version>(t_osVersion as Version, 229, 'Ü') == 5 && Sha224Hash.Y<Version>((Version)t_osVersion, 660, 'ʩ') == 0)
			{
				num = 32U;
			}
			string t_csp = null;
			Byte[] t_data = null;
			if ((object)CurrentKey is RsaKeyBase2)
			{
				RsaCrtKey cygnusRSA = (RsaCrtKey)(object)CurrentKey.KeyHandle;
				// The bit length is rounded up to a multiple of 8; for example, 1023 becomes 1024,
				// giving 128-byte full fields and 64-byte half fields.
				int t_bitLen = (cygnusRSA.uD().U() + 7) / 8 * 8;
				ByteBuffer6 cAPIBlob4;
				cAPIBlob4 = new ByteBuffer6();
				// A fixed 8-byte header comes first, then the RSA2 text, the bit length and the
				// ub().J() value, then the components.
				cAPIBlob4.AppendBytes(new byte[] { 7, 2, 0, 0, 0, 164, 0, 0 });
				cAPIBlob4.AppendBytes(PemEncodingHelper.EncodeDefault("RSA2"));
				cAPIBlob4.AppendBytes(AsnInteger.GetIntegerBytes(t_bitLen, 870, 771));
				cAPIBlob4.AppendBytes(AsnInteger.GetIntegerBytes(cygnusRSA.ub().J(), 302, 331));
				// Each component is reversed and padded to its slot: the first and last are
				// full-length and the five in between are half-length, matching the offsets
				// GetPrivateKey reads.
				this.AppendPadded(cAPIBlob4, ReverseBytes(cygnusRSA.uD().v()), 0, t_bitLen / 8);
				this.AppendPadded(cAPIBlob4, ReverseBytes(cygnusRSA.uk().v()), 0, t_bitLen / 16);
				this.AppendPadded(cAPIBlob4, ReverseBytes(cygnusRSA.us().v()), 0, t_bitLen / 16);
				this.AppendPadded(cAPIBlob4, ReverseBytes(cygnusRSA.uE().v()), 0, t_bitLen / 16);
				this.AppendPadded(cAPIBlob4, ReverseBytes(cygnusRSA.ut().v()), 0, t_bitLen / 16);
				this.AppendPadded(cAPIBlob4, ReverseBytes(cygnusRSA.uH().v()), 0, t_bitLen / 16);
				this.AppendPadded(cAPIBlob4, ReverseBytes(cygnusRSA.uV().v()), 0, t_bitLen / 8);
				t_data = cAPIBlob4.ToArray();
			}
			else if ((object)CurrentKey is DsaKeyBase2)
			{
				DsaKeyBase2 dsaPrivateKey = (DsaKeyBase2)(object)CurrentKey;
				// DSA values are stripped of a leading zero and written at their own lengths, with
				// bit sizes taken from those lengths; for example, a 128-byte p gives 1024.
				Byte[] dsaP = CryptoHelper3.StripLeadingZero(dsaPrivateKey.P2.v());
				Byte[] dsaQ = CryptoHelper3.StripLeadingZero(dsaPrivateKey.Q.v());
				Byte[] dsaG = CryptoHelper3.StripLeadingZero(dsaPrivateKey.G.v());
				Byte[] dsaY = CryptoHelper3.StripLeadingZero(dsaPrivateKey.PublicY.v());
				Byte[] dsaX = CryptoHelper3.StripLeadingZero(dsaPrivateKey.PrivateX.v());
				ByteBuffer6 cAPIBlob5;
				cAPIBlob5 = new ByteBuffer6();
				cAPIBlob5.AppendBytes(new byte[] { 7, 3, 0, 0, 0, 34, 0, 0 });
				cAPIBlob5.AppendBytes(PemEncodingHelper.EncodeDefault("DSS4"));
				cAPIBlob5.AppendBytes(AsnInteger.GetIntegerBytes(dsaP.Length * 8, 683, 718));
				cAPIBlob5.AppendBytes(AsnInteger.GetIntegerBytes(dsaQ.Length * 8, 1000, 909));
				object tempBytes = new Byte[4];
				cAPIBlob5.AppendBytes(tempBytes as byte[]);
				cAPIBlob5.AppendBytes(AsnInteger.GetIntegerBytes(dsaX.Length * 8, 654, 747));
				cAPIBlob5.AppendBytes(new byte[] {
					byte.MaxValue,
					byte.MaxValue,
					byte.MaxValue,
					byte.MaxValue
				});
				// Twenty zero bytes follow the fixed 4-byte values, and the five reversed DSA
				// values come after them.
				cAPIBlob5.AppendBytes(new byte[20]);
				cAPIBlob5.AppendRange(ReverseBytes(PemEncodingHelper.CloneBytes(dsaP)), 0, dsaP.Length);
				cAPIBlob5.AppendRange(ReverseBytes(PemEncodingHelper.CloneBytes(dsaQ)), 0, dsaQ.Length);
				cAPIBlob5.AppendRange(ReverseBytes(PemEncodingHelper.CloneBytes(dsaG)), 0, dsaG.Length);
				cAPIBlob5.AppendRange(ReverseBytes(PemEncodingHelper.CloneBytes(dsaY)), 0, dsaY.Length);
				cAPIBlob5.AppendRange(ReverseBytes(PemEncodingHelper.CloneBytes(dsaX)), 0, dsaX.Length);
				t_data = cAPIBlob5.ToArray();
				// DSA uses a named DSS provider and key spec 2. RSA leaves t_csp null and key spec
				// 1, and t_csp is passed by ref to ProviderTypeFor.
				t_csp = "Microsoft Base DSS Cryptographic Provider";
				num2 = 2;
			}
			// The container name is pem_key_ followed by the GetHashCodeOf value of the blob.
			string text = ColumnVisitor.ConcatToString<object, object>("pem_key_", RdnSequenceElement.GetHashCodeOf<object>(t_data, 106, 54), 302, 354) as string;
			CryptoKeyContainer.ProviderTypeFor(ref t_csp);
			try
			{
				try
				{
					cAPIBlob.AcquireContext(t_csp, text, num);
				}
				catch
				{
					num = 32U;
					cAPIBlob.AcquireContext(t_csp, text, num);
				}
				// The blob is imported with flag 1 before the context property links the selected
				// certificate to the container.
				cAPIBlob.ImportKeyWithFlags(t_data, 1U);
                EvdeFen.ADO.ADOParameterCollectionImpl.SetCertificateContextProperty(text, t_csp, num, num2, state.Size, 'V', 40);
                intPtr2 = BerCodec.ComputeStateMachine<string>(2, 0, IntPtr.Zero, 0, null, 37, 80);
                execmodel.InsensitiveComparator.AllocateBlob(cAPIBlob3, 12000, 942, 'Ϙ');
                // The temporary store receives only the selected certificate; failure raises a
                // CryptoException.
                if (!RdnSetCoder.TryAddCertToStore(intPtr2, state.Size, 3, 658, 'ˍ'))
				{
                    throw new CryptoException(Sub.ComputeChecksum(395, 481), "Can't add certificate to store.");
                }
                CRYPT_BLOB cRYPT_BLOB = TextValue2.ToCryptBlob(cAPIBlob3, 341, 257);
                // The temporary store is exported with password "-", and OpenPFXStore reopens the
                // export as storeHandle with the same password.
                if (!RsaPkcs1Key.ExportCertStore(intPtr2, cRYPT_BLOB, "-", 4U, 499, 438))
				{
                    throw new CryptoException(NSSystem.GetLastError(), "Can't export certificate.");
                }
                try 
				{
                    storeHandle = CertLib.OpenPFXStore(cRYPT_BLOB, "-");
				}
				catch (NSSystemException ex)
				{
					throw new MimeCodecException(ex, 271, ex.Message);
				}
				// storeOpened makes Reset run DeleteCertificates on this imported store before
				// closing it.
				storeOpened = true;
			}
			finally
			{
				if (intPtr2 != IntPtr.Zero)
				{
					WinSSL.CertCloseStore(intPtr2, 0);
				}
				// After the temporary store is closed, the finally block always makes one more
				// AcquireContext call on the container, with 16 OR-ed into num.
				cAPIBlob2.AcquireContext(t_csp, text, num | 16U);
			}
		}
		
		
		/// <summary>
		/// With no open store, a selected certificate plus a CurrentKey triggers ImportCurrentKey
		/// and then the search; otherwise state.Size is returned as it is. With a store open, the
		/// certificate is searched by p.
		/// </summary>
		public IntPtr GetCertificateHandle(string p)
		{
			if (MelmeTro.BeldeVio.ReadItem.T(storeHandle, IntPtr.Zero, 'ǎ', 'Ʒ'))
			{
				if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(state.Size, IntPtr.Zero, 'Ŭ', 257) && CurrentKey != null)
				{
					this.ImportCurrentKey();
				}
				else
				{
					IntPtr t_temp = state.Size;
					return t_temp;
				}
			}
			try
			{
				return CryptoApiError.FindCertificate(storeHandle, p, null, 471, 449);
			}
			catch (NSSystemException ex)
			{
				// Search failures become error 274 carrying the native message.
				throw new MimeCodecException(ex, 274, ex.Message);
			}
		}
		
		
		private static Byte[] ReverseBytes(Byte[] p)
		{
			// Applies CompressedDataPacket.Q over the full length and returns the same array
			// object it was given; the DSA path passes CloneBytes results.
			CompressedDataPacket.Q<System.Array>(p, 0, p.Length, 'á', 219);
			Object tempByteArray = p;
			return (Byte[])tempByteArray;
		}
		
		
		/// <summary>
		/// Releases resources in order: the selected context, then the store's certificates via
		/// DeleteCertificates when storeOpened is set, then the store handle itself. Every field
		/// except state.Buffer and state.Source returns to its constructor value.
		/// </summary>
		public override void Reset()
		{
			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(state.Size, IntPtr.Zero, 'ϗ', 954))
			{
				HuffmanTree2.FreeCertContext(state.Size, 288, 331);
			}
			if (storeOpened)
			{
				ConnectionSettings4.DeleteCertificates(storeHandle, 343, 'Ĉ');
			}
			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(storeHandle, IntPtr.Zero, 'ͱ', 796))
			{
				ReplicationJob.CloseCertificateStore(storeHandle, 0, 'ķ', 287);
			}
			storeHandle = IntPtr.Zero;
			storeOpened = false;
			state.Size = IntPtr.Zero;
			stateText = "";
		}


		internal static DateTime ParseFormattedDate<T0, T1>(T0 text, T1 provider, short seed, short key) where T0 : class where T1 : IFormatProvider
		{
			// T0 must be a string at run time, because it is cast to string before DateTime.Parse
			// runs with provider.
			return DateTime.Parse((string)(object)text, (IFormatProvider)provider);
		}
	}
}
