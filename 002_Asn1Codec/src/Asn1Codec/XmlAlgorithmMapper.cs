/*
 * Translates between XML Signature and XML Encryption algorithm URIs and short uppercase names, in
 * both directions, through else-if chains of StartsWithText tests where the first match wins. The
 * mapping methods come in pairs for each family: canonicalization, digest, MGF1, signature, block
 * cipher and element/content type. Several of them also turn a name into a small integer kind and
 * back. The string helpers all reuse one private workBuffer, while the reporting and progress
 * methods forward to the ITransformOptions in Writer and do nothing, or return 0, while Writer is
 * null. The remaining methods copy optional XPath results from an XmlParser, split prefixed names,
 * tokenize and join lists, and handle temporary file paths.
 */
using Asn1Codec;


namespace Asn1Codec
{
  internal partial class XmlAlgorithmMapper : XmlParser
  {
    // class constants
    protected internal const int ResultCode600 = 600;
    /// <summary>
    /// Each result code's value equals the number in its name, running from 600 to 614 with no
    /// gaps.
    /// </summary>
    protected internal const int ResultCode601 = 601;
    protected internal const int ResultCode602 = 602;

    protected internal const int ResultCode603 = 603;
    protected internal const int ResultCode604 = 604;
    protected internal const int ResultCode605 = 605;
    protected internal const int ResultCode606 = 606;
    protected internal const int ResultCode607 = 607;
    protected internal const int ResultCode608 = 608;
    protected internal const int ResultCode609 = 609;
    protected internal const int ResultCode610 = 610;
    protected internal const int ResultCode611 = 611;
    protected internal const int ResultCode612 = 612;
    protected internal const int ResultCode613 = 613;
    protected internal const int ResultCode614 = 614;

    protected internal const int KindZero = 0;
    protected internal const int KindOne = 1;
    protected internal const int KindTwo = 2;

    protected internal const int PhaseZero = 0;
    protected internal const int PhaseOne = 1;
    protected internal const int PhaseTwo = 2;
    protected internal const int PhaseThree = 3;
    protected internal const int PhaseFour = 4;
    protected internal const int PhaseFive = 5;

    /// <summary>
    /// LevelZero to LevelFive double as the canonicalization kinds that GetCanonicalKind returns
    /// and WriteCanonicalNameByKind reads; LevelSix and LevelSeven have no entry in those tables.
    /// </summary>
    protected internal const int LevelZero = 0;
    protected internal const int LevelOne = 1;
    protected internal const int LevelTwo = 2;
    protected internal const int LevelThree = 3;
    protected internal const int LevelFour = 4;
    protected internal const int LevelFive = 5;
    protected internal const int LevelSix = 6;
    protected internal const int LevelSeven = 7;

    /// <summary>
    /// Namespace URIs for XML Signature, XML Encryption and XML Encryption 1.1; many of the
    /// algorithm URIs below begin with one of these.
    /// </summary>
    protected internal const string XmlDsigNamespace = "http://www.w3.org/2000/09/xmldsig#";
    protected internal const string XmlEncNamespace = "http://www.w3.org/2001/04/xmlenc#";
    protected internal const string XmlEnc11Namespace = "http://www.w3.org/2009/xmlenc11#";

    // algorithms
    protected internal const string RsaMd5Uri    = "http://www.w3.org/2001/04/xmldsig-more#rsa-md5";
    /// <summary>
    /// Of these signature URIs, only RsaSha1Uri, RsaSha256MoreUri, DsaSha1Uri and HmacSha1Uri take
    /// part in MapSignatureUriToName and MapSignatureNameToUri.
    /// </summary>
    protected internal const string RsaSha512MoreUri    = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";
    protected internal const string RsaSha384MoreUri    = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";
    protected internal const string RsaSha224MoreUri    = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224";
    protected internal const string RsaSha256MoreUri    = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
    protected internal const string RsaSha1Uri    = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
    /// <summary>
    /// The digest URIs mix the xmlenc, xmldsig and xmldsig-more namespaces; MapDigestUriToName and
    /// MapDigestNameToUri pair them with the Sha*Name constants.
    /// </summary>
    public const    string      Sha512DigestUri    = "http://www.w3.org/2001/04/xmlenc#sha512";
    protected internal const string HmacSha1Uri    = "http://www.w3.org/2000/09/xmldsig#hmac-sha1";
    protected internal const string DsaSha1Uri    = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";

    /// <summary>
    /// These two transform URIs are handled only by MapCanonicalUriToName and
    /// MapNameToCanonicalUri, which add them to the six canonicalization entries.
    /// </summary>
    protected internal const string EnvelopedSignatureUri      = "http://www.w3.org/2000/09/xmldsig#enveloped-signature";
    protected internal const string Base64Uri    = "http://www.w3.org/2000/09/xmldsig#base64";
    public const    string      Sha384MoreDigestUri    = "http://www.w3.org/2001/04/xmldsig-more#sha384";
    public const    string      Sha256DigestUri    = "http://www.w3.org/2001/04/xmlenc#sha256";
    public const    string      Sha224MoreDigestUri    = "http://www.w3.org/2001/04/xmldsig-more#sha224";
    public const    string      Sha1DigestUri     = "http://www.w3.org/2000/09/xmldsig#sha1";
    public const    string      Md5DigestUri     = "http://www.w3.org/2001/04/xmldsig-more#md5";

