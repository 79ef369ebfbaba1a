/*
 * Manages certificates and keys for one session. It holds the current certificate, its extension
 * list and the store settings, and sends store work to a provider chosen by store type and by
 * whether the native Windows CryptoAPI path is enabled. Settings come in through the setters and
 * through GetPropertyValue, which both reads and writes named values. Store operations open a
 * provider with OpenStoreProvider, use it and reset it in a finally block. Listing methods
 * recreate a shared StringWriter, write tab-separated lines into it, and also forward each line to
 * an optional ParseOwner. On Unix, chain trust is checked against CA bundle files whose loaded
 * stores are cached in a static table keyed by path.
 */
namespace Asn1Codec
{
	internal sealed class CertificateStore3 : EmptyByteArrays
	{
		/// <summary>
		/// Registry key that the non-native path opens to list store names; each subkey name
		/// becomes one output line.
		/// </summary>
		private const string StoreRegistryPath = "Software\\Microsoft\\SystemCertificates";

		/// <summary>
		/// Initial key size in bits, copied into state.Start by the constructor and used for key
		/// generation and certificate requests.
		/// </summary>
		public const int DefaultKeyLength = 1024;

		/// <summary>
		/// Callback passed to the native store enumeration. It is bound only when the constructor's
		/// skip flag is false, so it stays null otherwise.
		/// </summary>
		private nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate storeEnumCallback;

		/// <summary>
		/// Certificate that most operations act on. It is null after ResetDefaults or
		/// DeleteCurrentCertificate, and several methods throw code 272 when it is null.
		/// </summary>
		private Certificate currentCertificate;

		/// <summary>
		/// Extensions of the current certificate, refreshed by SetCurrentCertificate. The managed
		/// CreateCertificateRequest path encodes each entry as a request extension.
		/// </summary>
		private ObjectStack2 extensionList;

		/// <summary>
		/// Passed unchanged to WriteRecord by DeleteCertificateFromStore. It defaults to 3 and is
		/// read and written through the ImportCertAction property.
		/// </summary>
		private int importCertAction;

		/// <summary>
		/// Key slot number used as KeyNumber and in the CryptoAPI key calls. SetKeyType accepts
		/// only 1 or 2, and ResetDefaults sets 1.
		/// </summary>
		private int keyType;

		/// <summary>
		/// Appended after the OpenSSH public key text and passed to the SSH2 block wrapper by
		/// ExportCertificateFormat.
		/// </summary>
		private string certComment;

		private string certSubject;

		private string signatureAlgorithm;

		private string statusText;

		private string cryptoProvider;

		private byte[] storeData;

		private byte[] exportedCert;

		/// <summary>
		/// The first entry picks the format in ExportCertificateFormat. For SSH2PUBLICKEY, a second
		/// entry gives the line length.
		/// </summary>
		private string[] outputFormats;

		/// <summary>
		/// Semicolon-separated CA bundle paths, tried in order on Unix when ExportCertificateChain
		/// checks trust.
		/// </summary>
		private string caCertFilePaths;

		/// <summary>
		/// Buffer shared by all listing methods. Each of them creates a new writer before writing,
		/// so the lines from one call do not carry into the next.
		/// </summary>
		private System.IO.StringWriter output;

		private string requestSubjectAltNames;

		/// <summary>
		/// When true, CanUseNativeApi returns false and the managed code paths run instead of the
		/// CryptoAPI calls.
		/// </summary>
		public bool skipCryptoApi;

		/// <summary>
		/// Shared record of settings. Length selects the store provider and is passed to Load with
		/// storeData and Token; Start is the key length; Position and Mark go to the providers;
		/// Parts holds the export formats; IsQuoted is the ReplaceKey flag; Owner receives the
		/// forwarded lines.
		/// </summary>
		private OpmlException.ParseState state;

		/// <summary>
		/// Static table shared by every instance. It maps a CA bundle path to its loaded store and
		/// the file's last write ticks, and it is touched only while its monitor is held.
		/// </summary>
		private static System.Collections.Hashtable entryCache = new System.Collections.Hashtable();

