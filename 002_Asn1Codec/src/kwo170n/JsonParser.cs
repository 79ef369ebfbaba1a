/*
 * Builds and holds protected-header data for signed or encrypted tokens, derives keys from
 * passwords, and computes Poly1305 MACs, with some shared constants. RZw keeps each standard
 * header value (typ, cty, crit, kid, jku, jwk, x5u, x5t, x5t#S256, x5c, iv, tag) and any custom
 * parameters in its own buffer. ToString turns them into one serialized header unless a
 * pre-encoded header was stored, which then takes precedence. KeyDerivationComponent checks its
 * settings, then runs PBKDF2 or a second derivation routine and keeps the derived key for reading
 * raw or encoded. RZB reads a stream, file or byte array in chunks into a Poly1305 state machine,
 * reports progress to an optional listener, and caches the 128-bit tag.
 */
namespace kwo170n
{
  using System;
  using System.Collections;
  
  
  /// <summary>
  /// Abstract header model whose subclasses add their own parameters through Vx; every value lives
  /// in a buffer that counts as unset while its O() is zero, and the constructor creates all
  /// buffers before ResetFields empties them.
  /// </summary>
  internal abstract class RZw : Asn1Codec.KeyBase
  {
    
    private GrowableByteBuffer critical;
    
    private GrowableByteBuffer jsonWebKey;
    
    private GrowableByteBuffer jwkSetUrl;
    
    private GrowableByteBuffer keyId;
    
    private GrowableByteBuffer certChain;
    
    private GrowableByteBuffer certThumbprint;
    
    private GrowableByteBuffer certUrl;
    
    private GrowableByteBuffer encodedHeader;
    
    /// <summary>
    /// Names checked by Bx against the names listed in headerParts.v.
    /// </summary>
    private Fpv understoodParams;
    
    internal int Q;
    
    internal RZn iru;
    
    internal int xx;
    
    private EdZ.F headerParts;
    
    protected internal abstract void Vx(ObjectVector headers);
    
    public RZw()
    {
	    GrowableByteBuffer local0 = new GrowableByteBuffer();
	    this.headerParts.R = local0;
	    this.critical = new GrowableByteBuffer();
	    this.jsonWebKey = new GrowableByteBuffer();
	    this.jwkSetUrl = new GrowableByteBuffer();
	    this.keyId = new GrowableByteBuffer();
	    GrowableByteBuffer local1 = new GrowableByteBuffer();
	    this.headerParts.drh = local1;
	    this.certChain = new GrowableByteBuffer();
	    this.certThumbprint = new GrowableByteBuffer();
	    GrowableByteBuffer local2 = new GrowableByteBuffer();
	    this.headerParts.h = local2;
	    this.certUrl = new GrowableByteBuffer();
	    GrowableByteBuffer local3 = new GrowableByteBuffer();
	    this.headerParts.J = local3;
	    GrowableByteBuffer local4 = new GrowableByteBuffer();
	    this.headerParts.G = local4;
	    this.encodedHeader = new GrowableByteBuffer();
	    ObjectVector local5 = new ObjectVector();
	    this.headerParts.I = local5;
	    Fpv local6 = new Fpv();
	    this.headerParts.v = local6;
	    this.understoodParams = new Fpv();
	    // ResetFields runs only after every buffer and list above exists, because it calls D() or
	    // C() on each of them.
	    this.ResetFields();
    }
    
    public void w(string cty)
    {
	    this.headerParts.R.m(cty);
    }
    
    public String T()
	{
		return System.Convert.ToString(this.headerParts.R.i());
	}
    
    public void P(string crit)
    {
	    this.critical.m(crit);
    }
    
    public String B()
	{
		return ((string)this.critical.i());
	}
    
    public void T(string jwk)
    {
	    this.jsonWebKey.m(jwk);
    }
    
    public String L()
	{
		return ((string) this.jsonWebKey.i());
	}
    
    public void C(string jku)
    {
	    this.jwkSetUrl.m(jku);
    }
    
    public String u()
	{
		return ((string) this.jwkSetUrl.i());
	}
    
    public void D(string kid)
    {
	    this.keyId.m(kid);
    }
    
    public String v()
	{
		return ((string) this.keyId.i());
	}
    
    public void L(string typ)
    {
	    this.headerParts.drh.m(typ);
    }
    
    public String J()
	{
		return System.Convert.ToString(this.headerParts.drh.i());
	}
    
    public void K(string x5c)
    {
	    this.certChain.m(x5c);
    }
    
    public String N()
	{
		return ((string) this.certChain.i());
	}
    
    public void r(string x5t)
    {
	    this.certThumbprint.m(x5t);
    }
    
    public String C()
	{
		return ((string) this.certThumbprint.i());
	}
    