    /// <summary>
    /// Short signature names written by MapSignatureUriToName and matched by MapSignatureNameToUri.
    /// </summary>
    protected internal const string RsaSha1Name     = "RSA-SHA1";
    protected internal const string RsaSha256Name   = "RSA-SHA256";
    protected internal const string DsaSha1Name      = "DSA-SHA1";
    protected internal const string HmacSha1Name     = "HMAC-SHA1";

    /// <summary>
    /// The first six names, in this order, are the ones that GetCanonicalKind and
    /// WriteCanonicalNameByKind number as LevelZero to LevelFive; ENVELOPED and BASE64 have no
    /// number.
    /// </summary>
    protected internal const string C14NName     = "C14N";
    protected internal const string C14NCommentsName     = "C14N_COMMENTS";
    protected internal const string C14N11Name    = "C14N11";
    protected internal const string C14N11CommentsName    = "C14N11_COMMENTS";
    protected internal const string ExcC14NName     = "EXC_C14N";
    protected internal const string ExcC14NCommentsName     = "EXC_C14N_COMMENTS";
    protected internal const string EnvelopedName  = "ENVELOPED";
    protected internal const string Base64Name     = "BASE64";

    /// <summary>
    /// Canonicalization URIs, each paired with one of the short names above by the canonical
    /// mapping methods.
    /// </summary>
    protected internal const string ExcC14NUri    = "http://www.w3.org/2001/10/xml-exc-c14n#";
    protected internal const string ExcC14NWithCommentsUri = "http://www.w3.org/2001/10/xml-exc-c14n#WithComments";
    protected internal const string C14NUri    = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
    protected internal const string C14NWithCommentsUri    = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments";
    protected internal const string C14N11Uri = "http://www.w3.org/2006/12/xml-c14n11";
    protected internal const string C14N11WithCommentsUri    = "http://www.w3.org/2006/12/xml-c14n11#WithComments";

    /// <summary>
    /// Sha1AltName and Sha1Name hold the same text, so either one compares equal wherever the other
    /// is accepted.
    /// </summary>
    public const string Md5Name = "MD5";
    public const string Sha1AltName = "SHA1";
    public const string Sha1Name = "SHA1";
    public const string Sha224Name = "SHA224";
    public const string Sha384Name = "SHA384";
    public const string Sha256Name = "SHA256";
    public const string Sha512Name = "SHA512";

    /// <summary>
    /// Digest kinds returned by GetDigestKind; a name it does not match yields HashKindSha1.
    /// </summary>
    public const int HashKindSha1 = 0;
    public const int HashKindSha224 = 1;
    public const int HashKindSha256 = 2;
    public const int HashKindSha384 = 3;
    public const int HashKindSha512 = 4;
    public const int HashKindMd5 = 5;

    /// <summary>
    /// MGF1 URIs from XML Encryption 1.1; the digest-name-to-MGF1 methods produce them, and
    /// MapMgf1UriToName turns them back into plain SHA names.
    /// </summary>
    protected internal const string Mgf1Sha1Uri    = "http://www.w3.org/2009/xmlenc11#mgf1sha1";
    protected internal const string Mgf1Sha224Uri = "http://www.w3.org/2009/xmlenc11#mgf1sha224";
    protected internal const string Mgf1Sha256Uri    = "http://www.w3.org/2009/xmlenc11#mgf1sha256";
    protected internal const string Mgf1Sha384Uri    = "http://www.w3.org/2009/xmlenc11#mgf1sha384";
    protected internal const string Mgf1Sha512Uri    = "http://www.w3.org/2009/xmlenc11#mgf1sha512";

    /// <summary>
    /// Block cipher URIs in the CBC and GCM families; ParseInteger and MapEncryptionNameToUri pair
    /// them with the cipher names below.
    /// </summary>
    public const string Aes256CbcUri  = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
    public const string Aes128CbcUri  = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
    public const string Aes128GcmUri  = "http://www.w3.org/2009/xmlenc11#aes128-gcm";
    public const string Aes192GcmUri  = "http://www.w3.org/2009/xmlenc11#aes192-gcm";
    public const string Aes256GcmUri  = "http://www.w3.org/2009/xmlenc11#aes256-gcm";
    public const string Aes192CbcUri  = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
    public const string TripleDesCbcUri = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
    public const string DesCbcUri  = "http://www.w3.org/2001/04/xmlenc#des-cbc";

    /// <summary>
    /// Key transport URIs; IsKeyWrapUri accepts the two OAEP forms and rejects RsaPkcs1Uri.
    /// </summary>
    public const string RsaOaepMgf1pUri = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
    public const string RsaOaepUri = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
    public const string RsaPkcs1Uri      = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";

    /// <summary>
    /// Cipher names returned by ParseInteger; TripleDesName is also its fallback for any URI it
    /// does not recognise.
    /// </summary>
    public const string TripleDesName     = "3DES";
    public const string Aes128Name    = "AES128";
    public const string Aes192Name    = "AES192";
    public const string Aes256Name    = "AES256";
    public const string DesName      = "DES";
    public const string Aes128GcmName     = "AES128GCM";
    public const string Aes192GcmName     = "AES192GCM";
    public const string Aes256GcmName     = "AES256GCM";

    /// <summary>
    /// ElementKind and ContentKind are the integer forms of ElementTypeUri and ContentTypeUri,
    /// converted by GetElementKind and WriteElementKindUri.
    /// </summary>
    public const int ElementKind = 0;
    public const int ContentKind = 1;

