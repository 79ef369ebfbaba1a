/*
 * Wraps an elliptic-curve provider from Fnp.m("ecdsa") in a component that signs and verifies
 * hashes, derives shared secrets, and encrypts or decrypts data under ECIES settings. Keys live in
 * three RZn slots: o for the own key, W for the signer key and r for the recipient key. Input can
 * be a file path, a byte array or a caller's stream, and PrepareHash digests it in chunks through
 * OpenInput, ComputeHash and CloseInput while progress goes to the optional event sink. SignHash,
 * VerifyHash, Kp and the ECIES paths load a key into the provider before calling it. Named
 * settings are read and written through dx, which can also trigger encryption, decryption and
 * output export. The provider's curve index, keySize and the curve string in state.t are kept in
 * step by SetCurve, yn and ApplyCurve, and Kx restores defaults.
 */
namespace kwo170n
{
	using System;
	using System.IO;
	using System.Security.Cryptography;

	internal sealed class RZk : ComponentCore
	{
		public const int ipn = 0;
		public const int H = 1;
		public const int c = 2;
		public const int Y = 3;
		public const int O = 4;
		public const int b = 5;
		public const int V = 6;
		public const int e = 7;
		public const int ipo = 8;
		public const int ipp = 9;

		/// <summary>
		/// Recreated by dx when UseFIPSCompliantAPI changes, so nothing outside this class should
		/// keep a reference to it.
		/// </summary>
		private EZO provider;
		/// <summary>
		/// Holds either a caller-supplied digest or the one ComputeHash writes. Every setter of
		/// input data (C, B, kC) calls D() on it, and y calls D() on the input buffers and drops h,
		/// so the most recent call decides whether data is hashed or a ready hash is used.
		/// </summary>
		private GrowableByteBuffer hashValue;
		private GrowableByteBuffer sharedSecret;
		private int hashAlgorithm;
		private int kdfAlgorithm;
		private FnO eventSink;
		/// <summary>
		/// Caller-supplied or internally opened input stream. OpenInput fills it when null, and
		/// CloseInput releases it only when closeInput is set.
		/// </summary>
		protected internal StreamWrapperBase h;
		private GrowableByteBuffer outputData;
		/// <summary>
		/// totalBytes is the expected input length, or -1 when the length could not be found.
		/// processedBytes counts bytes read so far. Fm turns both into a percentage.
		/// </summary>
		private long totalBytes;
		private long processedBytes;
		private RSS signerCertificate;
		/// <summary>
		/// closeInput is decided per run by OpenInput. It is true for streams this class opened
		/// itself, and for caller streams it copies closeInputAfterProcessing, which defaults to
		/// true.
		/// </summary>
		private bool closeInput;
		private bool closeInputAfterProcessing;
		private GrowableByteBuffer hmacKey;
		private GrowableByteBuffer tlsSeed;
		/// <summary>
		/// Zero means no size has been chosen, and ApplyCurve then leaves the curve alone.
		/// Otherwise it is 256, 384, 520 or 521, the values yn accepts.
		/// </summary>
		private int keySize;
		private GrowableByteBuffer keyBlob;
		private GrowableByteBuffer algorithmId;
		private GrowableByteBuffer partyUInfo;
		private GrowableByteBuffer partyVInfo;
		private GrowableByteBuffer kdfOptionalInfo;
		private int eciesSymAlg;
		private int eciesKdfType;
		private bool usePlainSignature;
		private MelmeTro.core.CreateSchema.w state;

		/// <summary>
		/// Constructor.
		/// </summary>
		public RZk(object events, object settings) : base(settings)
		{
			// Create properties.
			state.o = new RZn();
			state.W = new RZn();
			state.r = new RZn();
			state.h = new GrowableByteBuffer();
			hashValue = new GrowableByteBuffer();
			sharedSecret = new GrowableByteBuffer();
			eventSink = null;
			h = null;
			state.e = new GrowableByteBuffer();
			state.I = new GrowableByteBuffer();
			outputData = new GrowableByteBuffer();
			state.U = null;
			signerCertificate = null;
			closeInput = false;
			closeInputAfterProcessing = true;
			state.B = new GrowableByteBuffer();
			state.V = new GrowableByteBuffer();
			hmacKey = new GrowableByteBuffer();
			state.y = new GrowableByteBuffer();
			tlsSeed = new GrowableByteBuffer();
			state.t = new GrowableByteBuffer();
			keyBlob = new GrowableByteBuffer();
			algorithmId = new GrowableByteBuffer();
			partyUInfo = new GrowableByteBuffer();
			partyVInfo = new GrowableByteBuffer();
			state.n = new GrowableByteBuffer();
			state.m = new GrowableByteBuffer();
			kdfOptionalInfo = new GrowableByteBuffer();
			state.x = new GrowableByteBuffer();
			state.C = new GrowableByteBuffer();
			// Events are delivered only when the object passed in is an FnO. Anything else leaves
			// eventSink null, and YI and u then do nothing.
			if (events is FnO)
			{
				eventSink = (FnO)events;
			}

			// Default values.
			state.V.D();
			state.B.D();
			hmacKey.D();
			tlsSeed.D();
			state.y.D();
			state.t.D();
			algorithmId.D();
			partyUInfo.D();
			partyVInfo.D();
			state.n.D();
			state.m.D();
			keySize = 0;
			usePlainSignature = true;

			// The provider must exist before Kx runs, because Kx starts by calling provider.w(),
			// and every buffer Kx touches has already been allocated above.
			provider = CreateProvider();
			Kx();
		}