    public void y(string x5t256)
    {
	    this.headerParts.h.m(x5t256);
    }
    
    public String O()
	{
		return ((string) this.headerParts.h.i());
	}
    
    public void X(string x5u)
    {
	    this.certUrl.m(x5u);
    }
    
    public String K()
	{
		return System.Convert.ToString(this.certUrl.i());
	}
    
    public void J(byte[] iv)
    {
	    this.headerParts.J.SR(iv);
    }
    
    public byte[] g()
	{
		return ((byte[]) this.headerParts.J.w());
	}
    
    public void Z(byte[] tag)
    {
	    this.headerParts.G.SR(tag);
    }
    
    public byte[] H()
	{
		return ((byte[]) this.headerParts.G.w());
	}
    
    public void wF(string encPayload)
    {
	    this.encodedHeader.m(encPayload);
    }
    
    public String r()
	{
		return ((string) this.encodedHeader.i());
	}
    
    /// <summary>
    /// Public reset: empties every header buffer, the custom parameter list and both name lists
    /// through ResetFields.
    /// </summary>
    public void BT()
    {
	    this.ResetFields();
    }
    
    /// <summary>
    /// Appends one custom parameter to headerParts.I; ToString writes these after all standard
    /// entries, in the order they were added.
    /// </summary>
    public void T(string attr, string val, int kind)
    {
	    RZw.O(this.headerParts.I, attr, val, kind);
    }
    
    public ObjectVector BB()
	{
		return this.headerParts.I;
	}
    
    /// <summary>
    /// Replaces the custom parameter list. RXH.a is applied to headerParts.I first, as in
    /// ResetFields, then every entry of hdr is appended in its original order.
    /// </summary>
    public void ww(ObjectVector hdr)
    {
	    RXH.a<System.Collections.ArrayList>(this.headerParts.I, 800, 860);
	    for (int i = 0; (i < hdr.v()); i++)
	    {
		    ListAddProxy.R<object, System.Collections.ArrayList>(this.headerParts.I, hdr.r(i), 212, 183);
	    }
    }
    
    /// <summary>
    /// True only if every name in headerParts.v is found in understoodParams, where a negative
    /// result from D marks a missing one; an empty headerParts.v gives true.
    /// </summary>
    public bool Bx()
	{
		if ((this.headerParts.v.r() > 0))
	    {
		    for (int i = 0; (i < this.headerParts.v.r()); i++)
		    {
			    if ((this.understoodParams.D(this.headerParts.v.w(i)) < 0))
			    {
				    return false;
			    }
		    }
	    }
	    return true;
    }
    
    public override String ToString()
	{
		// A stored pre-encoded header wins: it is run through Fnp.J and returned, and no other
		// field is serialized.
		if ((this.encodedHeader.O() > 0))
	    {
		    GrowableByteBuffer m1 = new GrowableByteBuffer();
		    Fnp.J(this.encodedHeader.i(), m1);
		    return m1.i();
	    }
	    ObjectVector m2 = new ObjectVector();
	    // The subclass adds its own entries first, so they come before the standard names in the
	    // output.
	    this.Vx(m2);
	    if ((this.headerParts.drh.O() > 0))
	    {
		    // Each standard entry is added only when its buffer is non-empty, in this fixed order;
		    // crit is added with kind 1 and the rest with kind 2.
		    RZw.O(m2, "typ", this.headerParts.drh.i(), 2);
	    }
	    if ((this.headerParts.R.O() > 0))
	    {
		    RZw.O(m2, "cty", this.headerParts.R.i(), 2);
	    }
	    if ((this.critical.O() > 0))
	    {
		    RZw.O(m2, "crit", this.critical.i(), 1);
	    }
	    if ((this.keyId.O() > 0))
	    {
		    RZw.O(m2, "kid", this.keyId.i(), 2);
	    }
	    if ((this.jwkSetUrl.O() > 0))
	    {
		    RZw.O(m2, "jku", this.jwkSetUrl.i(), 2);
	    }
	    if ((this.jsonWebKey.O() > 0))
	    {
		    RZw.O(m2, "jwk", this.jsonWebKey.i(), 2);
	    }
	    if ((this.certUrl.O() > 0))
	    {
		    RZw.O(m2, "x5u", this.certUrl.i(), 2);
	    }
	    if ((this.certThumbprint.O() > 0))
	    {
		    RZw.O(m2, "x5t", this.certThumbprint.i(), 2);
	    }
	    if ((this.headerParts.h.O() > 0))
	    {
		    RZw.O(m2, "x5t#S256", this.headerParts.h.i(), 2);
	    }
	    if ((this.certChain.O() > 0))
	    {
		    RZw.O(m2, "x5c", this.certChain.i(), 2);
	    }
	    if ((this.headerParts.J.O() > 0))
	    {
		    GrowableByteBuffer m3 = new GrowableByteBuffer();
		    // The iv and tag buffers hold raw bytes, so the whole length reported by O() is
		    // converted by Fnp.C into text before being added as a string value.
		    Fnp.C(this.headerParts.J.w(), 0, this.headerParts.J.O(), m3);
		    RZw.O(m2, "iv", m3.i(), 2);
	    }
	    if ((this.headerParts.G.O() > 0))
	    {
		    GrowableByteBuffer m4 = new GrowableByteBuffer();
		    Fnp.C(this.headerParts.G.w(), 0, this.headerParts.G.O(), m4);
		    RZw.O(m2, "tag", m4.i(), 2);
	    }
	    // Custom parameters keep the kind given when they were added through T(attr, val, kind).
	    for (int i = 0; (i < this.headerParts.I.v()); i++)
	    {
		    RZS m5 = ((RZS) this.headerParts.I.r(i));
		    RZw.O(m2, m5.S(), m5.P(), m5.B());
	    }
	    // The writer is opened with tv, given every collected entry as name, value and kind in
	    // list order, and closed with tL before its text is read with i().
	    Rpk m6 = new Rpk(this, this);
	    m6.tv();
	    for (int i = 0; (i < m2.v()); i++)
	    {
		    RZS m7 = ((RZS) m2.r(i));
		    m6.T(m7.S(), m7.P(), m7.B());
	    }
	    m6.tL();
	    GrowableByteBuffer m8 = new GrowableByteBuffer();
	    m8.m(m6.i());
	    return m8.i();
    }
    