    public const string ElementTypeUri    = "http://www.w3.org/2001/04/xmlenc#Element";
    public const string ContentTypeUri  = "http://www.w3.org/2001/04/xmlenc#Content";

    /// <summary>
    /// A comma, usable as the separator argument of JoinNodeValues or as the delimiters of the two
    /// tokenizing readers.
    /// </summary>
    public const string ListSeparator = ",";

    public const int OptionZero = 0;
    public const int OptionOne3 = 1;

    public const int FlagZero = 0;
    public const int FlagOne = 1;
    public const int FlagTwo = 2;
    public const int FlagThree = 3;

    public const int SelectorZero = 0;
    public const int SelectorOne = 1;
    public const int SelectorTwo = 2;

    public const int DefaultZero   = 0;
    /// <summary>
    /// Several limits repeat one value under suffixed names: Limit45, Limit45B and Limit45C are all
    /// 45. Changing one of them leaves the others as they are.
    /// </summary>
    public const int Limit100B   = 100;
    public const int Limit5D  = 5;

    public const int Limit45  = 45;
    public const int Limit50 = 50;
    public const int Limit70  = 70;
    public const int Limit75 = 75;
    public const int Limit95  = 95;
    public const int Limit0 = 0;
    public const int Limit100 = 100;
    public const int Limit40  = 40;

    public const int Limit80      = 80;
    public const int Limit5       = 5;
    public const int Limit45B       = 45;
    public const int Limit50B       = 50;
    public const int Limit95B       = 95;
    public const int Limit10     = 10;
    public const int Limit30      = 30;
    public const int Limit35     = 35;
    public const int Limit65      = 65;
    public const int Limit70B      = 70;
    public const int Limit90      = 90;
    public const int Limit5B     = 5;
    public const int Limit70C    = 70;
    public const int Limit75B      = 75;
    public const int Limit95C     = 95;
    public const int Limit5C    = 5;
    public const int Limit20   = 20;
    public const int Limit25   = 25;
    public const int Limit40B    = 40;
    public const int Limit45C = 45;
    public const int Limit55 = 55;
    public const int Limit60 = 60;
    public const int Limit95D = 95;

    // instance data members 
    protected internal ITransformOptions Writer;
    internal        ByteBuffer3 Buffer;
    internal        int Depth;
    internal        bool IsActive;

    /// <summary>
    /// Private buffer reused by the string helpers from MatchesPattern to IndexOfText. Each of them
    /// starts by passing its input to workBuffer.x, so the buffer is state of the instance, not of
    /// a single call.
    /// </summary>
    private ByteBuffer3 workBuffer = new ByteBuffer3();
    /// <summary>
    /// OutputBuffer and ScratchBuffer are created together with the instance and are visible to
    /// subclasses and to the assembly.
    /// </summary>
    protected internal ByteBuffer3 OutputBuffer = new ByteBuffer3();
    protected internal ByteBuffer3 ScratchBuffer = new ByteBuffer3();

    // instance methods
    public XmlAlgorithmMapper() : base(null, new object())
    {
      // Writer starts out null, so the reporting and progress methods do nothing and the getters
      // return 0 until SetWriter is called.
      Writer = null;
    }

    /// <summary>
    /// Passes owner and context straight to the XmlParser base; the parameterless constructor
    /// instead supplies a null owner and a new plain object as the context.
    /// </summary>
    public XmlAlgorithmMapper(object owner, object context) : base(owner, context)
    {
      Writer = null;
    }

    /// <summary>
    /// Tests the two transforms first, then the six canonicalization URIs, and passes the first
    /// matching short name to result.x. An unmatched URI is passed through unchanged, so every path
    /// makes exactly one call on result; for example, EnvelopedSignatureUri yields ENVELOPED and an
    /// unknown URI yields itself.
    /// </summary>
    public void MapCanonicalUriToName(string uri, ByteBuffer3 result)
    {
      if (StartsWithText(uri, EnvelopedSignatureUri))
      {
        result.x(EnvelopedName);
      }
      else if (StartsWithText(uri, Base64Uri))
      {
        result.x(Base64Name);
      }
      else if (StartsWithText(uri, C14NUri))
      {
        result.x(C14NName);
      }
      else if (StartsWithText(uri, C14NWithCommentsUri))
      {
        result.x(C14NCommentsName);
      }
      else if (StartsWithText(uri, C14N11Uri))
      {
        result.x(C14N11Name);
      }
      else if (StartsWithText(uri, C14N11WithCommentsUri))
      {
        result.x(C14N11CommentsName);
      }
      else if (StartsWithText(uri, ExcC14NUri))
      {
        result.x(ExcC14NName);
      }
      else if (StartsWithText(uri, ExcC14NWithCommentsUri))
      {
        result.x(ExcC14NCommentsName);
      }
      else
      {
        result.x(uri);
      }
    }

    /// <summary>
    /// Maps a digest URI to its short name. An unmatched URI makes no call on result, so result
    /// keeps whatever it held before.
    /// </summary>
    public void MapDigestUriToName(string uri, ByteBuffer3 result)
    {
      if (StartsWithText(uri, Sha1DigestUri))	result.x(Sha1Name);
      else if (StartsWithText(uri, Sha224MoreDigestUri))	result.x(Sha224Name);
      else if (StartsWithText(uri, Sha256DigestUri))	result.x(Sha256Name);
      else if (StartsWithText(uri, Sha384MoreDigestUri))	result.x(Sha384Name);
      else if (StartsWithText(uri, Sha512DigestUri))	result.x(Sha512Name);
    }