		// Public Methods.
		public byte[] f()
		{
			return hashValue.w() as byte[];
		}
		public void y(byte[] value)
		{
			h = null;
			state.I.D();
			state.e.D();
			// Besides storing the hash, this drops any stream and calls D() on the file-path and
			// byte inputs. PrepareHash then finds no input and uses this value as is.
			hashValue.SR(value);
		}
		public byte[] K()
		{
			return state.h.w() as byte[];
		}
		public void P(byte[] value)
		{
			state.h.SR(value);
		}
		public byte[] E()
		{
			return sharedSecret.w() as byte[];
		}
		public void a(byte[] value)
		{
			sharedSecret.SR(value);
		}
		public int w()
		{
			return hashAlgorithm;
		}
		public void L(int value)
		{
			hashAlgorithm = value;
		}
		public byte[] v()
		{
			return state.I.w() as byte[];
		}
		public void C(byte[] value)
		{
			hashValue.D();
			// Setting byte input calls D() on hashValue, so PrepareHash recomputes the digest.
			// OpenInput checks the path in state.e before these bytes, so a path set earlier
			// through B still wins.
			state.I.SR(value);
		}
		public byte[] u()
		{
			return outputData.w() as byte[];
		}
		public void m(GrowableByteBuffer value)
		{
			// The caller's buffer is first emptied with D(), then filled with outputData converted
			// through Fnp.X. The getHexOutputMessage setting reads output this way.
			value.D();
			Fnp.X(outputData.w(), outputData.O(), value);
		}
		public string Q()
		{
			return state.e.i();
		}
		public void B(string value)
		{
			hashValue.D();
			state.e.m(value);
		}
		public void yx(int value)
		{
			provider.Fh(value);
		}
		public int g()
		{
			return provider.N();
		}
		public bool m()
		{
			return state.D;
		}
		public void yy(bool value)
		{
			state.D = value;
		}
		public void yk(int value)
		{
			kdfAlgorithm = value;
		}
		public int J()
		{
			return kdfAlgorithm;
		}
		public void yF(string value)
		{
			SetEncodedValue(value, hmacKey);
		}
		public string a()
		{
			GrowableByteBuffer encoded = new GrowableByteBuffer();
			Fnp.X(hmacKey.w(), hmacKey.O(), encoded);
			return encoded.i();
		}
		public void ys(string value)
		{
			GrowableByteBuffer blob = new GrowableByteBuffer();
			blob.m(value);
			// If the first two elements pass Fnp.r, the string is converted through Fnp.T, and the
			// provider is reset and given the current curve before importing the blob with FD.
			// Otherwise nothing is imported and the provider's existing key is read back.
			if (blob.O() >= 2 && Fnp.r(blob.Sp(0)) && Fnp.r(blob.Sp(1)))
			{
				blob.D();
				Fnp.T(value, blob);
				provider.w();
				ApplyCurve();
				provider.FD(blob.w());
			}
			try
			{
				// The key read back is copied into the signer and recipient slots every time. The
				// own-key slot is only updated when the key's j array is non-empty.
				EcKeyParameters key = provider.Go(true) as EcKeyParameters;
				if (key.j != null && key.j.Length > 0)
				{
					state.o.S(key);
				}
				state.W.S(key);
				state.r.S(key);
			}
			catch (CryptographicException ex)
			{
				throw new CodedException((Exception)ex);
			}
		}
		public string i(bool includePrivate, bool forKeyAgreement)
		{
			GrowableByteBuffer blob = new GrowableByteBuffer();
			keyBlob.D();
			blob.SR(provider.u(includePrivate, forKeyAgreement));
			Fnp.X(blob.w(), blob.O(), keyBlob);
			return keyBlob.i();
		}
		public void yP(string value)
		{
			SetEncodedValue(value, tlsSeed);
		}
		/// <summary>
		/// Maps the provider's curve index to a bit size: 0 gives 256, 1 gives 384, 2 gives 521,
		/// and any other index gives 0.
		/// </summary>
		public int Z()
		{
			int size;
			if (this.g() == 0)
			{
				size = 256;
			}
			else
			{
				if (this.g() == 1)
				{
					size = 384;
				}
				else
				{
					if (this.g() == 2)
					{
						size = 521;
					}
					else
					{
						size = 0;
					}
				}
			}
			return size;
		}
		public void yn(int value)
		{
			// The inverse of Z. Both 520 and 521 select index 2, so after yn(520), Z reports 521.
			// Any other size throws error 108. The stored curve string is then passed to D() so a
			// later ApplyCurve follows the size.
			if (value == 256)
			{
				yx(0);
			}
			else
			{
				if (value == 384)
				{
					yx(1);
				}
				else
				{
					if (value == 521 || value == 520)
					{
						yx(2);
					}
					else
					{
						throw new CodedException(108, "Invalid key Size.");
					}
				}
			}
			state.t.D();
		}
		public void yU(byte[] value)
		{
			algorithmId.SR(value);
		}
		public void yq(string value)
		{
			SetEncodedValue(value, algorithmId);
		}
		public byte[] lf()
		{
			return algorithmId.w() as byte[];
		}
		public void yt(byte[] value)
		{
			partyUInfo.SR(value);
		}
		public void yW(string value)
		{
			SetEncodedValue(value, partyUInfo);
		}
		public byte[] lK()
		{
			return partyUInfo.w() as byte[];
		}
		public void ya(byte[] value)
		{
			partyVInfo.SR(value);
		}
		public void yj(string value)
		{
			SetEncodedValue(value, partyVInfo);
		}
		public byte[] lE()
		{
			return partyVInfo.w() as byte[];
		}
		public void yo(byte[] value)
		{
			state.n.SR(value);
		}
		public void yR(string value)
		{
			SetEncodedValue(value, state.n);
		}
		public byte[] lw()
		{
			return state.n.w() as byte[];
		}
		public void yL(byte[] value)
		{
			state.m.SR(value);
		}
		public void yI(string value)
		{
			SetEncodedValue(value, state.m);
		}
		public byte[] lv()
		{
			return state.m.w() as byte[];
		}
		public void yG(string value)
		{
			SetEncodedValue(value, kdfOptionalInfo);
		}
		public void yh(string value)
		{
			SetEncodedValue(value, state.x);
		}
		public void yC(string value)
		{
			SetEncodedValue(value, state.C);
		}
		public void yd(int value)
		{
			state.S = value;
		}
		public int lu()
		{
			return state.S;
		}
		public void ye(int value)
		{
			state.g = value;
		}
		public int lQ()
		{
			return state.g;
		}
		public void yV(int value)
		{
			eciesSymAlg = value;
		}
		public int lg()
		{
			return eciesSymAlg;
		}
		public void ym(int value)
		{
			eciesKdfType = value;
		}
		public int lm()
		{
			return eciesKdfType;
		}
		public RZn lJ()
		{
			return state.o as RZn;
		}
		public void yB(RZn value)
		{
			state.o = value;
		}
		public RZn la()
		{
			return state.W as RZn;
		}
		public void yz(RZn value)
		{
			state.W = value;
		}
		public RZn lZ()
		{
			return state.r as RZn;
		}
		public void ky(RZn value)
		{
			state.r = value;
		}
		public void kP(bool value)
		{
			provider.D(value);
		}
		public bool Kf()
		{
			return provider.i();
		}
		public void ka(RSS value)
		{
			state.U = value;
		}
		public RSS Kl()
		{
			return state.U as RSS;
		}
		public void kL(RSS value)
		{
			signerCertificate = value;
		}
		public RSS KK()
		{
			return signerCertificate;
		}
		protected internal override string dx(RTZ setting)
		{
			// Names not matched below fall through to the base class. A branch that only handles
			// one of the two a() states leaves result as "", which is returned as an empty string.
			object result = "";
			if (setting.y("CloseInputStreamAfterProcessing"))
			{
				if (setting.a())
				{
					result = ConcatProxy.K<object, object>("", closeInputAfterProcessing, 'Ŀ', 'ŀ');
				}
				else
				{
					closeInputAfterProcessing = setting.B();
				}
			}
			else if (setting.y("Curve"))
			{
				if (setting.a())
				{
					result = TwoPartConcatProxy.B<string, string>("", GetCurve(), 'ĉ', 281);
				}
				else
				{
					// The curve is stored as text in state.t before SetCurve applies it, so
					// ApplyCurve can re-apply it after the provider is reset.
					state.t.m(setting.m());
					SetCurve(state.t.i());
				}
			}
			else if (setting.y("KeySize"))
			{
				if (setting.a())
				{
					result = ConcatProxy.K<object, object>("", this.Z(), 'ǃ', 'Ƽ');
				}
				else
				{
					// The size is remembered in keySize so ApplyCurve can reapply it. yn throws
					// for unsupported sizes after keySize has already been changed.
					keySize = setting.yx();
					yn(keySize);
				}
			}
			else if (setting.y("PrependSecret"))
			{
				if (setting.a())
				{
					result = TwoPartConcatProxy.B<string, string>("", state.B.i(), 'Ɩ', 390);
				}
				else
				{
					state.B.m(setting.m());
				}
			}
			else if (setting.y("AppendSecret"))
			{
				if (setting.a())
				{
					result = TwoPartConcatProxy.B<string, string>("", state.V.i(), 'ώ', 990);
				}
				else
				{
					state.V.m(setting.m());
				}
			}
			else if (setting.y("TLSLabel"))
			{
				if (setting.a())
				{
					result = TwoPartConcatProxy.B<string, string>("", state.y.i(), 'ʿ', 687);
				}
				else
				{
					state.y.m(setting.m());
				}
			}
			else if (setting.y("HMACKey"))
			{
				if (setting.a())
				{
					result = TwoPartConcatProxy.B<string, string>("", this.a(), 'Ǵ', 484);
				}
				else
				{
					yF(setting.C());
				}
			}
			else if (setting.y("TLSSeed") && !setting.a())
			{
				this.yP(setting.C());
			}
			else if (setting.y("CNGECDSAKey"))
			{
				if (setting.a())
				{
					// The two CNG key settings export through i with the same includePrivate of
					// false and differ only in forKeyAgreement. Both import the same way through
					// ys.
					result = TwoPartConcatProxy.B<string, string>("", this.i(false, false), '\u001C', 12);
				}
				else
				{
					ys(setting.C());
				}
			}
			else if (setting.y("CNGECDHKey"))
			{
				if (setting.a())
				{
					result = TwoPartConcatProxy.B<string, string>("", this.i(false, true), '̱', 801);
				}
				else
				{
					ys(setting.C());
				}
			}
			else if (setting.y("UseFIPSCompliantAPI"))
			{
				if (setting.a())
				{
					result = base.dx(setting);
				}
				else if (ComponentCore.K != setting.B())
				{
					base.dx(setting);
					provider = CreateProvider();
				}
			}
			else if (setting.y("AlgorithmID") && !setting.a())
			{
				yq(setting.C());
			}
			else if (setting.y("PartyUInfo") && !setting.a())
			{
				yW(setting.C());
			}
			else if (setting.y("PartyVInfo") && !setting.a())
			{
				yj(setting.C());
			}
			else if (setting.y("SuppPubInfo") && !setting.a())
			{
				yR(setting.C());
			}
			else if (setting.y("SuppPrivInfo") && !setting.a())
			{
				yI(setting.C());
			}
			else if (setting.y("UseInternalSecurityAPI"))
			{
				if (setting.a())
				{
					result = ConcatProxy.K<object, object>("", ggd, 'ʖ', '˩');
				}
				else
				{
					// The provider flag is the inverse of this setting. CreateProvider's default
					// of D(true) therefore matches UseInternalSecurityAPI being false.
					kP(!setting.B());
					base.dx(setting);
				}
			}
			else if (setting.y("usePlainECDSASignature"))
			{
				if (setting.a())
				{
					result = ConcatProxy.K<object, object>("", usePlainSignature, 'Ĝ', 'ţ');
				}
				else
				{
					usePlainSignature = setting.B();
				}
			}
			else if (setting.a() && setting.y("Encrypt"))
			{
				// Encrypt and Decrypt run only through the a() branch. They return an empty
				// string, and the result is read with u or getHexOutputMessage.
				Kb();
			}
			else if (setting.a() && setting.y("Decrypt"))
			{
				Kh();
			}
			else if (setting.a() && setting.y("getHexOutputMessage"))
			{
				GrowableByteBuffer message = new GrowableByteBuffer();
				m(message);
				result = message.i();
			}
			else if (!setting.a() && setting.y("KDFOptionalInfo"))
			{
				yG(setting.C());
			}
			else if (!setting.a() && setting.y("HMACOptionalInfo"))
			{
				yh(setting.C());
			}
			else if (!setting.a() && setting.y("IV"))
			{
				yC(setting.C());
			}
			else if (!setting.a() && setting.y("BCCompatible"))
			{
				provider.Fj(setting.B());
			}
			else if (setting.y("ECIESHMACAlg"))
			{
				if (setting.a())
				{
					result = ConcatProxy.K<object, object>("", lu(), '̖', 'ͩ');
				}
				else
				{
					yd(setting.yx());
				}
			}
			else if (setting.y("ECIESHashAlg"))
			{
				if (setting.a())
				{
					result = ConcatProxy.K<object, object>("", lQ(), 'ǅ', 'ƺ');
				}
				else
				{
					ye(setting.yx());
				}
			}
			else if (setting.y("ECIESSymAlg"))
			{
				if (setting.a())
				{
					result = ConcatProxy.K<object, object>("", lg(), 'Ǔ', 'Ƭ');
				}
				else
				{
					yV(setting.yx());
				}
			}
			else if (setting.y("ECIESKDFType"))
			{
				if (setting.a())
				{
					result = "" + lm();
				}
				else
				{
					ym(setting.yx());
				}
			}
			else
			{
				result = base.dx(setting);
			}
			return result as string;
		}
		public void KE()
		{
			provider.w();
			ApplyCurve();
			try
			{
				// After the reset and ApplyCurve, only the own-key slot receives the provider's
				// key, so signer and recipient slots keep their previous values.
				EcKeyParameters key = provider.Go(true) as EcKeyParameters;
				state.o.S(key);
			}
			catch (CryptographicException ex)
			{
				throw new CodedException((Exception)ex);
			}
		}
		public void Kt()
		{
			Kx();
		}
		public void KR()
		{
			// The hash is prepared first, so SignHash always sees either a freshly computed digest
			// or the caller's preset one.
			PrepareHash();
			SignHash();
		}
		public bool KI()
		{
			PrepareHash();
			return VerifyHash();
		}
		public void Kb()
		{
			EncryptData();
		}
		public void Kh()
		{
			DecryptData();
		}
		public void Kp()
		{
			CheckFips(false);
			EcKeyParameters key = new EcKeyParameters();
			// The own key is loaded into the provider before the recipient's public fields are
			// copied, so the agreement uses the local private key with the peer key.
			LoadKey();
			Array secret;
			if (state.r.L())
			{
				throw new CodedException(102, "No recipientKey specified.");
			}
			key.t = state.r.D();
			key.M = state.r.v();
			key.K = state.r.T();
			secret = null;
			try
			{
				// With kdfAlgorithm 13, the algorithm ID, both party infos and the two
				// supplementary infos are passed to U. Otherwise y receives the algorithm number.
				// For 12 it gets the TLS label and seed buffers, and for other values it gets the
				// prepend and append secrets, with the HMAC key in every case.
				if (kdfAlgorithm == 13)
				{
					secret = provider.U(key, algorithmId.w(), partyUInfo.w(), partyVInfo.w(), state.n.w(), state.m.w());
				}
				else
				{
					secret = provider.y(key,
								 kdfAlgorithm,
								 kdfAlgorithm == 12 ? state.y.w() : state.B.w(),
								 kdfAlgorithm == 12 ? tlsSeed.w() : state.V.w(),
								 hmacKey.w());
				}
			}
			catch (CryptographicException ex)
			{
				throw new CodedException((Exception)ex);
			}
			sharedSecret.SR(secret as byte[]);
		}
		public void kC(StreamWrapperBase value)
		{
			hashValue.D();
			// Supplying a stream calls D() on hashValue. A stream passed here is closed after use
			// only if closeInputAfterProcessing is true.
			h = value;
		}
		public static EcKeyParameters km(RSS certificate)
		{
			EcKeyParameters key;
			try
			{
				// Any failure to extract an EcKeyParameters from the certificate, including a cast
				// failure, becomes error 121.
				key = (EcKeyParameters)RSv.Q(certificate);
			}
			catch (Exception)
			{
				throw new CodedException(121, "The specified certificate is not suitable for this operation.");
			}
			return key;
		}