    public void wU(GrowableByteBuffer outStream)
    {
	    // Writes the stored pre-encoded header unchanged when present; otherwise a string obtained
	    // from nXk.Y for this object is handed to Fnp.r together with outStream.
	    if ((this.encodedHeader.O() > 0))
	    {
		    outStream.P(this.encodedHeader.i(), this.encodedHeader.O());
	    }
	    else
	    {
		    string text = nXk.Y<object>(this, 835, '\u030E') as string;
		    Fnp.r(text, outStream);
	    }
    }
    
    /// <summary>
    /// Shared helper that wraps a name, value and kind in an RZS and appends it; used by ToString
    /// and for custom parameters, so it accepts duplicate names without checking.
    /// </summary>
    public static void O(ObjectVector list, string name, string value, int kind)
    {
	    RZS param = new RZS();
	    param.K(name);
	    param.m(value);
	    param.f(kind);
	    ListAddProxy.R<object, System.Collections.ArrayList>(list, param, 696, 731);
    }
    
    /// <summary>
    /// Empties every value buffer, applies RXH.a to the custom parameter list and clears both name
    /// lists; the constructor and BT both rely on it.
    /// </summary>
    private void ResetFields()
    {
	    this.headerParts.R.D();
	    this.critical.D();
	    this.jsonWebKey.D();
	    this.jwkSetUrl.D();
	    this.keyId.D();
	    this.headerParts.drh.D();
	    this.certChain.D();
	    this.certThumbprint.D();
	    this.headerParts.h.D();
	    this.certUrl.D();
	    this.headerParts.J.D();
	    this.headerParts.G.D();
	    this.encodedHeader.D();
	    RXH.a<System.Collections.ArrayList>(this.headerParts.I, 404, 488);
	    this.headerParts.v.C();
	    this.understoodParams.C();
    }
  }
  
  internal sealed class RZY
  {
    
    public const int T = 101;
    
    public const int B = 102;
    
    public const int x = 103;
    
    public const int L = 104;
    
    public const int d = 105;
    
    public const int u = 106;
    
    public const int v = 107;
    
    public const int J = 108;
    
    public const int A = 109;
    
    public const int Y = 110;
    
    public const int q = 111;
    
    public const int N = 112;
    
    public const int C = 113;
    
    public const int I = 114;
    
    public const int e = 115;
    
    public const int W = 116;
    
    public const int M = 201;
    
    public const int p = 202;
    
    public const int O = 203;
    
    public const int K = 204;
    
    public const int g = 205;
    
    public const int s = 206;
    
    public const int H = 207;
    
    public const int F = 208;
    
    public const int r = 301;
    
    public const int z = 302;
    
    public const int BT = 303;
    
    public const int BB = 0;
    
    public const int Bx = 1;
    
    public const int BL = 0;
    
    public const int Bd = 1;
    
    internal sealed class w
    {
      
      internal int o;
      
      internal int W;
      
      internal string h;
      
      internal string D;
      
      internal string e;
      
      internal string I;
      