    /// <summary>
    /// Reverses the MGF1 mapping by turning an MGF1 URI into the plain digest name, so
    /// Mgf1Sha256Uri gives SHA256. An unmatched URI leaves result untouched.
    /// </summary>
    public void MapMgf1UriToName(string uri, ByteBuffer3 result)
    {
      if (StartsWithText(uri, Mgf1Sha1Uri))	result.x(Sha1Name);
      else if (StartsWithText(uri, Mgf1Sha224Uri))	result.x(Sha224Name);
      else if (StartsWithText(uri, Mgf1Sha256Uri))	result.x(Sha256Name);
      else if (StartsWithText(uri, Mgf1Sha384Uri))	result.x(Sha384Name);
      else if (StartsWithText(uri, Mgf1Sha512Uri))	result.x(Sha512Name);
    }

    /// <summary>
    /// Uses the same canonicalization table as MapCanonicalUriToName, but without the two
    /// transforms and without the pass-through. EnvelopedSignatureUri or an unknown URI therefore
    /// makes no call on result.
    /// </summary>
    public void MapCanonicalUriToShortName(string uri, ByteBuffer3 result)
    {
      if (StartsWithText(uri, C14NUri))	result.x(C14NName);
      else if (StartsWithText(uri, C14NWithCommentsUri))	result.x(C14NCommentsName);
      else if (StartsWithText(uri, C14N11Uri))	result.x(C14N11Name);
      else if (StartsWithText(uri, C14N11WithCommentsUri))	result.x(C14N11CommentsName);
      else if (StartsWithText(uri, ExcC14NUri))	result.x(ExcC14NName);
      else if (StartsWithText(uri, ExcC14NWithCommentsUri))	result.x(ExcC14NCommentsName);
    }

    /// <summary>
    /// Maps four signature URIs to short names; RsaSha256MoreUri yields RSA-SHA256. The other RSA
    /// URIs from the more namespace are not listed and leave result as it was.
    /// </summary>
    public void MapSignatureUriToName(string uri, ByteBuffer3 result)
    {
      if (StartsWithText(uri, RsaSha1Uri))	result.x(RsaSha1Name);
      else if (StartsWithText(uri, RsaSha256MoreUri))	result.x(RsaSha256Name);
      else if (StartsWithText(uri, DsaSha1Uri))	result.x(DsaSha1Name);
      else if (StartsWithText(uri, HmacSha1Uri))	result.x(HmacSha1Name);
    }

    /// <summary>
    /// Inverse of MapCanonicalUriToName, with the same pass-through. A name that matches none of
    /// the eight entries is handed to result.x as given, so a caller may supply a full URI instead
    /// of a short name.
    /// </summary>
    public void MapNameToCanonicalUri(string name, ByteBuffer3 result)
    {
      if (StartsWithText(name, EnvelopedName))	result.x(EnvelopedSignatureUri);
      else if (StartsWithText(name, Base64Name))	result.x(Base64Uri);
      else if (StartsWithText(name, C14NName))	result.x(C14NUri);
      else if (StartsWithText(name, C14NCommentsName))	result.x(C14NWithCommentsUri);
      else if (StartsWithText(name, C14N11Name))	result.x(C14N11Uri);
      else if (StartsWithText(name, C14N11CommentsName))	result.x(C14N11WithCommentsUri);
      else if (StartsWithText(name, ExcC14NName))	result.x(ExcC14NUri);
      else if (StartsWithText(name, ExcC14NCommentsName))	result.x(ExcC14NWithCommentsUri);
      else result.x(name);
    }

    /// <summary>
    /// This direction includes MD5. SHA224 and SHA384 map to xmldsig-more URIs, SHA256 and SHA512
    /// to the xmlenc namespace, and SHA1 to xmldsig; an unknown name makes no call.
    /// </summary>
    public void MapDigestNameToUri(string name, ByteBuffer3 result)
    {
      if (StartsWithText(name, Sha1Name))	result.x(Sha1DigestUri);
      else if (StartsWithText(name, Sha224Name))	result.x(Sha224MoreDigestUri);
      else if (StartsWithText(name, Sha256Name))	result.x(Sha256DigestUri);
      else if (StartsWithText(name, Sha384Name))	result.x(Sha384MoreDigestUri);
      else if (StartsWithText(name, Sha512Name))	result.x(Sha512DigestUri);
      else if (StartsWithText(name, Md5Name))	result.x(Md5DigestUri);
    }

    /// <summary>
    /// Writes MGF1 URIs for the five SHA names just as MapDigestNameToMgf1Uri does. Unlike that
    /// static method it has no final else, so an unknown name makes no call on result.
    /// </summary>
    public void MapDigestNameToUriOrEmpty(string name, ByteBuffer3 result)
    {
      if (StartsWithText(name, Sha1Name))	result.x(Mgf1Sha1Uri);
      else if (StartsWithText(name, Sha224Name))	result.x(Mgf1Sha224Uri);
      else if (StartsWithText(name, Sha256Name))	result.x(Mgf1Sha256Uri);
      else if (StartsWithText(name, Sha384Name))	result.x(Mgf1Sha384Uri);
      else if (StartsWithText(name, Sha512Name))	result.x(Mgf1Sha512Uri);
      else if (StartsWithText(name, Md5Name))	result.x(Mgf1Sha224Uri);
    }