		/// <summary>
		/// Resets the provider and all three key slots, calls D() on hash, signature, shared-secret
		/// and input buffers, and closes an input this class opened. kdfAlgorithm goes back to 1
		/// and hashAlgorithm to 2, which GetHashName maps to SHA256.
		/// </summary>
		protected internal void Kx()
		{
			provider.w();
			state.o.N();
			state.W.N();
			state.r.N();
			hashValue.D();
			state.h.D();
			sharedSecret.D();
			state.I.D();
			state.e.D();
			CloseInput();
			kdfAlgorithm = 1;
			hashAlgorithm = 2;
			totalBytes = 0L;
			processedBytes = 0L;
			state.D = false;
			eciesSymAlg = 0;
			state.S = 0;
			state.g = 0;
			eciesKdfType = 0;
		}
		private void LoadKey()
		{
			bool hasCertificate = state.U != null;
			// A certificate lets signing proceed without an own key. It is used only when
			// state.o.L() is also true, so an explicit key in o takes precedence.
			if (!hasCertificate && state.o.u())
			{
				throw new CodedException(102, "No Key specified.");
			}
			EcKeyParameters key = new EcKeyParameters();
			if (hasCertificate && state.o.L())
			{
				key = km(state.U);
				// The provider's curve index is switched to the key's own before loading, and
				// keySize is refreshed from it afterwards.
				yx(key.K);
			}
			else
			{
				state.o.a(ref key);
				yx(state.o.T());
			}
			try
			{
				provider.Gq(key);
			}
			catch (CryptographicException ex)
			{
				throw new CodedException((Exception)ex);
			}
			keySize = this.Z();
		}
		private void LoadPublicKey(bool useRecipient)
		{
			bool hasCertificate = signerCertificate != null;
			if (useRecipient && state.r.L())
			{
				throw new CodedException(102, "No RecipientKey specified.");
			}
			// For verification, either a signer certificate or a signer key is required. For
			// encryption-side use, only the recipient key counts.
			if (!useRecipient && !hasCertificate && state.W.L())
			{
				throw new CodedException(102, "No SignerKey specified.");
			}
			EcKeyParameters key = new EcKeyParameters();
			if (useRecipient)
			{
				state.r.a(ref key);
				yx(state.r.T());
			}
			else
			{
				if (hasCertificate && state.W.L())
				{
					key = km(signerCertificate);
					yx(key.K);
				}
				else
				{
					state.W.a(ref key);
					yx(state.W.T());
				}
			}
			try
			{
				provider.Gq(key);
			}
			catch (CryptographicException ex)
			{
				throw new CodedException((Exception)ex);
			}
			keySize = this.Z();
		}
		private void PrepareHash()
		{
			if (state.e.O() > 0 || state.I.O() > 0 || h != null)
			{
				ComputeHash(hashValue);
				// With state.D set, the digest is stored in the form Fnp.X produces. SignHash and
				// VerifyHash convert it back with Fnp.T before use.
				if (state.D)
				{
					GrowableByteBuffer encoded = new GrowableByteBuffer();
					Fnp.X(hashValue.w(), hashValue.O(), encoded);
					hashValue.g(encoded.w(), encoded.O());
				}
			}
			else
			{
				// With no input and no preset hash, there is nothing to sign or verify, so error
				// 113 is raised.
				if (hashValue.O() <= 0)
				{
					throw new CodedException(113, "Input data or HashValue must be specified.");
				}
			}
		}
		private void OpenInput()
		{
			totalBytes = processedBytes = 0L;
			closeInput = false;
			bool fromFile = false;
			if (h == null)
			{
				// Streams created here are always closed after hashing. A caller's stream follows
				// closeInputAfterProcessing.
				closeInput = true;
				if (state.e.O() > 0)
				{
					fromFile = true;
					try
					{
						h = new RiX(state.e.i());
					}
					catch (FileNotFoundException ex)
					{
						throw new CodedException(305, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), '\u0099', 137));
					}
				}
				else
				{
					// With no path and no stream, the byte input in state.I is wrapped, including
					// when it is empty.
					h = new RiB(state.I.w());
				}
			}
			else
			{
				closeInput = closeInputAfterProcessing;
			}
			try
			{
				if (fromFile)
				{
					totalBytes = Fnp.S(state.e.i());
				}
				else
				{
					totalBytes = h.bh();
				}
			}
			catch (IOException)
			{
				// An unknown length becomes -1. Fm then reports a percentage of -1 instead of
				// dividing by the length.
				totalBytes = -1L;
			}
		}
		private void CloseInput()
		{
			try
			{
				if (closeInput && h != null)
				{
					h.bF();
					// h is only set to null when it was closed, so a caller's stream stays
					// attached for reuse when closeInput is false.
					h = null;
				}
			}
			catch (IOException)
			{
				throw new CodedException(304, "Error writing data.");
			}
		}
		private void ComputeHash(GrowableByteBuffer digest)
		{
			string hashName = this.GetHashName(hashAlgorithm);
			// Input is read in chunks of 262144 bytes, so large files are hashed without being
			// loaded whole.
			byte[] buffer = new byte[262144];
			int count = 0;
			OpenInput();
			try
			{
				try
				{
					HashAlgorithm hash = EZd.yW(hashName) as HashAlgorithm;
					do
					{
						count = h.jR(buffer);
						if (count > 0)
						{
							Fnp.J(hash, buffer, count, false, digest);
						}
						// Fm is also called with the final zero count, which it ignores. Progress
						// therefore moves only for bytes actually read.
						Fm(count);
					} while (count > 0);
					// After the last chunk, a zero-length call with the final flag set closes the
					// digest and writes the result into the target buffer.
					Fnp.J(hash, ComponentCore.gfr, 0, true, digest);
				}
				catch (IOException ex)
				{
					throw new CodedException(104, TwoPartConcatProxy.B<string, string>("An I/O exception has occurred: ", CodedException.P(ex), 'Ü', 204));
				}
				catch (CryptographicException ex)
				{
					throw new CodedException(106, CodedException.P(ex));
				}
			}
			finally
			{
				// The input is closed even when hashing throws, so a file opened by OpenInput is
				// not left open.
				CloseInput();
			}
		}
		private void SignHash()
		{
			GrowableByteBuffer hash = new GrowableByteBuffer();
			// The previous signature is passed to D() before the key is loaded, so a failure in
			// LoadKey leaves no stale signature behind.
			state.h.D();
			LoadKey();
			provider.E(usePlainSignature);
			if (state.D)
			{
				Fnp.T(hashValue.i(), hash);
			}
			else
			{
				hash.g(hashValue.w(), hashValue.O());
			}
			try
			{
				// The encoding mode applies to both sides: the hash is read back with T, and the
				// signature is written with X.
				if (state.D)
				{
					GrowableByteBuffer signature = new GrowableByteBuffer();
					signature.SR(provider.Fa(hash.w()));
					Fnp.X(signature.w(), signature.O(), state.h);
				}
				else
				{
					state.h.SR(provider.Fa(hash.w()));
				}
			}
			catch (CryptographicException ex)
			{
				throw new CodedException((Exception)ex);
			}
		}
		private bool VerifyHash()
		{
			GrowableByteBuffer hash = new GrowableByteBuffer();
			GrowableByteBuffer signature = new GrowableByteBuffer();
			LoadPublicKey(false);
			bool valid;
			// The signature check runs after the public key is loaded, so a missing key is
			// reported before a missing signature.
			if (state.h.O() <= 0)
			{
				throw new CodedException(124, "HashSignature must be specified.");
			}
			if (state.D)
			{
				Fnp.T(hashValue.i(), hash);
				Fnp.T(state.h.i(), signature);
			}
			else
			{
				hash.g(hashValue.w(), hashValue.O());
				signature.g(state.h.w(), state.h.O());
			}
			try
			{
				valid = provider.w(hash.w(), signature.w());
			}
			catch (CryptographicException ex)
			{
				throw new CodedException((Exception)ex);
			}
			return valid;
		}
		private void EncryptData()
		{
			CheckFips(false);
			// Encryption needs only the recipient's public key and no local key. Like Kp and
			// DecryptData, it is refused in FIPS compliance mode.
			if (state.r.L())
			{
				throw new CodedException(102, "No recipientKey specified.");
			}
			EcKeyParameters key = new EcKeyParameters();
			state.r.a(ref key);
			try
			{
				provider.Gq(key);
				// Every ECIES parameter is pushed to the provider on each call, so changes to
				// these settings take effect on the next operation without a reset.
				provider.Fw(state.S);
				provider.FF(eciesSymAlg);
				provider.Z(state.g);
				provider.T(eciesKdfType);
				provider.FQ(kdfOptionalInfo.w());
				provider.FC(state.x.w());
				provider.FR(state.C.w());
				// Only the byte input in state.I is encrypted. A file path or stream set for
				// hashing is not used here.
				object encrypted = provider.FZ(state.I.w());
				outputData.SR(encrypted as byte[]);
			}
			catch (CryptographicException ex)
			{
				throw new CodedException((Exception)ex);
			}
		}
		private void DecryptData()
		{
			CheckFips(false);
			// Decryption uses the own key (or certificate) through LoadKey, not the recipient
			// slot.
			LoadKey();
			try
			{
				provider.Fw(state.S);
				provider.FF(eciesSymAlg);
				provider.Z(state.g);
				provider.T(eciesKdfType);
				provider.FQ(kdfOptionalInfo.w());
				provider.FC(state.x.w());
				provider.FR(state.C.w());
				object decrypted = provider.Rw(state.I.w());
				outputData.SR(decrypted as byte[]);
			}
			catch (CryptographicException ex)
			{
				throw new CodedException((Exception)ex);
			}
		}
		private string GetHashName(int algorithm)
		{
			string name;
			// Indexes 0 to 9 map to digest names. Any other value gives an empty name, which is
			// then passed to EZd.yW in ComputeHash.
			switch (algorithm)
			{
				case 0:
					name = "SHA1";
					break;
				case 1:
					name = "SHA224";
					break;
				case 2:
					name = "SHA256";
					break;
				case 3:
					name = "SHA384";
					break;
				case 4:
					name = "SHA512";
					break;
				case 5:
					name = "MD2";
					break;
				case 6:
					name = "MD4";
					break;
				case 7:
					name = "MD5";
					break;
				case 8:
					name = "MD5SHA1";
					break;
				case 9:
					name = "RIPEMD160";
					break;
				default:
					name = "";
					break;
			}
			return name;
		}
		private void ApplyCurve()
		{
			// The stored curve name is applied first and keySize second. When both are set, the
			// size decides the final curve index.
			if (state.t.O() > 0)
			{
				this.SetCurve(state.t.i());
			}
			if (keySize > 0)
			{
				yn(keySize);
			}
		}
		private void SetCurve(string curve)
		{
			// A null or empty name leaves the curve unchanged. The three recognised names each set
			// both the provider index and keySize, and any other name throws error 120.
			if (curve != null && curve.Length > 0)
			{
				GrowableByteBuffer name = new GrowableByteBuffer();
				name.m(curve);
				if (name.Sj("secp256r1"))
				{
					yx(0);
					keySize = 256;
				}
				else
				{
					if (name.Sj("secp384r1"))
					{
						yx(1);
						keySize = 384;
					}
					else
					{
						if (name.Sj("secp521r1"))
						{
							yx(2);
							keySize = 521;
						}
						else
						{
							throw new CodedException(120, "Invalid curve.");
						}
					}
				}
			}
		}
		private string GetCurve()
		{
			int curve = this.g();
			string name;
			if (curve == 0)
			{
				name = "secp256r1";
			}
			else
			{
				if (curve == 1)
				{
					name = "secp384r1";
				}
				else
				{
					if (curve == 2)
					{
						name = "secp521r1";
					}
					else
					{
						name = "";
					}
				}
			}
			return name;
		}
		private void SetEncodedValue(string value, GrowableByteBuffer target)
		{
			target.m(value);
			// Stores the string as given. If the first two elements pass Fnp.r, the buffer is
			// emptied and refilled with Fnp.T's conversion of the original string.
			if (target.O() >= 2
					&& Fnp.r(target.Sp(0))
					&& Fnp.r(target.Sp(1)))
			{
				target.D();
				Fnp.T(value, target);
			}
		}
		private void CheckFips(bool allowed)
		{
			// All calls pass false, so these operations always fail while ComponentCore.K is true.
			if (!allowed && ComponentCore.K)
			{
				throw new CodedException(101, "This operation is not supported in FIPS compliance mode.");
			}
		}
		private static EZO CreateProvider()
		{
			EZO ecdsa = Fnp.m("ecdsa") as EZO;
			// The new provider always starts with D(true), matching the default where
			// UseInternalSecurityAPI is off.
			ecdsa.D(true);
			return ecdsa;
		}
		public void Fm(long count)
		{
			if (count <= 0L)
			{
				return;
			}
			processedBytes += count;
			int percent = -1;
			if (totalBytes > 0L)
			{
				// The percentage is capped at 100 in case more bytes arrive than expected. For
				// example, 250 of 1000 bytes gives 25, and 1200 of 1000 gives 100.
				percent = (int)(processedBytes * 100L / totalBytes);
				if (percent > 100)
				{
					percent = 100;
				}
			}
			u(processedBytes, percent);
		}
		public override void YI(int code, string message)
		{
			if (eventSink != null)
			{
				eventSink.G(code, message);
			}
		}
		public void u(long bytesProcessed, int percentProcessed)
		{
			if (eventSink != null)
			{
				eventSink.h(bytesProcessed, percentProcessed);
			}
		}
	}
}