      internal int r;
      
      internal System.IO.StringWriter B;
      
      internal string[] U;
      
      internal string V;

      internal w()
      {
	      return;
      }
    }
    
    /// <summary>
    /// These strings match the registered JWT claim names for issuer, subject, audience, expiry,
    /// not-before, issued-at and token ID.
    /// </summary>
    public const string irv = "DEF";
    
    public const string irw = "iss";
    
    public const string irx = "sub";
    
    public const string iry = "aud";
    
    public const string irz = "exp";
    
    public const string isa = "nbf";
    
    public const string isb = "iat";
    
    public const string isc = "jti";
  }
  
  internal sealed class RZa
  {
    
    public const int t = 131072;

    /// <summary>
    /// Splits text on "." with the Fpp tokenizer and appends each token to tokens in order, so a
    /// three-part compact token yields three entries, provided the tokenizer returns them all.
    /// </summary>
    public static void a(string text, Fpv tokens)
    {
	    Fpp parser = new Fpp();
	    parser.L(text,".");
	    parser.P(false);
	    while (parser.v())
	    {
	      tokens.C(parser.y());
	    }
	    return;
    }
    
    /// <summary>
    /// Copies the input in 128 KiB chunks until the read returns zero or less. An IOException is
    /// rethrown as CodedException code 113.
    /// </summary>
    public static void m(StreamWrapperBase input, GrowableByteBuffer output)
    {
	    var read = 0;
	    byte[] buffer = new byte[131072];
	    try
	    {
	      // Only the first read bytes of each pass are appended, so a short final read adds no
	      // stale data from earlier passes.
	      while ((read = input.jR(buffer)) > 0)
	      {
	        output.u(buffer, read);
	      }
	      return;
	    }
	    catch (System.IO.IOException ioEx)
	    {
	      throw new CodedException(113, (("An I/O exception has occurred: " + CodedException.P(ioEx))));
	    }
    }
    
    public static RZn C(RSS privKey)
    {
      // Builds a new RZn and hands it the EC parameters produced from privKey by RZk.km.
      RZn rsa = new RZn();
      // With "as", a result that is not an EcKeyParameters becomes null and is passed on to S as null.
      rsa.S(RZk.km(privKey) as EcKeyParameters);
      return rsa;
    }
  }
  
  internal sealed partial class KeyDerivationComponent : ComponentCore
  {
    
    public const int j = 0;
    
    public const int t = 1;
    
    public const int M = 0;
    
    public const int x = 1;
    
    public const int isd = 2;
    
    public const int u = 3;
    
    public const int c = 4;
    
    public const int ise = 5;
    
    public const int i = 6;
    
    public const int s = 7;
    
    public const int o = 8;
    
    public const int V = 9;
    
    /// <summary>
    /// Despite its name this buffer is also written through C(byte[] encAlgParams); it is the input
    /// checked by ValidateSettings and passed to both derivation routines.
    /// </summary>
    private GrowableByteBuffer password;
    
    private int hashAlg;
    
    private int iterationCount;
    
    private int kdfType;
    
    protected internal FEn e;
    
    private bool encodeKey;
    
    private bool allowEmptyPassword;
    
    /// <summary>
    /// keyState.K is the key length in bits and keyState.H holds the derived key in raw form.
    /// </summary>
    private Fdv.W keyState;
    
    public KeyDerivationComponent(object controls, object context) : 
      base(context)
    {
	    this.keyState = new Fdv.W();
	    this.password = new GrowableByteBuffer();
	    this.F = new GrowableByteBuffer();
	    GrowableByteBuffer local0 = new GrowableByteBuffer();
	    this.keyState.H = local0;
	    this.e = null;
	    if ((controls is FEn))
	    {
		    this.e = ((FEn) controls);
	    }
	    // Defaults: hash code 0 (HMACSHA1), 10000 iterations, a 1024-bit key, kdfType 1 (the
	    // PBKDF2 path), no key encoding and no empty password; ys then empties the password, salt
	    // and key buffers.
	    this.hashAlg = 0;
	    this.iterationCount = 10000;
	    int local1 = 1024;
	    this.keyState.K = local1;
	    this.kdfType = 1;
	    this.encodeKey = false;
	    this.allowEmptyPassword = false;
	    this.ys();
    }
    
    public void y(int hashAlgorithm)
    {
	    hashAlg = hashAlgorithm;
    }
    
    public int y()
		{
			int result = hashAlg;
			return result;
		}
    
    public void P(int kdf)
    {
	    kdfType = kdf;
    }
    
    public int P()
		{
			int result = kdfType;
			return result;
		}
    
    public void a(int iterations)
    {
	    iterationCount = iterations;
    }
    