    /// <summary>
    /// Maps a canonicalization name to its URI, without the transforms or the pass-through that
    /// MapNameToCanonicalUri has; an unmatched name makes no call.
    /// </summary>
    public void MapCanonicalNameToUri(string name, ByteBuffer3 result)
    {
      if (StartsWithText(name, C14NName))	result.x(C14NUri);
      else if (StartsWithText(name, C14NCommentsName))	result.x(C14NWithCommentsUri);
      else if (StartsWithText(name, C14N11Name))	result.x(C14N11Uri);
      else if (StartsWithText(name, C14N11CommentsName))	result.x(C14N11WithCommentsUri);
      else if (StartsWithText(name, ExcC14NName))	result.x(ExcC14NUri);
      else if (StartsWithText(name, ExcC14NCommentsName))	result.x(ExcC14NWithCommentsUri);
    }

    /// <summary>
    /// Inverse of MapSignatureUriToName over the same four algorithms; an unmatched name makes no
    /// call.
    /// </summary>
    public void MapSignatureNameToUri(string name, ByteBuffer3 result)
    {
      if (StartsWithText(name, RsaSha1Name))	result.x(RsaSha1Uri);
      else if (StartsWithText(name, RsaSha256Name))	result.x(RsaSha256MoreUri);
      else if (StartsWithText(name, DsaSha1Name))	result.x(DsaSha1Uri);
      else if (StartsWithText(name, HmacSha1Name))	result.x(HmacSha1Uri);
    }

    /// <summary>
    /// Numbers the canonicalization name from LevelZero to LevelFive, in the order of the
    /// short-name constants. Any name that matches no branch falls back to LevelZero, the same
    /// result as plain C14N.
    /// </summary>
    public int GetCanonicalKind(string name)
    {
      int kind;
      if (StartsWithText(name, C14NName))		kind = LevelZero;
      else if (StartsWithText(name, C14NCommentsName))	kind = LevelOne;
      else if (StartsWithText(name, C14N11Name))	kind = LevelTwo;
      else if (StartsWithText(name, C14N11CommentsName))	kind = LevelThree;
      else if (StartsWithText(name, ExcC14NName))	kind = LevelFour;
      else if (StartsWithText(name, ExcC14NCommentsName))	kind = LevelFive;
      else								kind = LevelZero;
      return kind;
    }

    /// <summary>
    /// Inverse of GetCanonicalKind: kinds 0 to 5 each select a short name, so kind 4 writes
    /// EXC_C14N. Any other number, negative ones included, writes C14NName, so every input makes
    /// exactly one call.
    /// </summary>
    public void WriteCanonicalNameByKind(int kind, ByteBuffer3 result)
    {
      if (kind == LevelZero)		result.x(C14NName);
      else if (kind == LevelOne)	result.x(C14NCommentsName);
      else if (kind == LevelTwo)	result.x(C14N11Name);
      else if (kind == LevelThree)	result.x(C14N11CommentsName);
      else if (kind == LevelFour)	result.x(ExcC14NName);
      else if (kind == LevelFive)	result.x(ExcC14NCommentsName);
      else				result.x(C14NName);
    }

    /// <summary>
    /// Being static, it can be called without an instance. The final else makes every input produce
    /// an MGF1 URI, with Mgf1Sha224Uri as the fallback for names that are not matched.
    /// </summary>
    public static void MapDigestNameToMgf1Uri(string name, ByteBuffer3 result)
    {
      if (StartsWithText(name, Sha1Name))		result.x(Mgf1Sha1Uri);
      else if (StartsWithText(name, Sha224Name))	result.x(Mgf1Sha224Uri);
      else if (StartsWithText(name, Sha256Name))	result.x(Mgf1Sha256Uri);
      else if (StartsWithText(name, Sha384Name))	result.x(Mgf1Sha384Uri);
      else if (StartsWithText(name, Sha512Name))	result.x(Mgf1Sha512Uri);
      else							result.x(Mgf1Sha224Uri);
    }

    /// <summary>
    /// Returns the cipher name for a block cipher URI, so Aes192GcmUri returns AES192GCM. A URI
    /// outside the eight listed returns TripleDesName.
    /// </summary>
    public string ParseInteger(string uri)
    {
      string name;
      if (StartsWithText(uri, TripleDesCbcUri))	name = TripleDesName;
      else if (StartsWithText(uri, Aes128CbcUri))	name = Aes128Name;
      else if (StartsWithText(uri, Aes192CbcUri))	name = Aes192Name;
      else if (StartsWithText(uri, Aes256CbcUri))	name = Aes256Name;
      else if (StartsWithText(uri, DesCbcUri))	name = DesName;
      else if (StartsWithText(uri, Aes128GcmUri))	name = Aes128GcmName;
      else if (StartsWithText(uri, Aes192GcmUri))	name = Aes192GcmName;
      else if (StartsWithText(uri, Aes256GcmUri))	name = Aes256GcmName;
      else								name = TripleDesName;
      return name;
    }

