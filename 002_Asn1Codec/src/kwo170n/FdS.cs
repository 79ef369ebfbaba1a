/*
 * Verifies a PKCS#7/CMS signature over S/MIME content while the message streams through y and is
 * then finished by D. When the headers carry a multipart boundary, y runs a state machine: it
 * hashes and forwards the signed part and collects the detached signature block. Without a
 * boundary, the bytes (passed through an FdF decoder if FdR.H accepts the first chunk) are fed to
 * an ROi parser that was given this sink, and content arriving through Ix is buffered, hashed and
 * forwarded. D flushes what is buffered, finishes the digests and passes them to VerifySignedData.
 * That method picks a signer, finds its certificate in the stores or in the message, and checks
 * the RSA signature. The accessors report results only after D succeeds; the static Q does the
 * same for content and signature already held in memory.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace kwo170n
{
/// <summary>
/// Single-use sink. Its state advances only forward, so one instance handles one message.
/// </summary>
internal sealed class FdS : IContentSink
{
	/// <summary>
	/// The six State constants are the multipart parsing stages, taken strictly in this order by y.
	/// </summary>
	private const int StatePreamble = 0;

	private const int StateContentHeaders = 1;

	private const int StateContent = 2;

	private const int StateSignatureHeaders = 3;

	private const int StateSignature = 4;

	private const int StateDone = 5;

	/// <summary>
	/// Stays empty until D succeeds, then holds the digest of the signed content for the chosen
	/// algorithm.
	/// </summary>
	private byte[] computedDigest = new byte[0];

	/// <summary>
	/// Holds "--" followed by the boundary parameter. It stays empty for a non-multipart message,
	/// and that empty value is what sends y down the ROi parsing path.
	/// </summary>
	private byte[] boundary = new byte[0];

	/// <summary>
	/// These three and context.v, context.f and context.e are the running hashes. Only those chosen
	/// from micalg are non-null, and UpdateDigests and FinishDigest skip the null ones.
	/// </summary>
	private System.Security.Cryptography.HashAlgorithm sha256;

	private System.Security.Cryptography.HashAlgorithm sha384;

	private System.Security.Cryptography.HashAlgorithm sha512;

	/// <summary>
	/// Carries unconsumed multipart bytes between calls to y, so markers split across chunks are
	/// still found.
	/// </summary>
	private ByteArrayBuilder buffer = new ByteArrayBuilder();

	private int state = StatePreamble;

	private ObjectVector certificates = new ObjectVector();

	/// <summary>
	/// True until the first call to y on the non-multipart path, which is the only place FdR.H is
	/// tested.
	/// </summary>
	private bool checkFirstChunk = true;

	private FdF decoder;

	private string digestAlgorithm = "";

	/// <summary>
	/// When true and the signature is not PSS, the signature block is decrypted with FdL.T and
	/// compared byte for byte instead of going through EZd.v.
	/// </summary>
	private bool rawCompare = true;

	private bool strictVerify = true;

	private bool requirePss;

	private string signatureAlgorithm = "";

	private Fdp owner;

	private EFH.o context = default(EFH.o);

	internal FdS(Fdp listener, FdE output, ObjectVector stores, string headers, bool compareRaw, bool strict)
	{
		context.L = new byte[0];
		context.h = new byte[0];
		context.y = 0;
		context.n = new byte[65536];
		context.P = "";
		context.r = false;
		owner = listener;
		context.b = output;
		context.W = stores;
		rawCompare = compareRaw;
		strictVerify = strict;
		// The parser is handed this sink, which is why the constructor must finish setting up
		// context before y is called.
		context.a = new ROi(this);
		try
		{
			string[] micalg = new string[1] { "" };
			string[] boundaryValue = new string[1] { "" };
			ParseContentType(headers, micalg, boundaryValue);
			// A boundary parameter that fails the aR.h > 0 test leaves boundary empty, so the
			// message is parsed as opaque PKCS#7.
			if (boundaryValue[0] != null && aR.h<string>(boundaryValue[0], '͚', '̿') > 0)
			{
				boundary = TextByteUtil.HP(TwoPartConcatProxy.B<string, string>("--", boundaryValue[0], 'ȋ', 539));
			}
			// A recognised micalg starts only the matching hash. For example, "SHA-256" (if
			// TextByteUtil.Be matches it) creates only sha256.
			if (TextByteUtil.Be(micalg[0], "sha1") || TextByteUtil.Be(micalg[0], "sha-1"))
			{
				context.v = EZd.yW("sha1");
			}
			else if (TextByteUtil.Be(micalg[0], "md5"))
			{
				context.f = EZd.yW("md5");
			}
			else if (TextByteUtil.Be(micalg[0], "sha-256") || TextByteUtil.Be(micalg[0], "sha256"))
			{
				sha256 = EZd.yW("sha-256");
			}
			else if (TextByteUtil.Be(micalg[0], "sha-384") || TextByteUtil.Be(micalg[0], "sha384"))
			{
				sha384 = EZd.yW("sha-384");
			}
			else if (TextByteUtil.Be(micalg[0], "sha-512") || TextByteUtil.Be(micalg[0], "sha512"))
			{
				sha512 = EZd.yW("sha-512");
			}
			else if (TextByteUtil.Be(micalg[0], "sha-224") || TextByteUtil.Be(micalg[0], "sha224"))
			{
				context.e = EZd.yW("sha-224");
			}
			else
			{
				// An unknown or missing micalg starts all six hashes, because the signer's digest
				// algorithm is only learned in D.
				context.v = EZd.yW("sha1");
				context.f = EZd.yW("md5");
				sha256 = EZd.yW("sha-256");
				sha384 = EZd.yW("sha-384");
				sha512 = EZd.yW("sha-512");
				context.e = EZd.yW("sha-224");
			}
		}
		catch (System.Security.Cryptography.CryptographicException ex)
		{
			// A hash that cannot be created is reported as coded error 220.
			throw new CodedException(220, ex.Message);
		}
	}

	/// <summary>
	/// The accessors below return meaningful values only after D has completed; before that they
	/// hold their initial values.
	/// </summary>
	public byte[] w()
	{
		return computedDigest;
	}

	public RSS Q()
	{
		return context.i;
	}

	/// <summary>
	/// Replaces the certificate stores searched in D, so it must be called before D to have any
	/// effect.
	/// </summary>
	public void r(ObjectVector stores)
	{
		context.W = stores;
	}

	public ObjectVector C()
	{
		return certificates;
	}

	public string N()
	{
		return digestAlgorithm;
	}

	public string u()
	{
		return signatureAlgorithm;
	}

	public string K()
	{
		return context.P;
	}

	public bool a()
	{
		return context.r;
	}

	/// <summary>
	/// Sets context.r. When it is true, content parts in multipart mode pass through
	/// ToCanonicalLineEndings before they are hashed and written.
	/// </summary>
	public void D(bool value)
	{
		context.r = value;
	}

	/// <summary>
	/// When set, VerifySigner rejects any signer whose algorithm is not RSASSA-PSS, with error 192.
	/// </summary>
	public void B(bool value)
	{
		requirePss = value;
	}

	/// <summary>
	/// Consumes a chunk of the message. The multipart path always returns 0 and keeps its own
	/// buffer. The opaque path returns how many bytes of leftover plus new input the ROi parser
	/// consumed.
	/// </summary>
	public int y(byte[] data, int offset, int count)
	{
		try
		{
			if (boundary.Length > 0)
			{
				int index;
				int end = offset + count;
				byte[] part;
				// Discards the preamble through the first boundary plus the two bytes after it.
				// Until a boundary is seen, everything is kept and 0 is returned.
				if (state == StatePreamble)
				{
					buffer.B(data, offset, end);
					offset = end;
					index = buffer.Z(boundary);
					if (index < 0)
					{
						return 0;
					}
					buffer.w(0, index + boundary.Length + 2);
					state = StateContentHeaders;
				}
				// The part headers up to and including ComponentCore.gfu belong to the signed
				// content, so they are hashed and written out.
				if (state == StateContentHeaders)
				{
					buffer.B(data, offset, end);
					offset = end;
					index = buffer.Z(ComponentCore.gfu);
					if (index < 0)
					{
						return 0;
					}
					part = buffer.f(0, index + ComponentCore.gfu.Length);
					buffer.w(0, index + ComponentCore.gfu.Length);
					UpdateDigests(part);
					context.b.xF(part, 0, part.Length, false);
					state = StateContent;
				}
				if (state == StateContent)
				{
					buffer.B(data, offset, end);
					offset = end;
					index = buffer.Z(boundary);
					// With no boundary yet, the last boundary.Length + 2 bytes are held back in
					// case a boundary is split across chunks. For example, with boundary "--abc"
					// (5 bytes) and 100 buffered bytes, 93 are emitted and 7 kept.
					if (index < 0)
					{
						if (buffer.X() > boundary.Length + 2)
						{
							part = buffer.f(0, buffer.X() - (boundary.Length + 2));
							if (context.r)
							{
								part = ToCanonicalLineEndings(part);
							}
							UpdateDigests(part);
							buffer.w(0, buffer.X() - (boundary.Length + 2));
							context.b.xF(part, 0, part.Length, false);
						}
						return 0;
					}
					// The two bytes just before the boundary are excluded from the signed data.
					// Index 0 or 1 emits nothing but still moves to the signature headers.
					if (index > 1)
					{
						part = buffer.f(0, index - 2);
						if (context.r)
						{
							part = ToCanonicalLineEndings(part);
						}
						UpdateDigests(part);
						// Drops the content, the boundary and the two bytes after it, so the
						// buffer begins at the signature part's headers.
						buffer.w(0, index + boundary.Length + 2);
						context.b.xF(part, 0, part.Length, false);
					}
					state = StateSignatureHeaders;
				}
				if (state == StateSignatureHeaders)
				{
					buffer.B(data, offset, end);
					offset = end;
					index = buffer.Z(ComponentCore.gfu);
					if (index < 0)
					{
						return 0;
					}
					// Skips the signature part's headers by the found index plus 4.
					buffer.w(0, index + 4);
					state = StateSignature;
				}
				if (state == StateSignature)
				{
					buffer.B(data, offset, end);
					offset = end;
					index = buffer.Z(boundary);
					// Everything up to the closing boundary is the raw signature, which D decodes
					// later. Data after it is never read.
					if (index >= 0)
					{
						context.h = buffer.f(0, index);
						state = StateDone;
					}
				}
				return 0;
			}
			if (checkFirstChunk)
			{
				if (FdR.H(data, offset, count))
				{
					decoder = new FdF();
				}
				checkFirstChunk = false;
			}
			if (decoder != null)
			{
				data = decoder.v(data, offset, count);
				offset = 0;
				count = data.Length;
			}
			// Joins the unparsed leftover with the new bytes. Whatever ROi.Ye does not consume is
			// stored back in context.L for the next call.
			byte[] pending = new byte[context.L.Length + count];
			RMO.y(context.L, 0, pending, 0, context.L.Length);
			RMO.y(data, offset, pending, context.L.Length, count);
			int consumed = context.a.Ye(pending, 0);
			context.L = new byte[pending.Length - consumed];
			RMO.y(pending, consumed, context.L, 0, pending.Length - consumed);
			return consumed;
		}
		catch (Exception ex)
		{
			// FdY and FgX pass through unchanged. Other failures become
			// SignatureVerificationException: 447 means missing data, 304 keeps its message, and
			// anything else becomes 196.
			if (ex is FdY)
			{
				throw;
			}
			if (ex is FgX)
			{
				throw;
			}
			CodedException error = ex as CodedException;
			if (error != null && error.T() == 447)
			{
				throw new SignatureVerificationException(ex, 447, "Missing data.");
			}
			if (error != null && error.T() == 304)
			{
				throw new SignatureVerificationException(ex, 304, CodedException.P(ex));
			}
			throw new SignatureVerificationException(ex, 196, "Signature is not a correct PKCS7 signature.");
		}
	}

	/// <summary>
	/// Completes verification. It must be called once, after the last call to y.
	/// </summary>
	public void D()
	{
		try
		{
			// Flushes the tail of the 64 KiB content buffer with the final flag set, so the hashes
			// include every content byte.
			if (context.y > 0)
			{
				UpdateDigests(context.n, 0, context.y);
				context.b.xF(context.n, 0, context.y, true);
			}
			if (boundary.Length > 0)
			{
				// In multipart mode the collected signature bytes are decoded and then given to
				// the same ROi parser that the opaque path uses.
				context.h = DecodeSignature(context.h);
				context.a.u(context.h);
			}
			// Each FinishDigest call returns null for a hash that was never started, so only the
			// micalg-selected digest is non-null.
			Fdv result = VerifySignedData(context.a, owner, context.W, certificates, rawCompare, strictVerify, requirePss, FinishDigest(context.f), FinishDigest(context.v), FinishDigest(sha256), FinishDigest(sha384), FinishDigest(sha512), FinishDigest(context.e));
			digestAlgorithm = result.i;
			computedDigest = result.jfq;
			context.i = result.T;
			context.P = result.p;
			signatureAlgorithm = result.Q;
		}
		catch (Exception ex)
		{
			CodedException error = ex as CodedException;
			if (error != null)
			{
				// CodedException keeps its code and text; any other failure is reported as 196.
				throw new SignatureVerificationException(error, error.T(), error.B());
			}
			throw new SignatureVerificationException(ex, 196, CodedException.P(ex));
		}
	}

	/// <summary>
	/// Verifies a detached signature over content held in memory. All six digests are computed up
	/// front because the signer's algorithm is not known yet, and no listener is notified.
	/// </summary>
	public static Fdv Q(byte[] content, byte[] signature, ObjectVector stores, ObjectVector certificates, bool compareRaw, bool strict, bool pssRequired)
	{
		Fdv result;
		try
		{
			ROi reader = new ROi((IContentSink)null);
			reader.u(signature);
			result = VerifySignedData(reader, null, stores, certificates, compareRaw, strict, pssRequired, RaQ.L("md5", content), RaQ.L("sha1", content), RaQ.L("sha-256", content), RaQ.L("sha-384", content), RaQ.L("sha-512", content), RaQ.L("sha-224", content));
		}
		catch (Exception ex)
		{
			CodedException error = ex as CodedException;
			if (error != null)
			{
				throw new SignatureVerificationException(error, error.T(), error.B());
			}
			throw new SignatureVerificationException(ex, 196, CodedException.P(ex));
		}
		return result;
	}

	/// <summary>
	/// Checks the parsed SignedData structure and verifies a signer. The content digests are passed
	/// in, one per algorithm, and any of them may be null.
	/// </summary>
	private static Fdv VerifySignedData(ROi reader, Fdp listener, ObjectVector stores, ObjectVector certificates, bool compareRaw, bool strict, bool pssRequired, byte[] md5, byte[] sha1, byte[] sha256Digest, byte[] sha384Digest, byte[] sha512Digest, byte[] sha224Digest)
	{
		// A reader that reports no parsed object means the input ended early, which y maps to
		// "Missing data".
		if (!reader.P)
		{
			throw new SignatureVerificationException(447, "No more data.");
		}
		if (!(reader.o.b is CmsSignedDataElement))
		{
			throw new SignatureVerificationException(196, "Signature is not a correct PKCS7 signature.");
		}
		CmsSignedDataElement signedData = (CmsSignedDataElement)reader.o.b;
		// Only zero signers is rejected here, despite the message text. Any positive count
		// continues.
		if (signedData.T.f() <= 0)
		{
			throw new SignatureVerificationException(196, "Message was signed by multiple signers, or none.");
		}
		// Exactly one entry in digestAlgorithms is required; VerifySigner reads only entry 0.
		if (signedData.o.f() != 1)
		{
			throw new SignatureVerificationException(196, "Signed message contained multiple message digests, or else none.");
		}
		if (signedData.T.f() == 1)
		{
			return VerifySigner(reader, 0, listener, stores, certificates, compareRaw, strict, pssRequired, md5, sha1, sha256Digest, sha384Digest, sha512Digest, sha224Digest);
		}
		// With several signers, the first that verifies wins. If all fail, the error from signer 0
		// is thrown, not the last one.
		SignatureVerificationException firstError = null;
		for (int i = 0; i < signedData.T.f(); i++)
		{
			try
			{
				return VerifySigner(reader, i, listener, stores, certificates, compareRaw, strict, pssRequired, md5, sha1, sha256Digest, sha384Digest, sha512Digest, sha224Digest);
			}
			catch (SignatureVerificationException ex)
			{
				if (i == 0)
				{
					firstError = ex;
				}
			}
		}
		throw firstError;
	}

	/// <summary>
	/// Verifies one SignerInfo. It builds the issuer name and serial, resolves the signing
	/// certificate, picks the content digest for the declared algorithm and checks the signature.
	/// </summary>
	private static Fdv VerifySigner(ROi reader, int signerIndex, Fdp listener, ObjectVector stores, ObjectVector certificates, bool compareRaw, bool strict, bool pssRequired, byte[] md5, byte[] sha1, byte[] sha256Digest, byte[] sha384Digest, byte[] sha512Digest, byte[] sha224Digest)
	{
		Fdv result;
		try
		{
			result = new Fdv();
			CmsSignedDataElement signedData = (CmsSignedDataElement)reader.o.b;
			RXp digestAlgorithmId = (RXp)signedData.o.L(0);
			RXw signerInfo = (RXw)signedData.T.L(signerIndex);
			// The signer's digest algorithm must equal the single one declared in SignedData,
			// otherwise error 220.
			if (!StringEqualsProxy.Q<string, string>(signerInfo.Q.x.R, digestAlgorithmId.x.R, 75, 113))
			{
				throw new SignatureVerificationException(220, "Mismatch in message digest algorithm information.");
			}
			result.Q = AlgorithmOidTable.B(signerInfo.i.x.R);
			// For RSASSA-PSS, the salt length comes from the PSS parameters. For other algorithms
			// it stays -1.
			bool isPss = StringEqualsProxy.Q<string, string>(signerInfo.i.x.R, "1.2.840.113549.1.1.10", 808, 786);
			int saltLength = -1;
			if (isPss)
			{
				PssParametersElement pssParameters = (PssParametersElement)signerInfo.i.iha;
				saltLength = pssParameters.G.H;
			}
			else if (pssRequired)
			{
				throw new CodedException(192, "S/MIME message was not signed with RSASSA-PSS.");
			}
			// Accepts rsaEncryption, the PKCS#1 v1.5 RSA-with-hash OIDs (MD5, SHA-1,
			// SHA-256/384/512/224) or PSS; anything else gives error 220.
			if (!(StringEqualsProxy.Q<string, string>(signerInfo.i.x.R, "1.2.840.113549.1.1.1", 569, 515) || StringEqualsProxy.Q<string, string>(signerInfo.i.x.R, "1.2.840.113549.1.1.4", 812, 790) || StringEqualsProxy.Q<string, string>(signerInfo.i.x.R, "1.2.840.113549.1.1.5", 110, 84) || StringEqualsProxy.Q<string, string>(signerInfo.i.x.R, "1.2.840.113549.1.1.11", 473, 483) || StringEqualsProxy.Q<string, string>(signerInfo.i.x.R, "1.2.840.113549.1.1.12", 966, 1020) || StringEqualsProxy.Q<string, string>(signerInfo.i.x.R, "1.2.840.113549.1.1.13", 600, 610) || StringEqualsProxy.Q<string, string>(signerInfo.i.x.R, "1.2.840.113549.1.1.14", 165, 159) || isPss))
			{
				throw new SignatureVerificationException(220, "Message digest was encrypted with unknown algorithm.");
			}
			byte[] serial = signerInfo.t.A.t;
			string serialHex = ResultColumn.F<string>(new Asn1Codec.BigNumber(1, serial).vi(16), 584, 'ɵ');
			// Left-pads the hex serial with zeros to two digits per serial byte. For example,
			// bytes 00 1A give "1a", which is padded to "001a".
			for (int i = aR.h<string>(serialHex, ']', '8'); i < serial.Length * 2; i++)
			{
				serialHex = TwoPartConcatProxy.B<string, string>("0", serialHex, 'Ƚ', 557);
			}
			byte[] encryptedDigest = signerInfo.ihh.t;
			ObjectVector rdns = (ObjectVector)signerInfo.t.h.v.K;
			string issuer = "";
			// Builds the issuer as "name=value" pairs joined by ", " in encoded order. BMPString
			// values (tag 30) are read as UTF-16BE, and values containing a comma are wrapped in
			// quotes.
			for (int i = 0; i < rdns.v(); i++)
			{
				RelativeDistinguishedNameElement rdn = (RelativeDistinguishedNameElement)rdns.r(i);
				ObjectVector rdnAttributes = (ObjectVector)rdn.K;
				for (int k = 0; k < rdnAttributes.v(); k++)
				{
					AttributeTypeAndValueElement rdnAttribute = (AttributeTypeAndValueElement)rdnAttributes.r(k);
					string name = rdnAttribute.q.R;
					string value;
					if (rdnAttribute.V.x == 30)
					{
						value = TextByteUtil.BO(rdnAttribute.V.t, "UTF-16BE");
					}
					else
					{
						value = TextByteUtil.Hi(rdnAttribute.V.t);
					}
					if (MelmeTro.OdataOps.DeleteTable.t<string, string>(value, ",", 860, 790) >= 0)
					{
						value = RvB.J<string, string, string>("\"", value, "\"", '\u0096', 160);
					}
					// Replaces the attribute OID or name with the RSv.f mapping whenever one
					// exists.
					if (RSv.f(name) != null)
					{
						name = RSv.f(name);
					}
					issuer = EkR.f(
						new string[5]
						{
							issuer,
							aR.h<string>(issuer, '˟', 'ʺ') > 0 ? ", " : "",
							name,
							"=",
							value
						}
					, 'δ', 914);
				}
			}
			if (listener != null)
			{
				// Lets the listener see the signer's issuer and serial before the certificate
				// lookup, for example to fill a store.
				listener.nW(issuer, serialHex);
			}
			RSS certificate = null;
			// Store lookup runs in three passes: an exact match on DP issuer and AD serial, then
			// the first store whose DJ is "*" and that resolves the certificate through Q, and
			// finally store 0 as a fallback.
			if (stores != null && stores.v() > 0)
			{
				for (int i = 0; i < stores.v(); i++)
				{
					certificate = (RSS)stores.r(i);
					if (certificate != null && StringEqualsProxy.Q<string, string>(certificate.DP(), issuer, 583, 637) && StringEqualsProxy.Q<string, string>(ResultColumn.F<string>(certificate.AD(), 352, 'ŝ'), ResultColumn.F<string>(serialHex, 911, 'β'), 820, 782))
					{
						break;
					}
					certificate = null;
				}
				if (certificate == null)
				{
					for (int i = 0; i < stores.v(); i++)
					{
						certificate = (RSS)stores.r(i);
						if (certificate != null && StringEqualsProxy.Q<string, string>(certificate.DJ(), "*", 992, 986))
						{
							try
							{
								certificate.Q(issuer, serialHex);
								break;
							}
							catch (Exception)
							{
								// A wildcard store that fails to resolve the certificate ends
								// verification with 201 instead of moving on to the next store.
								throw new SignatureVerificationException(201, RvB.J<string, string, string>("The certificate was not found in the specified store. The expected certificate's serial number is: ", serialHex, ".", 'Ŋ', 380));
							}
						}
						else
						{
							certificate = null;
						}
					}
				}
				if (certificate == null)
				{
					certificate = (RSS)stores.r(0);
				}
			}
			RXR signerCertificate = null;
			// Without stores, ComponentCore.gfr is used. Empty or null bytes switch to the
			// certificates embedded in the message.
			byte[] certificateBytes = certificate != null ? certificate.DA() : ComponentCore.gfr;
			if (certificateBytes != null && certificateBytes.Length != 0)
			{
				signerCertificate = new RXR();
				signerCertificate.u(certificateBytes);
				// A supplied certificate whose serial differs from the signer's is rejected, even
				// when it came from the store-0 fallback.
				if (!S(signerCertificate.Q.T.t, serial))
				{
					throw new SignatureVerificationException(201, RvB.J<string, string, string>("The certificate specified does not match the signature. The expected certificate's serial number is: ", serialHex, ".", '̭', 795));
				}
			}
			else
			{
				if (signedData.t.f() == 0)
				{
					throw new SignatureVerificationException(198, RvB.J<string, string, string>("A certificate was not provided, and was not included in the signed message. The expected certificate's serial number is: ", serialHex, ".", 'υ', 1011));
				}
				// The first embedded certificate whose serial matches becomes the signer. Each
				// embedded certificate after it is added to certificates as an RSS; certificates
				// before it are not added.
				for (int i = 0; i < signedData.t.f(); i++)
				{
					RXL choice = (RXL)signedData.t.L(i);
					RXR candidate;
					if (choice.j != null)
					{
						candidate = (RXR)choice.j;
					}
					else if (choice.e != null)
					{
						candidate = (RXR)choice.e.T.j;
					}
					else
					{
						throw new SignatureVerificationException(196, "Signed content contained an empty certificate.");
					}
					if (signerCertificate == null)
					{
						if (S(candidate.Q.T.t, serial))
						{
							signerCertificate = candidate;
							certificateBytes = signerCertificate.u();
						}
					}
					else
					{
						ListAddProxy.R<object, ArrayList>(certificates, new RSS(candidate.u()), 661, 758);
					}
				}
				if (signerCertificate == null)
				{
					throw new SignatureVerificationException(201, RvB.J<string, string, string>("Could not find a certificate matching the signature. The expected certificate's serial number is: ", serialHex, ".", '¼', 138));
				}
			}
			ROu publicKey = (ROu)signerCertificate.Q.ihe.ihc;
			byte[] decryptedDigest = null;
			// The decrypted block is needed only for the raw byte comparison further down.
			if (compareRaw && !isPss)
			{
				decryptedDigest = FdL.T(encryptedDigest, publicKey.w.t, publicKey.F.t);
			}
			// Picks the precomputed content digest for the declared OID. For an OID not listed
			// here, result.i and result.jfq keep their Fdv defaults.
			if (StringEqualsProxy.Q<string, string>(digestAlgorithmId.x.R, "1.2.840.113549.2.5", 214, 236))
			{
				result.i = "md5";
				result.jfq = md5;
			}
			else if (StringEqualsProxy.Q<string, string>(digestAlgorithmId.x.R, "1.3.14.3.2.26", 341, 367))
			{
				result.i = "sha1";
				result.jfq = sha1;
			}
			else if (StringEqualsProxy.Q<string, string>(digestAlgorithmId.x.R, "2.16.840.1.101.3.4.2.1", 737, 731))
			{
				result.i = "sha-256";
				result.jfq = sha256Digest;
			}
			else if (StringEqualsProxy.Q<string, string>(digestAlgorithmId.x.R, "2.16.840.1.101.3.4.2.2", 519, 573))
			{
				result.i = "sha-384";
				result.jfq = sha384Digest;
			}
			else if (StringEqualsProxy.Q<string, string>(digestAlgorithmId.x.R, "2.16.840.1.101.3.4.2.3", 932, 926))
			{
				result.i = "sha-512";
				result.jfq = sha512Digest;
			}
			else if (StringEqualsProxy.Q<string, string>(digestAlgorithmId.x.R, "2.16.840.1.101.3.4.2.4", 893, 839))
			{
				result.i = "sha-224";
				result.jfq = sha224Digest;
			}
			byte[] contentDigest = TextByteUtil.J(result.jfq);
			byte[] signedDigest;
			// Without signed attributes, the signature covers the content digest directly.
			if (!signerInfo.R.gdy)
			{
				signedDigest = contentDigest;
			}
			else
			{
				byte[] authenticatedAttributes = signerInfo.R.u();
				// Signed attributes are hashed with the DER SET tag 0x31 in place of their
				// implicit [0] tag, so the signature covers that re-tagged encoding.
				authenticatedAttributes[0] = 49;
				signedDigest = ComputeDigest(authenticatedAttributes, digestAlgorithmId.x.R);
				bool digestFound = false;
				for (int i = 0; i < signerInfo.R.f(); i++)
				{
					AttributeElement attribute = (AttributeElement)signerInfo.R.L(i);
					// The messageDigest attribute must carry exactly one value equal to the
					// content digest. Missing it, or having any other count, is error 196.
					if (StringEqualsProxy.Q<string, string>(attribute.n.R, "1.2.840.113549.1.9.4", 183, 141))
					{
						ElementSet digestValues = (ElementSet)attribute.i;
						if (digestValues.f() != 1)
						{
							throw new SignatureVerificationException(196, "Could not find Message Digest in authenticatedAttributes.");
						}
						OctetString messageDigest = new OctetString();
						messageDigest.u(((BerElement)digestValues.L(0)).u());
						if (!S(messageDigest.t, contentDigest))
						{
							throw new SignatureVerificationException(196, "Message digest mismatch in signature.");
						}
						digestFound = true;
					}
					else if (StringEqualsProxy.Q<string, string>(attribute.n.R, "1.2.840.113549.1.9.15", 468, 494))
					{
						ElementSet capabilityValues = (ElementSet)attribute.i;
						if (capabilityValues.f() >= 1)
						{
							result.p = ParseCapabilities(((BerElement)capabilityValues.L(0)).t);
						}
					}
				}
				if (!digestFound)
				{
					throw new SignatureVerificationException(196, "Unable to find message digest in signature.");
				}
			}
			if (compareRaw && !isPss)
			{
				// Raw comparison accepts either a decrypted block equal to the digest or a
				// DigestInfo whose inner digest is equal.
				if (!S(signedDigest, decryptedDigest))
				{
					DigestInfoElement digestInfo = new DigestInfoElement();
					digestInfo.u(decryptedDigest);
					byte[] innerDigest = ((BerElement)digestInfo.w).t;
					if (!S(signedDigest, innerDigest))
					{
						throw new SignatureVerificationException(196, "Signature is not valid!");
					}
				}
			}
			else
			{
				RSAParameters parameters = default(RSAParameters);
				parameters.Exponent = publicKey.F.t;
				parameters.Modulus = publicKey.w.t;
				string hashName = AlgorithmOidTable.T(digestAlgorithmId.x.R);
				// Otherwise the RSA public key verifies the signature through EZd.v, using the
				// same hash name for the message and PSS, the salt length and the strict flag.
				if (!EZd.v(parameters, encryptedDigest, signedDigest, hashName, isPss, hashName, saltLength, strict))
				{
					throw new SignatureVerificationException(196, "Signature is not valid!");
				}
			}
			// Only a fully verified signer gets its certificate recorded in result.T.
			result.T = new RSS(certificateBytes);
		}
		catch (Exception ex)
		{
			CodedException error = ex as CodedException;
			if (error != null)
			{
				throw new SignatureVerificationException(error, error.T(), error.B());
			}
			throw new SignatureVerificationException(ex, 196, CodedException.P(ex));
		}
		return result;
	}

	/// <summary>
	/// Walks concatenated BER elements and turns each one into a name through RSv.fI. It returns
	/// them unique, in first-seen order, joined by commas; for example, A, B, A gives "A,B".
	/// </summary>
	private static string ParseCapabilities(byte[] data)
	{
		ObjectVector names = new ObjectVector();
		while (data.Length > 0)
		{
			BerEncodingBuffer element = new BerEncodingBuffer(data);
			element.tJ();
			// Stops at the first element without bit 16 in element.i(), or one whose stated size
			// runs past the remaining data.
			if ((element.i() & 16) != 16)
			{
				break;
			}
			if (element.tL() + element.BC > data.Length)
			{
				break;
			}
			byte[] current = new byte[element.tL() + element.BC];
			byte[] rest = new byte[data.Length - current.Length];
			RMO.y(data, 0, current, 0, current.Length);
			RMO.y(data, current.Length, rest, 0, rest.Length);
			data = rest;
			element = new BerEncodingBuffer(current);
			element.S();
			string name = RSv.fI(element.WS());
			bool exists = false;
			for (int i = 0; i < names.v(); i++)
			{
				if (EwT.t<object, object>(names.r(i), name, 571, 518))
				{
					exists = true;
					break;
				}
			}
			if (!exists)
			{
				ListAddProxy.R<object, ArrayList>(names, name, 526, 621);
			}
		}
		string list = "";
		for (int i = 0; i < names.v(); i++)
		{
			if (i == 0)
			{
				list = ConcatProxy.K<object, object>(list, names.r(i), 'Ϗ', 'ΰ');
			}
			else
			{
				list = StringConcatProxy.K<object, object, object>(list, ",", names.r(i), '*', 122);
			}
		}
		return list;
	}

	/// <summary>
	/// Buffers content in the 64 KiB context.n. When the new bytes would reach or exceed its size,
	/// the buffer and the new bytes are hashed and written together as one block. For example,
	/// 65000 buffered plus 536 incoming flushes 65536 bytes.
	/// </summary>
	public void Ix(byte[] data, int offset, int count)
	{
		if (context.y + count >= context.n.Length)
		{
			byte[] combined = new byte[context.y + count];
			RMO.y(context.n, 0, combined, 0, context.y);
			RMO.y(data, offset, combined, context.y, count);
			UpdateDigests(combined, 0, combined.Length);
			context.b.xF(combined, 0, combined.Length, false);
			context.y = 0;
		}
		else
		{
			RMO.y(data, offset, context.n, context.y, count);
			context.y += count;
		}
	}

	/// <summary>
	/// Reads micalg and boundary from the Content-Type parameters after the first ';'. Later
	/// Content-Type headers only fill values still empty, and scanning stops once both pass the
	/// aR.h &gt; 0 test.
	/// </summary>
	private void ParseContentType(string headers, string[] micalg, string[] boundaryValue)
	{
		boundaryValue[0] = "";
		micalg[0] = "";
		ObjectVector headerList = new ObjectVector();
		RjM.w(headerList, headers);
		for (int i = 0; i < headerList.v(); i++)
		{
			RLj header = (RLj)headerList.i(i);
			if (header.w("Content-Type"))
			{
				if (!(aR.h<string>(micalg[0], 'ƾ', 'Ǜ') > 0 && aR.h<string>(boundaryValue[0], 'ň', 'ĭ') > 0))
				{
					string value = header.v();
					int separator = StringIndexOfProxy.V<string>(value, ';', 'Ί', 967);
					if (separator > 0)
					{
						ObjectVector parameters = (ObjectVector)RLw.E(SE.V<string>(TextByteUtil.BI(value, separator + 1), 533, 549));
						if (aR.h<string>(micalg[0], 'Ü', '¹') <= 0)
						{
							micalg[0] = RLw.C(parameters, "micalg");
						}
						if (aR.h<string>(boundaryValue[0], '\u0001', 'd') <= 0)
						{
							boundaryValue[0] = RLw.C(parameters, "boundary");
						}
					}
				}
				if (aR.h<string>(micalg[0], 'ź', 'ğ') > 0 && aR.h<string>(boundaryValue[0], 'ʙ', '˼') > 0)
				{
					break;
				}
			}
		}
	}

	private static bool IsWhitespace(char value)
	{
		return value == ' ' || value == '\t';
	}

	/// <summary>
	/// Compares byte arrays by content. Two nulls are equal, a single null is never equal, and
	/// different lengths fail before any byte is compared.
	/// </summary>
	public static bool S(byte[] first, byte[] second)
	{
		if (first == null && second == null)
		{
			return true;
		}
		if (first == null || second == null)
		{
			return false;
		}
		if (first.Length != second.Length)
		{
			return false;
		}
		for (int i = 0; i < first.Length; i++)
		{
			if (first[i] != second[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Hashes data with the algorithm named for the OID through AlgorithmOidTable.T, wrapping any
	/// crypto failure in CodedException.
	/// </summary>
	private static byte[] ComputeDigest(byte[] data, string algorithmOid)
	{
		try
		{
			return RaQ.L(AlgorithmOidTable.T(algorithmOid), data);
		}
		catch (System.Security.Cryptography.CryptographicException ex)
		{
			throw new CodedException(ex);
		}
	}

	/// <summary>
	/// Looks only at the first 5000 bytes. The range 43 to 122 spans '+' to 'z', and any byte
	/// outside it that is not space, tab, CR or LF sends the data through TextByteUtil.J instead of
	/// TextByteUtil.u.
	/// </summary>
	private static byte[] DecodeSignature(byte[] data)
	{
		int limit = 5000;
		if (data.Length < 5000)
		{
			limit = data.Length;
		}
		for (int i = 0; i < limit; i++)
		{
			if ((data[i] < 43 && data[i] != 32 && data[i] != 13 && data[i] != 10 && data[i] != 9) || data[i] > 122)
			{
				return TextByteUtil.J(data);
			}
		}
		return TextByteUtil.u(data);
	}

	private void UpdateDigests(byte[] data)
	{
		UpdateDigests(data, 0, data.Length);
	}

	/// <summary>
	/// Feeds the same range to every active hash. Any failure becomes coded error 220.
	/// </summary>
	private void UpdateDigests(byte[] data, int offset, int count)
	{
		try
		{
			if (context.f != null)
			{
				ETd.W<System.Security.Cryptography.HashAlgorithm>(context.f, data, offset, count, data, 0, '\u001F', 26);
			}
			if (context.v != null)
			{
				ETd.W<System.Security.Cryptography.HashAlgorithm>(context.v, data, offset, count, data, 0, 'ʯ', 682);
			}
			if (sha256 != null)
			{
				ETd.W<System.Security.Cryptography.HashAlgorithm>(sha256, data, offset, count, data, 0, 'ͫ', 878);
			}
			if (sha384 != null)
			{
				ETd.W<System.Security.Cryptography.HashAlgorithm>(sha384, data, offset, count, data, 0, '΅', 896);
			}
			if (sha512 != null)
			{
				ETd.W<System.Security.Cryptography.HashAlgorithm>(sha512, data, offset, count, data, 0, 'o', 106);
			}
			if (context.e != null)
			{
				context.e.TransformBlock(data, offset, count, data, 0);
			}
		}
		catch (Exception)
		{
			throw new CodedException(220, "Unable to calculate message digest.");
		}
	}

	/// <summary>
	/// Finishes a hash with an empty final block and returns its value, or null if the hash was
	/// never started.
	/// </summary>
	private byte[] FinishDigest(System.Security.Cryptography.HashAlgorithm hash)
	{
		if (hash == null)
		{
			return null;
		}
		try
		{
			RYO.l<System.Security.Cryptography.HashAlgorithm>(hash, new byte[0], 0, 0, 'v', 112);
		}
		catch (Exception)
		{
			throw new CodedException(220, "Unable to calculate message digest.");
		}
		return EZd.yP(hash);
	}

	/// <summary>
	/// Null or empty input is returned as is. Otherwise the bytes are passed through
	/// ByteArrayBuilder.J with ComponentCore.gft and then with CR CR LF, each paired with
	/// ComponentCore.U.
	/// </summary>
	private static byte[] ToCanonicalLineEndings(byte[] data)
	{
		if (data == null || data.Length <= 0)
		{
			return data;
		}
		ByteArrayBuilder converter = new ByteArrayBuilder();
		converter.J(data);
		converter.J(ComponentCore.gft, ComponentCore.U);
		byte[] doubled = new byte[3];
		doubled[0] = 13;
		doubled[1] = 13;
		doubled[2] = 10;
		converter.J(doubled, ComponentCore.U);
		return converter.D();
	}
}
}