    public int a()
		{
			int result = iterationCount;
			return result;
		}
    
    public void L(int val)
    {
      keyState.K = val;
    }
    
    public int L()
		{
			int result = keyState.K;
			return result;
		}
    
    public byte[] C()
    {
	    return ((byte[]) password.w());
    }
    
    public void C(byte[] encAlgParams)
    {
	    password.SR(encAlgParams);
    }
    
    public void m(byte[] salt)
    {
	    F.SR(salt);
    }
    
    public byte[] m()
		{
			return ((byte[]) F.w());
		}
    
    public byte[] B()
		{
			// Encoding copies the raw key and encodes the copy with Fnp.X on each call, so
			// keyState.H always stays raw and repeated calls give the same result.
			if (encodeKey)
		    {
			    GrowableByteBuffer decodedKey = new GrowableByteBuffer();
			    decodedKey.u(keyState.H.w(), keyState.H.O());
			    GrowableByteBuffer encodedKey = new GrowableByteBuffer();
			    Fnp.X(decodedKey.w(), decodedKey.O(), encodedKey);
			    return ((byte[]) encodedKey.w());
		    }
		    return ((byte[]) keyState.H.w());
		}
    
    public bool yx()
		{
			return encodeKey;
		}
    
    public void B(bool mode)
    {
	    encodeKey = mode;
    }
    
    public bool yy()
		{
			return allowEmptyPassword;
		}
    
    public void yx(bool empty)
    {
	    allowEmptyPassword = empty;
    }
    
    /// <summary>
    /// Public reset of the password, salt and derived key; hash, iteration, length and mode
    /// settings are kept.
    /// </summary>
    public void yk()
    {
	    ys();
    }
    
    /// <summary>
    /// Validation runs before any derivation, so bad settings fail with CodedException codes 116, 108 or 118
    /// and never reach the KDF.
    /// </summary>
    public void yF()
    {
	    ValidateSettings();
	    try
	    {
	      if ((kdfType == 1))
	      {
	        // On this path the key length goes to Pbkdf2Generator.i unchanged and the password is passed as
	        // bytes.
	        keyState.H.SR(new Pbkdf2Generator().i(EZd.yj(HashAlgorithmName(hashAlg)), password.w(), F.w(), this.iterationCount, this.keyState.K));
	      }
	      else
	      {
	        // Any kdfType other than 1, including 0, takes this path, which is given the key
	        // length in bytes: the default 1024 bits becomes 128, and the password is read as a
	        // string with i() rather than as bytes.
	        keyState.H.SR(RnX.q(this.iterationCount, HashAlgorithmName(hashAlg), password.i(), F.w(), this.keyState.K / 8, false));
	      }
	    }
	    catch (System.Security.Cryptography.CryptographicException cryptoEx)
	    {
	      // Library crypto failures are rethrown as CodedException code 117 with the same message.
	      throw new CodedException(117, cryptoEx.Message);
	    }
    }
    
    /// <summary>
    /// For EncodeKey and AllowEmptyPassword, a true has.a() returns the current value as text;
    /// otherwise the value from has.B() is stored and an empty string returned. Other names go to
    /// the base class.
    /// </summary>
    protected internal override string dx(RTZ has)
    {
	    if (has.y("EncodeKey"))
	    {
	      if (has.a())
	      {
	        return System.Convert.ToString(this.yx());
	      }
	      this.B(has.B());
	    }
	    else
	    {
	      if (has.y("AllowEmptyPassword"))
	      {
	        if (has.a())
	        {
	          return System.Convert.ToString(this.yy());
	        }
	        this.yx(has.B());
	      }
	      else
	      {
	        return base.dx(has);
	      }
	    }
	    return System.Convert.ToString("");
    }
    
    protected internal void ys()
    {
	    password.D();
	    F.D();
	    keyState.H.D();
    }
    
