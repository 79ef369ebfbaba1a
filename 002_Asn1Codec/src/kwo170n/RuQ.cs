/*
 * Encrypts and decrypts data with a symmetric cipher picked by an algorithm number, working on
 * byte arrays chunk by chunk or on whole input and output streams, with optional AES-GCM or ChaCha
 * authenticated (AEAD) modes. Setters store the key, IV, password, files and flags, and most of
 * them call ResetState so the next chunk rebuilds the cipher. On a fresh phase, Transform calls
 * InitializeCipher, which configures the SymmetricAlgorithm and creates the ICryptoTransform.
 * Transform then holds back trailing bytes until a final call. ProcessStreams brackets repeated
 * Transform calls with OpenStreams and CloseStreams. base.Hn carries the phase between calls,
 * using the values named by the State constants.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace kwo170n
{
	internal class RuQ : ComponentCore
	{
		public const int ino = 0;

		public const int inp = 1;

		public const int c = 2;

		public const int Y = 3;

		public const int inq = 4;

		public const int b = 5;

		public const int V = 6;

		public const int e = 7;

		public const int inr = 8;

		public const int ins = 9;

		public const int inu = 10;

		public const int x = 11;

		public const int t = 0;

		public const int n = 1;

		public const int q = 2;

		public const int inv = 3;

		public const int inw = 4;

		public const int inx = 0;

		public const int iny = 1;

		public const int inz = 2;

		public const int W = 3;

		public const int ioa = 4;

		public const int s = 5;

		public const int F = 6;

		public const int M = 7;

		protected internal const int iob = 0;

		protected internal const int ioc = 1;

		protected internal const int iod = 2;

		/// <summary>
		/// These values match what GetAeadKind returns; its third result, 2, means no AEAD.
		/// </summary>
		private const int AeadGcm = 0;

		private const int AeadChaCha = 1;

		/// <summary>
		/// These values match the base.Hn phases used by Transform: 0 fresh, 1 reading the leading
		/// IV, 2 encrypting, 3 decrypting.
		/// </summary>
		private const int StateIdle = 0;

		private const int StateReadingIV = 1;

		private const int StateEncrypting = 2;

		private const int StateDecrypting = 3;

		/// <summary>
		/// These restate the literals 10 and 10000 that InitializeCipher picks when base.Hr is -1.
		/// </summary>
		private const int DefaultIterations = 10;

		private const int HmacIterations = 10000;

		protected internal SymmetricAlgorithm symmetricCipher;

		/// <summary>
		/// IV as given by the caller, derived from a password, or read from the front of the
		/// ciphertext.
		/// </summary>
		protected internal GrowableByteBuffer ion;

		/// <summary>
		/// IV actually applied at the last initialization, copied from ion. It is generated here
		/// when encrypting without one, and it is compared against ion to refuse GCM IV reuse.
		/// </summary>
		protected internal GrowableByteBuffer ioo;

		/// <summary>
		/// Receives the in-memory output in CloseStreams, so pH returns the result of a stream run
		/// that had no output file or stream.
		/// </summary>
		private GrowableByteBuffer outputMessage;

		private int paddingMode;

		private StreamWrapperBase outputStream;

		private ICryptoTransform cryptoTransform;

		/// <summary>
		/// Output of the current Transform call only, cleared at the start of every call.
		/// </summary>
		private FpS resultBuffer;

		/// <summary>
		/// Input carried across Transform calls: bytes held back until more data or the final call
		/// arrives.
		/// </summary>
		private FpS pendingBuffer;

		/// <summary>
		/// Total input size for progress reporting; -1 when it could not be determined.
		/// </summary>
		private long inputLength;

		private long bytesProcessed;

		private bool useHex;

		private long initialCounter;

		private GrowableByteBuffer additionalAuthData;

		private GrowableByteBuffer authTag;

		private int authTagLength;

		/// <summary>
		/// Key of the last GCM encryption, kept only for the IV-reuse check.
		/// </summary>
		private GrowableByteBuffer lastKey;

		private IEngineListener listener;

		/// <summary>
		/// Whether CloseStreams may close outputStream; set in OpenStreams.
		/// </summary>
		private bool closeOutputStream;

		private GrowableByteBuffer keyPasswordSalt;

		private bool includeIV;

		private bool includeAuthTag;

		private int ivLength;

		private FFX.alb settings;

		public RuQ(object owner, object context, int algorithm) : base(context)
		{
			// The order matters: buffers are created first, then eC builds the cipher for the
			// algorithm number. It reads base.Hq, which is set to 0 just above. After that, er
			// resets everything to defaults, and a(0) selects padding 0, which ApplyPaddingMode
			// maps to PKCS7.
			settings = new FFX.alb();
			ion = new GrowableByteBuffer();
			ioo = new GrowableByteBuffer();
			settings.K = new GrowableByteBuffer();
			settings.H = new GrowableByteBuffer();
			outputMessage = new GrowableByteBuffer();
			settings.c = new GrowableByteBuffer();
			settings.Y = new GrowableByteBuffer();
			settings.O = new GrowableByteBuffer();
			settings.b = null;
			outputStream = null;
			resultBuffer = new FpS();
			pendingBuffer = new FpS();
			base.Hq = 0;
			additionalAuthData = new GrowableByteBuffer();
			authTag = new GrowableByteBuffer();
			settings.g = new GrowableByteBuffer();
			settings.J = new GrowableByteBuffer();
			lastKey = new GrowableByteBuffer();
			listener = null;
			settings.x = false;
			closeOutputStream = false;
			settings.t = true;
			settings.n = true;
			settings.i = new GrowableByteBuffer();
			keyPasswordSalt = new GrowableByteBuffer();
			// When owner does not implement IEngineListener, listener stays null and YI and B
			// notifications are silently dropped.
			if (owner is IEngineListener)
			{
				listener = (IEngineListener)owner;
			}
			base.Ha = algorithm;
			includeIV = false;
			includeAuthTag = false;
			settings.D = false;
			settings.a = false;
			settings.q = 0;
			// Used only by GetIVLength for algorithm 11; GCM always uses 12 and other ciphers use
			// the block size.
			ivLength = 12;
			HJ("MD5");
			eC();
			er();
			a(0);
		}

		/// <summary>
		/// Prefers the caller-set IV in ion, and falls back to ioo. This lets a caller read back
		/// the IV that InitializeCipher generated when encrypting without one.
		/// </summary>
		public byte[] r()
		{
			if (ion.O() > 0)
			{
				return ion.w();
			}
			return ioo.w();
		}

		/// <summary>
		/// ResetState forces the next Transform to reinitialize with the new IV.
		/// </summary>
		public void K(byte[] value)
		{
			ResetState();
			ion.SR(value);
		}

		public byte[] C()
		{
			return settings.K.w();
		}

		public void H(byte[] value)
		{
			ResetState();
			settings.K.SR(value);
		}

		public int H()
		{
			return base.Hr;
		}

		public void O(int value)
		{
			base.Hr = value;
		}

		public bool J()
		{
			return settings.D;
		}

		public void g(bool value)
		{
			settings.D = value;
		}

		public int f()
		{
			return base.Ht;
		}

		public void J(int value)
		{
			base.Ht = value;
		}

		public int Q()
		{
			return paddingMode;
		}

		public void a(int value)
		{
			paddingMode = value;
		}

		/// <summary>
		/// Block size in bits. A stored 0 means the cipher's own default from EZd.m.
		/// </summary>
		public int Z()
		{
			return settings.q == 0 ? GetDefaultBlockSize() : settings.q;
		}

		public void i(int value)
		{
			settings.q = value;
		}

		public void D(int value)
		{
			nSM.R<SymmetricAlgorithm>(symmetricCipher, value, 116, 24);
		}

		/// <summary>
		/// Key size in bits. InitializeCipher divides it by 8 to size a derived key.
		/// </summary>
		public int pr()
		{
			try
			{
				return EZd.C(symmetricCipher);
			}
			catch (CryptographicException)
			{
				// The cipher's CryptographicException is reported under code 108.
				throw new CodedException(108, "Key size is not valid for this algorithm.");
			}
		}

		public void u(int value)
		{
			try
			{
				EZd.B(symmetricCipher, value);
			}
			catch (CryptographicException)
			{
				throw new CodedException(108, "Key size is not valid for this algorithm.");
			}
		}

		public byte[] pC()
		{
			return settings.H.w();
		}

		public void P(byte[] value)
		{
			ResetState();
			settings.H.SR(value);
		}

		public byte[] pH()
		{
			return outputMessage.w();
		}

		public string pJ()
		{
			return settings.c.i();
		}

		public void r(string value)
		{
			ResetState();
			settings.c.m(value);
		}

		public string pf()
		{
			return settings.Y.i();
		}

		public void L(string value)
		{
			ResetState();
			settings.Y.m(value);
		}

		public void Z(int value)
		{
			base.Ha = value;
		}

		public int pQ()
		{
			return base.Ha;
		}

		public bool pZ()
		{
			return useHex;
		}

		public void HK(bool value)
		{
			useHex = value;
		}

		public bool Yr()
		{
			return settings.V;
		}

		public void HH(bool value)
		{
			settings.V = value;
		}

		public bool YC()
		{
			return includeIV;
		}

		public void Hc(bool value)
		{
			includeIV = value;
		}

		public bool YH()
		{
			return includeAuthTag;
		}

		public void HY(bool value)
		{
			includeAuthTag = value;
		}

		public void HO(int value)
		{
			authTagLength = value;
		}

		public int YJ()
		{
			return authTagLength;
		}

		public void Hb(string value)
		{
			settings.O.m(value);
		}

		public string Yf()
		{
			return settings.O.i();
		}

		/// <summary>
		/// Values 0, 1 and 2 pick one of three cipher names. Any other value is stored in base.Hq
		/// but leaves symmetricCipher unchanged.
		/// </summary>
		public void HV(int value)
		{
			base.Hq = value;
			try
			{
				if (base.Hq == 0)
				{
					symmetricCipher = EZd.yU("xxtea");
				}
				else if (base.Hq == 1)
				{
					symmetricCipher = EZd.yU("xtea");
				}
				else if (base.Hq == 2)
				{
					symmetricCipher = EZd.yU("tea");
				}
			}
			catch (CryptographicException ex)
			{
				throw new CodedException(101, EYR.T<Exception>(ex, 586, 'Ȫ'));
			}
		}

		public int YQ()
		{
			return base.Hq;
		}

		/// <summary>
		/// The value is always stored, but it is forwarded only for base.Hq 2 or 1; for 0 nothing
		/// is pushed to the cipher.
		/// </summary>
		public void He(int value)
		{
			base.Hi = value;
			if (base.Hq == 2)
			{
				((REZ)symmetricCipher).S(base.Hi);
			}
			else if (base.Hq == 1)
			{
				((RRj)symmetricCipher).P(base.Hi);
			}
		}

		public void Hg(long value)
		{
			initialCounter = value;
		}

		public long YZ()
		{
			return initialCounter;
		}

		public void HJ(string value)
		{
			settings.i.m(value);
		}

		public virtual void VA(byte[] value)
		{
			authTag.SR(value);
		}

		public virtual byte[] Fj()
		{
			return authTag.w();
		}

		/// <summary>
		/// Clears the tag, then decodes value into it with Fnp.T, the same routine InitializeCipher
		/// uses for hex AdditionalAuthData.
		/// </summary>
		public void Ha(string value)
		{
			authTag.D();
			Fnp.T(value, authTag);
		}

		/// <summary>
		/// Rebuilt from authTag on every call, so it reflects the tag produced by the latest
		/// encryption.
		/// </summary>
		public string dr()
		{
			settings.J.D();
			if (authTag.O() > 0)
			{
				Fnp.X(authTag.w(), authTag.O(), settings.J);
			}
			return settings.J.i();
		}

		public void Hx(string value)
		{
			settings.g.m(value);
		}

		/// <summary>
		/// settings.g caches the string form. It is regenerated from the binary data only while
		/// empty, and Ht clears it, so the most recent setter wins.
		/// </summary>
		public string dC()
		{
			if (settings.g.O() <= 0 && additionalAuthData.O() > 0)
			{
				Fnp.X(additionalAuthData.w(), additionalAuthData.O(), settings.g);
			}
			return settings.g.i();
		}

		public void Ht(byte[] value)
		{
			settings.g.D();
			additionalAuthData.SR(value);
		}

		public byte[] dH()
		{
			return additionalAuthData.w();
		}

		public bool dJ()
		{
			return settings.a;
		}

		public void Hn(bool value)
		{
			settings.a = value;
		}

		public bool df()
		{
			return settings.t;
		}

		public void Hq(bool value)
		{
			settings.t = value;
		}

		public void dQ()
		{
			ProcessStreams(true);
		}

		public void dZ()
		{
			ProcessStreams(false);
		}

		/// <summary>
		/// data.Length is read directly, so a null array throws NullReferenceException before any
		/// cipher work.
		/// </summary>
		public byte[] y(byte[] data, bool final)
		{
			return Transform(true, data, data.Length, final);
		}

		public byte[] u(byte[] data, bool final)
		{
			return Transform(false, data, data.Length, final);
		}

		public virtual void Fb()
		{
			er();
		}

		public void Hi(StreamWrapperBase stream)
		{
			settings.b = stream;
		}

		public void HD(StreamWrapperBase stream)
		{
			outputStream = stream;
		}

		/// <summary>
		/// Handles configuration by name. When setting.a() is true, the current value is returned
		/// as a string. Otherwise the value is stored and "" is returned. BlockSize is not handled
		/// here for stream ciphers (6 and 11), and IncludeIV is not handled for algorithm 6. In
		/// those cases the chain falls through to the final else and base.dx takes the name.
		/// </summary>
		protected internal override string dx(RTZ setting)
		{
			if (setting.y("CloseInputStreamAfterProcessing"))
			{
				if (setting.a())
				{
					return ConcatProxy.K<object, object>("", (object)settings.t, 'δ', 'ϋ');
				}
				settings.t = setting.B();
			}
			else if (setting.y("CloseOutputStreamAfterProcessing"))
			{
				if (setting.a())
				{
					return ConcatProxy.K<object, object>("", (object)settings.n, 'Đ', 'ů');
				}
				settings.n = setting.B();
			}
			else if (setting.y("BlockSize") && !IsStreamCipher())
			{
				if (setting.a())
				{
					return ConcatProxy.K<object, object>("", (object)Z(), '~', '\u0001');
				}
				i(setting.yx());
			}
			else if (setting.y("KeySize"))
			{
				if (setting.a())
				{
					return ConcatProxy.K<object, object>("", (object)pr(), 'Đ', 'ů');
				}
				u(setting.yx());
			}
			else if (setting.y("IncludeIV") && base.Ha != 6)
			{
				if (setting.a())
				{
					return ConcatProxy.K<object, object>("", (object)YC(), 'ζ', 'ω');
				}
				Hc(setting.B());
			}
			else if (setting.y("IncludeAuthTag"))
			{
				if (setting.a())
				{
					return ConcatProxy.K<object, object>("", (object)YH(), 'Ġ', 'ş');
				}
				HY(setting.B());
			}
			else if (setting.y("TeaRounds"))
			{
				if (setting.a())
				{
					return ConcatProxy.K<object, object>("", (object)base.Hi, 'Ư', 'ǐ');
				}
				He(setting.yx());
			}
			else if (setting.y("XTEAAlgorithm"))
			{
				if (setting.a())
				{
					return ConcatProxy.K<object, object>("", (object)settings.e, '̹', '͆');
				}
				settings.e = setting.yx();
			}
			else if (setting.y("KeyPasswordAlgorithm"))
			{
				if (setting.a())
				{
					return TwoPartConcatProxy.B<string, string>("", settings.i.i(), 'j', 122);
				}
				HJ(setting.C());
			}
			else if (setting.y("UseFIPSCompliantAPI"))
			{
				if (setting.a())
				{
					return base.dx(setting);
				}
				// The base is updated and the cipher rebuilt through eC only when the requested
				// value differs from ComponentCore.K, which avoids needless recreation.
				if (ComponentCore.K != setting.B())
				{
					base.dx(setting);
					eC();
				}
			}
			else if (setting.y("CipherMode"))
			{
				if (setting.a())
				{
					return ConcatProxy.K<object, object>("", (object)f(), 'Υ', 'Ϛ');
				}
				J(setting.yx());
			}
			else if (setting.y("KeyPasswordSalt"))
			{
				if (setting.a())
				{
					return TwoPartConcatProxy.B<string, string>("", keyPasswordSalt.i(), 'ň', 344);
				}
				keyPasswordSalt.m(setting.C());
			}
			else if (setting.y("DigestPasswordIterations"))
			{
				if (setting.a())
				{
					return ConcatProxy.K<object, object>("", (object)base.Hr, 'è', '\u0097');
				}
				base.Hr = setting.yx();
			}
			else if (setting.y("AdditionalAuthData"))
			{
				if (setting.a())
				{
					return dC();
				}
				Hx(setting.C());
			}
			else if (setting.y("AuthTag"))
			{
				if (setting.a())
				{
					return dr();
				}
				Ha(setting.C());
			}
			else if (setting.y("AuthTagLength"))
			{
				if (setting.a())
				{
					return ConcatProxy.K<object, object>("", (object)authTagLength, 'ɐ', 'ȯ');
				}
				authTagLength = setting.yx();
			}
			else if (setting.y("InitialCounter"))
			{
				if (setting.a())
				{
					return ConcatProxy.K<object, object>("", (object)YZ(), 'ǹ', 'Ɔ');
				}
				Hg(setting.yy());
			}
			else if (setting.y("IVLength"))
			{
				if (setting.a())
				{
					return ConcatProxy.K<object, object>("", (object)ivLength, 'ƨ', 'Ǘ');
				}
				ivLength = setting.yx();
			}
			else if (setting.y("ChaChaAEAD"))
			{
				if (setting.a())
				{
					return string.Concat((object)"", (object)settings.a);
				}
				settings.a = setting.B();
			}
			else
			{
				return base.dx(setting);
			}
			return "";
		}

		/// <summary>
		/// Restores defaults without changing the algorithm number or the cipher object. The tag
		/// length becomes 128 bits, base.Hi 64, and base.Hr -1, which makes InitializeCipher choose
		/// default iterations. CloseStreams also releases any streams left open.
		/// </summary>
		protected internal virtual void er()
		{
			ResetState();
			settings.H.D();
			outputMessage.D();
			settings.c.D();
			settings.Y.D();
			resultBuffer.X();
			pendingBuffer.X();
			settings.K.D();
			ion.D();
			ioo.D();
			lastKey.D();
			settings.O.D();
			keyPasswordSalt.D();
			additionalAuthData.D();
			authTag.D();
			settings.g.D();
			settings.J.D();
			CloseStreams();
			inputLength = 0L;
			bytesProcessed = 0L;
			authTagLength = 128;
			settings.V = false;
			useHex = false;
			paddingMode = 0;
			base.Ht = 0;
			initialCounter = 0L;
			settings.e = 0;
			base.Hi = 64;
			base.Hq = 0;
			base.Hr = -1;
		}

		/// <summary>
		/// Maps the algorithm number in base.Ha to a cipher name for EZd.yU. Algorithm 7 defers to
		/// HV with the current base.Hq. Unknown numbers and CryptographicException both surface as
		/// code 101.
		/// </summary>
		protected internal virtual void eC()
		{
			try
			{
				switch (base.Ha)
				{
				case 0:
					symmetricCipher = EZd.yU("aes");
					break;
				case 3:
					symmetricCipher = EZd.yU("des");
					break;
				case 4:
					symmetricCipher = EZd.yU("idea");
					break;
				case 5:
					symmetricCipher = EZd.yU("rc2");
					break;
				case 6:
					symmetricCipher = EZd.yU("rc4");
					break;
				case 11:
					symmetricCipher = EZd.yU("chacha20");
					break;
				case 8:
					symmetricCipher = EZd.yU("3des");
					break;
				case 1:
					symmetricCipher = EZd.yU("blowfish");
					break;
				case 9:
					symmetricCipher = EZd.yU("twofish");
					break;
				case 2:
					symmetricCipher = EZd.yU("cast5");
					break;
				case 7:
					if (base.Hq == 0 || base.Hq == 1 || base.Hq == 2)
					{
						HV(base.Hq);
					}
					else
					{
						throw new CodedException(101, "Unsupported algorithm");
					}
					break;
				case 10:
					symmetricCipher = EZd.yU("Rijndael");
					break;
				default:
					throw new CodedException(101, "Unsupported algorithm");
				}
			}
			catch (CryptographicException ex)
			{
				throw new CodedException(101, EYR.T<Exception>(ex, 621, 'ȍ'));
			}
		}

		/// <summary>
		/// Acts only for algorithm 7. With base.Hq 0 and a block size above 2048 bits, padding
		/// modes 0, 3 and 4 (PKCS7, ANSIX923, ISO10126 in ApplyPaddingMode) are rejected. It then
		/// pushes the rounds value again, and for base.Hq 1 also settings.e.
		/// </summary>
		protected internal virtual void Vl(bool encrypt)
		{
			if (base.Ha == 7)
			{
				if (base.Hq == 0)
				{
					if (Z() > 2048 && (Q() == 0 || Q() == 3 || Q() == 4))
					{
						throw new CodedException(119, "Invalid PaddingMode.");
					}
				}
				He(base.Hi);
				if (base.Hq == 1)
				{
					((RRj)symmetricCipher).u(settings.e);
				}
			}
		}

		/// <summary>
		/// Counters are zeroed first so HF starts fresh. The overwrite check applies only when no
		/// output stream was supplied, an output file is named, and settings.V is false.
		/// </summary>
		private void OpenStreams()
		{
			inputLength = bytesProcessed = 0L;
			if (outputStream == null && settings.Y.O() > 0 && !settings.V && Fnp.E(settings.Y.i()))
			{
				throw new CodedException(111, "OutputFile already exists and Overwrite is False.");
			}
			closeOutputStream = false;
			settings.x = false;
			bool inputFromFile = false;
			// Without a caller stream, input comes from the named file or else from the bytes in
			// settings.H. settings.x is set so CloseStreams disposes what was opened here. A
			// caller stream is disposed only if settings.t is true.
			if (settings.b == null)
			{
				settings.x = true;
				if (settings.c.O() > 0)
				{
					inputFromFile = true;
					try
					{
						settings.b = new RiX(settings.c.i());
					}
					catch (FileNotFoundException ex)
					{
						throw new CodedException(305, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'ȏ', 543));
					}
				}
				else
				{
					settings.b = new RiB(settings.H.w());
				}
			}
			else
			{
				settings.x = settings.t;
			}
			try
			{
				if (inputFromFile)
				{
					inputLength = Fnp.S(settings.c.i());
				}
				else
				{
					inputLength = settings.b.bh();
				}
			}
			catch (IOException)
			{
				// An unreadable length becomes -1, and HF then reports percent as -1 rather than
				// dividing by it.
				inputLength = -1L;
			}
			// An output stream created here is always closed afterwards. A caller's stream is
			// closed only when settings.n is true.
			if (outputStream == null)
			{
				closeOutputStream = true;
				if (settings.Y.O() > 0)
				{
					try
					{
						outputStream = new RiM(settings.Y.i());
					}
					catch (FileNotFoundException ex)
					{
						throw new CodedException(ComponentCore.s, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), '¯', 191));
					}
				}
				else
				{
					outputStream = new MemoryStreamWrapper();
				}
			}
			else
			{
				closeOutputStream = settings.n;
			}
		}

		/// <summary>
		/// Memory output is copied into outputMessage before closing, so it survives. References
		/// are nulled so the next run reopens streams. Any IOException becomes code 304.
		/// </summary>
		private void CloseStreams()
		{
			try
			{
				if (settings.x && settings.b != null)
				{
					settings.b.bF();
					settings.b = null;
				}
				if (closeOutputStream && outputStream != null)
				{
					if (outputStream is MemoryStreamWrapper)
					{
						outputMessage.SR(((MemoryStreamWrapper)outputStream).Q());
					}
					outputStream.bF();
					outputStream = null;
				}
			}
			catch (IOException)
			{
				throw new CodedException(304, "Error writing data.");
			}
		}

		/// <summary>
		/// Runs once per phase, from Transform. The cipher object is configured before the key is
		/// set. For AEAD the cipher is first swapped for an Euj instance; if that throws
		/// CryptographicException, the previous cipher is kept. Then come mode, padding and any
		/// non-default block size.
		/// </summary>
		private void InitializeCipher(bool encrypt)
		{
			Vl(encrypt);
			bool gcm = IsAesGcm();
			int aeadKind = GetAeadKind();
			bool aead = aeadKind != 2;
			if (aead)
			{
				if (gcm)
				{
					try
					{
						symmetricCipher = Euj.u();
					}
					catch (CryptographicException)
					{
					}
				}
				else
				{
					try
					{
						symmetricCipher = Euj.N(aeadKind);
					}
					catch (CryptographicException)
					{
					}
				}
			}
			ApplyCipherMode(base.Ht);
			ApplyPaddingMode(paddingMode);
			if (HasCustomBlockSize())
			{
				ApplyBlockSize(settings.q);
			}
			try
			{
				int keyLength = pr() / 8;
				int ivSize = GetIVLength(Z());
				// With a password in settings.O, the key and IV are derived and overwrite
				// settings.K and ion. The hash name is validated, then "-" and "_" are stripped
				// before it goes to RnX.
				if (settings.O.O() > 0)
				{
					byte[] derivedKey = new byte[keyLength];
					byte[] derivedIV = new byte[ivSize];
					ValidateKeyPasswordAlgorithm();
					GrowableByteBuffer algorithmName = new GrowableByteBuffer();
					algorithmName.m(settings.i.i());
					algorithmName.uy("-", "");
					algorithmName.uy("_", "");
					algorithmName.T();
					int iterations = 0;
					// With base.Hr at -1, the default is 10 iterations, or 10000 when the
					// normalized name contains "HMAC". For example, "HMAC-SHA256" becomes
					// "HMACSHA256" and gets 10000. Any other base.Hr is used as given.
					if (base.Hr == -1)
					{
						iterations = 10;
						if (algorithmName.So("HMAC") >= 0)
						{
							iterations = 10000;
						}
					}
					else
					{
						iterations = base.Hr;
					}
					GrowableByteBuffer salt = new GrowableByteBuffer();
					// The salt is used only when keyPasswordSalt holds at least two characters and
					// its first two both satisfy Fnp.r. Otherwise RnX runs without a salt.
					if (keyPasswordSalt.O() >= 2 && Fnp.r(keyPasswordSalt.Sp(0)) && Fnp.r(keyPasswordSalt.Sp(1)))
					{
						salt.SR(TextByteUtil.v(8, keyPasswordSalt.w()));
					}
					RnX keyDeriver = new RnX();
					if (salt.O() > 0)
					{
						keyDeriver.a(salt.w());
					}
					keyDeriver.r(algorithmName.i());
					keyDeriver.C(settings.O.i());
					keyDeriver.C(iterations, derivedKey, derivedIV);
					ion.g(derivedIV, ivSize);
					settings.K.g(derivedKey, keyLength);
				}
				// This must run before ioo is overwritten on the next line. It refuses a GCM
				// encryption whose IV and key both equal those of the previous GCM encryption,
				// recorded in ioo and lastKey.
				if (gcm && encrypt && ioo.X(ion.w(), ion.O()) && lastKey.X(settings.K.w(), settings.K.O()))
				{
					throw new CodedException(129, "Cannot reuse IV for AES GCM encryption.");
				}
				if (settings.K.O() <= 0)
				{
					throw new CodedException(102, "No Key specified.");
				}
				Fkg.l<SymmetricAlgorithm>(symmetricCipher, settings.K.w(), 'Ë', 229);
				ioo.SN(ion);
				// Algorithm 6 (rc4 in eC) and mode 1 (ECB) need no IV. For other ciphers,
				// decryption requires one, while encryption lets Fnp.g supply ioo.
				if (base.Ha != 6 && f() != 1)
				{
					if (ioo.O() <= 0)
					{
						if (!encrypt)
						{
							throw new CodedException(103, "IV must be specified.");
						}
						Fnp.g(ioo, ivSize);
					}
				}
				if (ioo.O() > 0)
				{
					if (aead)
					{
						if (!((Euj)symmetricCipher).L(ioo.w()))
						{
							throw new CodedException(123, "Specified IV is not a valid size for this algorithm.");
						}
					}
					else
					{
						aX.t<SymmetricAlgorithm>(symmetricCipher, ioo.w(), 954, 'φ');
					}
				}
				// AdditionalAuthData given as a string must pass Fnp.a; it replaces any binary
				// value. The key is recorded in lastKey only for GCM encryption.
				if (aead)
				{
					if (settings.g.O() > 0)
					{
						if (!Fnp.a(settings.g.i()))
						{
							throw new CodedException(127, "AdditionalAuthData must be hex encoded.");
						}
						additionalAuthData.D();
						Fnp.T(settings.g.i(), additionalAuthData);
					}
					((Euj)symmetricCipher).i(additionalAuthData.w());
					if (encrypt)
					{
						if (gcm)
						{
							lastKey.m(settings.K.i());
						}
					}
					else
					{
						// Decryption needs a tag, either set beforehand or, with includeAuthTag,
						// appended to the ciphertext so that Transform splits it off at the end.
						if (authTag.O() > 0)
						{
							try
							{
								((Euj)symmetricCipher).Q(authTag.w());
							}
							catch (CryptographicException ex)
							{
								throw new CodedException(125, CodedException.P(ex));
							}
						}
						else if (!includeAuthTag)
						{
							throw new CodedException(126, "AuthTag must be specified.");
						}
					}
					if (authTagLength > 0)
					{
						try
						{
							((Euj)symmetricCipher).u(authTagLength);
						}
						catch (CryptographicException ex)
						{
							throw new CodedException(125, CodedException.P(ex));
						}
					}
				}
				// Non-AEAD ChaCha (algorithm 11) receives the initial counter; the AEAD ChaCha
				// path receives it only when settings.a is set.
				if (!aead)
				{
					if (base.Ha == 11)
					{
						((EZE)symmetricCipher).Q(YZ());
					}
					if (encrypt)
					{
						cryptoTransform = QY.Q<SymmetricAlgorithm>(symmetricCipher, 929, 1008);
					}
					else
					{
						cryptoTransform = RvR.m<SymmetricAlgorithm>(symmetricCipher, '̪', 'ͱ');
					}
				}
				else
				{
					if (settings.a)
					{
						((EZn)symmetricCipher).w(YZ());
					}
					if (encrypt)
					{
						cryptoTransform = QY.Q<SymmetricAlgorithm>((Euj)symmetricCipher, 625, 544);
					}
					else
					{
						cryptoTransform = RvR.m<SymmetricAlgorithm>((Euj)symmetricCipher, 'ʇ', '˜');
					}
				}
				// The flag passed to EuS is false for modes 5 and 7. These share OFB and CFB with
				// modes 2 and 3 in ApplyCipherMode but differ in this setting.
				if (cryptoTransform is EuS)
				{
					bool blockMode = f() != 5 && f() != 7;
					((EuS)cryptoTransform).g(blockMode);
				}
			}
			catch (CryptographicException ex)
			{
				throw new CodedException(ex);
			}
		}

		/// <summary>
		/// Returns only the output produced by this call. Bytes that cannot be processed yet stay
		/// in pendingBuffer until a later call or the final call.
		/// </summary>
		private byte[] Transform(bool encrypt, byte[] data, int length, bool final)
		{
			int blockLength;
			int ivSize;
			int consumed = 0;
			int processLength = 0;
			// authTagLength is in bits, so the default 128 gives 16 bytes.
			int tagLength = authTagLength / 8;
			int written = 0;
			bool gcm = IsAesGcm();
			bool streamCipher = IsStreamCipher();
			int aeadKind = GetAeadKind();
			bool aead = aeadKind != 2;
			resultBuffer.X();
			// Switching direction in mid-phase restarts with a fresh initialization.
			if ((base.Hn == 2 || base.Hn == 3) && base.Hn != (encrypt ? 2 : 3))
			{
				base.Hn = 0;
			}
			if (!encrypt && base.Hn == 1)
			{
				base.Hn = 0;
			}
			blockLength = Z() / 8;
			ivSize = GetIVLength(Z());
			if (base.Hn == 0 || base.Hn == 1)
			{
				// When decrypting with includeIV, the leading ivSize bytes of data go into ion and
				// the rest is kept. If the data is too short, an empty result is returned before
				// the cipher is initialized.
				if (includeIV && !encrypt)
				{
					if (base.Hn == 0)
					{
						ion.D();
						base.Hn = 1;
					}
					consumed = 0;
					while (ion.O() < ivSize && consumed < length)
					{
						ion.SA(data[consumed++]);
					}
					if (ion.O() < ivSize)
					{
						return ComponentCore.gfr;
					}
					length -= consumed;
					byte[] remaining = new byte[length];
					HashtableProxy.r(data, consumed, remaining, 0, length);
					data = remaining;
				}
				InitializeCipher(encrypt);
				pendingBuffer.X();
				// When encrypting with includeIV, the IV in use is written ahead of the
				// ciphertext, matching what the decrypt path strips.
				if (includeIV && encrypt)
				{
					resultBuffer.L(ioo.w(), ioo.O());
				}
				base.Hn = encrypt ? 2 : 3;
			}
			pendingBuffer.P(data, length);
			// Block ciphers always hold back at least one block, for padding on the final call.
			// For example, with 16-byte blocks and 40 pending bytes, (40/16 - 1) * 16 = 16 bytes
			// are processed and 24 are kept. When decrypting with a trailing tag, the tag bytes
			// are excluded first: with 64 pending, (48/16 - 1) * 16 = 32. Stream ciphers process
			// everything.
			if (gcm && !encrypt && includeAuthTag)
			{
				processLength = ((pendingBuffer.K() - tagLength) / blockLength - 1) * blockLength;
			}
			else if (aead && !encrypt && includeAuthTag)
			{
				processLength = ((pendingBuffer.K() - authTagLength / 8) / blockLength - 1) * blockLength;
			}
			else if (streamCipher)
			{
				processLength = pendingBuffer.K();
			}
			else
			{
				processLength = (pendingBuffer.K() / blockLength - 1) * blockLength;
			}
			// A zero or negative result, as with small inputs, processes nothing and simply
			// buffers.
			if (processLength > 0)
			{
				try
				{
					byte[] output = new byte[processLength];
					written = cryptoTransform.TransformBlock(pendingBuffer.u(), 0, processLength, output, 0);
					resultBuffer.P(output, written);
				}
				catch (Exception ex)
				{
					throw new CodedException(0, CodedException.P(ex));
				}
				pendingBuffer.nv(processLength);
			}
			if (final)
			{
				processLength = pendingBuffer.K();
				// The tag is taken from pendingBuffer beyond processLength and handed to the
				// transform before the final block. Fewer bytes than the tag length fail with code
				// 128.
				if (aead && !encrypt && includeAuthTag)
				{
					if (processLength < tagLength)
					{
						throw new CodedException(128, "No AuthTag found!");
					}
					processLength -= tagLength;
					((IAuthenticatedCryptoTransform)cryptoTransform).Gc(pendingBuffer.vQ(processLength));
				}
				try
				{
					byte[] output = cryptoTransform.TransformFinalBlock(pendingBuffer.u(), 0, processLength);
					resultBuffer.P(output, output.Length);
				}
				catch (Exception ex)
				{
					int code = CodedException.u(ex);
					// Error code 2001 from the final block is reported as code 128, invalid cipher
					// text; other codes pass through.
					if (code == 2001)
					{
						throw new CodedException(128, "Invalid cipher text.");
					}
					throw new CodedException(code, CodedException.P(ex));
				}
				// The phase ends here, so the next call initializes again. When encrypting with
				// AEAD, the tag is stored for Fj and dr and, with includeAuthTag, appended to the
				// output.
				ResetState();
				if (aead && encrypt)
				{
					authTag.D();
					byte[] tag = ((IAuthenticatedCryptoTransform)cryptoTransform).dd();
					if (includeAuthTag)
					{
						resultBuffer.O(tag);
					}
					authTag.g(tag, tag.Length);
				}
			}
			return resultBuffer.u();
		}

		/// <summary>
		/// Reads the input in 256 KiB chunks. Each chunk goes through Transform as non-final, and a
		/// last empty final call flushes held-back bytes.
		/// </summary>
		private void ProcessStreams(bool encrypt)
		{
			byte[] buffer = new byte[262144];
			int read = 0;
			GrowableByteBuffer hexBuffer = new GrowableByteBuffer();
			OpenStreams();
			try
			{
				try
				{
					do
					{
						read = settings.b.jR(buffer);
						if (read > 0)
						{
							// With useHex, encryption writes ciphertext through Fnp.X, the encoder
							// dC and dr use, while decryption passes the raw input through Fnp.w
							// before Transform.
							if (useHex)
							{
								hexBuffer.D();
								if (encrypt)
								{
									byte[] encrypted = Transform(encrypt, buffer, read, false);
									Fnp.X(encrypted, encrypted.Length, hexBuffer);
									outputStream.ck(hexBuffer.w(), 0, hexBuffer.O());
								}
								else
								{
									Fnp.w(buffer, 0, read, hexBuffer);
									outputStream.jY(Transform(encrypt, hexBuffer.w(), hexBuffer.O(), false));
								}
							}
							else
							{
								outputStream.jY(Transform(encrypt, buffer, read, false));
							}
						}
						// Called even when read is 0; HF ignores non-positive counts.
						HF(read);
					}
					while (read > 0);
					// For decryption, base.Hn still not 3 means no chunk reached initialization,
					// which is treated as empty input. Algorithm 6 is exempt.
					if (read <= 0 && !encrypt && base.Hn != 3 && base.Ha != 6)
					{
						throw new CodedException(112, "Input cannot be empty.");
					}
					byte[] finalBlock = Transform(encrypt, ComponentCore.gfr, 0, true);
					if (useHex && encrypt)
					{
						hexBuffer.D();
						Fnp.X(finalBlock, finalBlock.Length, hexBuffer);
					}
					else
					{
						hexBuffer.SR(finalBlock);
					}
					outputStream.ck(hexBuffer.w(), 0, hexBuffer.O());
				}
				catch (IOException ex)
				{
					throw new CodedException(104, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'ɇ', 599));
				}
			}
			finally
			{
				// Runs even after an error, so opened streams are released and memory output is
				// captured into outputMessage.
				CloseStreams();
			}
		}

		/// <summary>
		/// Putting base.Hn back to 0 is the single switch that makes the next Transform call
		/// InitializeCipher.
		/// </summary>
		private void ResetState()
		{
			base.Hn = 0;
		}

		private void ApplyPaddingMode(int mode)
		{
			ResetState();
			// Modes 0 to 4 map to the PaddingMode values below; any other number reaches EZd.L as
			// (PaddingMode)(-1).
			PaddingMode padding = (PaddingMode)(-1);
			if (mode == 0)
			{
				padding = PaddingMode.PKCS7;
			}
			else if (mode == 1)
			{
				padding = PaddingMode.Zeros;
			}
			else if (mode == 2)
			{
				padding = PaddingMode.None;
			}
			else if (mode == 3)
			{
				padding = PaddingMode.ANSIX923;
			}
			else if (mode == 4)
			{
				padding = PaddingMode.ISO10126;
			}
			EZd.L(symmetricCipher, padding);
		}

		private void ApplyCipherMode(int mode)
		{
			ResetState();
			CipherMode cipherMode;
			switch (mode)
			{
			case 0:
				cipherMode = CipherMode.CBC;
				break;
			case 1:
				cipherMode = CipherMode.ECB;
				break;
			case 2:
			case 5:
				cipherMode = CipherMode.OFB;
				break;
			case 3:
			case 7:
				cipherMode = CipherMode.CFB;
				break;
			case 4:
				cipherMode = CipherMode.CTS;
				break;
			// Mode 6 leaves the cipher mode unchanged; together with algorithm 0, IsAesGcm treats
			// it as GCM.
			case 6:
				return;
			default:
				throw new CodedException(101, "Invalid CipherMode.");
			}
			EZd.a(symmetricCipher, cipherMode);
		}

		private void ValidateKeyPasswordAlgorithm()
		{
			GrowableByteBuffer name = new GrowableByteBuffer();
			name.m(settings.i.i());
			name.S();
			// An HMAC name is accepted only if So finds "hmac" at index 0 and one of the listed
			// hash names anywhere after it. Otherwise Sc must accept sha1, md5 or md2.
			bool isHmac = name.So("hmac") == 0 && (name.So("ripemd160") >= 0 || name.So("sha1") >= 0 || name.So("md5") >= 0 || name.So("sha224") >= 0 || name.So("sha256") >= 0 || name.So("sha384") >= 0 || name.So("sha512") >= 0);
			if (!isHmac && !name.Sc("sha1") && !name.Sc("md5") && !name.Sc("md2"))
			{
				throw new CodedException(101, "Invalid KeyPasswordAlgorithm.");
			}
		}

		/// <summary>
		/// Returns bytes. GCM always uses 12, algorithm 11 uses ivLength, and others use the block
		/// size in bits divided by 8, so 128 gives 16.
		/// </summary>
		private int GetIVLength(int blockSize)
		{
			if (IsAesGcm())
			{
				return 12;
			}
			if (base.Ha == 11)
			{
				return ivLength;
			}
			return blockSize / 8;
		}

		private bool IsAesGcm()
		{
			return base.Ht == 6 && base.Ha == 0;
		}

		private int GetAeadKind()
		{
			if (IsAesGcm())
			{
				return 0;
			}
			if (base.Ha == 11 && settings.a)
			{
				return 1;
			}
			return 2;
		}

		private bool IsStreamCipher()
		{
			return base.Ha == 6 || base.Ha == 11;
		}

		/// <summary>
		/// A non-default block size is applied only when it differs from the cipher's own, so an
		/// explicit default is left alone.
		/// </summary>
		private bool HasCustomBlockSize()
		{
			return settings.q > 0 && settings.q != GetDefaultBlockSize();
		}

		private int GetDefaultBlockSize()
		{
			return EZd.m(symmetricCipher);
		}

		private void ApplyBlockSize(int blockSize)
		{
			try
			{
				RnB.f<SymmetricAlgorithm>(symmetricCipher, blockSize, 976, 898);
			}
			catch (CryptographicException)
			{
				throw new CodedException(107, "Block size is not valid for this algorithm.");
			}
			// ion and ioo are passed to SI with the IV length for the new block size before D is
			// called.
			int ivSize = GetIVLength(blockSize);
			ion.SI(ivSize);
			ioo.SI(ivSize);
			D(blockSize);
		}

		/// <summary>
		/// Accumulates processed bytes and reports a percentage capped at 100. For example, 50 of
		/// 200 bytes gives 25. When the length is unknown, it reports -1.
		/// </summary>
		public virtual void HF(long count)
		{
			if (count > 0L)
			{
				bytesProcessed += count;
				int percent = -1;
				if (inputLength > 0L)
				{
					percent = (int)(bytesProcessed * 100L / inputLength);
					if (percent > 100)
					{
						percent = 100;
					}
				}
				B(bytesProcessed, percent);
			}
		}

		/// <summary>
		/// Forwarded to the listener when one was supplied to the constructor; otherwise ignored.
		/// </summary>
		public override void YI(int code, string description)
		{
			if (listener != null)
			{
				listener.pU(code, description);
			}
		}

		/// <summary>
		/// Progress goes to the listener only when one exists; HF is its caller here.
		/// </summary>
		public virtual void B(long processed, int percent)
		{
			if (listener != null)
			{
				listener.pW(processed, percent);
			}
		}
	}
}