    /// <summary>
    /// An unmatched name makes no call on result, whereas ParseInteger's fallback always yields a
    /// name.
    /// </summary>
    public void MapEncryptionNameToUri(string name, ByteBuffer3 result)       // Alt: Cipher name to XML cipher URI
    {
      if (StartsWithText(name, TripleDesName))		result.x(TripleDesCbcUri);
      else if (StartsWithText(name, Aes128Name))	result.x(Aes128CbcUri);
      else if (StartsWithText(name, Aes192Name))	result.x(Aes192CbcUri);
      else if (StartsWithText(name, Aes256Name))	result.x(Aes256CbcUri);
      else if (StartsWithText(name, Aes128GcmName))	result.x(Aes128GcmUri);
      else if (StartsWithText(name, Aes192GcmName))	result.x(Aes192GcmUri);
      else if (StartsWithText(name, Aes256GcmName))	result.x(Aes256GcmUri);
      else if (StartsWithText(name, DesName))	result.x(DesCbcUri);
    }

    /// <summary>
    /// Returns ContentKind only for the Content type URI; any other URI counts as ElementKind.
    /// </summary>
    public int GetElementKind(string uri)
    {
      int kind;
      if (StartsWithText(uri, ElementTypeUri))	kind = ElementKind;
      else if (StartsWithText(uri, ContentTypeUri))	kind = ContentKind;
      else								kind = ElementKind;
      return kind;
    }

    /// <summary>
    /// Writes the type URI for ElementKind or ContentKind; any other number makes no call.
    /// </summary>
    public void WriteElementKindUri(int kind, ByteBuffer3 result)
    {
      if (kind == ElementKind)		result.x(ElementTypeUri);
      else if (kind == ContentKind)	result.x(ContentTypeUri);
    }

    /// <summary>
    /// Checks SHA384 before SHA256, unlike the other digest tables, and returns HashKindSha1 for a
    /// name it does not match.
    /// </summary>
    public int GetDigestKind(string name)
    {
      int kind;
      if (StartsWithText(name, Sha1Name))		kind = HashKindSha1;
      else if (StartsWithText(name, Sha224Name))	kind = HashKindSha224;
      else if (StartsWithText(name, Sha384Name))	kind = HashKindSha384;
      else if (StartsWithText(name, Sha256Name))	kind = HashKindSha256;
      else if (StartsWithText(name, Sha512Name))	kind = HashKindSha512;
      else if (StartsWithText(name, Md5Name))	kind = 7;
      else								kind = HashKindSha1;
      return kind;
    }

    /// <summary>
    /// Both outputs first receive the whole qualified name and are then trimmed according to the
    /// value in colon. A zero value and a positive value are handled separately; a negative value
    /// touches only the prefix, leaving localName as it was set on the first line.
    /// </summary>
    public void SplitPrefixedName(string qualifiedName, ByteBuffer3 prefix, ByteBuffer3 localName)
    {
      localName.x(qualifiedName);
      prefix.x(qualifiedName);
      int colon = localName.hi(":");
      if (colon > 0)
      {
        localName.Q(colon+1);
        prefix.e(0,colon);
      }
      else if (colon == 0)
      {
          localName.Q(1);
          prefix.l();
      }
      else
      {
          prefix.l();
      }
    }

    /// <summary>
    /// Runs values.B() first, then tokenizes text on the delimiters with Tokenizer2 and passes each
    /// token through item.x and item.e. An item is appended only when item.Q() is above zero, so
    /// items where it is zero are skipped.
    /// </summary>
    public void ReadNodesFromXml(string text, string delimiters, StringList values)
    {
      ByteBuffer3 item = new ByteBuffer3();
      Tokenizer2 tokens = new Tokenizer2();
      values.B();
      tokens.v(text, delimiters);
      while (tokens.r())
      {
        item.x(tokens.c());
        item.e();
        if (item.Q() > 0)
        {
          values.P(item.o());
        }
      }
    }

    /// <summary>
    /// Same loop as ReadNodesFromXml, except that tokens.x(false) is set before reading and every
    /// item is appended without the item.Q() test. Positions in values therefore match the tokens
    /// one to one.
    /// </summary>
    public void ReadNodeValues(string text, string delimiters, StringList values)
    {
      ByteBuffer3 item = new ByteBuffer3();
      Tokenizer2 tokens = new Tokenizer2();
      values.B();
      tokens.v(text, delimiters);
      tokens.x(false);
      while (tokens.r())
      {
        item.x(tokens.c());
        item.e();
        values.P(item.o());
      }
    }

    /// <summary>
    /// result.l() runs before the loop, and the separator goes before every element except the
    /// first. For three values the sequence is value, separator, value, separator, value.
    /// </summary>
    public void JoinNodeValues(StringList values, string separator, ByteBuffer3 result)
    {
      result.l();
      for (int index = 0; index < values.v(); index++)
      {
        if (index > 0)
        {
          result.l(separator);
        }
        result.l(values.J(index));
      }
    }

    /// <summary>
    /// Every mapping method uses this static test. It builds a fresh ByteBuffer3 on each call, so
    /// unlike the string helpers it never touches workBuffer.
    /// </summary>
    public static bool StartsWithText(string text, string value)
    {
      ByteBuffer3 buffer = new ByteBuffer3();
      buffer.x(text);
      return buffer.J(value);
    }

    /// <summary>
    /// Also builds its own buffer, so workBuffer is left alone; the answer comes from
    /// buffer.c(value).
    /// </summary>
    public bool ContainsText(string text, string value)
    {
      ByteBuffer3 buffer = new ByteBuffer3();
      buffer.x(text);
      return buffer.c(value);
    }