    private void ValidateSettings()
    {
	    // An empty password fails here unless allowEmptyPassword is set.
	    if ((!allowEmptyPassword && (password.O() <= 0)))
	    {
	      throw new CodedException(116, "No password specified.");
	    }
	    // The length must be a positive multiple of 8: 256 passes, while 0, 12 or a negative value
	    // fail with code 108.
	    if (((keyState.K % 8 != 0) || (keyState.K < 1)))
	    {
	      throw new CodedException(108, "Invalid key length, the value must be divisible by 8.");
	    }
	    if ((kdfType == 0))
	    {
	      // Type 0 accepts only codes 7, 8 and 9. MD5 and MD2 cap the key at 128 bits and SHA1 at
	      // 160, so the default 1024-bit length must be lowered before using type 0.
	      if (((hashAlg != 7) && (hashAlg != 8) && (hashAlg != 9)))
	      {
	        throw new CodedException(118, "Invalid hash algorithm for PBKDF1.");
	      }
	      else
	      {
	        if ((((hashAlg == 8) || (hashAlg == 9)) && (keyState.K > 128)))
	        {
	          throw new CodedException(108, "Invalid key length, the maximum value is 128.");
	        }
	        else
	        {
	          if (((hashAlg == 7) && (keyState.K > 160)))
	          {
	            throw new CodedException(108, "Invalid key length, the maximum value is 160.");
	          }
	        }
	      }
	    }
	    else
	    {
	      if ((kdfType == 1))
	      {
	        // Type 1 rejects the plain digests 7 to 9 and lets the HMAC codes 0 to 6 through;
	        // other kdfType values get no hash check here.
	        if ((((hashAlg == 7) || (hashAlg == 8)) || (hashAlg == 9)))
	        {
	          throw new CodedException(118, "Invalid hash algorithm for PBKDF2.");
	        }
	      }
	    }
    }
    
    /// <summary>
    /// Maps hash codes 0 to 6 to HMAC names and 7 to 9 to plain digest names; any other code gives
    /// an empty string.
    /// </summary>
    private string HashAlgorithmName(int hashAlgorithm)
    {
	    int alg = hashAlgorithm;
	    switch (alg)
	    {
	      case 0:
	      {
	        return "HMACSHA1";
	      }
	      
	      case 1:
	      {
	        return "HMACSHA224";
	      }
	      
	      case 2:
	      {
	        return "HMACSHA256";
	      }
	      
	      case 3:
	      {
	        return "HMACSHA384";
	      }
	      
	      case 4:
	      {
	        return "HMACSHA512";
	      }
	      
	      case 5:
	      {
	        return "HMACMD5";
	      }
	      
	      case 6:
	      {
	        return "HMACRIPEMD160";
	      }
	      
	      case 7:
	      {
	        return "SHA1";
	      }
	      
	      case 8:
	      {
	        return "MD5";
	      }
	      
	      case 9:
	      {
	        return "MD2";
	      }
	    }
	    return "";
    }
  }
  
  internal sealed class RZB : ComponentCore
  {
    
    /// <summary>
    /// The tag is 16 bytes; v() compares the cached MAC length against y() / 8 to tell raw bytes
    /// from encoded text.
    /// </summary>
    private const int MacSizeBits = 128;
    
    /// <summary>
    /// macState.W holds these states, though the code compares it with the literals 0, 1 and 2.
    /// </summary>
    private const int StateInit = 0;
    
    private const int StateReady = 1;
    
    private const int StateDone = 2;
    
    private RnQ poly1305;
    
    protected internal FEE b;
    
    protected internal StreamWrapperBase R;
    
    protected internal GrowableByteBuffer t;
    
    protected internal FpS isi;
    
    private FpS polyKey;
    
    /// <summary>
    /// totalSize is -1 when the input length could not be found, which makes J report progress as
    /// -1.
    /// </summary>
    private long totalSize;
    
    private long bytesProcessed;
    
    private bool encodeMac;
    
    private bool closeInput;
    
    internal sealed class ajy
    {
      
      internal string C;
      
      internal vd x;

      internal ajy()
      {
      }
    }
    
    private niM.ada macState;
    
    public RZB(object controls, object context) : 
      base(context)
    {
	    this.macState = new niM.ada();
	    this.poly1305 = new RnQ();
	    this.b = null;
	    this.R = null;
	    this.t = new GrowableByteBuffer();
	    this.isi = new FpS();
	    GrowableByteBuffer local0 = new GrowableByteBuffer();
	    this.macState.Q = local0;
	    this.polyKey = new FpS();
	    this.closeInput = false;
	    bool local1 = true;
	    // With macState.t true, a stream supplied through v(StreamWrapperBase) is closed after N
	    // unless this setting is changed.
	    this.macState.t = local1;
	    if ((controls is FEE))
	    {
		    this.b = ((FEE) controls);
	    }
	    this.u();
    }
    
    public byte[] S()
    {
      return ((byte[]) isi.u());
    }
    
    public void T(byte[] data)
    {
	    isi.vv(data);
    }
    
    public String D()
	{
		return ((string) t.i());
	}
    
    public void B(string relativeFilePath)
    {
	    t.m(relativeFilePath);
    }
    