		/// <summary>
		/// Combines and removes handlers on storeEnumCallback. Both accessors are synchronized, so
		/// concurrent subscriptions do not lose updates.
		/// </summary>
		private event nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate StoreEnumerated
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				storeEnumCallback = (nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate)(object)RecordSinkBase.CombineDelegates<System.Delegate, System.Delegate>(storeEnumCallback, value, 'ȵ', 'ɟ');
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				storeEnumCallback = (nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate)(object)MelmeTro.help.odata.pg_apiformats_rst.RemoveDelegate<System.Delegate, System.Delegate>(storeEnumCallback, value, 404, 397);
			}
		}

		/// <summary>
		/// Every branch between CryptoAPI calls and managed code tests this. It is true only when
		/// the base reports the native API available and skipCryptoApi is false.
		/// </summary>
		internal bool CanUseNativeApi()
		{
			bool p = EmptyByteArrays.NativeApiAvailable && !skipCryptoApi;
			return p;
		}

		/// <summary>
		/// Binds OnStoreEnumerated so that native store enumeration writes each store name through
		/// WriteLine.
		/// </summary>
		private void InitializeCallback()
		{
			storeEnumCallback = new nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate(OnStoreEnumerated);
		}

		/// <summary>
		/// Keeps the native API enabled by passing false as the skip flag.
		/// </summary>
		internal CertificateStore3(object p, object ac)
			: this(p, ac, false)
		{
		}

		/// <summary>
		/// Sets every field to a default, then applies the owner and the skip flag, and calls
		/// ResetDefaults last. ResetDefaults overrides several values set here: state.End becomes
		/// 65537, keyType becomes 1 and the current certificate is cleared.
		/// </summary>
		internal CertificateStore3(object p, object ac, bool ad)
			: base(ac)
		{
			state = new OpmlException.ParseState();
			currentCertificate = new Certificate();
			extensionList = new ObjectStack2();
			state.Start = DefaultKeyLength;
			importCertAction = 3;
			keyType = 0;
			state.End = 0;
			state.Length = 0;
			state.Mark = 365;
			state.Position = 0;
			certComment = "";
			certSubject = "";
			encodedSubject = "";
			signatureAlgorithm = "SHA256";
			state.Token = "";
			state.Text = "";
			statusText = "";
			cryptoProvider = "Microsoft Base Cryptographic Provider v1.0";
			state.IsQuoted = false;
			// Default store name data handed to each provider's Load.
			storeData = PemEncodingHelper.EncodeDefault("MY");
			exportedCert = EmptyByteArrays.Empty;
			outputFormats = new string[1] { "PEM" };
			state.Parts = new string[1] { "PFX" };
			// Common Linux CA bundle locations, tried in this order during Unix chain checks.
			caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
			output = null;
			state.Owner = null;
			requestSubjectAltNames = "";
			skipCryptoApi = false;
			// An owner of any other type is ignored, so the Write methods then only fill output.
			if (p is ParseOwner)
			{
				state.Owner = (ParseOwner)p;
			}
			// The callback is created only when native enumeration may be used. If the flag is
			// true, storeEnumCallback stays null.
			skipCryptoApi = ad;
			if (!ad)
			{
				InitializeCallback();
			}
			// Runs last so that its values take precedence over the defaults assigned above.
			ResetDefaults();
		}

		/// <summary>
		/// Runs RunTransformAll with 8 over the bytes before decoding them as text with the default
		/// encoding.
		/// </summary>
		private string DecodeText(byte[] p)
		{
			System.IEquatable<string> ac = PemEncodingHelper.DecodeDefault(PemEncodingHelper.RunTransformAll(8, p));
			return (string)ac;
		}

		/// <summary>
		/// Returns the extension list object held in the field itself, so changes the caller makes
		/// to it are seen by later operations.
		/// </summary>
		internal ObjectStack2 GetCertificateChain()
		{
			System.Collections.ArrayList p = extensionList;
			return (ObjectStack2)(object)p;
		}

		internal Certificate GetCurrentCertificate()
		{
			ProtocolBase p = currentCertificate;
			return p as Certificate;
		}

		/// <summary>
		/// Passing null clears the certificate but keeps the previous extension list, because the
		/// list is refreshed only for a non-null certificate.
		/// </summary>
		internal void SetCurrentCertificate(Certificate p)
		{
			currentCertificate = p;
			if (p != null)
			{
				extensionList = p.GetExtensions();
			}
		}

		/// <summary>
		/// Writes state.Length, the same value OpenStoreProvider uses to choose the provider type.
		/// </summary>
		internal void SetCertValidityTime(int p)
		{
			state.Length = p;
		}

		internal int GetCertValidityTime()
		{
			int p = state.Length;
			return p;
		}

		/// <summary>
		/// Reads p.Length before the range copy, so null input throws here.
		/// </summary>
		internal void SetCertificateData(byte[] p)
		{
			SetCertificateDataRange(p, 0, p.Length);
		}

		/// <summary>
		/// storeData becomes the range returned by CopyRange for start ac and count ad. It is later
		/// passed to every provider's Load and to the Certificate built after a store import or
		/// export.
		/// </summary>
		internal void SetCertificateDataRange(byte[] p, int ac, int ad)
		{
			storeData = PemEncodingHelper.CopyRange(p, ac, ad);
		}

		internal byte[] GetCertificateData()
		{
			object p = storeData;
			return (byte[])p;
		}

		/// <summary>
		/// The value is passed as the third argument of every provider's Load and of the
		/// Certificate built after store operations.
		/// </summary>
		internal void SetCertPassword(string p)
		{
			state.Token = p;
		}

		internal string GetCertPassword()
		{
			object p = state.Token;
			return (string)p;
		}

		/// <summary>
		/// Returns state.Mark, which defaults to 365. The CertValidityTime property reads and
		/// writes this same value.
		/// </summary>
		internal int GetCertKeyLength2()
		{
			int p = state.Mark;
			return p;
		}

		internal void SetCertKeyLength(int p)
		{
			state.Mark = p;
		}

		/// <summary>
		/// Returns state.Start, which is used as the bit length in key generation and requests.
		/// </summary>
		internal int GetCertKeyLength()
		{
			int p = state.Start;
			return p;
		}

		internal void SetKeyLength(int p)
		{
			state.Start = p;
		}

		internal int GetKeyType()
		{
			int p = keyType;
			return p;
		}

		/// <summary>
		/// Any value other than 1 or 2 throws code 202 and leaves keyType unchanged.
		/// </summary>
		internal void SetKeyType(int p)
		{
			if (p != 2 && p != 1)
			{
				throw new MimeCodecException(202, "KeyType must be either 1 or 2.");
			}
			keyType = p;
		}

		internal string GetCryptoProviderName()
		{
			System.IComparable p = cryptoProvider;
			return (string)p;
		}

		internal void SetCryptoProviderName(string p)
		{
			cryptoProvider = p;
		}

		internal int GetKeyProtection()
		{
			int p = state.End;
			return p;
		}

		internal void SetKeyProtection(int p)
		{
			state.End = p;
		}

		/// <summary>
		/// Null is stored as an empty string.
		/// </summary>
		internal void SetCertSubject(string p)
		{
			certSubject = p ?? "";
		}

		/// <summary>
		/// Null becomes empty before the transform, so encodedSubject is never set from a null
		/// here.
		/// </summary>
		internal void SetCertSubjectEncoded(string p)
		{
			if (p == null)
			{
				p = "";
			}
			encodedSubject = PemEncodingHelper.TransformUtf8Text(8, p);
		}

		internal void SetSignatureAlgorithm(string p)
		{
			signatureAlgorithm = p ?? "";
		}

		internal string GetSignatureAlgorithm()
		{
			object p = signatureAlgorithm;
			return (string)p;
		}

		internal string GetCaCertFilePaths()
		{
			System.Collections.Generic.IEnumerable<char> p = caCertFilePaths;
			return p as string;
		}

		internal void SetCaCertFilePaths(string p)
		{
			caCertFilePaths = p;
		}

		/// <summary>
		/// Matches each setting name in turn. A query returns the current value as text; otherwise
		/// the value carried by p is stored and the result stays empty. Names that match nothing go
		/// to the base class.
		/// </summary>
		protected internal override string GetPropertyValue(ConnectionOptions7 p)
		{
			bool wasWritable;
			System.Collections.IEnumerable result = "";
			// Queries and sets state.Mark through GetCertKeyLength2 and SetCertKeyLength, not
			// state.Length.
			if (p.Matches("CertValidityTime"))
			{
				if (p.IsQuery())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", (object)GetCertKeyLength2(), 923, 983);
				}
				else
				{
					SetCertKeyLength(p.IntValue());
				}
			}
			else if (p.Matches("CertValidityOffset"))
			{
				if (p.IsQuery())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", (object)state.Position, 362, 294);
				}
				else
				{
					state.Position = p.IntValue();
				}
			}
			else if (p.Matches("CertKeyLength"))
			{
				if (p.IsQuery())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", (object)GetCertKeyLength(), 148, 216);
				}
				else
				{
					SetKeyLength(p.IntValue());
				}
			}
			else if (p.Matches("CSP"))
			{
				if (p.IsQuery())
				{
					result = GetCryptoProviderName();
				}
				else
				{
					SetCryptoProviderName(p.StringValue());
				}
			}
			else if (p.Matches("CertKeyType"))
			{
				if (p.IsQuery())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", (object)GetKeyType(), 649, 709);
				}
				else
				{
					SetKeyType(p.IntValue());
				}
			}
			else if (p.Matches("CertFriendlyName"))
			{
				// Only queries are answered. A set is ignored, and a query with no certificate
				// returns an empty string.
				if (p.IsQuery() && currentCertificate != null)
				{
					result = currentCertificate.GetFriendlyName();
				}
			}
			else if (p.Matches("CertificateOutputFormat"))
			{
				// Values are split on '|'. For example, "SSH2PUBLICKEY|64" selects the SSH2 export
				// with 64-character lines.
				if (p.IsQuery())
				{
					result = PemEncodingHelper.JoinWithLastSeparator(outputFormats, "|");
				}
				else
				{
					outputFormats = PemEncodingHelper.SplitWithOptions(p.StringValue(), "|", true);
				}
			}
			else if (p.Matches("ExportFormat"))
			{
				if (p.IsQuery())
				{
					result = PemEncodingHelper.JoinWithLastSeparator(state.Parts, "|");
				}
				else
				{
					state.Parts = PemEncodingHelper.SplitWithOptions(p.StringValue(), "|", true);
				}
			}
			else if (p.Matches("CertComment"))
			{
				if (p.IsQuery())
				{
					result = certComment;
				}
				else
				{
					certComment = p.StringValue();
				}
			}
			else if (p.Matches("ImportCertAction"))
			{
				if (p.IsQuery())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", (object)importCertAction, 664, 724);
				}
				else
				{
					importCertAction = p.IntValue();
				}
			}
			else if (p.Matches("CertSignatureAlgorithm"))
			{
				if (p.IsQuery())
				{
					result = GetSignatureAlgorithm();
				}
				else
				{
					SetSignatureAlgorithm(p.StringValue());
				}
			}
			else if (p.Matches("ReplaceKey"))
			{
				if (p.IsQuery())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", (object)state.IsQuoted, 208, 156);
				}
				else
				{
					state.IsQuoted = p.BoolValue();
				}
			}
			else if (p.Matches("KeyFormat"))
			{
				// KeyFormatUtil.ActiveCount is a static member, so this value is shared by every
				// instance.
				if (p.IsQuery())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", (object)KeyFormatUtil.ActiveCount, 898, 974);
				}
				else
				{
					KeyFormatUtil.ActiveCount = p.IntValue();
				}
			}
			else if (p.Matches("RequestSubjectAltNames"))
			{
				if (p.IsQuery())
				{
					result = requestSubjectAltNames;
				}
				else
				{
					requestSubjectAltNames = p.RawValue();
				}
			}
			else if (p.Matches("CertUsageFlags"))
			{
				// A query without a certificate answers "0". A set without one is ignored.
				if (p.IsQuery())
				{
					result = ((currentCertificate == null) ? "0" : ColumnVisitor.ConcatToString<object, object>("", (object)currentCertificate.GetUsageFlags(), 693, 761));
				}
				else if (currentCertificate != null)
				{
					wasWritable = currentCertificate.IsWritable();
					try
					{
						currentCertificate.SetWritable(true);
						currentCertificate.SetUsageFlags(p.IntValue());
					}
					finally
					{
						currentCertificate.SetWritable(wasWritable);
					}
				}
			}
			else if (p.Matches("CertUsage"))
			{
				if (p.IsQuery())
				{
					result = ((currentCertificate == null) ? "" : currentCertificate.GetUsage());
				}
				else if (currentCertificate != null)
				{
					wasWritable = currentCertificate.IsWritable();
					try
					{
						currentCertificate.SetWritable(true);
						currentCertificate.SetUsage(p.StringValue());
					}
					finally
					{
						currentCertificate.SetWritable(wasWritable);
					}
				}
			}
			else if (p.Matches("SubjectAltNames"))
			{
				if (p.IsQuery())
				{
					result = ((currentCertificate == null) ? "" : currentCertificate.GetSubjectAltNames());
				}
				else if (currentCertificate != null)
				{
					wasWritable = currentCertificate.IsWritable();
					try
					{
						currentCertificate.SetWritable(true);
						currentCertificate.SetSubjectAltNames(p.StringValue());
					}
					finally
					{
						currentCertificate.SetWritable(wasWritable);
					}
				}
			}
			else if (p.Matches("CertIsGenerated") && p.IsQuery())
			{
				result = ColumnVisitor.ConcatToString<object, object>("", (object)(currentCertificate != null && currentCertificate.IsGenerated()), 996, 936);
			}
			else if (p.Matches("ExportedCert"))
			{
				result = PemEncodingHelper.DecodeAsciiText(PemEncodingHelper.ContainsNonAscii(exportedCert) ? PemEncodingHelper.RunTransformAll(8, exportedCert) : exportedCert);
			}
			else if (p.Matches("CACertFilePaths"))
			{
				if (p.IsQuery())
				{
					result = caCertFilePaths;
				}
				else
				{
					caCertFilePaths = p.RawValue();
				}
			}
			else
			{
				result = base.GetPropertyValue(p);
			}
			return result as string;
		}

		internal void CreateCertificateFromPath(string p)
		{
			SetCurrentCertificate(new Certificate(p));
		}

		/// <summary>
		/// Builds bytes in the format named by the first outputFormats entry and writes them to
		/// file p. An empty format list counts as "", which exports GetEncoded the same way PEM
		/// does.
		/// </summary>
		internal void ExportCertificateFormat(string p)
		{
			System.IConvertible ac;
			if (currentCertificate == null)
			{
				ac = "A certificate must be specified prior to this operation.";
				throw new MimeCodecException(272, (string)ac);
			}
			object ad = "";
			if (outputFormats.Length > 0)
			{
				ad = MelmeTro.unauth_rst.NormalizeName<string>(outputFormats[0], 74, 28);
			}
			object obj = EmptyByteArrays.Empty;
			switch ((string)ad)
			{
			case "OPENSSHPUBLICKEY":
			case "SSH2PUBLICKEY":
			{
				// Builds an SSH wire blob: the key type name, then length-prefixed integers. For
				// RSA these are the exponent and the modulus; for DSA they are p, q, g and y.
				// Other key algorithms leave the buffer empty.
				PacketBuffer buffer = new PacketBuffer();
				if (currentCertificate.GetKeyAlgorithm() == 1)
				{
					buffer.WriteString("ssh-rsa");
					object rsaKey = (RsaPublicKey2)(object)currentCertificate.GetPublicKey();
					buffer.WriteLengthPrefixed(((RsaPublicKey2)rsaKey).GetExponent().ToByteArray());
					buffer.WriteLengthPrefixed(((RsaPublicKey2)rsaKey).GetModulus().ToByteArray());
				}
				else if (currentCertificate.GetKeyAlgorithm() == 2)
				{
					buffer.WriteString("");
					object dsaKey = (DsaPublicKey)(object)currentCertificate.GetPublicKey();
					buffer.WriteLengthPrefixed(((DsaPublicKey)dsaKey).GetParameters().GetP().ToByteArray());
					buffer.WriteLengthPrefixed(((DsaPublicKey)dsaKey).GetParameters().GetQ().ToByteArray());
					buffer.WriteLengthPrefixed(((DsaPublicKey)dsaKey).GetParameters().GetG().ToByteArray());
					buffer.WriteLengthPrefixed(((DsaPublicKey)dsaKey).GetY().ToByteArray());
				}
				// The SSH2 form wraps the blob in a block headed "SSH2 PUBLIC KEY". Lines are 72
				// characters unless a second format entry gives another width.
				if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)ad, "SSH2PUBLICKEY", 137, 247))
				{
					int lineLength = 72;
					if (outputFormats.Length > 1)
					{
						lineLength = IntParser.Parse<string>(outputFormats[1], 'ƽ', 386);
					}
					obj = PemEncodingHelper.WrapPemBlock(buffer.ToArray(), "SSH2 PUBLIC KEY", 4, lineLength, certComment);
				}
				else
				{
					// The OpenSSH form is a single line: the type prefix, then the blob text with
					// CRLF removed, then a space and certComment when the comment is non-empty.
					System.IEquatable<string> iEquatable = "";
					if (currentCertificate.GetKeyAlgorithm() == 1)
					{
						iEquatable = "ssh-rsa ";
					}
					else if (currentCertificate.GetKeyAlgorithm() == 2)
					{
						iEquatable = "ssh-dsa ";
					}
					iEquatable = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>((string)iEquatable, ItemCollector2.ReplaceText<string, string, string>(PemEncodingHelper.DecodeDefault(PemEncodingHelper.InflateAll(buffer.ToArray())), "\r\n", "", 10, 66), 3, ':');
					if (ValueHelper.MeasureStringLength<string>(certComment, 517, 528) > 0)
					{
						iEquatable = MessageFormatter.FormatMessage<string, string, string>((string)iEquatable, " ", certComment, 'Ð', 252);
					}
					obj = PemEncodingHelper.EncodeDefault((string)iEquatable);
				}
				break;
			}
			case "XML":
				obj = currentCertificate.ToXml();
				break;
			case "P7B":
				obj = currentCertificate.ToP7b();
				break;
			case "PEM":
			case "":
				obj = currentCertificate.GetEncoded();
				break;
			// An unsupported format throws code 202 before any file is opened.
			default:
				ac = ConnectionTester.StringFormatter.Format<string, object>("CertificateOutputFormat \"{0}\" not supported.", ad as string, 90, '\u0010');
				throw new MimeCodecException(202, (string)ac);
			}
			// The file stays null until its constructor succeeds. This lets the catch report an
			// open failure (303) apart from a write failure. Only MimeCodecException is
			// translated, and finally closes the file in both cases.
			object file = null;
			try
			{
				file = new FileAccessor(p);
				(file as FileAccessor).WriteAll((byte[])obj);
			}
			catch (MimeCodecException)
			{
				if (file == null)
				{
					throw new MimeCodecException(303, "Can't open certificate file.");
				}
				throw new MimeCodecException(EmptyByteArrays.WriteFailedCode, "Can't read from certificate file.");
			}
			finally
			{
				if (file is FileAccessor)
				{
					(file as FileAccessor).Close();
				}
			}
		}

		/// <summary>
		/// Passes the current certificate's entry, or null, together with the extension list to
		/// ConfigureStore, and resets the provider. Only after that is currentCertificate replaced
		/// with one built from the store type, data, password and p. If ConfigureStore throws, the
		/// current certificate is left as it was.
		/// </summary>
		internal void ExportCertificateToStore(string p, int ac)
		{
			object obj = OpenStoreProvider();
			try
			{
				((ICertificateStore)obj).ConfigureStore(p, ac, state.Position, state.Mark, null, (currentCertificate != null) ? currentCertificate.GetEntry() : null, GetCertificateChain(), cryptoProvider, state.Start, signatureAlgorithm);
			}
			finally
			{
				(obj as ICertificateStore).Reset();
			}
			currentCertificate = new Certificate(state.Length, storeData, state.Token, p);
		}

		/// <summary>
		/// Follows the same order as the export, but CreateStore receives the Certificate object
		/// itself in the fifth argument.
		/// </summary>
		internal void ImportCertificateToStore(string p, int ac)
		{
			object obj = OpenStoreProvider();
			try
			{
				((ICertificateStore)obj).CreateStore(p, ac, state.Position, state.Mark, currentCertificate, null, GetCertificateChain(), cryptoProvider, state.Start, signatureAlgorithm);
			}
			finally
			{
				(obj as ICertificateStore).Reset();
			}
			currentCertificate = new Certificate(state.Length, storeData, state.Token, p);
		}

		/// <summary>
		/// Throws code 272 when no certificate is set. After a successful delete, the current
		/// certificate is null and the extension list is unchanged.
		/// </summary>
		internal void DeleteCurrentCertificate()
		{
			System.Collections.Generic.IEnumerable<char> p;
			if (currentCertificate == null)
			{
				p = "A certificate must be specified prior to this operation.";
				throw new MimeCodecException(272, (string)p);
			}
			currentCertificate.Delete();
			SetCurrentCertificate(null);
		}

		/// <summary>
		/// Passes the three strings together with importCertAction to WriteRecord, and always
		/// resets the provider.
		/// </summary>
		internal void DeleteCertificateFromStore(string p, string ac, string ad)
		{
			object obj = OpenStoreProvider();
			try
			{
				((ICertificateStore)obj).WriteRecord(p, ac, ad, importCertAction);
			}
			finally
			{
				(obj as ICertificateStore).Reset();
			}
		}

		/// <summary>
		/// exportedCert is assigned before the file write, so the ExportedCert property returns the
		/// key even when writing fails. The file is written only when p is non-empty, and any write
		/// error becomes code 288.
		/// </summary>
		internal void ExportPrivateKey(string p, string ac)
		{
			exportedCert = ExportKeyBytes(ac);
			try
			{
				if (!PemEncodingHelper.IsNullOrZeroLength(p))
				{
					KeyDerivation3.WriteFile<string>(p, exportedCert, 'ˁ', 750);
				}
			}
			catch (System.Exception ex)
			{
				System.Collections.Generic.IEnumerable<char> iEnumerable = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Cannot export certificate: ", MimeCodecException.GetExceptionText(ex), 206, '÷');
				throw new MimeCodecException(288, (string)iEnumerable);
			}
		}

		/// <summary>
		/// Creates key container p and generates a key in slot keyType with state.Start bits. When
		/// a key already exists in that slot, the ReplaceKey flag decides between deleting the
		/// container first and throwing code 221.
		/// </summary>
		internal void CreateKeyContainer(string p)
		{
			string s = cryptoProvider;
			// ProviderTypeFor receives s by reference, so the provider name used by the calls
			// below can differ from cryptoProvider.
			uint num = CryptoKeyContainer.ProviderTypeFor(ref s);
			if (CanUseNativeApi())
			{
				nint pProv = System.IntPtr.Zero;
				nint keyHandle = System.IntPtr.Zero;
				try
				{
					// First tries to open an existing container with flags 0. Only if that fails
					// does it retry with flag 8, and it throws code 221 when both attempts fail.
					if (!nsoftware.Sys.Internal.Public.WinSSL.CryptAcquireContext.Invoke(ref pProv, p, s, num, 0u))
					{
						if (!nsoftware.Sys.Internal.Public.WinSSL.CryptAcquireContext.Invoke(ref pProv, p, s, num, 8u))
						{
							System.Collections.IEnumerable iEnumerable = ConnectionTester.StringFormatter.Format<string, object>("Could not create new keyset: {0}", CipherUtilityBase.BuildSystemInfo(45, 46), 46, 'd');
							throw new MimeCodecException(221, (object)iEnumerable as string);
						}
					}
					// Finding a key in the requested slot counts as a name clash.
					// DeleteKeyContainer acquires its own context to remove the container.
					if (nsoftware.Sys.Internal.Public.WinSSL.CryptGetUserKey.Invoke(pProv, keyType, ref keyHandle))
					{
						if (state.IsQuoted)
						{
							DeleteKeyContainer(p);
						}
						else
						{
							System.IComparable<string> iComparable = "Could not generate key: a key with that name already exists.";
							throw new MimeCodecException(221, (string)iComparable);
						}
					}
					// The key length goes in the upper 16 bits of the flags, with the low bit set.
					// For example, 2048 gives (0x800 << 16) | 1 = 0x08000001.
					if (!nsoftware.Sys.Internal.Public.WinSSL.CryptGenKey.Invoke(pProv, keyType, (uint)((state.Start << 16) | 1), ref keyHandle))
					{
						System.Collections.IEnumerable iEnumerable = CipherUtilityBase.BuildSystemInfo(744, 747);
						throw new MimeCodecException(222, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Could not generate key: ", (object)iEnumerable as string, 771, '̺'));
					}
				}
				finally
				{
					if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(pProv, System.IntPtr.Zero, 'λ', 982))
					{
						nsoftware.Sys.Internal.Public.WinSSL.CryptReleaseContext.Invoke(pProv, 0u);
					}
					if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(keyHandle, System.IntPtr.Zero, 'ǖ', 443))
					{
						nsoftware.Sys.Internal.Public.WinSSL.CryptDestroyKey.Invoke(keyHandle);
					}
				}
			}
			else
			{
				// The managed path checks whether the container exists through CspKeyContainerInfo
				// and applies the same ReplaceKey rule.
				object obj = new System.Security.Cryptography.CspKeyContainerInfo(new System.Security.Cryptography.CspParameters((int)num, s, p));
				if (MelmeTro.status_rst.ContainerExists<System.Security.Cryptography.CspKeyContainerInfo>((System.Security.Cryptography.CspKeyContainerInfo)obj, 'Ƙ', 'ƀ'))
				{
					if (state.IsQuoted)
					{
						DeleteKeyContainer(p);
					}
					else
					{
						System.Collections.IEnumerable iEnumerable = "Could not generate key: a key with that name already exists.";
						throw new MimeCodecException(221, (string)(object)iEnumerable);
					}
				}
				// Constructing an RSACryptoServiceProvider on a named container generates and
				// persists a key of state.Start bits in slot keyType.
				object obj2 = new System.Security.Cryptography.CspParameters((int)num, s, p);
				(obj2 as System.Security.Cryptography.CspParameters).KeyNumber = keyType;
				System.Security.Cryptography.RSA rsa = new System.Security.Cryptography.RSACryptoServiceProvider(state.Start, (System.Security.Cryptography.CspParameters)obj2);
			}
		}

		/// <summary>
		/// Removes key container p. The native path acquires the context with flag 16. The managed
		/// path passes false to SetPersistKeyInCsp and then calls Clear on a provider bound to the
		/// container.
		/// </summary>
		internal void DeleteKeyContainer(string p)
		{
			string s = cryptoProvider;
			uint num = CryptoKeyContainer.ProviderTypeFor(ref s);
			if (CanUseNativeApi())
			{
				nint pProv = System.IntPtr.Zero;
				try
				{
					if (!nsoftware.Sys.Internal.Public.WinSSL.CryptAcquireContext.Invoke(ref pProv, p, s, num, 16u))
					{
						throw new MimeCodecException(221, "Could not delete keyset.");
					}
				}
				finally
				{
					if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(pProv, System.IntPtr.Zero, '6', 91))
					{
						nsoftware.Sys.Internal.Public.WinSSL.CryptReleaseContext.Invoke(pProv, 0u);
					}
				}
			}
			else
			{
				object obj = new System.Security.Cryptography.RSACryptoServiceProvider(new System.Security.Cryptography.CspParameters((int)num, s, p));
				NameValueAttribute.SetPersistKeyInCsp<System.Security.Cryptography.RSACryptoServiceProvider>((System.Security.Cryptography.RSACryptoServiceProvider)obj, false, 778, 821);
				(obj as System.Security.Cryptography.RSACryptoServiceProvider).Clear();
			}
		}

		/// <summary>
		/// Builds a certificate request for subject p with the key in container ac, and returns it
		/// as text labelled NEW CERTIFICATE REQUEST. The native path creates the container when it
		/// cannot be opened. The managed path requires the container to exist already and throws
		/// code 221 otherwise.
		/// </summary>
		internal string CreateCertificateRequest(string p, string ac)
		{
			if (CanUseNativeApi())
			{
				object obj = new ByteBuffer6();
				object obj2 = new nsoftware.Sys.Internal.Public.CAPIBlob();
				object obj3 = new CryptoKeyContainer();
				try
				{
					(obj3 as CryptoKeyContainer).OpenProvider(cryptoProvider, ac);
					(obj3 as CryptoKeyContainer).GetUserKey(keyType);
				}
				catch
				{
					CreateKeyContainer(ac);
					(obj3 as CryptoKeyContainer).OpenProvider(cryptoProvider, ac);
					(obj3 as CryptoKeyContainer).GetUserKey(keyType);
				}
				try
				{
					// Encodes the subject name p into the blob. Native errors become code 283.
					BinaryExpression.EncodeNameTo<string, nsoftware.Sys.Internal.Public.CAPIBlob>((nsoftware.Sys.Internal.Public.CAPIBlob)obj2, p, 937, 'γ');
				}
				catch (nsoftware.Sys.Internal.Public.NSSystemException ex)
				{
					throw new MimeCodecException((System.Exception)ex, 283, OperationDispatcher.GetExceptionMessage<System.Exception>(ex, '\u0015', 58));
				}
				nsoftware.Sys.Internal.Public.CERT_REQUEST_INFO pCertReqInfo = default(nsoftware.Sys.Internal.Public.CERT_REQUEST_INFO);
				pCertReqInfo.Subject = TextValue2.ToCryptBlob<nsoftware.Sys.Internal.Public.CAPIBlob>((nsoftware.Sys.Internal.Public.CAPIBlob)obj2, 981, 897);
				pCertReqInfo.cAttribute = 0;
				pCertReqInfo.dwVersion = 0;
				// Buffer size passed along when exporting the public key info of slot keyType.
				int infoSize = 1000;
				try
				{
					MelmeTro.help.odata.pg_serverjavamft_rst.ExportPublicKeyInfo(infoSize, (obj3 as CryptoKeyContainer).GetProviderHandle(), keyType, ref pCertReqInfo.SubjectPublicKeyInfo, 626, 593);
				}
				catch (nsoftware.Sys.Internal.Public.NSSystemException ex2)
				{
					throw new MimeCodecException((System.Exception)ex2, 283, OperationDispatcher.GetExceptionMessage<System.Exception>(ex2, 'ð', 223));
				}
				// The signature OID for the hash name gets a trailing '\0', giving a
				// zero-terminated string for the native signing call.
				object obj5 = PemEncodingHelper.EncodeDefault(ColumnVisitor.ConcatToString<object, object>(KeyFormatUtil.MapHashToSignatureOid(GetSignatureAlgorithm()), (object)'\0', 661, 729));
				// The call updates requestSize to the real encoded length, and the 2000-byte
				// buffer is then trimmed to that length.
				int requestSize = 2000;
				object obj6 = new byte[requestSize];
				try
				{
					ContainerSigner.SignAndEncode((obj3 as CryptoKeyContainer).GetProviderHandle(), keyType, (byte[])obj5, pCertReqInfo, obj6 as byte[], ref requestSize, 'K', 18);
				}
				catch (nsoftware.Sys.Internal.Public.NSSystemException ex3)
				{
					throw new MimeCodecException((System.Exception)ex3, 285, OperationDispatcher.GetExceptionMessage<System.Exception>(ex3, 'ϗ', 1016));
				}
				obj6 = PemEncodingHelper.CopyRange((byte[])obj6, 0, requestSize);
				(obj as ByteBuffer6).AppendBytes(PemEncodingHelper.WrapPemLabel((byte[])obj6, "NEW CERTIFICATE REQUEST"));
				return (string)PemEncodingHelper.DecodeDefault((obj as ByteBuffer6).ToArray());
			}
			string s = cryptoProvider;
			uint num = CryptoKeyContainer.ProviderTypeFor(ref s);
			object obj7 = new System.Security.Cryptography.CspKeyContainerInfo(new System.Security.Cryptography.CspParameters((int)num, s, ac));
			if (!MelmeTro.status_rst.ContainerExists<System.Security.Cryptography.CspKeyContainerInfo>((System.Security.Cryptography.CspKeyContainerInfo)obj7, 'ń', 'Ŝ'))
			{
				System.Collections.IEnumerable iEnumerable = "Could not find key: a key with that name does not exist.";
				throw new MimeCodecException(221, (string)(object)iEnumerable);
			}
			object obj8 = new System.Security.Cryptography.CspParameters((int)num, s, ac);
			(obj8 as System.Security.Cryptography.CspParameters).KeyNumber = keyType;
			System.Security.Cryptography.ICspAsymmetricAlgorithm iCspAsymmetricAlgorithm = new System.Security.Cryptography.RSACryptoServiceProvider((System.Security.Cryptography.CspParameters)obj8);
			// Exports only the public parameters, which are then stored as unsigned big integers.
			System.Security.Cryptography.RSAParameters rSAParameters = StreamSink.ExportRsaParameters<System.Security.Cryptography.RSA>(iCspAsymmetricAlgorithm as System.Security.Cryptography.RSACryptoServiceProvider, false, 'Ƴ', 'ƃ');
			AsnValue keyValue = new SubjectPublicKeyInfo();
			(keyValue as SubjectPublicKeyInfo).AlgorithmElement.contents = new BigNumber(1, rSAParameters.Modulus).ToByteArray();
			(keyValue as SubjectPublicKeyInfo).ParametersElement.contents = new BigNumber(1, rSAParameters.Exponent).ToByteArray();
			object encoded = (keyValue as SubjectPublicKeyInfo).GetBytes();
			// A leading zero byte is placed before the key bytes; in an ASN.1 BIT STRING this
			// first byte is the count of unused bits.
			object obj9 = new byte[(encoded as byte[]).Length + 1];
			ArrayCopier.Copy<System.Array, System.Array>((byte[])encoded, 0, (byte[])obj9, 1, ((byte[])encoded).Length, 'ƣ', 431);
			object obj10 = new PublicKeyInfo();
			(obj10 as PublicKeyInfo).Subject.Name.Value = KeyFormatUtil.EncodeDistinguishedName(p);
			(obj10 as PublicKeyInfo).Subject.KeyInfo.Algorithm.Identifier.Value = "1.2.840.113549.1.1.1";
			(obj10 as PublicKeyInfo).Subject.KeyInfo.KeyBits.contents = (byte[])obj9;
			// The outer sequence is created lazily. When there are no extensions and no alt names,
			// the request carries no extension attribute.
			object obj11 = null;
			// Each extension becomes SEQUENCE { OID from GetText, OCTET STRING from GetData }.
			for (int i = 0; i < extensionList.GetCount(); i++)
			{
				object obj12 = (ContentBlock)FileAttachment.GetListItem<System.Collections.ArrayList>(extensionList, i, 'ʼ', 729);
				object obj13 = new BerStream();
				(obj13 as BerStream).BeginSequence();
				(obj13 as BerStream).WriteObjectIdentifier((obj12 as ContentBlock).GetText());
				(obj13 as BerStream).WriteOctetString((obj12 as ContentBlock).GetData());
				if (obj11 == null)
				{
					obj11 = new BerStream();
					(obj11 as BerStream).BeginSequence();
				}
				(obj11 as BerStream).WriteSubEncoding(obj13 as BerStream);
			}
			if (!PemEncodingHelper.IsNullOrZeroLength(requestSubjectAltNames))
			{
				object obj14 = KeyFormatUtil.ParseSubjectAltNames(requestSubjectAltNames);
				object obj13 = new BerStream();
				(obj13 as BerStream).BeginSequence();
				(obj13 as BerStream).WriteObjectIdentifier("2.5.29.17");
				(obj13 as BerStream).WriteOctetString((obj14 as SubjectAltNameSequence).GetBytes());
				if (obj11 == null)
				{
					obj11 = new BerStream();
					(obj11 as BerStream).BeginSequence();
				}
				(obj11 as BerStream).WriteSubEncoding((BerStream)obj13);
			}
			// The collected extensions are wrapped in the PKCS#9 extensionRequest attribute
			// (1.2.840.113549.1.9.14).
			if (obj11 != null)
			{
				object obj15 = new BagAttributeSequence();
				object obj16 = new AsnConstructed();
				(obj16 as AsnConstructed).DecodeAll((obj11 as BerStream).ReadValueBytes());
				(obj15 as BagAttributeSequence).header.Value = "1.2.840.113549.1.9.14";
				(obj15 as BagAttributeSequence).items.AddNode(obj16 as AsnConstructed);
				(obj10 as PublicKeyInfo).Subject.Attributes.AddNode((BagAttributeSequence)obj15);
			}
			(obj10 as PublicKeyInfo).Issuer.Identifier.Value = KeyFormatUtil.MapHashToSignatureOid(GetSignatureAlgorithm());
			// Signs the encoded request info with the hash named by signatureAlgorithm, and again
			// prefixes a zero byte for the BIT STRING.
			encoded = (iCspAsymmetricAlgorithm as System.Security.Cryptography.RSACryptoServiceProvider).SignData((obj10 as PublicKeyInfo).Subject.GetBytes(), (object)GetSignatureAlgorithm());
			object obj17 = new byte[(encoded as byte[]).Length + 1];
			System.Array.Copy((System.Array)(byte[])encoded, 0, (System.Array)(byte[])obj17, 1, ((byte[])encoded).Length);
			(obj10 as PublicKeyInfo).Signature.contents = (byte[])obj17;
			object request = (obj10 as PublicKeyInfo).GetBytes();
			return (string)PemEncodingHelper.DecodeDefault(PemEncodingHelper.WrapPemLabel(request as byte[], "NEW CERTIFICATE REQUEST"));
		}

		/// <summary>
		/// Uses the store of the current certificate, passing state.Position, state.Mark and
		/// signatureAlgorithm along with the data.
		/// </summary>
		internal string SignCertificateData(byte[] p, long ac)
		{
			object obj = currentCertificate.GetStore();
			return (string)(obj as ICertificateStore).ReadBlock(p, ac, state.Position, state.Mark, signatureAlgorithm);
		}

		/// <summary>
		/// ParseCertificateRequest fills the one-element array. Its first element is returned, and
		/// the parsed certificate replaces the current one.
		/// </summary>
		internal string LoadCertificateFromKeyName(string p)
		{
			object obj = new string[1];
			currentCertificate = KeyFormatUtil.ParseCertificateRequest(p, (string[])obj);
			return (obj as string[])[0] as string;
		}

		/// <summary>
		/// Input that starts with the PEM PKCS7 header is first loaded by Pkcs7SignatureReader and
		/// replaced by what ResolveMatchingHash returns. The bytes then go to WriteBytes with the
		/// provider name and key slot.
		/// </summary>
		internal void ImportPkcs7Certificate(byte[] p, string ac)
		{
			object obj = OpenStoreProvider();
			if (ByteBuffer6.StartsWithBytes(p, PemEncodingHelper.EncodeAsciiOrLatin("-----BEGIN PKCS7-----")))
			{
				object obj2 = new Pkcs7SignatureReader();
				(obj2 as Pkcs7SignatureReader).Load(12, p, "");
				p = (obj2 as Pkcs7SignatureReader).ResolveMatchingHash();
			}
			try
			{
				((ICertificateStore)obj).WriteBytes(p, ac, cryptoProvider, keyType);
			}
			finally
			{
				(obj as ICertificateStore).Reset();
			}
		}

		/// <summary>
		/// Available only on the native path; elsewhere it throws NotAvailableCode. Enumerates
		/// container names, and for each one writes key lines for slots 1 and 2, or a single zeroed
		/// line when the container cannot be opened.
		/// </summary>
		internal string GetStoreContents()
		{
			if (CanUseNativeApi())
			{
				uint p = 4026531840u;
				uint ac = 1u;
				object obj = new byte[1000];
				// The length is one less than the buffer, so the last byte, zero from allocation,
				// is never written. For example, with 1000 bytes at most 999 are filled, and
				// ReadNullTerminated always finds a terminator.
				int bufferLength = (obj as byte[]).Length - 1;
				output = new System.IO.StringWriter();
				object obj2 = new CryptoKeyContainer();
				(obj2 as CryptoKeyContainer).AcquireContext(cryptoProvider, null, p);
				System.IEquatable<string> iEquatable = "";
				while (nsoftware.Sys.Internal.Public.WinSSL.CryptGetProvParam.Invoke((obj2 as CryptoKeyContainer).GetProviderHandle(), 2u, obj as byte[], ref bufferLength, ac))
				{
					DoEvents();
					ac = 0u;
					iEquatable = ReadNullTerminated(obj as byte[]);
					object obj3 = new CryptoKeyContainer();
					try
					{
						(obj3 as CryptoKeyContainer).AcquireContext(cryptoProvider, (string)iEquatable, 0u);
						WriteKeyParameter(obj3 as CryptoKeyContainer, 1, (string)iEquatable);
						WriteKeyParameter(obj3 as CryptoKeyContainer, 2, (string)iEquatable);
					}
					catch
					{
						WriteKeyLine((string)iEquatable, 0, "", 0);
					}
					bufferLength = (obj as byte[]).Length - 1;
				}
				return ValueHelper2.ConvertToString<object>(output, 'ƶ', 405) as string;
			}
			throw new MimeCodecException(EmptyByteArrays.NotAvailableCode, MessageFormatter.FormatMessage<string, string, string>("Functionality not available on ", ProtocolConstants.GetFrameworkName(), ".", '϶', 986));
		}

		/// <summary>
		/// Decodes the bytes before the first zero byte.
		/// </summary>
		private string ReadNullTerminated(byte[] p)
		{
			System.ICloneable iCloneable = PemEncodingHelper.DecodeRangeDefault(p, 0, ByteBuffer6.IndexOfBytes(p, new byte[1]));
			return (string)iCloneable;
		}

		/// <summary>
		/// Writes a line only when slot ac holds a key. Parameter 7 is looked up as an OID name and
		/// parameter 9 is read as an integer. If either query fails, its field stays "" or 0.
		/// </summary>
		internal void WriteKeyParameter(CryptoKeyContainer p, int ac, string ad)
		{
			if (p.TryGetUserKey(ac) && MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(p.GetKeyHandle(), System.IntPtr.Zero, '\r', 96))
			{
				int num = 0;
				object obj = new byte[1000];
				int num2 = (obj as byte[]).Length;
				object obj2 = "";
				if (nsoftware.Sys.Internal.Public.WinSSL.CryptGetKeyParam.Invoke(p.GetKeyHandle(), 7u, obj as byte[], ref num2, 0u))
				{
					obj2 = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(CrcVerifyStream.FindOidName(3u, (byte[])obj, 0, 707, '˔'), 759, 'ʓ');
				}
				if (nsoftware.Sys.Internal.Public.WinSSL.CryptGetKeyParam.Invoke(p.GetKeyHandle(), 9u, obj as byte[], ref num2, 0u))
				{
					num = BridgeException.ReadInt32((byte[])obj, 0, 692, 720);
				}
				WriteKeyLine(ad, ac, (string)obj2, num);
			}
		}

		internal void ResetStore()
		{
			ResetDefaults();
		}

		/// <summary>
		/// Clears per-session state and the current certificate. The encoded subject is set to
		/// fixed text followed by the current tick count, so each reset gives a different default
		/// subject.
		/// </summary>
		private void ResetDefaults()
		{
			statusText = "";
			state.End = 65537;
			keyType = 1;
			SetCurrentCertificate(null);
			state.Length = 0;
			storeData = PemEncodingHelper.EncodeDefault("MY");
			state.Token = "";
			state.Text = "";
			certSubject = "";
			System.DateTime now = DistinguishedNameWrapper.GetCurrentTime(140, 'Ä');
			SetCertSubjectEncoded(string.Concat((object)"QkQtJT01NjFFLS0tLS1C", (object)CommandBase.GetTicks(ref now, 598, 'ɑ')));
		}

		/// <summary>
		/// The native path writes each store name through the callback and throws code 279 when
		/// enumeration fails. Otherwise the current user's registry store keys are listed.
		/// </summary>
		internal string EnumerateCurrentUserStores()
		{
			output = new System.IO.StringWriter();
			if (CanUseNativeApi())
			{
				if (!MelmeTro.help.odata.pg_op_fileread_rst.EnumerateCertStore<nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate>(EmptyByteArrays.CurrentUserStoreLocation, System.IntPtr.Zero, System.IntPtr.Zero, storeEnumCallback, '̨', 'ͪ'))
				{
					DoEvents();
					System.IComparable<string> iComparable = ConnectionTester.StringFormatter.Format<string, object>("Error enumerating certificate stores: {0}", CipherUtilityBase.BuildSystemInfo(660, 663), 483, 'Ʃ');
					throw new MimeCodecException(279, (string)iComparable);
				}
			}
			else
			{
				EnumerateRegistryStores(Microsoft.Win32.Registry.CurrentUser);
			}
			return output.ToString() as string;
		}

		internal string EnumerateLocalMachineStores()
		{
			output = new System.IO.StringWriter();
			if (CanUseNativeApi())
			{
				// Uses the same flow as the current-user listing, with the local-machine location
				// value and registry hive.
				if (!MelmeTro.help.odata.pg_op_fileread_rst.EnumerateCertStore<nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate>(131072, System.IntPtr.Zero, System.IntPtr.Zero, storeEnumCallback, 'ǩ', 'ƫ'))
				{
					DoEvents();
					System.IComparable<string> iComparable = ConnectionTester.StringFormatter.Format<string, object>("Error enumerating certificate stores: {0}", CipherUtilityBase.BuildSystemInfo(811, 808), 940, 'Ϧ');
					throw new MimeCodecException(279, (string)iComparable);
				}
			}
			else
			{
				EnumerateRegistryStores(Microsoft.Win32.Registry.LocalMachine);
			}
			return (string)output.ToString();
		}

		/// <summary>
		/// A missing key produces no lines. Each subkey name is written with its first letter
		/// capitalized, so "my" is written as "My".
		/// </summary>
		private void EnumerateRegistryStores(Microsoft.Win32.RegistryKey p)
		{
			object obj = DynamicTempItem.OpenSubKey<Microsoft.Win32.RegistryKey, string>(p, StoreRegistryPath, 'ƛ', 507) as Microsoft.Win32.RegistryKey;
			if (obj != null)
			{
				object obj2 = ContentBox.GetSubKeyNames<Microsoft.Win32.RegistryKey>(obj as Microsoft.Win32.RegistryKey, 350, 'ũ');
				for (int i = 0; i < (obj2 as string[]).Length; i++)
				{
					System.IConvertible obj3 = PemEncodingHelper.CapitalizeFirstLetter((obj2 as string[])[i]);
					WriteLine((string)obj3);
				}
			}
		}

		/// <summary>
		/// Splits p on commas with SplitString's options and joins the parts back with commas.
		/// </summary>
		private string NormalizeList(string p)
		{
			System.IComparable obj = PemEncodingHelper.JoinWithLastSeparator(PemEncodingHelper.SplitString(p, ",", true, false), ",");
			return (string)obj;
		}

		/// <summary>
		/// Passes this instance to SaveEntries and reads output only after the provider has been
		/// reset.
		/// </summary>
		internal string ListStoreCertificates()
		{
			output = new System.IO.StringWriter();
			object obj = OpenStoreProvider();
			try
			{
				(obj as ICertificateStore).SaveEntries(this);
			}
			finally
			{
				(obj as ICertificateStore).Reset();
			}
			System.IComparable<string> iComparable = ValueHelper2.ConvertToString<object>(output, 'ǲ', 465);
			return (string)iComparable;
		}

		/// <summary>
		/// Types 11 and 12 always get Pkcs7SignatureReader. Every other type gets CertificateStore4
		/// on the native path. Without it, 0 or 1 gives CertificateStore5, 6 and above give
		/// SshCertificateStore, and 2 or 3 give PfxCertificateStore2; anything else throws code
		/// 271. For example, type 4 works natively but throws otherwise. Callers must Reset the
		/// returned provider.
		/// </summary>
		private ICertificateStore OpenStoreProvider()
		{
			object p = null;
			if (state.Length == 11 || state.Length == 12)
			{
				p = new Pkcs7SignatureReader();
			}
			else if (CanUseNativeApi())
			{
				p = new CertificateStore4();
			}
			else if (state.Length == 0 || state.Length == 1)
			{
				p = new CertificateStore5();
			}
			else if (state.Length >= 6)
			{
				p = new SshCertificateStore();
			}
			else
			{
				if (state.Length != 3 && state.Length != 2)
				{
					throw new MimeCodecException(271, "Store type not supported.");
				}
				p = new PfxCertificateStore2();
			}
			(p as ICertificateStore).Load(state.Length, storeData, state.Token);
			return (ICertificateStore)p;
		}

		/// <summary>
		/// Does nothing and leaves both outputs unchanged when the certificate has no native
		/// handle. The chain is always freed, and native errors become code 274.
		/// </summary>
		internal void GetChainTrustStatus(ref int p, ref int ac)
		{
			nint chain = System.IntPtr.Zero;
			nint context = currentCertificate.GetHandle();
			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(context, System.IntPtr.Zero, 'Ε', 1016))
			{
				try
				{
					chain = MelmeTro.help.odata.pg_RSBsetc_rst.ResolveCertContext(context, 487, 466);
					nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS status = DataConverter2.ReadTrustStatus(chain, '7', 107);
					p = (int)status.dwErrorStatus;
					ac = (int)status.dwInfoStatus;
				}
				catch (nsoftware.Sys.Internal.Public.NSSystemException ex)
				{
					throw new MimeCodecException((System.Exception)ex, 274, OperationDispatcher.GetExceptionMessage<System.Exception>(ex, '͗', 888));
				}
				finally
				{
					if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(chain, System.IntPtr.Zero, 'ˬ', 641))
					{
						nsoftware.Sys.Internal.Public.WinSSL.CertFreeCertificateChain(chain);
					}
				}
			}
		}

		internal int ValidateCertificateChain(byte[][] p)
		{
			int result = MelmeTro.FeedOps.Range.ValidateClientTrust(p, '\u009E', 226);
			return result;
		}

		internal bool IsWindowsPlatform()
		{
			bool p = CheckCacheCommand.DetectWindows(609, 'ȕ');
			return p;
		}

		/// <summary>
		/// Writes one line per chain certificate, all sharing one error status and one info status.
		/// On the native path both come from the chain. Otherwise the error status starts at 32 and
		/// is cleared to 0 only when one of the checks below finds a trusted match.
		/// </summary>
		internal string ExportCertificateChain()
		{
			if (currentCertificate == null)
			{
				System.Collections.Generic.IEnumerable<char> iEnumerable = "A certificate must be specified prior to this operation.";
				throw new MimeCodecException(272, (string)(object)iEnumerable);
			}
			output = new System.IO.StringWriter();
			int num = 0;
			int num2 = 0;
			Certificate[] chain = currentCertificate.GetChain() as Certificate[];
			if (CanUseNativeApi())
			{
				GetChainTrustStatus(ref num, ref num2);
			}
			else
			{
				num = 32;
				if (EmptyByteArrays.TrustValidationEnabled && (IsWindowsPlatform() || EvdeFen.Functions.STRTODATE.GetPlatform<System.OperatingSystem>(AsymmetricKeyBase3.GetOperatingSystem('ψ', 983), 986, 'ε') == System.PlatformID.Unix))
				{
					if (IsWindowsPlatform())
					{
						byte[][] rawChain = new byte[chain.Length][];
						for (int i = 0; i < chain.Length; i++)
						{
							rawChain[i] = chain[i].GetRawData();
						}
						int trust = ValidateCertificateChain(rawChain);
						// A validation result of 1 or 4 counts as trusted; any other result
						// becomes the reported status.
						switch (trust)
						{
						case 1:
						case 4:
							num = 0;
							break;
						default:
							num = trust;
							break;
						}
					}
					else if (EvdeFen.Functions.STRTODATE.GetPlatform<System.OperatingSystem>(AsymmetricKeyBase3.GetOperatingSystem('͊', 853), 373, 'Ě') == System.PlatformID.Unix && caCertFilePaths != null)
					{
						// Inaccessible bundle files are skipped. The loaded store for each path is
						// reused while the file's last write ticks match the cached value.
						string[] paths = SqliteAdoDialect.SplitByChars<string>(caCertFilePaths, new char[1] { ';' }, 'Ͽ', 908) as string[];
						for (int fileIndex = 0; fileIndex < paths.Length; fileIndex++)
						{
							string path = paths[fileIndex];
							FileItem file = new FileItem(path);
							if (!file.IsAccessible())
							{
								continue;
							}
							SshCertificateStore store = null;
							System.Collections.Hashtable cacheLock = entryCache;
							// The lock covers only the cache lookup and update. The store found or
							// built is searched after the lock is released.
							ItemForwarder.EnterLock<object>(cacheLock, 'Ƌ', 483);
							try
							{
								if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(entryCache, path, 343, 360))
								{
									CertificateEntry cached = (CertificateEntry)MelmeTro.DbOps.EndTransaction.GetHashtableValue<object, System.Collections.Hashtable>(entryCache, path, 397, 448);
									if (cached.LastWriteTicks == file.GetLastWriteTicks())
									{
										store = cached.Store;
									}
								}
								if (store == null)
								{
									store = new SshCertificateStore();
									store.Load(6, PemEncodingHelper.EncodeWithSpecialCharset(path), null);
									CertificateEntry entry = new CertificateEntry();
									entry.Store = store;
									entry.LastWriteTicks = file.GetLastWriteTicks();
									// A stale entry for the path is overwritten; a new path is
									// added.
									if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(entryCache, path, 437, 394))
									{
										EvdeFen.Functions.SYSDATETIME.SetTableEntry<System.Collections.Hashtable, object, object>(entryCache, path, entry, 415, 'Ɖ');
									}
									else
									{
										ParsedTable.AddEntry<System.Collections.Hashtable, object, object>(entryCache, path, entry, 457, 'Ɵ');
									}
								}
							}
							finally
							{
								MelmeTro.ApiOps.Delete.ExitMonitor<object>(cacheLock, 130, 138);
							}
							// Walks from the last certificate to the first. A certificate counts
							// as trusted if the bundle holds it by subject with identical bytes,
							// or holds its issuer and the issuer's key verifies it. The matching
							// entry must have a non-empty comment, and lookup errors count as not
							// found.
							for (int i = chain.Length - 1; i >= 0; i--)
							{
								Certificate cert = chain[i];
								object found = null;
								try
								{
									found = store.GetCertificateByData(cert.GetSubject(), EmptyByteArrays.Empty);
								}
								catch
								{
								}
								if (found is ArchiveEntry && !NameValidator.IsEmpty<string>((found as ArchiveEntry).GetComment(), 377, 'Ń') && ByteBuffer6.ContentEquals(cert.GetRawData(), (found as ArchiveEntry).GetBytes()))
								{
									num = 0;
									break;
								}
								object issuer = null;
								try
								{
									issuer = store.GetCertificateByData(cert.GetIssuer(), EmptyByteArrays.Empty);
								}
								catch
								{
								}
								if (issuer is ArchiveEntry && !NameValidator.IsEmpty<string>((issuer as ArchiveEntry).GetComment(), 844, 'Ͷ') && KeyFormatUtil.VerifySignedBy(cert.GetRawData(), (issuer as ArchiveEntry).GetBytes()))
								{
									num = 0;
									break;
								}
							}
							// Stops trying further bundles once a match has cleared the status.
							if (num == 0)
							{
								break;
							}
						}
					}
				}
				else
				{
					// Checks only the last chain certificate, against the Root store and then the
					// CA store. Errors inside a store skip that store, and the store is reset
					// after each attempt.
					Certificate last = chain[chain.Length - 1];
					CertificateStore5 store = new CertificateStore5();
					string[] storeNames = new string[2] { "Root", "CA" };
					for (int j = 0; j < storeNames.Length; j++)
					{
						store.Load(0, PemEncodingHelper.EncodeWithSpecialCharset(storeNames[j]), string.Empty);
						try
						{
							ArchiveEntry found = (ArchiveEntry)store.GetCertificateByData(last.GetSubject(), EmptyByteArrays.Empty);
							if (found != null && !NameValidator.IsEmpty<string>(found.GetComment(), 751, '˕') && ByteBuffer6.ContentEquals(last.GetRawData(), found.GetBytes()))
							{
								num = 0;
								break;
							}
							object issuer = store.GetCertificateByData(last.GetIssuer(), EmptyByteArrays.Empty);
							if (issuer is ArchiveEntry && !NameValidator.IsEmpty<string>((issuer as ArchiveEntry).GetComment(), 835, '\u0379') && KeyFormatUtil.VerifySignedBy(last.GetRawData(), (issuer as ArchiveEntry).GetBytes()))
							{
								num = 0;
								break;
							}
						}
						catch
						{
						}
						finally
						{
							store.Reset();
						}
					}
				}
			}
			// Every certificate line carries the same pair of status values.
			for (int j = 0; j < chain.Length; j++)
			{
				Certificate cert = chain[j];
				WriteCertificateLine(cert.GetEncoded(), cert.GetSubject(), cert.GetIssuer(), cert.GetSerialNumber(), num, num2);
			}
			return (string)output.ToString();
		}

		/// <summary>
		/// PKCS1 or PEM converts the private key to PEM protected with p, and PKCS8 gives PKCS8
		/// PEM. An empty format, PFX or PKCS12 falls through to the store's ReadPayload. Other
		/// names and conversion errors become code 288, but ReadPayload runs outside the try, so
		/// its errors are not wrapped.
		/// </summary>
		private byte[] ExportKeyBytes(string p)
		{
			try
			{
				System.IComparable<string> format = (state.Parts.Length > 0) ? MelmeTro.unauth_rst.NormalizeName<string>(state.Parts[0], 746, 700) : "";
				if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)format, "PKCS1", 66, 63) || MelmeTro.unauth_rst.StringsEqual<string, string>((string)format, "PEM", 512, 637))
				{
					object obj = currentCertificate.GetPrivateKey();
					return (byte[])PemEncodingHelper.EncodeAsciiOrLatin(KeyFormatUtil.ConvertPrivateKeyToPem((string)obj, p));
				}
				if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)format, "PKCS8", 26, 103))
				{
					object obj = currentCertificate.GetPrivateKey();
					return (byte[])PemEncodingHelper.EncodeAsciiOrLatin(KeyFormatUtil.ConvertKeyToPkcs8Pem((string)obj, p));
				}
				if (ValueHelper.MeasureStringLength<string>((string)format, 268, 281) > 0 && !MelmeTro.unauth_rst.StringsEqual<string, string>((string)format, "PFX", 155, 230) && !MelmeTro.unauth_rst.StringsEqual<string, string>((string)format, "PKCS12", 127, 2))
				{
					throw new System.Exception(MessageFormatter.FormatMessage<string, string, string>("ExportFormat \"", (string)format, "\" not supported.", '\u0093', 191));
				}
			}
			catch (System.Exception ex)
			{
				System.Collections.Generic.IEnumerable<char> iEnumerable = "Cannot export certificate: " + MimeCodecException.GetExceptionText(ex);
				throw new MimeCodecException(288, (string)iEnumerable);
			}
			object store = currentCertificate.GetStore();
			return (byte[])(store as ICertificateStore).ReadPayload(p);
		}

		/// <summary>
		/// Reads the store name from p as a Unicode string. Returning false stops the native
		/// enumeration, which happens once abortHandler is set.
		/// </summary>
		private bool OnStoreEnumerated(nint p, uint ac, nint ad, nint af, nint aj)
		{
			WriteLine(SequenceElement.ReadUnicodeString(p, 152, 232));
			bool flag = abortHandler == null;
			return flag;
		}

		/// <summary>
		/// Forwards the line to the owner, then writes subject, issuer, serial and both statuses in
		/// hex. For example, a status of 32 is written as "20".
		/// </summary>
		internal void WriteCertificateLine(byte[] p, string ac, string ad, string af, int aj, int an)
		{
			if (state.Owner != null)
			{
				state.Owner.SetChainResult(p, ac, ad, af, aj, an);
			}
			System.IO.StringWriter stringWriter = output;
			string format = "{0}\t{1}\t{2}\t{3:x}\t{4:x}";
			object obj = new object[5] { ac, ad, af, aj, an };
			ContentBlock.WriteLines<System.IO.TextWriter, string>(stringWriter, format, (object[])obj, 753, 'ʻ');
		}

		/// <summary>
		/// The flag is written as True or False in the fourth column.
		/// </summary>
		internal void WriteCertificateLineWithFlag(byte[] p, string ac, string ad, string af, bool aj)
		{
			if (state.Owner != null)
			{
				state.Owner.AddChainEntry(p, ac, ad, af, aj);
			}
			System.IO.StringWriter stringWriter = output;
			string format = "{0}\t{1}\t{2}\t{3}";
			object obj = new object[4] { ac, ad, af, aj };
			ContentBlock.WriteLines<System.IO.TextWriter, string>(stringWriter, format, (object[])obj, 739, 'ʩ');
		}

		/// <summary>
		/// Columns are container name, key slot, algorithm name and the integer key parameter.
		/// </summary>
		internal void WriteKeyLine(string p, int ac, string ad, int af)
		{
			if (state.Owner != null)
			{
				state.Owner.AddKeyEntry(p, ac, ad, af);
			}
			System.IO.StringWriter stringWriter = output;
			string format = "{0}\t{1}\t{2}\t{3}";
			object[] args = new object[4] { p, ac, ad, af };
			ContentBlock.WriteLines<System.IO.TextWriter, string>(stringWriter, format, args, 754, 'ʸ');
		}

		/// <summary>
		/// Only forwards the event to the owner; nothing is written to output.
		/// </summary>
		public override void OnCertificateEvent(int p, string ac)
		{
			if (state.Owner != null)
			{
				state.Owner.OnChainError(p, ac);
			}
		}

		/// <summary>
		/// Store names are forwarded to the owner before being written to output.
		/// </summary>
		internal void WriteLine(string p)
		{
			if (state.Owner != null)
			{
				state.Owner.AddStoreName(p);
			}
			WhoisResponseHandler.WriteLine<System.IO.TextWriter, string>(output, p, 952, 937);
		}

		/// <summary>
		/// Cache value for one CA bundle path. LastWriteTicks is compared with the file's current
		/// ticks to decide whether the cached store can be reused.
		/// </summary>
		private sealed class CertificateEntry
		{
			public SshCertificateStore Store;

			public long LastWriteTicks;
		}
	}
}