    /// <summary>
    /// Runs on the shared workBuffer, and workBuffer.hl decides the match.
    /// </summary>
    public bool MatchesPattern(string text, string pattern)
    {
      workBuffer.x(text);
      return workBuffer.hl(pattern);
    }

    /// <summary>
    /// Handles only the {0} placeholder; the returned string is taken from workBuffer after that
    /// step.
    /// </summary>
    public string FormatWithOne(string template, string first)
    {
      workBuffer.x(template);
      workBuffer.pi("{0}",first);
      return workBuffer.o();
    }

    /// <summary>
    /// Applies {0} and then {1} on the shared workBuffer, in that order.
    /// </summary>
    public string FormatWithTwo(string template, string first, string second)
    {
      workBuffer.x(template);
      workBuffer.pi("{0}",first);
      workBuffer.pi("{1}",second);
      return workBuffer.o();
    }

    /// <summary>
    /// The int third is first rendered through its own ByteBuffer3 with d, so only its string form
    /// reaches the {2} placeholder. The separate buffer keeps workBuffer holding the template.
    /// </summary>
    public string FormatWithThree(string template, string first, string second, int third)
    {
      ByteBuffer3 number = new ByteBuffer3();
      number.d(third);
      workBuffer.x(template);
      workBuffer.pi("{0}",first);
      workBuffer.pi("{1}",second);
      workBuffer.pi("{2}",number.o());
      return workBuffer.o();
    }

    /// <summary>
    /// Takes three string arguments for {0}, {1} and {2}; FormatWithThree is the variant that takes
    /// an int for {2}.
    /// </summary>
    public string FormatWithFour(string template, string first, string second, string third)
    {
      workBuffer.x(template);
      workBuffer.pi("{0}",first);
      workBuffer.pi("{1}",second);
      workBuffer.pi("{2}",third);
      return workBuffer.o();
    }

    /// <summary>
    /// Uses no placeholders: suffix goes to workBuffer.l after the text, and the combined buffer is
    /// returned.
    /// </summary>
    public string FormatWithSingleArg(string text, string suffix)
    {
      workBuffer.x(text);
      workBuffer.l(suffix);
      return workBuffer.o();
    }

    /// <summary>
    /// A start at or past workBuffer.Q() takes the l() branch instead of Q(start), so a start
    /// beyond the end is never passed to Q.
    /// </summary>
    public string SubstringAt(string text, int start)
    {
      workBuffer.x(text);
      if (start >= workBuffer.Q())
      {
        workBuffer.l();
      }
      else
      {
        workBuffer.Q(start);
      }
      return workBuffer.o();
    }

    /// <summary>
    /// start and end go to workBuffer.e on the shared buffer before the result is read.
    /// </summary>
    public string SubstringRange(string text, int start, int end)
    {
      workBuffer.x(text);
      workBuffer.e(start,end);
      return workBuffer.o();
    }

    /// <summary>
    /// Renders index as text with d on a separate buffer, then reuses FormatWithOne, so the result
    /// passes through workBuffer like the other helpers.
    /// </summary>
    public string FormatWithIndex(string template, int index)
    {
      ByteBuffer3 number = new ByteBuffer3();
      number.d(index);
      return this.FormatWithOne(template, number.o());
    }

    /// <summary>
    /// The search begins at start, and workBuffer.ph gives the result.
    /// </summary>
    public int IndexOfText(string text, string value, int start)
    {
      workBuffer.x(text);
      return workBuffer.ph(value,start);
    }

    public static bool IsKeyWrapUri(string uri)
    {
      return StartsWithText(uri,RsaOaepMgf1pUri) || StartsWithText(uri,RsaOaepUri);
    }

    public ITransformOptions GetWriter()
    {
      return Writer;
    }

    /// <summary>
    /// Replaces the target of every reporting and progress call; passing null turns them all back
    /// into no-ops.
    /// </summary>
    public void SetWriter(ITransformOptions writer)
    {
      Writer = writer;
    }

    public void Report(string message, int level)
    {
      if (Writer != null)
      {
        Writer.ReportIfAboveLevel(message,level);
      }
    }

    /// <summary>
    /// ReportInfo, ReportWarning and ReportError fix the level at 1, 2 and 3 respectively before
    /// calling Report.
    /// </summary>
    public void ReportInfo(string message)
    {
      Report(message,1);
    }

    public void ReportWarning(string message)
    {
      Report(message,2);
    }

    public void ReportError(string message)
    {
      Report(message,3);
    }

    /// <summary>
    /// SetDepth and SetWidth store the writer's range start and end. GetPosition and
    /// IsSecurityBypassed read those two values back, returning 0 when Writer is null.
    /// </summary>
    public void SetDepth(int value)
    {
      if (Writer != null)
      {
        Writer.SetRangeStart(value);
      }
    }

    public void SetWidth(int value)
    {
      if (Writer != null)
      {
        Writer.SetRangeEnd(value);
      }
    }

    public int GetPosition()
    {
      int position;
      if (Writer != null)
      {
        position = Writer.GetRangeStart();
      }
      else
      {
        position = 0;
      }
      return position;
    }

    public int IsSecurityBypassed()
    {
      int position;
      if (Writer != null)
      {
        position = Writer.GetRangeEnd();
      }
      else
      {
        position = 0;
      }
      return position;
    }