    public byte[] v()
    {
	    // A cached value whose length differs from 16 bytes is taken to be already encoded.
	    bool encoded = (macState.Q.O() != (y() / 8));
	    if ((encodeMac || encoded))
	    {
	      {
		      GrowableByteBuffer cachedBytes = new GrowableByteBuffer();
		      cachedBytes.y(macState.Q.i(), macState.Q.O());
		      // The cached MAC is converted in place: a raw tag is encoded with Fnp.X when
		      // encodeMac is set, and encoded text is decoded with Fnp.T when it is not; after one
		      // conversion the length check keeps later calls from converting again.
		      if ((encodeMac && !encoded))
		      {
		        macState.Q.D();
		        Fnp.X(cachedBytes.w(), cachedBytes.O(), macState.Q);
		      }
		      else
		      {
		        if ((!encodeMac && encoded))
		        {
		          macState.Q.D();
		          Fnp.T(cachedBytes.i(), macState.Q);
		        }
		      }
	      }
	    }
	    return ((byte[]) macState.Q.w());
    }
    
    public void L(byte[] key)
    {
	    polyKey.vv(key);
    }
    
    public byte[] T()
    {
      return ((byte[]) polyKey.u());
    }
    
    public void u(bool encode)
    {
	    encodeMac = encode;
    }
    
    public bool X()
		{
			return encodeMac;
		}
    
    public int y()
		{
			int result = MacSizeBits;
			return result;
		}
    
    public void N()
    {
	    // Input is read in 256 KiB chunks, and each chunk is passed on non-final so the tag is
	    // produced only once.
	    byte[] buffer = new byte[262144];
	    int read = 0;
	    macState.Q.D();
	    OpenInputStream();
	    try
	    {
	      {
		      while ((read = R.jR(buffer)) > 0)
		      {
		        // Only the read bytes of the buffer are passed through TextByteUtil.S, and J then
		        // adds read to the progress count.
		        this.y(TextByteUtil.S(buffer, 0, read), false);
		        this.J(read);
		      }
	      }
	      // The final call finishes the MAC and leaves the 16-byte tag in macState.Q.
	      this.y(ComponentCore.gfr, true);
	    }
	    catch (System.IO.IOException ioEx)
	    {
	      throw new CodedException(104, (("An I/O exception has occurred: " + CodedException.P(ioEx))));
	    }
	    finally
	    {
	      // Runs on success and failure alike, so an input opened here does not stay open after an
	      // error.
	      CloseInputStream();
	    }
    }
    
    public byte[] y(byte[] buf, bool final)
    {
	    int bufMaxIdx = buf.Length;
	    // The cached tag is emptied on every call, so a non-final call returns whatever w() gives
	    // for an empty buffer, and only a final call returns the tag.
	    macState.Q.D();
	    // After a finished MAC the next call resets the Poly1305 state and sets it up again from
	    // the key, so one instance can compute several tags in a row.
	    if ((macState.W == 2))
	    {
	      poly1305.v();
	      macState.W = 0;
	    }
	    if ((macState.W == 0))
	    {
	      // The key length is checked only when moving out of state 0, so a key changed
	      // mid-message is not picked up until the next reset or finished tag.
	      if ((polyKey.K() != 32))
	      {
	        throw new CodedException(108, "Poly1305 requires a 32 byte key.");
	      }
	      poly1305.a(polyKey.u());
	      macState.W = 1;
	    }
	    if ((final))
	    {
	      try
	      {
	        // When W is 1 the last block goes in and the tag is taken; only this path moves the
	        // state to 2.
	        if ((macState.W == 1))
	        {
	          poly1305.E(buf, bufMaxIdx);
	          poly1305.f();
	          macState.Q.g(poly1305.N(), MacSizeBits);
	          macState.W = 2;
	        }
	      }
	      catch (System.Exception e)
	      {
	        // Any failure inside the MAC is rethrown as CodedException code 0 carrying the
	        // original text.
	        throw new CodedException(0, CodedException.P(e));
	      }
	    }
	    else
	    {
	      try
	      {
	        if ((macState.W == 1))
	        {
	          poly1305.E(buf, bufMaxIdx);
	        }
	      }
	      catch (System.Exception e)
	      {
	        throw new CodedException(0, CodedException.P(e));
	      }
	    }
	    return ((byte[]) macState.Q.w());
    }
    
    /// <summary>
    /// Public reset: clears the key, data, path and cached tag, closes an input opened by this
    /// object and returns the MAC to state 0.
    /// </summary>
    public void L()
    {
	    u();
    }
    
    /// <summary>
    /// A stream set here takes precedence over the file path and byte data the next time N runs.
    /// </summary>
    public void v(StreamWrapperBase stream)
    {
	    R = stream;
    }
    
    /// <summary>
    /// MacSize can only be read. CloseInputStreamAfterProcessing decides whether a stream supplied
    /// through v(StreamWrapperBase) is closed after N.
    /// </summary>
    protected internal override string dx(RTZ has)
    {
	    if (has.y("MacSize") && has.a())
	    {
	      return System.Convert.ToString(this.y());
	    }
	    else
	    {
	      if (has.y("CloseInputStreamAfterProcessing"))
	      {
	        if (has.a())
	        {
	          return System.Convert.ToString(macState.t);
	        }
	        macState.t = has.B();
	      }
	      else
	      {
	        return base.dx(has);
	      }
	    }
	    return System.Convert.ToString("");
    }
		
		protected internal void u()
		{
			// Resetting also sets encodeMac back to true, so v() returns the encoded tag until
			// u(false) is called.
			this.polyKey.X();
			this.isi.X();
			this.t.D();
			this.macState.Q.D();
			// Closing here uses the closeInput flag from the last open, so a supplied stream is
			// closed only if macState.t allowed it.
			this.CloseInputStream();
			this.totalSize = 0L;
			this.bytesProcessed = 0L;
			this.macState.W = 0;
			this.encodeMac = true;
			this.poly1305.y();
		}
    
    private void OpenInputStream()
    {
	    // The input source is chosen in this order: a stream set through v(StreamWrapperBase), then the file
	    // path in t, then the bytes in isi. Streams opened here are always closed afterwards. A
	    // supplied stream is closed only if macState.t is set.
	    totalSize = bytesProcessed = 0;
	    closeInput = false;
	    bool fileMode = false;
	    {
	      if ((R == null))
	      {
	        closeInput = true;
	        if ((t.O() > 0))
	        {
	          fileMode = true;
	          try
	          {
	            R = new RiX(t.i());
	          }
	          catch (System.IO.FileNotFoundException ioEx)
	          {
	            throw new CodedException(305, ("An I/O exception has occurred: " + CodedException.P(ioEx)));
	          }
	        }
	        else
	        {
	          R = new RiB(isi.u());
	        }
	      }
	      else
	      {
	        closeInput = macState.t;
	      }
	      try
	      {
	        if (fileMode)
	        {
	          // In file mode the size comes from the path; otherwise it is asked of the stream,
	          // and any I/O failure leaves totalSize at -1.
	          totalSize = Fnp.S(t.i());
	        }
	        else
	        {
	          totalSize = R.bh();
	        }
	      }
	      catch (System.IO.IOException)
	      {
	        totalSize = -1;
	      }
	    }
    }
    
    private void CloseInputStream()
    {
	    try
	    {
	      if (closeInput && (R != null))
	      {
	        R.bF();
	        // Clearing R makes the next N reopen its input from the path or bytes instead of
	        // reusing a closed stream.
	        R = null;
	      }
	    }
	    catch (System.IO.IOException)
	    {
	      // A failure while closing the input is rethrown as CodedException code 304.
	      throw new CodedException(304, "Error writing data.");
	    }
    }
    
    public void J(long read)
    {
		// Reads of zero or less are ignored and send no progress event.
		if (!(read <= 0L))
	    {
	      bytesProcessed += read;
	      int progress = -1;
	      if ((totalSize > 0L))
	      {
	        // Percent is done and capped at 100: with totalSize 1000 and bytesProcessed 250 this
	        // gives 25, and if more bytes arrive than expected, 1200 of 1000 still reports 100.
	        progress = ((int) ((bytesProcessed * 100L) / totalSize));
	        if ((progress > 100))
	        {
	          progress = 100;
	        }
	      }
	      P(bytesProcessed, progress);
	    }
    }
    
    /// <summary>
    /// Events are sent only when a listener of type FEE was given to the constructor; otherwise
    /// they are dropped.
    /// </summary>
    public override void YI(int progress, string msg)
    {
	    if ((b != null))
	    {
	      b.pF(progress, msg);
	    }
    }
    
    public void P(long bytesSoFar, int progress)
    {
	    if ((b != null))
	    {
	      b.pV(bytesSoFar, progress);
	    }
    }
  }
  
  internal sealed class RZO : RuQ
  {
    
    /// <summary>
    /// Passes 5 to the RuQ base and then sets u(128).
    /// </summary>
    public RZO(object controls, object context) : 
      base(controls, context, 5)
    {
	    this.u(128);
    }
  }
  
  internal sealed class RZX : RuQ
  {
    
    /// <summary>
    /// Passes 6 to the RuQ base and then sets u to 2048, written as 128 * 16.
    /// </summary>
    public RZX(object controls, object context) : 
      base(controls, context, 6)
    {
	    this.u((128 * 16));
    }
    
    internal sealed class ajz
    {
      
      internal System.Web.HttpResponse w;

      internal ajz()
      {
	      return;
      }
    }
    
    internal sealed class aka
    {
      
      internal int K;
      
      internal byte[] e;
      
      internal int u;
      
      internal byte[] j;

      internal aka()
      {
	      return;
      }
    }
  }
}