    /// <summary>
    /// Passes the caller's own cancel array through, so anything UpdateProgress sets in it is
    /// visible to the caller. WriteSpan, WriteRange and WriteLong use local arrays instead.
    /// </summary>
    public void WriteFlags(int current, int total, bool[] cancel)
    {
      if (Writer != null)
      {
        Writer.UpdateProgress(current,total,cancel);
      }
    }

    /// <summary>
    /// Reuses the writer's own byte offset and range bounds and supplies only current and total.
    /// The two-element cancel array is local and is dropped after the call.
    /// </summary>
    public void WriteSpan(int current, int total)
    {
      if (Writer != null)
      {
        bool[] cancel = new bool[2];
        cancel[0] = false;
        Writer.SetRangeProgress(Writer.GetByteOffset(),Writer.GetRangeStart(),Writer.GetRangeEnd(),current,total,cancel);
      }
    }

    /// <summary>
    /// Same as WriteSpan, except that the caller supplies the range bounds.
    /// </summary>
    public void WriteRange(int rangeStart, int rangeEnd, int current, int total)
    {
      if (Writer != null)
      {
        bool[] cancel = new bool[2];
        cancel[0] = false;
        Writer.SetRangeProgress(Writer.GetByteOffset(),rangeStart,rangeEnd,current,total,cancel);
      }
    }

    /// <summary>
    /// Adds count to the writer's byte offset first and then reports the new offset. For example,
    /// an offset of 100 and a count of 20 report 120.
    /// </summary>
    public void WriteLong(long count, int total)
    {
      if (Writer != null)
      {
        bool[] cancel = new bool[2];
        cancel[0] = false;
        Writer.SetByteOffset(Writer.GetByteOffset()+count);
        Writer.UpdateByteProgress(Writer.GetByteOffset(),total,cancel);
      }
    }

    /// <summary>
    /// CheckXPath runs only after HasXPathMatch confirms the path, and then the attribute text is
    /// copied. When the path is absent, result is not touched, so whatever the caller put there
    /// stays as the default.
    /// </summary>
    public void CopyOptionalString(XmlParser parser, string path, string attribute, ByteBuffer3 result)
    {
      if (parser.HasXPathMatch(path))
      {
        parser.CheckXPath(path);
        result.x(parser.GetXPathText(attribute));
      }
    }

    /// <summary>
    /// Uses the same guard as CopyOptionalString, but copies the node namespace from
    /// GetNodeNamespace.
    /// </summary>
    public void CopyOptionalText(XmlParser parser, string path, ByteBuffer3 result)
    {
      if (parser.HasXPathMatch(path))
      {
        parser.CheckXPath(path);
        result.x(parser.GetNodeNamespace());
      }
    }

    /// <summary>
    /// Under the same guard, copies the qualified name from GetNodeQName.
    /// </summary>
    public void CopyOptionalMark(XmlParser parser, string path, ByteBuffer3 result)
    {
      if (parser.HasXPathMatch(path))
      {
        parser.CheckXPath(path);
        result.x(parser.GetNodeQName());
      }
    }

    /// <summary>
    /// When state.F() already equals value it calls state.e(); otherwise it calls state.vw(value).
    /// </summary>
    public void SetStateOrClear(ByteBuffer4 state, int value)
    {
      if (state.F() == value)
      {
        state.e();
      }
      else
      {
        state.vw(value);
      }
    }

    /// <summary>
    /// True when any of the three values read from certificate has a nonzero length. The checks run
    /// left to right and stop at the first hit.
    /// </summary>
    public bool HasContent(CertificateHolder certificate)
    {
      return certificate.Wx().Length > 0 || (certificate.P().Length) > 0 || (certificate.TK().Length) > 0;
    }

    /// <summary>
    /// Reads the raw path of the node made by FileNode.CreateFromArgs and calls TryRemove on it.
    /// Only after that is the path handed to result, so only the path string outlives the node.
    /// </summary>
    public void ReadTempName(ByteBuffer3 result)
    {
      FileNode file = FileNode.CreateFromArgs("ipw","tmp");
      string path = file.GetRawPath();
      file.TryRemove();
      result.x(path);
    }

    /// <summary>
    /// A null or empty path returns at once. Any exception from building or removing the node is
    /// caught and dropped, so cleanup never throws to the caller.
    /// </summary>
    public void TryCleanupFile(string path)
    {
      if ((path == null) || (path.Length == 0))
      {
        return;
      }
      try
      {
        FileNode file = new FileNode(path);
        file.TryRemove();
      }
      catch (System.Exception)
      {
      }
    }

    /// <summary>
    /// Like CopyOptionalText, but stores the namespace into a ByteBuffer4 through SetText.
    /// </summary>
    public void CopyOptionalFlag(XmlParser parser, string path, ByteBuffer4 result)
    {
      if (parser.HasXPathMatch(path))
      {
        parser.CheckXPath(path);
        result.SetText(parser.GetNodeNamespace());
      }
    }

    /// <summary>
    /// Like CopyOptionalMark, but stores the qualified name into a ByteBuffer4 through SetText.
    /// </summary>
    public void CopyOptionalSetting(XmlParser parser, string path, ByteBuffer4 result)
    {
      if (parser.HasXPathMatch(path))
      {
        parser.CheckXPath(path);
        result.SetText(parser.GetNodeQName());
      }
    }
  }
}
