/*
 * Converts certificate and key material between the Asn1Codec types and the forms other code
 * needs. Those forms are distinguished-name strings, .NET RSAParameters and DSAParameters, EC
 * parameters, XML and PEM text, PKCS#8 and PKCS#12 blobs, and self-signed or issuer-signed X.509
 * certificates. Every member is static. The only shared state is OidNameMap, filled once by the
 * static constructor and read by the DN parsing and formatting code, plus the regexes built at
 * type load. The creation path is BuildPkcs12: it generates a key, encrypts it through
 * ApplyPkcs12Cipher, has BuildCertificate sign a certificate, and seals both with
 * ComputePkcs12Mac. The reading paths, ParseCertificateRequest and VerifySignedCertificate, decode
 * data and check signatures against the key it carries.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using CryptoBridge = Asn1Codec.CryptoHelper3;
using EcDomainParameters = Asn1Codec.EcDomainParameters;
using Certificate = Asn1Codec.Certificate;
using KeyedHashBase = Asn1Codec.HmacBase;
using Sha1Hash = Asn1Codec.HmacSha12;
namespace Ciphers{
internal sealed class CertificateHelper{
/// <summary>
/// TagReserved18 sets the length of the random friendly name that BuildPkcs12 writes; NoValue is a
/// -1 sentinel.
/// </summary>
public const int TagReserved0 = 0;       public const int TagReserved1 = 1;
public const int TagReserved2 = 2;       public const int TagReserved3 = 3;
public const int TagReserved4 = 4;       public const int TagReserved5 = 5;
public const int TagReserved6 = 6;       public const int TagReserved7 = 7;
public const int TagReserved8 = 8;       public const int TagReserved9 = 9;
public const int TagReserved10 = 10;     public const int TagReserved11 = 11;
public const int TagReserved12 = 12;     public const int TagReserved13 = 13;
public const int TagReserved14 = 14;     public const int TagReserved15 = 15;
public const int TagReserved16 = 16;     public const int TagReserved17 = 17;
public const int TagReserved18 = 18;     public const int NoValue = -1;

public const int FlagNone = 0;        public const int FlagFirst = 1;
public const int FlagSecond = 2;      public const int FlagThird = 3;
/// <summary>
/// 255 is also the single byte that BuildCertificate writes to mark an extension critical, and
/// ParseAttributeValues reads any non-zero byte there as true.
/// </summary>
public const int AllFlagsMask = 255;
public const int EncodingDefault = 0;        public const int EncodingAlternate = 1;

/// <summary>
/// Key-usage indices 0 to 7 line up with KeyUsageBits and KeyUsageNames: index n names the bit
/// KeyUsageBits[n], so KeyUsageKeyEncryption (2) is mask 0x20, labelled "Key Encryption".
/// </summary>
public const int KeyUsageDigitalSignature = 0;        public const int KeyUsageKeyAuthentication = 1;
public const int KeyUsageKeyEncryption = 2;           public const int KeyUsageDataEncryption = 3;
public const int KeyUsageKeyAgreement = 4;            public const int KeyUsageCertificateSigning = 5;
public const int KeyUsageKeySigning = 6;              public const int KeyUsageEncryptionOnly = 7;
public const int SpareUsage8 = 8;        public const int SpareUsage9 = 9;
public const int SpareUsage10 = 10;

/// <summary>
/// Regex building blocks that the larger patterns below repeat inline: a line ending, runs of
/// line-end characters (optional or at least one), a space or tab, and a Base64 run with up to two
/// '=' pad characters.
/// </summary>
public const string NewLinePattern = "(?:\\r\\n|\\r|\\n)";
public const string OptionalNewLinesPattern = "(?:[\\r\\n|\\r|\\n]*)";
public const string NewLinesPattern = "(?:[\\r\\n|\\r|\\n]+)";
public const string SpaceOrTabPattern = "[ \\t]";
public const string Base64Pattern = "[a-zA-Z0-9+/]+={0,2}";
/// <summary>
/// Most significant bit first, so entry 0 tests 0x80 and entry 7 tests 0x01. This array,
/// KeyUsageNames and the KeyUsage constants must keep the same order, because they are matched by
/// index.
/// </summary>
public static int[] KeyUsageBits = new int[]{ (int)0x80,  (int)0x40,
    (int)0x20,  (int)0x10,  (int)0x8,  (int)0x4,  (int)0x2,  (int)0x1 };
public static string[] KeyUsageNames = new String[] {
	"Digital Signatures", "Key Authentication", "Key Encryption",
    "Data Encryption", "Key Agreement", "Certificate Signing", "Key Signing",
        "Encryption Only" };
public const int PatternGroup1 = 1;       public const int PatternGroup2 = 2;
public const int PatternGroup3 = 3;       public const int PatternGroup4 = 4;
public const int PatternGroup5 = 5;       public const int PatternGroup6 = 6;
public const int PatternGroup7 = 7;       public const int PatternGroup8 = 8;
public const int PatternGroup9 = 9;
/// <summary>
/// Candidate CA bundle file locations held in one string; a caller must split on ';' and try each
/// path in turn.
/// </summary>
public const string CaBundlePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/"+
    "ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
/// <summary>
/// Matches one PEM block. Group 1 is the BEGIN line and 2 its dashes. Group 3 is the label: a KEY
/// label or CERTIFICATE. Group 6 is the optional word before PRIVATE or PUBLIC, and 7 is PRIVATE or
/// PUBLIC. Group 8 holds any "Name: value" header lines with backslash continuations, 9 the Base64
/// body lines and 10 the END line. The \2 and \3 back-references make the END line reuse the same
/// dash count and label, so a mismatched pair doesn't match.
/// </summary>
public static string PemPrivateKeyPattern = "((-{4,5})[ \\t]?BEGIN ((((?:(.+) )?(PRIVATE|"+
    "PUBLIC)) KEY)|CERTIFICATE)[ \\t]?\\2)(?:[\\r\\n|\\r|\\n]*)((?:.*:"+
    "(?:[ \\t](?:[^\\\\\\r\\n]*(?:\\\\(?:\\r\\n|\\r|\\n)?)?)*)?(?:\\r\\"+
    "n|\\r|\\n))*)(?:[\\r\\n|\\r|\\n]*)((?:[a-zA-Z0-9+/]+={0,2}(?:[\\r\\"+
    "n|\\r|\\n]+))+)(\\2[ \\t]?END \\3[ \\t]?\\2)(?:[\\r\\n|\\r|\\n]*)";
/// <summary>
/// Group 1 is a header name, which contains no colon, space or line break. Group 2 is its value,
/// which may run over several lines when each ends in a backslash. The terminating line break is
/// consumed.
/// </summary>
public static string HeaderLinePattern = "([^: \\t\\r\\n]+)[ \\t]*:((?:[^\\\\\\r\\n]*(?:[ \\t]*"+
    "\\\\(?:\\r\\n|\\r|\\n))*)+)(?:\\r\\n|\\r|\\n)";
/// <summary>
/// One-line SSH public key. Group 1 is the full key type, 3 the rsa/dsa/dss suffix, 5 the ecdsa
/// curve size (256, 384 or 521), 6 the Base64 blob and 7 the optional comment after a space.
/// </summary>
public static string SshKeyPattern = "((ssh-(rsa|dsa|dss))|(ecdsa-sha2-nistp(256|384|521))) "+
    "([a-zA-Z0-9+/]+={0,2})(?: (.*))?";
/// <summary>
/// Key-file layout with groups in order: 1 file version (1 or 2), 2 rsa or dss, 3 encryption
/// (aes256-cbc or none), 4 comment, 5 public line count, 6 public Base64 block, 7 private line
/// count, 8 private Base64 block, 9 the alphanumeric MAC. Whitespace is allowed inside both Base64
/// blocks.
/// </summary>
public static string PuttyKeyPattern = "PuTTY-User-Key-File-(1|2):[ \\t]*ssh-(rsa|dss)[ \\t]*"+
    "(?:[\\r\\n|\\r|\\n]*)Encryption:[ \\t]*(aes256-cbc|none)[ \\t]*(?:[\\r\\n|\\r|\\n]*)"+
    "Comment:[ \\t]*(.*)[ \\t]*(?:[\\r\\n|\\r|\\n]*)Public-Lines:[ \\t]*(\\d+)[ \\t]*"+
    "(?:[\\r\\n|\\r|\\n]*)([a-zA-Z0-9+/\\s]+={0,2})[ \\t]*(?:[\\r\\n|\\r|\\n]*)"+
    "Private-Lines:[ \\t]*(\\d+)[ \\t]*(?:[\\r\\n|\\r|\\n]*)([a-zA-Z0-9+/\\s]+={0,2})"+
    "[ \\t]*(?:[\\r\\n|\\r|\\n]*)Private-MAC:[ \\t]*([a-zA-Z0-9]+)[ \\t]*(?:[\\r\\n|\\r|\\n]*)";
/// <summary>
/// Each pattern is wrapped once in a DisposalHelper when the type loads and is shared by every
/// caller; UnwrapPrivateData uses the PEM one.
/// </summary>
public static DisposalHelper PemPrivateKeyRegex = new DisposalHelper(PemPrivateKeyPattern, 6);
public static DisposalHelper HeaderLineRegex = new DisposalHelper(HeaderLinePattern, 6);
public static DisposalHelper SshKeyRegex = new DisposalHelper(SshKeyPattern, 6);
public static DisposalHelper PuttyKeyRegex = new DisposalHelper(PuttyKeyPattern, 6);
/// <summary>
/// Maps OIDs to short names and is used in both directions. GetOidName looks up by OID when
/// formatting, and FindOidByName scans the values when parsing. The static constructor fills it
/// before any other static member runs.
/// </summary>
protected internal static ArgumentTable OidNameMap = new ArgumentTable();
public static int LastParseState = 0;
static CertificateHelper(){
    NetworkHelpers.SetDictionaryValue(OidNameMap, "1.2.840.113549.1.9.1", "E");
    NetworkHelpers.SetDictionaryValue(OidNameMap, "2.5.4.3", "CN");
    NetworkHelpers.SetDictionaryValue(OidNameMap, "2.5.4.6", "C");
    NetworkHelpers.SetDictionaryValue(OidNameMap, "2.5.4.7", "L");
    NetworkHelpers.SetDictionaryValue(OidNameMap, "2.5.4.8", "S");
    NetworkHelpers.SetDictionaryValue(OidNameMap, "2.5.4.9", "STREET");
    NetworkHelpers.SetDictionaryValue(OidNameMap, "2.5.4.10", "O");
    NetworkHelpers.SetDictionaryValue(OidNameMap, "2.5.4.11", "OU");
    NetworkHelpers.SetDictionaryValue(OidNameMap, "2.5.4.12", "T");
    NetworkHelpers.SetDictionaryValue(OidNameMap, "2.5.4.17", "PostalCode");
    NetworkHelpers.SetDictionaryValue(OidNameMap, "2.5.4.4", "SN");
    NetworkHelpers.SetDictionaryValue(OidNameMap, "2.5.4.42", "G");
    NetworkHelpers.SetDictionaryValue(OidNameMap, "2.5.4.43", "I");
}
/// <summary>
/// Type 24 is the GeneralizedTime form with a four-digit year, tried against each listed layout
/// with and without fractions and a trailing Z. Any other type is read as a two-digit-year string.
/// Only a year below 50 gets "20" prefixed, so "491231235959Z" becomes "20491231235959Z" before
/// RssDate.ParseDate.
/// </summary>
public static DateTime ParseAsn1Time(int type,string text){
    if(type==24){
	string[] formats={"yyyyMMddHH","yyyyMMddHHmm","yyyyMMddHHmmss",
	"yyyyMMddHHmmss.fff","yyyyMMddHHZ","yyyyMMddHHmmZ","yyyyMMddHHmmssZ",
	"yyyyMMddHHmmss.ffZ","yyyyMMddHHmmss.fffZ"};
	return RssDate.ParseDateWithFormats(text,formats,true);
    }else {
	int year=Asn1Codec.PemEncodingHelper.ParseIntFromField(ByteConverter.Substring(text,0,2));
	if(year<50) text="20"+text;
	return RssDate.ParseDate(text);
    }
}
/// <summary>
/// Returns null for an OID absent from OidNameMap; FormatDistinguishedName relies on that null to
/// keep the dotted form.
/// </summary>
public static string GetOidName(string oid){
    return (string)NetworkHelpers.GetDictionaryValue(OidNameMap, oid);
}
public static NameSetCodec ParseDistinguishedName(string dn){
    NameSetCodec result=new NameSetCodec();
    TextBuilder name=new TextBuilder();
    TextBuilder value=new TextBuilder();
    // The end-of-string check sits in the value branch, so trailing text with no '=' after it is
    // never emitted. An empty dn gives an empty name set.
    bool readingName=true, quoted=false, complete=false;
    for(int i=0;i<dn.Length;i++){
	char ch=KeyParser.GetCharAt<string>(dn, i, 243, 'õ');
	if(readingName){
	    if(ch=='=') readingName=false;
	    else if(ch!=' ') name.AppendChar(ch);
	}else{
	    if(quoted){
		if(ch=='"') quoted=false;
		else value.AppendChar(ch);
	    }else if(ch=='"') quoted=true;
	    else if(ch==','){ readingName=true; complete=true; }
	    else value.AppendChar(ch);
	    // Reaching the last index also completes the pair, so the final attribute needs no
	    // trailing comma: for "CN=a", the 'a' at the last index triggers the emit.
	    if(i==AtomFeedWriter3.GetStringLength<string>(dn, 'ɕ', 553)-1)
		complete=true;
	    // Each pair becomes its own single-member RDN, so multi-valued RDNs are never produced.
	    // The value is encoded by EncodeWithSpecialCharset and tagged by GetStringTag. New
	    // builders are allocated so the next pair starts empty.
	    if(complete){
		RdnSequenceComponent component=new RdnSequenceComponent();
		string oid=FindOidByName(MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(name, 779, 788));
		component.Version.OidText=oid;
		component.Body.Tag=GetStringTag(oid);
		component.Body.Value=Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(value, 767, 736));
		RdnSequenceOfValues rdn=new RdnSequenceOfValues();
		rdn.AddChild(component);
		result.AddChild(rdn);
		complete=false;
		name=new TextBuilder();
		value=new TextBuilder();
	    }
	}
    }
    return result;
}
/// <summary>
/// Inverse of ParseDistinguishedName: walks every RDN and every component in stored order and joins
/// "type=value" pieces with ", ". A tag 30 value is decoded as UTF-16BE and any other tag with the
/// default decoding. A known OID is printed as its OidNameMap short name and an unknown one in
/// dotted form.
/// </summary>
public static string FormatDistinguishedName(NameSetCodec dn){
    ObjectList rdns=(ObjectList)dn.Children;
    string result="";
    for(int i=0;i<rdns.GetCount();i++){
	RdnSequenceOfValues rdn=(RdnSequenceOfValues)rdns.Get(i);
	ObjectList components=(ObjectList)rdn.Children;
	for(int j=0;j<components.GetCount();j++){
	    RdnSequenceComponent component=(RdnSequenceComponent)components.Get(j);
	    string type=component.Version.OidText;
	    string value;
	    if(component.Body.Tag==30)
		value=Asn1Codec.PemEncodingHelper.DecodeWithCharsetStrict(component.Body.Value, "UTF-16BE");
	    else
		value=Asn1Codec.PemEncodingHelper.DecodeDefault(component.Body.Value);
	    // A value containing a comma is wrapped in double quotes, so ParseDistinguishedName's
	    // quote handling reads it back as one value instead of splitting it.
	    if(CatchKeyword.CompareText<string, string>(value, ",", 156, 168) >= 0)
		value=Pbkdf2.JoinStrings<string, string, string>("\"", value, "\"", 'ʹ', 'ʱ');
	    if(GetOidName(type)!=null)
		type=GetOidName(type);
	    // The separator is added only once result is non-empty, so the first component has no
	    // leading ", " and an empty name set yields "".
	    result=CommandBase.JoinParts(new string[]{ result,
		AtomFeedWriter3.GetStringLength<string>(result, 'Ϲ', 901) > 0 ? ", " : "",
		type, "=", value }, 740, '˕');
	}
    }
    return result;
}
/// <summary>
/// Linear reverse lookup over OidNameMap; the first OID whose short name equals the input wins.
/// When nothing matches, the name itself is returned, which lets a dotted OID typed into a DN
/// string pass straight through.
/// </summary>
private static string FindOidByName(string name){
    IEnumerator keys=(IEnumerator)NetworkHelpers.GetKeyEnumerator(OidNameMap);
    while(keys.MoveNext()){
	string oid=(string)keys.Current;
	string shortName=(string)NetworkHelpers.GetDictionaryValue(OidNameMap, oid);
	if(ObjectStack.AreStringsEqual<string, string>(name, shortName, 543, 609))
	    return oid;
    }
    return name;
}
/// <summary>
/// Four attribute OIDs, including 1.2.840.113549.1.9.1 (which OidNameMap calls "E"), get tag 22;
/// every other OID gets 19. Neither tag is 30, so FormatDistinguishedName never decodes these
/// values as UTF-16BE.
/// </summary>
private static int GetStringTag(string oid){
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.9.1", 459, 437) ||
	    ObjectStack.AreStringsEqual<string, string>(oid, "0.9.2342.19200300.100.1.25", 421, 475) ||
	    ObjectStack.AreStringsEqual<string, string>(oid, "0.9.2342.19200300.100.1.3", 771, 893) ||
	    ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.9.2", 566, 584))
	return 22;
    return 19;
}
/// <summary>
/// Builds both a two-digit-year string and a four-digit-year string ending in Z, using the
/// invariant culture so the digits don't vary with locale. When ReadYear gives 2050 or later the
/// four-digit form is returned: a 2049 time gives "49…Z" and a 2051 time "2051…Z".
/// </summary>
public static string FormatUtcTime(DateTime time){
    string utcTime=MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(time.ToString("yyMMddHHmmss",
	(IFormatProvider)UnsetElement.GetInvariantFormat('Κ', 'Ϧ')), "Z", 848, 811);
    string generalizedTime=MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(time.ToString("yyyyMMddHHmmss",
	(IFormatProvider)UnsetElement.GetInvariantFormat('Ǣ', 'ƞ')), "Z", 37, 94);
    if(SignerInfoSequence.ReadYear(ref time, 488, 'ƾ') >= 2050)
	return generalizedTime;
    return utcTime;
}
/// <summary>
/// Casts the certificate's two key objects to RsaKeyInfo and RsaPublicKey. The public one is
/// dropped when the YV() string has length zero, and the private one when YU() is false. Only what
/// survives reaches BuildRsaParameters, which returns null when both are gone.
/// </summary>
public static object GetRsaOrDsaParameters(Certificate cert){
    RsaKeyInfo privateKey=(RsaKeyInfo)cert.JW();
    RsaPublicKey publicKey=(RsaPublicKey)cert.Ja();
    if (AtomFeedWriter3.GetStringLength<string>(cert.YV(), 'ɿ', 515) <= 0)
	publicKey=null;
    if(!cert.YU()) privateKey=null;
    return BuildRsaParameters(privateKey, publicKey);
}
/// <summary>
/// Public values are copied first; a private key then overwrites Modulus, and only a full
/// RsaPrivateKey also fills Exponent and the CRT fields. A private key of another RsaKeyInfo type
/// gives only Modulus and D, so Exponent then comes from the public key, if one was passed. The
/// result is a boxed RSAParameters, or null when both inputs are null.
/// </summary>
public static object BuildRsaParameters(RsaKeyInfo privateKey,RsaPublicKey publicKey){
    if(privateKey==null&&publicKey==null)
	return null;
    RSAParameters parameters=new RSAParameters();
    if(publicKey!=null){
	parameters.Modulus = BigNumberToBytes(publicKey.GetModulus());
	parameters.Exponent = BigNumberToBytes(publicKey.GetExponent());
    }
    if(privateKey!=null){
	parameters.Modulus = BigNumberToBytes(privateKey.GetModulus());
	parameters.D = BigNumberToBytes(privateKey.GetPrivateExponent());
	if(privateKey is global::RsaPrivateKey){
	    global::RsaPrivateKey fullKey=(global::RsaPrivateKey)privateKey;
	    parameters.Exponent=BigNumberToBytes(fullKey.GetPublicExponent());
	    parameters.P=BigNumberToBytes(fullKey.GetPrime1());
	    parameters.Q=BigNumberToBytes(fullKey.GetPrime2());
	    parameters.DP=BigNumberToBytes(fullKey.GetExponent1());
	    parameters.DQ=BigNumberToBytes(fullKey.GetExponent2());
	    parameters.InverseQ=BigNumberToBytes(fullKey.GetCoefficient());
	}
    } return parameters;
}
/// <summary>
/// Same filtering as GetRsaOrDsaParameters, but the two key objects are cast to the DSA key types
/// before BuildDsaParameters.
/// </summary>
public static object GetDsaParametersFromKey(Certificate cert){
    DsaEncodedKeyBase privateKey=(DsaEncodedKeyBase)cert.JW();
    DsaPublicKey publicKey=(DsaPublicKey)cert.Ja();
    if (AtomFeedWriter3.GetStringLength<string>(cert.YV(), '̶', 842) <= 0)
	publicKey=null;
    if(!cert.YU()) privateKey=null;
    return BuildDsaParameters(privateKey, publicKey);
}
/// <summary>
/// Y comes from the public key object and X from the private key object. The domain parameters come
/// from whichever of the two was read last, so the private key's win when both exist. P, G and Q
/// are filled only when those parameters are a DsaPrivateKey instance; otherwise they stay null.
/// </summary>
public static object BuildDsaParameters(DsaEncodedKeyBase privateKey,DsaPublicKey publicKey){
    if(privateKey==null&&publicKey==null)
	return null;
    object algorithmParameters=null;
    DSAParameters parameters=new DSAParameters();
    if(publicKey!=null){  parameters.Y=BigNumberToBytes(publicKey.GetPublicValue());  algorithmParameters=publicKey.GetKeyParameters();  }
    if(privateKey!=null){  parameters.X=BigNumberToBytes(privateKey.GetPublicValue());  algorithmParameters=privateKey.GetKeyParameters();  }
    if(algorithmParameters is DsaPrivateKey){  parameters.P=BigNumberToBytes(((DsaPrivateKey)algorithmParameters).GetPrime());
	parameters.G=BigNumberToBytes(((DsaPrivateKey)algorithmParameters).GetGenerator());  parameters.Q=BigNumberToBytes(((DsaPrivateKey)algorithmParameters).GetSubPrime());  }
    return parameters;
}
public static object GetEcParametersFromKey(Certificate cert){
    EcEncodedKeyBase privateKey=(EcEncodedKeyBase)cert.JW();
    global::EcKeyBase publicKey=(global::EcKeyBase)cert.Ja();
    if (AtomFeedWriter3.GetStringLength<string>(cert.YV(), 'ˉ', 693) <= 0)
	publicKey=null;
    if(!cert.YU()) privateKey=null;
    return BuildEcParameters(privateKey, publicKey);
}
public static object BuildEcParameters(EcEncodedKeyBase privateKey,global::EcKeyBase publicKey){
    if(privateKey==null&&publicKey==null)
	return null;
    EccParameters parameters=new EccParameters();
    object curve=null;
    if(privateKey!=null){  parameters.i = BigNumberToBytes(privateKey.GetPrivateValue());
	curve=privateKey.GetDomainParameters();  }
    if(publicKey!=null){  parameters.d = BigNumberToBytes(publicKey.GetPublicPoint().GetX());
	parameters.f = BigNumberToBytes(publicKey.GetPublicPoint().GetY());
	curve=publicKey.GetDomainParameters();  }
    if((EcDomainParameters)curve!=null){
	parameters.I=EcKeyBase.GetCurveBits((EcDomainParameters)curve);
	if(parameters.I==-1)
	    throw new CodecException(280, "Error decoding key: unsupported EC curve.");
    }return parameters;
}
/// <summary>
/// Rounds P's length down to a whole 64-bit key size and left-pads or trims Y, G and P to it. It
/// then sizes Q and X by key size: 160 bits below 2048, 224 below 3072, otherwise 256. A 129-byte P
/// (a sign byte plus 1024 bits) gives (1032+8)/64*64 = 1024, so those fields become 128 bytes and Q
/// and X become 20. P must not be null.
/// </summary>
public static void PadDsaParameters(ref DSAParameters parameters){
    int keyBits = ((parameters.P.Length * 8 + 8) / 64) * 64;
    parameters.Y = PadBytes(keyBits / 8, parameters.Y);
    parameters.G = PadBytes(keyBits / 8, parameters.G);
    parameters.P = PadBytes(keyBits / 8, parameters.P);
    int subgroupBits = keyBits < 2048 ? 160 : (keyBits < 3072 ? 224 : 256);
    parameters.Q = PadBytes(subgroupBits / 8, parameters.Q);
    parameters.X = PadBytes(subgroupBits / 8, parameters.X);
}
/// <summary>
/// Rounds the modulus length to a multiple of 8 bytes, down when the remainder is below 4 and up
/// otherwise: 129 bytes gives 128, and 127 gives 128 too, i.e. 1024 bits. Modulus and D are forced
/// to that size and the five CRT fields to half of it; Exponent is left alone. A null modulus
/// returns at once, and other null fields stay null through PadBytes.
/// </summary>
public static void PadRsaParameters(ref RSAParameters parameters){
    if(parameters.Modulus==null)
	return;
    int keyBits = (int)((parameters.Modulus.Length - (int)(parameters.Modulus.Length % 8) +
           ((parameters.Modulus.Length % 8) < 4 ? 0 : 8)) * 8);
    parameters.Modulus = PadBytes(keyBits / 8, parameters.Modulus);
    parameters.D = PadBytes(keyBits / 8, parameters.D);
    parameters.P = PadBytes(keyBits / (2 * 8), parameters.P);
    parameters.Q = PadBytes(keyBits / (2 * 8), parameters.Q);
    parameters.DQ = PadBytes(keyBits / (2 * 8), parameters.DQ);
    parameters.InverseQ = PadBytes(keyBits / (2 * 8), parameters.InverseQ);
    parameters.DP = PadBytes(keyBits / (2 * 8), parameters.DP);
}
/// <summary>
/// Right-aligns data in a buffer of exactly length bytes: shorter input gets zero bytes in front,
/// and longer input loses its leading bytes. For length 4, {1,2,3} gives {0,1,2,3} and {0,1,2,3,4}
/// gives {1,2,3,4}. When the length already matches, the same array is returned, not a copy.
/// </summary>
public static byte[] PadBytes(int length,byte[] data){
    if(data==null) return null;
    int difference=length-data.Length;
    if(difference!=0){
	byte[] padded=new byte[data.Length+difference];
	if(difference>0)
	    Array.Copy(data,0,padded,difference,data.Length);
	else
	    Array.Copy(data,-difference,padded,0,padded.Length);
	return padded;
    }
    return data;
}
/// <summary>
/// Dispatches on cert.JY(): 1 takes the RSA path and 2 the DSA path. Any other value, a null
/// certificate, or a certificate with no usable key parts gives an empty string.
/// </summary>
public static string ExportKeyXml(Certificate cert, bool includePrivate){
    if(cert==null)
	return "";
    else if(cert.JY()==1){
	object parameters=GetRsaOrDsaParameters(cert);
	if(parameters==null)
	    return "";
	return RsaToXml((RSAParameters)parameters, includePrivate);
    } else if(cert.JY()==2){
	object parameters = GetDsaParametersFromKey(cert);
	if(parameters==null)
	    return "";
	return DsaToXml((DSAParameters)parameters, includePrivate);
    }return "";
}
/// <summary>
/// Padding runs first, so byte lengths are fixed for the key size. Elements appear as Modulus and
/// Exponent, then, with includePrivate, P, Q, DP, DQ, InverseQ and D. AppendXmlElement skips null
/// or empty fields, so a public-only key never emits private elements even when includePrivate is
/// true.
/// </summary>
public static string RsaToXml(RSAParameters parameters,bool includePrivate){
    TextBuilder text=new TextBuilder();
    PadRsaParameters(ref parameters);
    text.AppendString("<RSAKeyValue>");
    AppendXmlElement(text, "Modulus", parameters.Modulus);
    AppendXmlElement(text, "Exponent", parameters.Exponent);
    if(includePrivate){
	AppendXmlElement(text, "P", parameters.P);
	AppendXmlElement(text, "Q", parameters.Q);
	AppendXmlElement(text, "DP", parameters.DP);
	AppendXmlElement(text, "DQ", parameters.DQ);
	AppendXmlElement(text, "InverseQ", parameters.InverseQ);
	AppendXmlElement(text, "D", parameters.D);
    }
    text.AppendString("</RSAKeyValue>");
    return MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(text, 168, 183);
}
/// <summary>
/// Same scheme for DSA: P, Q, G, Y and J always (when non-empty), X only with includePrivate.
/// Padding runs first, so Q and X come out at the subgroup size chosen by PadDsaParameters.
/// </summary>
public static string DsaToXml(DSAParameters parameters,bool includePrivate){
    PadDsaParameters(ref parameters);
    TextBuilder text=new TextBuilder();
    text.AppendString("<DSAKeyValue>");
    AppendXmlElement(text, "P", parameters.P);
    AppendXmlElement(text, "Q", parameters.Q);
    AppendXmlElement(text, "G", parameters.G);
    AppendXmlElement(text, "Y", parameters.Y);
    AppendXmlElement(text, "J", parameters.J);
    if(includePrivate){
	AppendXmlElement(text, "X", parameters.X);
    }
    text.AppendString("</DSAKeyValue>");
    return MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(text, 684, 691);
}
/// <summary>
/// Writes nothing for a null or empty value; otherwise the bytes go through ProcessAll and then
/// DecodeAsciiText to become the element text.
/// </summary>
private static void AppendXmlElement(TextBuilder text,string name,byte[] value){
    if(value!=null&&value.Length>0){
	text.AppendString('<'+name+'>');
	text.AppendString(Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.PemEncodingHelper.ProcessAll(value, false)));
	text.AppendString("</"+name+'>');
    }
}
/// <summary>
/// Null in, null out, so missing key components stay null all the way through the parameter
/// builders.
/// </summary>
private static byte[] BigNumberToBytes(CipherKey value){
    if(value==null)
	return null;
    return value.Yd();
}
/// <summary>
/// Reads a whole file into an array sized in advance from FileItem.Size, looping because ReadBlock
/// may return fewer bytes than asked for. Failure to open gives code 303; a read error gives 305,
/// as does a file shorter than its reported size. An empty file returns an empty array.
/// </summary>
public static byte[] ReadAllBytes(string file)
{
    ByteStreamReader reader = null;
    try { reader = new ByteStreamReader(file); } catch (IOException)
    {
	throw new CodecException(303, "Could not open file (" + file + ").");
    }
    byte[] array = new byte[(int)new Asn1Codec.FileItem(file).Size];
    int pos = 0;
    int size = 0;
    try
    {
	// Stops on a zero-length read or once the buffer is full; pos then shows whether every
	// expected byte arrived.
	while ((size = reader.ReadBlock(array, pos, array.Length - pos)) > 0 && pos < array.Length)
            pos += size;
    }
    catch (IOException)
    {
	throw new CodecException(305, "Could not read file contents (" + file + ").");
    }
    finally { try { reader.Flush(); } catch (IOException) { } }
    if (pos < array.Length)
	throw new CodecException(305, "Could not read file contents: reached unexpected EOF (" + file + ").");
    return array;
}
/// <summary>
/// The hash algorithm is created by CryptoConfig from a name such as "SHA1". Any failure is
/// swallowed and leaves the empty array, including an unknown name, for which CreateFromName gives
/// null. The result is then whatever RunTransformSegment mode 8 makes of zero bytes. Null or empty
/// data returns "" without hashing.
/// </summary>
public static string ComputeKeyHash(string hashName,byte[] data){
    if(data==null||data.Length==0)
	return "";
    byte[] hash=Asn1Codec.SessionBase.EmptyBytes;
    try{
	HashAlgorithm algorithm=(HashAlgorithm)CryptoConfig.CreateFromName(hashName);
	hash=algorithm.ComputeHash(data);
    }catch(Exception){ }
    return Asn1Codec.PemEncodingHelper.DecodeDefault(Asn1Codec.PemEncodingHelper.RunTransformSegment(8,hash,0,hash.Length));
}
/// <summary>
/// Input that doesn't match the PEM pattern is returned as is, so raw DER passes through. On a
/// match, group 9 is the Base64 body between the BEGIN and END lines. It excludes the label lines
/// and any header lines in group 8, and that text goes on to EnsureLeadingZero.
/// </summary>
protected internal static byte[] UnwrapPrivateData(byte[] data){
    MatchEnumerator match=(MatchEnumerator)PemPrivateKeyRegex.D(Asn1Codec.PemEncodingHelper.DecodeAsciiText(data));
    if(!match.HasCurrent())
	return data;
    return EnsureLeadingZero(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(match.GroupValue(9)));
}
/// <summary>
/// Returns the bytes unchanged when ContainsNonAscii is true; only otherwise are they run through
/// RunTransform mode 1.
/// </summary>
public static byte[] EnsureLeadingZero(byte[] data){
    return Asn1Codec.PemEncodingHelper.ContainsNonAscii(data) ? data : Asn1Codec.PemEncodingHelper.RunTransform(1,data);
}
/// <summary>
/// Convenience overload with the default hash, iteration count 0 and no explicit IV, so the IV is
/// the salt unless legacyKey selects the zero IV.
/// </summary>
public static byte[] EncryptPemData(byte[] data,string password,string cipher,byte[] salt,bool legacyKey){
    return EncryptWithCipher(data,password,cipher,salt,legacyKey,null,0,null);
}
/// <summary>
/// Accepts three 3DES names and AES-128-CBC. A null cipher or "none" returns the data untouched,
/// and any other name raises code 271. Pbkdf2DeriveBytes derives the key from the password and at
/// most 8 salt bytes. The IV is the full salt, or eight zero bytes with legacyKey, and a non-empty
/// iv argument overrides both. Padding is None, so data must already be a whole number of blocks,
/// or TransformFinalBlock fails and the failure is reported as code 271.
/// </summary>
public static byte[] EncryptWithCipher(byte[] data,string password,string cipher,byte[] salt,bool legacyKey,
    string hashName,int iterations,byte[] iv){
    if(cipher==null||ByteConverter.EqualsIgnoreCase(cipher,"none"))
	return data;
    IDisposable algorithm=null;
    byte[] key=null;
    byte[] zeroIv=null;
    string algorithmName="";
    int keyLength=0;
    // The 3DES names are matched through ObjectStack.AreStringsEqual and AES-128-CBC by a
    // case-insensitive compare. Each branch sets the key length that sizes the key buffer: 24
    // bytes for 3DES, 16 for AES.
    if(ObjectStack.AreStringsEqual<string, string>(cipher, "DES-EDE3-CBC", 200, 182) ||
	    ObjectStack.AreStringsEqual<string, string>(cipher, "3des-cbc", 371, 269) ||
	    ObjectStack.AreStringsEqual<string, string>(cipher, "DES-EDE3-CFB", 234, 148)){
	algorithmName="3des";  keyLength=24;
    }else if(ByteConverter.EqualsIgnoreCase(cipher,"AES-128-CBC")){
	algorithmName="aes";  keyLength=16;
    }else{
	throw new CodecException(271, Pbkdf2.JoinStrings<string, string, string>(
		"Cannot open certificate store: unknown algorithm identifer \"", cipher, "\".", 'ϔ', 'Ϝ'));
    }
    key=new byte[keyLength];
    // With legacyKey the IV is eight zero bytes, and the salt is used only for key derivation.
    if(legacyKey)
	zeroIv=new byte[8];
    try{
	algorithm=CryptoBridge.CreateSymmetricAlgorithm(algorithmName);
    }catch(Exception e){
	throw new CodecException(271, CodecException.GetMessage(e));
    }
    // The mode is CFB when TransformHost.h(cipher, "CFB") is true and CBC otherwise; padding is
    // set separately just after.
    CryptoBridge.SetCipherMode((SymmetricAlgorithm)algorithm,
	    TransformHost.h<string, string>(cipher, "CFB", 84, 51) ? CipherMode.CFB : CipherMode.CBC);
    CryptoBridge.SetPadding((SymmetricAlgorithm)algorithm, PaddingMode.None);
    try{
	Pbkdf2DeriveBytes deriver=new Pbkdf2DeriveBytes();
	if(hashName!=null)
	    deriver.SetHashName(hashName);
	deriver.SetPassword(password);
	// Only the first 8 salt bytes feed the key derivation. With a 16-byte salt, the derivation
	// sees 8 bytes while the IV chosen below still gets all 16.
	if(salt!=null&&salt.Length > 8)
	    deriver.SetSaltBytes(Asn1Codec.PemEncodingHelper.CopyRange(salt, 0, 8));
	else deriver.SetSaltBytes(salt);
	// DeriveAndCopy fills the pre-sized key array in place; legacyKey is passed on to it too.
	deriver.DeriveAndCopy(iterations,key,null,legacyKey);
	byte[] initVector=legacyKey ? zeroIv : salt;
	if(iv!=null&&iv.Length>0)
	    initVector=iv;
	ICryptoTransform transform=(ICryptoTransform)AsnPublicKeyAlgorithm.i<SymmetricAlgorithm>((SymmetricAlgorithm)algorithm,
		key, initVector, 1000, 1022);
	// With PaddingMode.None no bytes are added or stripped, so the output is the same length as
	// the input.
	data=transform.TransformFinalBlock(data,0,data.Length);
    }catch(Exception ex){
	throw new CodecException(271, "Cannot open certificate store:"+
		" could not decrypt data ("+CodecException.GetMessage(ex)+").");
    }
    return data;
}
/// <summary>
/// The empty cipher name selects 3DES in EncryptCipherData, with the default hash, iteration count
/// 0 and the salt as IV.
/// </summary>
public static byte[] EncryptWithPassword(byte[] data,string password,byte[] salt){
    return EncryptCipherData(data,password,"",salt,null,0,null);
}
/// <summary>
/// Uses the same algorithm table as EncryptWithCipher, except that a null or empty cipher means
/// 3DES here and there is no "none" shortcut. PKCS7 padding lets data of any length in, and the
/// output grows to the next block boundary. The IV is the salt unless iv is given. Setup failures
/// and transform failures both become code 271.
/// </summary>
public static byte[] EncryptCipherData(byte[] data,string password,string cipher,byte[] salt,string hashName,
    int iterations,byte[] iv){
    IDisposable algorithm = null;
    byte[] key=null;
    byte[] initVector=null;
    string algorithmName = "";
    int keyLength=0;
    if(Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(cipher) ||
	    ObjectStack.AreStringsEqual<string, string>(cipher, "DES-EDE3-CBC", 913, 1007) ||
	    ObjectStack.AreStringsEqual<string, string>(cipher, "3des-cbc", 111, 17) ||
	    ObjectStack.AreStringsEqual<string, string>(cipher, "DES-EDE3-CFB", 669, 739)){
	algorithmName="3des";  keyLength=24;
    }else if(ByteConverter.EqualsIgnoreCase(cipher,"AES-128-CBC")){
	algorithmName="aes";  keyLength=16;
    }else{
	throw new CodecException(271, Pbkdf2.JoinStrings<string, string, string>(
		"Cannot open certificate store: unknown algorithm identifer \"", cipher, "\".", 'ˎ', 'ˆ'));
    }
    key=new byte[keyLength];
    try{
	algorithm=CryptoBridge.CreateSymmetricAlgorithm(algorithmName);
    }catch(Exception e){
	throw new CodecException(271, CodecException.GetMessage(e));
    }
    CryptoBridge.SetCipherMode((SymmetricAlgorithm)algorithm,
	    TransformHost.h<string, string>(cipher, "CFB", 94, 57) ? CipherMode.CFB : CipherMode.CBC);
    CryptoBridge.SetPadding((SymmetricAlgorithm)algorithm, PaddingMode.PKCS7);
    try{
	Pbkdf2DeriveBytes deriver=new Pbkdf2DeriveBytes();
	if(hashName!=null)
	    deriver.SetHashName(hashName);
	deriver.SetPassword(password);
	if(salt!=null&&salt.Length > 8)
	    deriver.SetSaltBytes(Asn1Codec.PemEncodingHelper.CopyRange(salt, 0, 8));
	else deriver.SetSaltBytes(salt);
	// legacyKey is always false here; only the caller's hash name and iteration count vary the
	// derivation.
	deriver.DeriveAndCopy(iterations,key,null,false);
	initVector = salt;
	if(iv != null && iv.Length > 0)
	    initVector = iv;
	ICryptoTransform transform=(ICryptoTransform)KeyParser.CreateEncryptorTransform<SymmetricAlgorithm>((SymmetricAlgorithm)algorithm,
		key, initVector, 'Ƈ', 419);
	data=transform.TransformFinalBlock(data,0,data.Length);
    }catch(Exception ex){
	throw new CodecException(271, "Could not encrypt data ("+CodecException.GetMessage(ex)+").");
    }
    return data;
}
/// <summary>
/// Generates an 8-byte random salt, encrypts with 3DES-CBC through EncryptWithPassword, and writes
/// that same salt into the DEK-Info header. EncryptCipherData uses the salt as IV, so the header
/// alone lets a reader rebuild both the key-derivation input and the IV. The header ends with a
/// blank line before WrapPemBlock adds the label and body.
/// </summary>
public static byte[] EncryptPemBlock(byte[] data,string label,string password){
    byte[] salt=CryptoBridge.GenerateRandomBytes(8);
    byte[] encrypted=EncryptWithPassword(data,password,salt);
    string header=
	"Proc-Type: 4,ENCRYPTED\r\nDEK-Info: DES-EDE3-CBC,"+
	Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.PemEncodingHelper.RunTransformWithFlag(8,salt,true))+"\r\n\r\n";
    return Asn1Codec.PemEncodingHelper.WrapPemBlock(encrypted, label, 5, 64, header);
}
/// <summary>
/// Handles the two encryption values that PuttyKeyPattern accepts, "aes256-cbc" and "none"; any
/// other value, after CsvWriter.TransformValue, raises code 271. The 32-byte key is built from two
/// SHA-1 values. The first 20 bytes come from the value after the counter 0,0,0,0 and the UTF-8
/// password are passed in; the last 12 come from the value after the counter 0,0,0,1 and the
/// password. The IV is 16 zero bytes and padding is None, so the data length must be a multiple of
/// 16.
/// </summary>
public static byte[] DecryptAes256(byte[] data,string password,string cipher){
    if(cipher == null|| ByteConverter.EqualsIgnoreCase(cipher, "none"))
	return data;
    cipher=CsvWriter.TransformValue<string>(cipher, 1004, 1014);
    object algorithm = null;
    if(ObjectStack.AreStringsEqual<string, string>(cipher, "aes256-cbc", 657, 751)){
	try{
	    algorithm=CryptoBridge.CreateSymmetricAlgorithm("aes");
	}catch(Exception e){
	    throw new CodecException(271, CodecException.GetMessage(e));
	}
	CryptoBridge.SetCipherMode((SymmetricAlgorithm)algorithm,CipherMode.CBC);
	CryptoBridge.SetPadding((SymmetricAlgorithm)algorithm, PaddingMode.None);
	try{
	    byte[] passwordBytes=EncodingUtilities.EncodeUtf8(password);
	    byte[] key=new byte[32];
	    HashAlgorithm sha1=new Sha1Algorithm();
	    byte[] counter=new byte[4];
	    HashBlockWriter.Q<HashAlgorithm>((Sha1Algorithm)sha1, counter, 0, 4, key, 0, 93, 61);
	    ZipEntryMetadata.FinalizeTransform<HashAlgorithm>((Sha1Algorithm)sha1, passwordBytes, 0, passwordBytes.Length, 930, 907);
	    Array.Copy(CryptoBridge.GetHashValue(sha1), 0, key, 0, 20);
	    // The hash object is reset between the two rounds so the second value doesn't carry over
	    // state from the first.
	    MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>((Sha1Algorithm)sha1, 79, 'f');
	    counter=new byte[4];
	    counter[3]=1;
	    HashBlockWriter.Q<HashAlgorithm>((Sha1Algorithm)sha1, counter, 0, 4, key, 20, 748, 652);
	    ZipEntryMetadata.FinalizeTransform<HashAlgorithm>((Sha1Algorithm)sha1, passwordBytes, 0, passwordBytes.Length, 874, 835);
	    Array.Copy(CryptoBridge.GetHashValue(sha1), 0, key, 20, 12);
	    IDisposable decryptor = AsnPublicKeyAlgorithm.i<SymmetricAlgorithm>((SymmetricAlgorithm)algorithm, key,
                new byte[16], 752, 742);
	    data = ((ICryptoTransform)decryptor).TransformFinalBlock(data, 0, data.Length);
	}catch(Exception e){
	    throw new CodecException(271, "Cannot open certificate store:"+
		    " could not decrypt data ("+CodecException.GetMessage(e)+").");
	}
	return data;
   }else{
	throw new CodecException(271, "Cannot open certificate store: unknown"+
	    " algorithm identifer \"" + cipher + "\".");
   }
}
/// <summary>
/// Builds an RSA private key with version 0 and all eight integers passed through
/// ToPositiveInteger. Its encoding is then wrapped in a SignedDataCodec tagged with the RSA key
/// OID. Every RSAParameters field must be non-null and non-empty, because ToPositiveInteger reads
/// each first byte.
/// </summary>
private static SignedDataCodec BuildRsaPrivateKeyInfo(RSAParameters parameters){
    RsaPrivateKey key=new RsaPrivateKey();
    key.Version.IntValue = 0;
    key.Modulus.Value=ToPositiveInteger(parameters.Modulus);
    key.PublicExponent.Value=ToPositiveInteger(parameters.Exponent);
    key.PrivateExponent.Value=ToPositiveInteger(parameters.D);
    key.Prime1.Value=ToPositiveInteger(parameters.P);
    key.Prime2.Value=ToPositiveInteger(parameters.Q);
    key.Exponent1.Value=ToPositiveInteger(parameters.DP);
    key.Exponent2.Value=ToPositiveInteger(parameters.DQ);
    key.Coefficient.Value=ToPositiveInteger(parameters.InverseQ);
    key.OtherPrimes.IsBer=false;
    SignedDataCodec info=new SignedDataCodec();
    info.HeaderSection.IntValue = 0;
    info.BodySection.Core.OidText="1.2.840.113549.1.1.1";
    info.TrailerSection.Value=key.DecodeValue();
    info.OptionalSection.IsBer=true;
    return info;
}
/// <summary>
/// The DSA variant puts P, Q and G in the algorithm parameters next to the DSA key OID and stores
/// only X as the private value.
/// </summary>
private static SignedDataCodec BuildDsaPrivateKeyInfo(DSAParameters parameters){
    DateTimeEncoding dsaParameters=new DateTimeEncoding();
    dsaParameters.Trailer.Value=ToPositiveInteger(parameters.G);
    dsaParameters.Header.Value=ToPositiveInteger(parameters.P);
    dsaParameters.Value2.Value=ToPositiveInteger(parameters.Q);
    Asn1BitStringElement privateValue=new CertificateStoreHolder();
    privateValue.Value=ToPositiveInteger(parameters.X);
    SignedDataCodec info=new SignedDataCodec();
    info.HeaderSection.IntValue = 0;
    info.BodySection.Core.OidText="1.2.840.10040.4.1";
    info.BodySection.Inner=dsaParameters;
    info.TrailerSection.Value=privateValue.DecodeValue();
    info.OptionalSection.IsBer=true;
    return info;
}
/// <summary>
/// Generates a fresh key pair of keySize bits, has BuildCertificate make a certificate for it, and
/// packs key and certificates into one password-protected blob. DSA is chosen when issuer.JJ() or
/// the metadata title equals "X957_DSA", otherwise RSA. The key bag is encrypted under the
/// 1.2.840.113549.1.12.1.3 scheme and the certificate bag under 1.2.840.113549.1.12.1.6, both at
/// 2000 iterations. A SHA-1 MAC over the whole content list is added last.
/// </summary>
public static byte[] BuildPkcs12(string subject,int serialNumber,string password,int startDays,int validDays,Certificate issuer,
	EntryMetadata metadata,ObjectList extensions,int keySize,string hashAlgorithm){
    string keyAlgorithmOid="1.2.840.113549.1.1.1";
    if(issuer!=null && ObjectStack.AreStringsEqual<string, string>(issuer.JJ(), "X957_DSA", 769, 895)){
	keyAlgorithmOid="1.2.840.10040.4.1";
    }else if(metadata!=null && ObjectStack.AreStringsEqual<string, string>(metadata.GetTitle(), "X957_DSA", 984, 934)){
	keyAlgorithmOid="1.2.840.10040.4.1";
    }
    object algorithm=null,keyParameters=null;
    // keyAlgorithmOid can only hold one of the two values tested below, so one branch always fills
    // privateKeyInfo and keyParameters.
    SignedDataCodec privateKeyInfo=null;
    if(ObjectStack.AreStringsEqual<string, string>(keyAlgorithmOid, "1.2.840.113549.1.1.1", 128, 254)){
	algorithm=new PaddedRsaAlgorithm();
	DotUnstuffStream.SetKeySize<AsymmetricAlgorithm>((AsymmetricAlgorithm)algorithm, keySize, 206, 133);
	RSAParameters rsaParameters=Model.i<RSA>((PaddedRsaAlgorithm)algorithm, true, 673, 745);
	privateKeyInfo=BuildRsaPrivateKeyInfo(rsaParameters);
	keyParameters=rsaParameters;
    }else if(ObjectStack.AreStringsEqual<string, string>(keyAlgorithmOid, "1.2.840.10040.4.1", 530, 620)){
	algorithm=new Asn1Codec.ManagedDsa2();
	DotUnstuffStream.SetKeySize<AsymmetricAlgorithm>((AsymmetricAlgorithm)algorithm, keySize, 838, 781);
	// Exporting with true includes the private fields, which both BuildDsaPrivateKeyInfo and
	// self-signing in BuildCertificate need.
	DSAParameters dsaParameters=((Asn1Codec.ManagedDsa2)algorithm).ExportParameters(true);
	privateKeyInfo=BuildDsaPrivateKeyInfo(dsaParameters);
	keyParameters=dsaParameters;
    }
    // A single PBE parameter object, holding salt and iteration count, serves both encrypted
    // parts. ApplyPkcs12Cipher reads salt and count straight from it, so the stored parameters
    // always describe the ciphertext made with them.
    EncryptedContentCodec pbeParameters=new EncryptedContentCodec();

    byte[] salt=CryptoBridge.GenerateRandomBytes(8);
    CryptoBridge.FillRandomBytes(salt);

    pbeParameters.ContentCodec.Value=salt;

    // 2000 is both the stored iteration count and the one passed to ApplyPkcs12Cipher, so changing
    // it here changes both together.
    pbeParameters.ParamsCodec.IntValue = 2000;
    SystemInfoHelper shroudedKey=new SystemInfoHelper();
    shroudedKey.NameCodec.Core.OidText="1.2.840.113549.1.12.1.3";
    shroudedKey.NameCodec.Inner=pbeParameters;
    shroudedKey.ValueCodec.Value=ApplyPkcs12Cipher(privateKeyInfo.DecodeValue(), "1.2.840.113549.1.12.1.3",
	pbeParameters.ContentCodec.Value, pbeParameters.ParamsCodec.IntValue, password);
    // The same attribute object is added to the key bag and to the leaf certificate bag, which is
    // what pairs the key with its certificate; chain certificates get no attribute.
    TimeAttributeValue localKeyId=new TimeAttributeValue();
    localKeyId.primaryEncoder.OidText="1.2.840.113549.1.9.21";
    NumericTextSegment keyIdValue=new NumericTextSegment();
    keyIdValue.Value=Asn1Codec.PemEncodingHelper.ToBytes32(16777216);
    localKeyId.secondaryEncoder.AddChild(keyIdValue);
    // The friendly name is TagReserved18 (18) characters from RandomCalls.p(random, 0, 9). It is
    // stored as a tag 30 element in UTF-16BE, the encoding FormatDistinguishedName also uses for
    // tag 30.
    TimeAttributeValue friendlyName=new TimeAttributeValue();
    friendlyName.primaryEncoder.OidText="1.2.840.113549.1.9.20";
    string friendly="";
    Random random=new Random();
    for(int i=0;i<TagReserved18;i++)
	friendly+=RandomCalls.p<Random>(random,0,9,868,778);
    Asn1Element nameValue=new Asn1Element();
    nameValue.SetTag(30);
    nameValue.Value=Asn1Codec.PemEncodingHelper.EncodeWithCharset(friendly,"UTF-16BE");
    friendlyName.secondaryEncoder.AddChild(nameValue);
    EncryptedDataEncoder keyBag=new EncryptedDataEncoder();
    keyBag.identifier.OidText="1.2.840.113549.1.12.10.1.2";
    keyBag.parameters.x=shroudedKey;
    keyBag.paddingEncoder.AddChild(localKeyId);
    keyBag.paddingEncoder.AddChild(friendlyName);
    SafeContentsEncoder keyContents=new SafeContentsEncoder();
    keyContents.AddChild(keyBag);
    DataContent keyData=new DataContent();
    // The key contents are encoded to bytes here, which fixes the first salt into the key bag
    // before the salt array is refilled for the certificate bag.
    keyData.Value=keyContents.DecodeValue();
    ContentInfo keyInfo=new ContentInfo();
    keyInfo.Version.OidText="1.2.840.113549.1.7.1";
    keyInfo.Recipients.x=keyData;
    // BuildCertificate signs with the issuer's key when issuer is set, otherwise with the key
    // generated above.
    Certificate2 certificate=BuildCertificate(keyParameters,subject,serialNumber,startDays,validDays,issuer,extensions,hashAlgorithm);
    FolderPathProvider certValue=new FolderPathProvider();
    certValue.Value=certificate.DecodeValue();
    SafeContentsEncoder certContents=new SafeContentsEncoder();
    AddCertBag(certContents, localKeyId, certValue);
    // Each certificate in issuer.V() follows the leaf as its own bag in array order, built from
    // its Yq() bytes.
    if(issuer!=null){
	Certificate[] chain = issuer.V();
	for(int i=0;i<chain.Length;i++){
	    FolderPathProvider chainValue=new FolderPathProvider();
	    chainValue.Value=chain[i].Yq();
	    AddCertBag(certContents, null, chainValue);
	}
    }
    // Fresh salt for the certificate bag. keyData already holds the key bag bytes, so refilling
    // the shared parameter object doesn't change them. Doing this before the key bag was encoded
    // would leave that bag carrying a salt that doesn't match its ciphertext.
    CryptoBridge.FillRandomBytes(salt);
    pbeParameters.ContentCodec.Value=salt;
    ExtensionSequence encryptedData=new ExtensionSequence();
    encryptedData.Prefix.IntValue = 0;
    encryptedData.Body.f.OidText="1.2.840.113549.1.7.1";
    encryptedData.Body.t.Core.OidText="1.2.840.113549.1.12.1.6";
    encryptedData.Body.t.Inner=pbeParameters;
    encryptedData.Body.O.Value=ApplyPkcs12Cipher(certContents.DecodeValue(), "1.2.840.113549.1.12.1.6",
	pbeParameters.ContentCodec.Value, pbeParameters.ParamsCodec.IntValue, password);
    ContentInfo encryptedInfo=new ContentInfo();
    encryptedInfo.Version.OidText="1.2.840.113549.1.7.6";
    encryptedInfo.Recipients.x=encryptedData;
    ContentInfosEncoder authenticatedSafe=new ContentInfosEncoder();
    authenticatedSafe.AddChild(keyInfo);
    authenticatedSafe.AddChild(encryptedInfo);
    SequenceEncoder macData=new SequenceEncoder();
    macData.prefixEncoder.M.Core.OidText="1.3.14.3.2.26";
    macData.prefixEncoder.M.Inner.SetBer(false);
    // The MAC has its own 20-byte random salt and the SHA-1 OID 1.3.14.3.2.26; ComputePkcs12Mac
    // derives the MAC key from this salt and the password.
    salt=new byte[20];
    CryptoBridge.FillRandomBytes(salt);
    macData.bodyEncoder.Value=salt;
    // authenticatedSafe is encoded twice, once for the MAC and once as the content, so nothing may
    // be added to it between the two calls or the MAC won't match the stored content.
    macData.prefixEncoder.x.Value=ComputePkcs12Mac(authenticatedSafe.DecodeValue(),salt,password);
    macData.flagEncoder.SetBer(false);
    CompositeEncoder pfx=new CompositeEncoder();
    // Outer version 3, the content typed with the data OID, followed by the MAC structure.
    pfx.headerEncoder.IntValue = 3;
    pfx.itemEncoder.Version.OidText="1.2.840.113549.1.7.1";
    pfx.itemEncoder.Recipients.x=new NumericTextSegment(authenticatedSafe.DecodeValue());
    pfx.sequenceEncoder = macData;
    return pfx.DecodeValue();
}
/// <summary>
/// Creates an X.509 version-3 certificate (the version field is written as 2), signed by the
/// issuer's key, or by the subject key when issuer is null. The type of keyParameters picks the
/// algorithm. DSAParameters fixes the signature OID to 1.2.840.10040.4.3, which
/// GetHashNameForSignature maps to SHA1. EccParameters takes the curve-based OID from
/// GetEcdsaSignatureOid. Anything else is treated as RSAParameters with the OID from
/// GetSignatureOidForHash.
/// </summary>
public static Certificate2 BuildCertificate(object keyParameters,string subject,int serialNumber,int startDays,int validDays,
	Certificate issuer,ObjectList extensions,string hashAlgorithm){
    string keyAlgorithmOid="1.2.840.113549.1.1.1";
    string signatureOid=GetSignatureOidForHash(hashAlgorithm);
    if(keyParameters is DSAParameters){
	keyAlgorithmOid="1.2.840.10040.4.1";
	signatureOid="1.2.840.10040.4.3";
    }else if(keyParameters is EccParameters){
	keyAlgorithmOid="1.2.840.10045.2.1";
	signatureOid="1.2.840.10045.4.3.2";
    }
    CertificateExtensionEncoder version=new CertificateExtensionEncoder();
    version.IntValue=2;
    Certificate2 certificate=new Certificate2();
    certificate.TbsCertificate.I.x=version;
    certificate.TbsCertificate.Q.Value=new CipherKey(1, Asn1Codec.PemEncodingHelper.ToBytes32(serialNumber)).Yd();
    // A self-signed certificate uses the subject as issuer name. Otherwise the issuer's Yn()
    // string goes through the same DN parser, so it must be in the "name=value, …" form that
    // parser accepts.
    if(issuer==null)
	certificate.TbsCertificate.O.T=ParseDistinguishedName(subject);
    else
	certificate.TbsCertificate.O.T=ParseDistinguishedName(issuer.Yn());
    // Not-before applies ComputeExpiry with startDays to a DateTimeProvider.I reading. Not-after
    // takes a second reading and applies ComputeExpiry twice, first with startDays and then with
    // validDays. Both go through FormatUtcTime, so years from 2050 on use the four-digit form.
    Asn1TimeElement notBefore=certificate.TbsCertificate.h.I;
    DateTime time=DateTimeProvider.I('Ŏ', 'ľ');
    notBefore.TimeText=FormatUtcTime(FirewallSettings.ComputeExpiry(ref time, startDays, 953, 906));
    Asn1TimeElement notAfter=certificate.TbsCertificate.h.T;
    time=DateTimeProvider.I('Ǣ', 'ƒ');
    time=FirewallSettings.ComputeExpiry(ref time, startDays, 142, 189);
    notAfter.TimeText=FormatUtcTime(FirewallSettings.ComputeExpiry(ref time, validDays, 604, 623));
    certificate.TbsCertificate.u.T=ParseDistinguishedName(subject);
    byte[] encoded=null;
    if(ObjectStack.AreStringsEqual<string, string>(keyAlgorithmOid, "1.2.840.113549.1.1.1", 849, 815)){
	RSAParameters rsaParameters=(RSAParameters)keyParameters;
	AlgorithmPair publicKey=new AlgorithmPair();
	publicKey.Secondary.Value=rsaParameters.Exponent;
	publicKey.Primary.Value=rsaParameters.Modulus;
	encoded=publicKey.DecodeValue();
	// The public key goes in a bit string; the leading zero byte is its unused-bits count,
	// followed by the encoded modulus and exponent pair.
	byte[] keyBits=new byte[encoded.Length+1];
	Array.Copy(encoded,0,keyBits,1,encoded.Length);
	certificate.TbsCertificate.cga.Algorithm.Core.OidText="1.2.840.113549.1.1.1";
	certificate.TbsCertificate.cga.PublicKeyBits.Value=keyBits;
	certificate.TbsCertificate.cga.KeyParser=publicKey;
	certificate.TbsCertificate.P.Core.OidText=signatureOid;
    }else if(ObjectStack.AreStringsEqual<string, string>(keyAlgorithmOid, "1.2.840.10040.4.1", 120, 6)){
	DSAParameters dsaParameters=(DSAParameters)keyParameters;
	DateTimeEncoding domainParameters=new DateTimeEncoding();
	domainParameters.Trailer.Value=ToPositiveInteger(dsaParameters.G);
	domainParameters.Header.Value=ToPositiveInteger(dsaParameters.P);
	domainParameters.Value2.Value=ToPositiveInteger(dsaParameters.Q);
	// For DSA only Y sits in the bit string; P, Q and G travel as the algorithm parameters through
	// Algorithm.Inner.
	Asn1BitStringElement publicValue=new Asn1BitStringElement();
	publicValue.Value=ToPositiveInteger(dsaParameters.Y);
	encoded=publicValue.DecodeValue();
	byte[] keyBits=new byte[encoded.Length+1];
	Array.Copy(encoded,0,keyBits,1,encoded.Length);
	certificate.TbsCertificate.cga.Algorithm.Core.OidText="1.2.840.10040.4.1";
	certificate.TbsCertificate.cga.PublicKeyBits.Value=keyBits;
	certificate.TbsCertificate.cga.KeyParser=publicValue;
	certificate.TbsCertificate.cga.Algorithm.Inner=domainParameters;
	certificate.TbsCertificate.P.Core.OidText=signatureOid;
    }else if(ObjectStack.AreStringsEqual<string, string>(keyAlgorithmOid, "1.2.840.10045.2.1", 214, 168)){
	// EC needs both point coordinates, so an EccParameters with only the private part throws here.
	// The BuildEcdsaBlob output becomes the bit-string content, the GetCurveOid result the
	// algorithm parameter, and the signature OID is replaced by the curve-specific one.
	EccParameters ecParameters=(EccParameters)keyParameters;
	if(ecParameters.d==null||ecParameters.f==null)
	    throw new CodecException("No EC public key.");
	byte[] point=EcKeyBase.BuildEcdsaBlob(ecParameters.d, ecParameters.f, ecParameters.I);
	SocketConnectionState publicPoint=new SocketConnectionState(point);
	byte[] keyBits=new byte[point.Length+1];
	Array.Copy(point,0,keyBits,1,point.Length);
	certificate.TbsCertificate.cga.Algorithm.Core.OidText="1.2.840.10045.2.1";
	certificate.TbsCertificate.cga.PublicKeyBits.Value=keyBits;
	certificate.TbsCertificate.cga.KeyParser=publicPoint;
	Asn1ObjectIdElement curveOid=new Asn1ObjectIdElement();
	curveOid.OidText=Asn1Codec.EcUtilities.GetCurveOid(ecParameters.I);
	signatureOid=GetEcdsaSignatureOid(ecParameters.I);
	certificate.TbsCertificate.cga.Algorithm.Inner=curveOid;
	certificate.TbsCertificate.P.Core.OidText=signatureOid;
    }
    // Extensions are added only when the list is non-empty. Each DataBlob supplies OID, payload
    // and its GetLocalName flag. A true flag writes the critical byte 255 (AllFlagsMask); a false
    // flag leaves that part out.
    if(extensions!=null&&extensions.GetCount()>0){
	certificate.TbsCertificate.L.IsBer=true;
	ExtensionCollection collection=new ExtensionCollection();
	for(int i=0;i<extensions.GetCount();i++){
	    DataBlob extension=(DataBlob)extensions.Get(i);
	    OptionalExtensionSequence entry=new OptionalExtensionSequence();
	    entry.NameField.OidText=extension.GetName();
	    entry.TrailingPart.Value=extension.GetPayload();
	    if(extension.GetLocalName()){
		entry.OptionalPart.IsBer=true;
		entry.OptionalPart.Value=new byte[]{ AllFlagsMask };
	    }else{
		entry.OptionalPart.IsBer=false;
	    }
	    collection.AddChild(entry);
	}
	certificate.TbsCertificate.L.Value=collection.DecodeValue();
    }
    // With an issuer, issuer.JY() picks the signer: 1 signs with its RSA parameters and the hash
    // for signatureOid, 2 with its DSA parameters, and 3 throws. Without an issuer, the
    // keyParameters passed in sign the encoded to-be-signed part.
    if(issuer!=null){
	if(issuer.JY()==1){
	    certificate.SignatureAlgorithm.Core.OidText=signatureOid;
	    RSAParameters issuerParameters=(RSAParameters)GetRsaOrDsaParameters(issuer);
	    PaddedRsaAlgorithm rsa=new PaddedRsaAlgorithm();
	    CertificateStore2.k<RSA>(rsa, issuerParameters, 236, '¥');
	    encoded=rsa.SignDigest(certificate.TbsCertificate.DecodeValue(), GetHashForSignatureOid(signatureOid));
	}else if(issuer.JY()==2){
	    certificate.SignatureAlgorithm.Core.OidText=signatureOid;
	    DSAParameters issuerParameters=(DSAParameters)GetDsaParametersFromKey(issuer);
	    Asn1Codec.ManagedDsa2 dsa=new Asn1Codec.ManagedDsa2();
	    dsa.ImportParameters(issuerParameters);
	    // The DSA signature is cut into two 20-byte halves, re-encoded as a two-integer sequence,
	    // so SignData must return 40 bytes.
	    byte[] signature=dsa.SignData(certificate.TbsCertificate.DecodeValue());
	    EnumerableItems sequence=new EnumerableItems();
	    sequence.Header.Value=Asn1Codec.PemEncodingHelper.CopyRange(signature, 0, 20);
	    sequence.Body.Value=Asn1Codec.PemEncodingHelper.CopyRange(signature, 20, 20);
	    encoded=sequence.DecodeValue();
	}else if(issuer.JY()==3){
	    throw new CodecException("Issue EC certificate is not supported.");
	}
    }else{
	if(ObjectStack.AreStringsEqual<string, string>(keyAlgorithmOid, "1.2.840.113549.1.1.1", 104, 22)){
	    certificate.SignatureAlgorithm.Core.OidText=signatureOid;
	    PaddedRsaAlgorithm rsa=new PaddedRsaAlgorithm();
	    CertificateStore2.k<RSA>(rsa, (RSAParameters)keyParameters, 986, 'Γ');
	    encoded=rsa.SignDigest(certificate.TbsCertificate.DecodeValue(), GetHashForSignatureOid(signatureOid));
	}else if(ObjectStack.AreStringsEqual<string, string>(keyAlgorithmOid, "1.2.840.10040.4.1", 166, 216)){
	    certificate.SignatureAlgorithm.Core.OidText=signatureOid;
	    Asn1Codec.ManagedDsa2 dsa=new Asn1Codec.ManagedDsa2();
	    dsa.ImportParameters((DSAParameters)keyParameters);
	    byte[] signature=dsa.SignData(certificate.TbsCertificate.DecodeValue());
	    EnumerableItems sequence=new EnumerableItems();
	    sequence.Header.Value=Asn1Codec.PemEncodingHelper.CopyRange(signature, 0, 20);
	    sequence.Body.Value=Asn1Codec.PemEncodingHelper.CopyRange(signature, 20, 20);
	    encoded=sequence.DecodeValue();
	}else if(ObjectStack.AreStringsEqual<string, string>(keyAlgorithmOid, "1.2.840.10045.2.1", 602, 548)){
	    certificate.SignatureAlgorithm.Core.OidText=signatureOid;
	    EccAlgorithmImpl ecc=new EccAlgorithmImpl();
	    ecc.G((EccParameters)keyParameters);
	    // The ECDSA output is split in half into the two sequence integers; a 64-byte signature
	    // gives two 32-byte values.
	    byte[] signature=ecc.i(certificate.TbsCertificate.DecodeValue(), GetHashForEcdsaOid(signatureOid));
	    SocketEndpointEncoding sequence=new SocketEndpointEncoding();
	    sequence.Name.Value=Asn1Codec.PemEncodingHelper.CopyRange(signature, 0, signature.Length / 2);
	    sequence.Payload.Value=Asn1Codec.PemEncodingHelper.CopyRange(signature, signature.Length / 2, signature.Length / 2);
	    encoded=sequence.DecodeValue();
	}
    }
    // Like the public key, the signature value gets a leading zero unused-bits byte, which
    // VerifySignedCertificate skips when reading back.
    byte[] signatureBits=new byte[encoded.Length+1];
    Array.Copy(encoded,0,signatureBits,1,encoded.Length);
    certificate.SignatureValue.Value=signatureBits;
    return certificate;
}
/// <summary>
/// Picks a key length from the PBE scheme OID: .1, .4 and .5 give 128 bits, .3 gives 192, and .2,
/// .6 and unlisted OIDs give 40. For example, .3 gives a 24-byte key. It derives a key of keyBits/8
/// bytes and an 8-byte IV from password, salt and iteration count with SHA-1. By OID, .1 and .2 go
/// to Rc4Stub.EncryptRc4, .3 and .4 to TripleDesCrypto.DecryptTripleDes, and .5 and .6 to
/// Rc2Crypto.DecryptRc2. Any exception is reported as a wrong password (271); other OIDs return an
/// empty array.
/// </summary>
private static byte[] ApplyPkcs12Cipher(byte[] data,string algorithmOid,byte[] salt,int iterations,string password){
    int keyBits=40;
    if(ObjectStack.AreStringsEqual<string, string>(algorithmOid, "1.2.840.113549.1.12.1.1", 308, 330))
	keyBits=128;
    else if(ObjectStack.AreStringsEqual<string, string>(algorithmOid, "1.2.840.113549.1.12.1.2", 433, 463))
	keyBits=40;
    else if(ObjectStack.AreStringsEqual<string, string>(algorithmOid, "1.2.840.113549.1.12.1.3" ,185 , 199))
	keyBits=192;
    else if(ObjectStack.AreStringsEqual<string, string>(algorithmOid, "1.2.840.113549.1.12.1.4", 574, 576))
	keyBits=128;
    else if(ObjectStack.AreStringsEqual<string, string>(algorithmOid, "1.2.840.113549.1.12.1.5", 257, 383))
	keyBits=128;
    else if(ObjectStack.AreStringsEqual<string, string>(algorithmOid, "1.2.840.113549.1.12.1.6", 846, 816))
	keyBits=40;
    KeyDeriver deriver=new KeyDeriver();
    deriver.SetSalt(salt);
    deriver.SetHashName("SHA1");
    deriver.SetPassword(password);
    try{
	byte[] key=deriver.DeriveKeyVariant1(iterations,keyBits/8);
	byte[] iv=deriver.DeriveKeyVariant2(iterations,8);
	if(ObjectStack.AreStringsEqual<string, string>(algorithmOid, "1.2.840.113549.1.12.1.1" ,903, 1017)||
		ObjectStack.AreStringsEqual<string, string>(algorithmOid, "1.2.840.113549.1.12.1.2", 927, 993)){
	    return Rc4Stub.EncryptRc4(data,key);
	} else if(ObjectStack.AreStringsEqual<string, string>(algorithmOid, "1.2.840.113549.1.12.1.3" ,305, 335)||
		ObjectStack.AreStringsEqual<string, string>(algorithmOid, "1.2.840.113549.1.12.1.4", 842, 820)){
	    return TripleDesCrypto.DecryptTripleDes(data,key,iv);
	} else if(ObjectStack.AreStringsEqual<string, string>(algorithmOid, "1.2.840.113549.1.12.1.5", 503, 393)||
		algorithmOid.Equals("1.2.840.113549.1.12.1.6")){
	    return Rc2Crypto.DecryptRc2(data,key,iv,keyBits);
       }
    }catch(Exception){
	throw new CodecException(271, 
		"Cannot open certificate store:"+
		" The specified password is not correct.");
    }
    return Asn1Codec.SessionBase.EmptyBytes;
}
/// <summary>
/// Prepends a zero byte when the first byte has its top bit set, keeping the value non-negative as
/// a signed big-endian integer: {0x80,0x01} becomes {0x00,0x80,0x01}, while {0x7F} is returned as
/// is. The first byte is read unconditionally, so null or empty input throws.
/// </summary>
private static byte[] ToPositiveInteger(byte[] value){
    if(value[0] < 128)
	return value;
    byte[] result=new byte[value.Length+1];
    Array.Copy(value,0,result,1,value.Length);
    return result;
}
/// <summary>
/// Wraps the encoded certificate in a ContentTypeCodec typed 1.2.840.113549.1.9.22.1, then in an
/// EncryptedDataEncoder typed 1.2.840.113549.1.12.10.1.3. The attribute is attached only when it
/// isn't null, so chain bags carry none.
/// </summary>
private static void AddCertBag(SafeContentsEncoder contents,TimeAttributeValue attribute,FolderPathProvider certificate){
    ContentTypeCodec bag=new ContentTypeCodec();
    bag.ContentTypeOid.OidText="1.2.840.113549.1.9.22.1";
    bag.ContentPayload.x=certificate;
    EncryptedDataEncoder safeBag=new EncryptedDataEncoder();
    safeBag.identifier.OidText="1.2.840.113549.1.12.10.1.3" ;
    safeBag.parameters.x=bag;
    if(attribute!=null)
	safeBag.paddingEncoder.AddChild(attribute);
    contents.AddChild(safeBag);
}
/// <summary>
/// Derives a 20-byte key with one derivation iteration from the password and salt through
/// DeriveKeyVariant3 with SHA-1, then computes a keyed SHA-1 over data with Sha1Hash. Any failure
/// becomes code 222 with the wrong-password message.
/// </summary>
private static byte[] ComputePkcs12Mac(byte[] data,byte[] salt,string password){
    KeyDeriver deriver=new KeyDeriver();
    deriver.SetSalt(salt);
    deriver.SetHashName("SHA1");
    deriver.SetPassword(password);
    byte[] mac;
    try{
	byte[] key=deriver.DeriveKeyVariant3(1,20);
	KeyedHashBase hmac=new Sha1Hash(key);
	mac=(byte[])WideStateCipher.HashBytes<HashAlgorithm>((Sha1Hash)hmac, data, 'ɜ', 535);
    }catch(Exception){
	throw new CodecException(222, "The specified password is not correct.");
    }
    return mac;
}
/// <summary>
/// Maps a hash name to an RSA signature OID, and null or empty gives the SHA1 one. Tests run in
/// order on the FormatText result: MD2, MD5, SHA1/SHA-1, SHA256, SHA384, SHA512, and last SHA224.
/// Each test accepts a non-negative result, so "SHA256" yields 1.2.840.113549.1.1.11. An
/// unrecognised name is returned unchanged, which lets a caller pass a signature OID directly.
/// </summary>
public static string GetSignatureOidForHash(string hashName){
    if(hashName==null || AtomFeedWriter3.GetStringLength<string>(hashName, '˃', 703) == 0)
	return "1.2.840.113549.1.1.5";
    string name=OtherPrimeInfoList.FormatText<string>(hashName, 528, 629);
    if(CatchKeyword.CompareText<string, string>(name, "MD2", 235, 223) >= 0)
	return "1.2.840.113549.1.1.2";
    else if(CatchKeyword.CompareText<string, string>(name, "MD5", 262, 306) >= 0)
	return "1.2.840.113549.1.1.4";
    else if(CatchKeyword.CompareText<string, string>(name, "SHA1", 130, 182) >= 0 || 
            CatchKeyword.CompareText<string, string>(name, "SHA-1", 778, 830) >= 0)
	return "1.2.840.113549.1.1.5";
    else if(CatchKeyword.CompareText<string, string>(name, "SHA256", 222, 234) >= 0 || 
            CatchKeyword.CompareText<string, string>(name, "SHA-256", 513, 565) >= 0)
	return "1.2.840.113549.1.1.11";
    else if(CatchKeyword.CompareText<string, string>(name, "SHA384", 559, 539) >= 0 ||
            CatchKeyword.CompareText<string, string>(name, "SHA-384", 793, 813) >= 0)
	return "1.2.840.113549.1.1.12";
    else if(CatchKeyword.CompareText<string, string>(name, "SHA512", 357, 337) >= 0 ||
            CatchKeyword.CompareText<string, string>(name, "SHA-512", 709, 753) >= 0)
        return "1.2.840.113549.1.1.13";
    else if(name.IndexOf("SHA224") >= 0|| name.IndexOf("SHA-224") >= 0)
	return "1.2.840.113549.1.1.14";
    return hashName;
}
/// <summary>
/// Takes one token off parts[0] and writes the remainder back, so the one-element array acts as an
/// in/out cursor. Text is trimmed first, and '=' and ',' are single-character tokens. A token
/// starting with '"' runs to the next unescaped '"' and keeps both quotes; any other token runs up
/// to the next unescaped ',' or '='. "CN=a, O=b" yields "CN", "=", "a", ",", "O", "=", "b", then
/// null. Null also comes back for an unterminated quote.
/// </summary>
private static string NextToken(string[] parts){
    TextBuilder token;
    if (parts == null || parts.Length == 0 || parts[0] == null)
	return null;
    parts[0] = ValidateTag.TrimText<string>(parts[0], 50, 'Q');
    if (AtomFeedWriter3.GetStringLength<string>(parts[0], 'Ǿ', 386) == 0)
	return null;
    if (KeyParser.GetCharAt<string>(parts[0], 0, 789, '̓') == '=' || KeyParser.GetCharAt<string>(parts[0], 0, 213, 'Ó') == ',')
    {
	token = new TextBuilder(Encoder.ExtractSubstring<string>(parts[0], 0, 1, 773, '́'));
	parts[0] = NativeHelpers.SliceString<string>(parts[0], 1, 970, 929);
	return MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(token, 753, 750);
    }
    if (KeyParser.GetCharAt<string>(parts[0], 0, 725, '˓') == '\"') {
	// A backslash skips the character after it, so an escaped quote doesn't end the quoted token.
	for (int i=1; i<AtomFeedWriter3.GetStringLength<string>(parts[0], 'κ', 966); ++i){
	    if (KeyParser.GetCharAt<string>(parts[0], i, 647, 'ʁ') == '\\'){  ++i;  continue;  }
	    if (KeyParser.GetCharAt<string>(parts[0], i, 375, 'ű') == '\"') {
		token = new TextBuilder(Encoder.ExtractSubstring<string>(parts[0], 0, i+1, 40, 'l'));
		parts[0] = NativeHelpers.SliceString<string>(parts[0], i+1, 401, 506);
		return MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(token, 983, 968);
	    }
	}
	return null;
    }
    for (int i=0; i<parts[0].Length; ++i){
	if (KeyParser.GetCharAt<string>(parts[0], i, 870, '͠') == '\\') { ++i;  continue; }
	if (KeyParser.GetCharAt<string>(parts[0], i, 154, '\u009C') == ',' || KeyParser.GetCharAt<string>(parts[0], i, 1000, 'Ϯ') == '=') {
	    token = new TextBuilder(parts[0].Substring(0, i));
	    parts[0] = parts[0].Substring(i);
	    return token.ToString();
	}
    }
    // No separator left: the rest is the token and parts[0] becomes empty, so the next call
    // returns null.
    token = new TextBuilder(parts[0]);
    parts[0] = "";
    return token.ToString();
}
/// <summary>
/// Builds a canonical form for comparing DNs: name=value pairs read with NextToken, S renamed to
/// ST, pairs sorted by name and then value, joined with commas and no spaces. "O=b, CN=a" becomes
/// "CN=a,O=b". Any sequence other than name, '=', value, ',' returns dn unchanged, as does any
/// exception.
/// </summary>
public static string NormalizeDnString(string dn)
 {
	string result = "";
	int i;
	try
	{
		ObjectList names = new ObjectList();
		ObjectList values = new ObjectList();
		string[] parts = new string[] { dn };
		while (AtomFeedWriter3.GetStringLength<string>(parts[0], '>', 66) > 0)
		{
			string name = NextToken(parts);
			if (EcKeySpec.IsNotEqual<string, string>(NextToken(parts), "=", 1011, 1007)) return dn;
			string value = NextToken(parts);
			FinallyElement.AppendItem<object, ArrayList>(names, name, 305, 'Ŵ');
			FinallyElement.AppendItem<object, ArrayList>(values, value, 415, 'ǚ');
			string separator = NextToken(parts);
			// End of input right after a value is the normal exit. A null separator with text
			// still left falls through to the next check and returns dn.
			if (separator == null && AtomFeedWriter3.GetStringLength<string>(parts[0], 'Σ', 991) == 0) break;
			if (EcKeySpec.IsNotEqual<string, string>(separator, ",", 646, 666)) return dn;
		}
		// The rename runs before sorting, so an S attribute is ordered by its ST name.
		for (i = 0; i < names.GetCount(); i++)
			if (ObjectStack.AreStringsEqual<string, string>((string)names.Get(i), "S", 1022, 897)) names.InsertChecked("ST", i);
		// Bubble sort over the parallel lists: each inner pass moves the smallest remaining pair
		// down to index i, comparing names first and values on a tie. Both lists are updated
		// together so each name stays with its value.
		for (i = 0; i < names.GetCount(); i++)
			for (int j = names.GetCount() - 1; j > i; j--)
			{
				string previousName = (string)names.Get(j - 1), currentName = (string)names.Get(j);
				string previousValue = (string)values.Get(j - 1), currentValue = (string)values.Get(j);
				if (CatchKeyword.CompareText<string, string>(previousName, currentName, 508, 457) > 0 ||
					(CatchKeyword.CompareText<string, string>(previousName, currentName, 737, 724) == 0 &&
					CatchKeyword.CompareText<string, string>(previousValue, currentValue, 49, 4) > 0))
				{
					names.InsertChecked(currentName, j - 1);  values.InsertChecked(currentValue, j - 1);
					names.InsertChecked(previousName, j);     values.InsertChecked(previousValue, j);
				}
			}
		for (i = 0; i < names.GetCount(); i++)
		{
			if (AtomFeedWriter3.GetStringLength<string>(result, 'ƚ', 486) > 0) result = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(result, ",", 789, 878);
			result = result + names.Get(i) + "=" + values.Get(i);
		}
	}
	catch (Exception)
	{
		result = dn;
	}
	return result;
 }
/// <summary>
/// Returns true first when CompareText finds dn inside text. Otherwise it rebuilds dn with its
/// comma-separated components in reverse order and looks for that, so a DN written in the opposite
/// order still matches. Characters go in at a running position that resets to 0 at each unquoted
/// comma, while ", " goes to the front. Spaces at the start of a component are skipped, so "CN=a,
/// O=b" becomes "O=b, CN=a".
/// </summary>
public static bool ContainsDnComponent(string dn, string text){
    if (CatchKeyword.CompareText<string, string>(text, dn, 543, 555) >= 0)
	return true;
    TextBuilder reversed = new TextBuilder();
    int position = 0;  bool quoted = false;
    for (int i = 0; i < AtomFeedWriter3.GetStringLength<string>(dn, 'ë', 151); i++){
	char ch = KeyParser.GetCharAt<string>(dn, i, 925, 'Λ');
	if (position == 0 && ch == ' ') continue;
	// Commas inside double quotes don't split, so a quoted value containing a comma stays inside
	// one component.
	if (!quoted && ch == ',') {
	    position = 0;  reversed.InsertString(0, ", ");  continue;
	}
	if (ch == '\"')  quoted = !quoted;
	reversed.InsertString(position++, "" + ch);
    }
    return text.IndexOf(reversed.ToString()) >= 0;
}
/// <summary>
/// Four signature OIDs get names here that differ from GetOidFriendlyName's, such as "sha1RSA" for
/// 1.3.14.3.2.29; every other OID falls through to that table.
/// </summary>
public static string GetSignatureAlgorithmName(string oid){
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.29", 694, 712))
	return "sha1RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.5", 129, AllFlagsMask))
	return "RSA_SHA1RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.10040.4.3", 713, 695))
	return "DATA_STRUCTURE";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.4", 85, 43))
	return "RSA_MD5";
    return GetOidFriendlyName(oid);
}
/// <summary>
/// Exact-match lookup checked top to bottom; the first match returns. An OID not in the list comes
/// back unchanged, which is how unknown algorithms appear in names and CSR dumps. BuildPkcs12
/// compares against the same "X957_DSA" text this table gives 1.2.840.10040.4.1.
/// </summary>
public static string GetOidFriendlyName(string oid){
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549", 105, 23))
	return "RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1", 653, 755))
	return "PKCS";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.2", 559, 593))
	return "RSA_HASH";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.3", 64, 62))
	return "RSA_ENCRYPT";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1", 512, 638))
	return "PKCS_1";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.2", 17, 111))
	return "PKCS_2";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.3", 934, 984))
	return "PKCS_3";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.4", 285, 355))
	return "PKCS_4";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.5", 840, 822))
	return "PKCS_5";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.6", 521, 631))
	return "PKCS_6";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.7", 442, 452))
	return "PKCS_7";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.8", 945, 975))
	return "PKCS_8";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.9", 803, 861))
	return "PKCS_9";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.10", 909, 1011))
	return "PKCS_10";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.12", 289, 351))
	return "PKCS_12";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.2", 446, 448))
	return "RSA_MD2";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.3", 977, 943))
	return "RSA_MD4";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.4", 525, 627))
	return "RSA_MD5";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.1", 489, 407))
	return "RSA_RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.2", 449, 447))
	return "RSA_MD2RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.3", 1007, 913))
	return "RSA_MD4RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.4", 887, 777))
	return "RSA_MD5RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.5", 19, 109))
	return "RSA_SHA1RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.6", 955, 965))
	return "RSA_SETOAEP_RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.11", 298, 340))
	return "RSA_SHA256RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.12", 963, 957))
	return "RSA_SHA384RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.13", 43, 85))
	return "RSA_SHA512RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.14", 424, 470))
	return "RSA_SHA224RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.3.1", 163, 221))
	return "RSA_DH";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.7.1", 216, 166))
	return "RSA_data";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.7.2", 382, 256))
	return "RSA_signedData";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.7.3", 708, 698))
	return "RSA_envelopedData";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.7.4", 214, 168))
	return "RSA_signEnvData";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.7.5", 15, 113))
	return "RSA_digestedData";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.7.5", 936, 982))
	return "RSA_hashedData";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.7.6", 133, 251))
	return "RSA_encryptedData";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.9.1", 860, 802))
	return "RSA_emailAddr";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.9.2", 485, 411))
	return "RSA_unstructName";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.9.3", 347, 293))
	return "RSA_contentType";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.9.4" ,596, 554))
	return "RSA_messageDigest";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.9.5", 27, 101))
	return "RSA_signingTime";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.9.6", 611, 541))
	return "RSA_counterSign";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.9.7", 749, 659))
	return "RSA_challengePwd";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.9.8" ,34, 92))
	return "RSA_unstructAddr";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.9.9", 574, 576))
	return "RSA_extCertAttrs";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.9.15", 436, 458))
	return "RSA_SMIMECapabilities";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.9.15.1", 966, 952))
	return "RSA_preferSignedData";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.3.2", 582, 568))
	return "RSA_RC2CBC";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.3.4", 581, 571))
	return "RSA_RC4";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.3.7", 432, 462))
	return "RSA_DES_EDE3_CBC";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.3.9", 325, 315))
	return "RSA_RC5_CBCPad";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.10046", 42, 84))
	return "ANSI_x942";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.10046.2.1", 790, 872))
	return "ANSI_x942_DH";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.10040", 134, 248))
	return "X957";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.10040.4.1", 231, 153))
	return "X957_DSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.10040.4.3", 368, 270))
	return "DATA_STRUCTURE";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "2.16.840.1.101.3.4.3.2", 760, 646))
	return "dsa-with-sha256";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "2.5", 757, 651))
	return "DS";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "2.5.8", 660, 746))
	return "DSALG";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "2.5.8.1", 702, 704))
	return "DSALG_CRPT";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "2.5.8.2", 100, 26))
	return "DSALG_HASH";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "2.5.8.3", 636, 514))
	return "DSALG_SIGN";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "2.5.8.1.1", 248, 134))
	return "DSALG_RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14", 750, 656))
	return "OIW";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2", 265, 375))
	return "OIWSEC";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.2", 887, 777))
	return "OIWSEC_md4RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.3", 857, 807))
	return "OIWSEC_md5RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.4", 658, 748))
	return "OIWSEC_md4RSA2";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.6", 98, 28))
	return "OIWSEC_desECB";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.7", 26, 100))
	return "OIWSEC_desCBC";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.8", 739, 669))
	return "OIWSEC_desOFB";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.9", 621, 531))
	return "OIWSEC_desCFB";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.10", 304, 334))
	return "OIWSEC_desMAC";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.11", 786, 876))
	return "OIWSEC_rsaSign";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.12", 292, 346))
	return "OIWSEC_dsa";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.13", 269, 371))
	return "OIWSEC_shaDSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.14", 11, 117))
	return "OIWSEC_mdc2RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.15", 111, 17))
	return "OIWSEC_shaRSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.16", 507, 389))
	return "OIWSEC_dhCommMod";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.17", 1015, 905))
	return "OIWSEC_desEDE";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.18", 123, 5))
	return "OIWSEC_sha";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.19", 611, 541))
	return "OIWSEC_mdc2";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.20", 997, 923))
	return "OIWSEC_dsaComm";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.21", 880, 782))
	return "OIWSEC_dsaCommSHA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.22", 788, 874))
	return "OIWSEC_rsaXchg";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.23", 210, 172))
	return "OIWSEC_keyHashSeal";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.24", 812, 850))
	return "OIWSEC_md2RSASign";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.25", 974, 944))
	return "OIWSEC_md5RSASign";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.26", 937, 983))
	return "OIWSEC_sha1";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.27", 694, 712))
	return "OIWSEC_dsaSHA1";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.28", 523, 629))
	return "OIWSEC_dsaCommSHA1";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.29", 233, 151))
	return "OIWSEC_sha1RSASign";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.7.2", 719, 689))
	return "OIWDIR";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.7.2.1", 538, 612))
	return "OIWDIR_CRPT";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.7.2.2" ,622, 528))
	return "OIWDIR_HASH";
    // With a null oid, these direct oid.Equals calls throw NullReferenceException once every
    // earlier comparison has failed.
    if(oid.Equals("1.3.14.7.2.3"))
	return "OIWDIR_SIGN";
    if(oid.Equals("1.3.14.7.2.2.1"))
	return "OIWDIR_md2";
    if(oid.Equals("1.3.14.7.2.3.1"))
	return "OIWDIR_md2RSA";
    if(oid.Equals("2.16.840.1.101.2.1"))
	return "INFOSEC";
    if(oid.Equals("2.16.840.1.101.2.1.1.1"))
	return "INFOSEC_sdnsSignature";
    if(oid.Equals("2.16.840.1.101.2.1.1.2"))
	return "INFOSEC_mosaicSignature";
    if(oid.Equals("2.16.840.1.101.2.1.1.3"))
	return "INFOSEC_sdnsConfidentiality";
    if(oid.Equals("2.16.840.1.101.2.1.1.4"))
	return "INFOSEC_mosaicConfidentiality";
    if(oid.Equals("2.16.840.1.101.2.1.1.5"))
	return "INFOSEC_sdnsIntegrity";
    if(oid.Equals("2.16.840.1.101.2.1.1.6"))
	return "INFOSEC_mosaicIntegrity";
    if(oid.Equals("2.16.840.1.101.2.1.1.7"))
	return "INFOSEC_sdnsTokenProtection";
    if(oid.Equals("2.16.840.1.101.2.1.1.8"))
	return "INFOSEC_mosaicTokenProtection";
    if(oid.Equals("2.16.840.1.101.2.1.1.9"))
	return "INFOSEC_sdnsKeyManagement";
    if(oid.Equals("2.16.840.1.101.2.1.1.10"))
	return "INFOSEC_mosaicKeyManagement";
    if(oid.Equals("2.16.840.1.101.2.1.1.11"))
	return "INFOSEC_sdnsKMandSig";
    if(oid.Equals("2.16.840.1.101.2.1.1.12"))
	return "INFOSEC_mosaicKMandSig";
    if(oid.Equals("2.16.840.1.101.2.1.1.13"))
	return "INFOSEC_SuiteASignature";
    if(oid.Equals("2.16.840.1.101.2.1.1.14"))
	return "INFOSEC_SuiteAConfidentiality";
    if(oid.Equals("2.16.840.1.101.2.1.1.15"))
	return "INFOSEC_SuiteAIntegrity";
    if(oid.Equals("2.16.840.1.101.2.1.1.16"))
	return "INFOSEC_SuiteATokenProtection";
    if(oid.Equals("2.16.840.1.101.2.1.1.17"))
	return "INFOSEC_SuiteAKeyManagement";
    if(oid.Equals("2.16.840.1.101.2.1.1.18"))
	return "INFOSEC_SuiteAKMandSig";
    if(oid.Equals("2.16.840.1.101.2.1.1.19"))
	return "INFOSEC_mosaicUpdatedSig";
    if(oid.Equals("2.16.840.1.101.2.1.1.20"))
	return "INFOSEC_mosaicKMandUpdSig";
    if(oid.Equals("2.16.840.1.101.2.1.1.21"))
	return "INFOSEC_mosaicUpdatedInteg";
    return oid;
}
/// <summary>
/// The PRIVATE label and the leading version 0 depend on isPrivate, which is true when D is present
/// or both P and Q are. A public-only key writes just Modulus and Exponent under "RSA PUBLIC KEY".
/// Fields are written in the fixed RSA private-key order and null or empty ones are omitted, so a
/// partial key moves the later fields forward.
/// </summary>
public static string RsaToPemPrivateKey(RSAParameters parameters){
    BerStream writer=new BerStream();
    writer.BeginSequence();
    bool isPrivate=parameters.D!=null&&parameters.D.Length>0 ||
	parameters.P!=null&&parameters.P.Length>0&&(parameters.Q!=null&&parameters.Q.Length>0);
    if(isPrivate)
	writer.WriteIntegerValue(0);
    if(parameters.Modulus!=null&&parameters.Modulus.Length>0)
	writer.WriteBytesPrimitive(parameters.Modulus);
    if(parameters.Exponent!=null&&parameters.Exponent.Length>0)
	writer.WriteBytesPrimitive(parameters.Exponent);
    if(parameters.D!=null&&parameters.D.Length>0)
	writer.WriteBytesPrimitive(parameters.D);
    if(parameters.P!=null&&parameters.P.Length>0)
	writer.WriteBytesPrimitive(parameters.P);
    if(parameters.Q!=null&&parameters.Q.Length>0)
	writer.WriteBytesPrimitive(parameters.Q);
    if(parameters.DP!=null&&parameters.DP.Length>0)
	writer.WriteBytesPrimitive(parameters.DP);
    if(parameters.DQ!=null&&parameters.DQ.Length>0)
	writer.WriteBytesPrimitive(parameters.DQ);
    if(parameters.InverseQ!=null&&parameters.InverseQ.Length>0)
	writer.WriteBytesPrimitive(parameters.InverseQ);
    return Asn1Codec.PemEncodingHelper.DecodeDefault(Asn1Codec.PemEncodingHelper.WrapPemLabel(writer.GetEncodedBytes(),
	Pbkdf2.JoinStrings<string, string, string>("RSA ", isPrivate ? "PRIVATE" : "PUBLIC", " KEY", 'ɫ', 'ɣ')));
}
/// <summary>
/// Same rule for DSA: version 0 and the PRIVATE label only when X is present, then P, Q, G, Y and
/// X, each skipped when empty.
/// </summary>
public static string DsaToPemPrivateKey(DSAParameters parameters){
    BerStream writer=new BerStream();
    writer.BeginSequence();
    bool isPrivate=parameters.X!=null&&parameters.X.Length>0;
    if(isPrivate)
	writer.WriteIntegerValue(0);
    if(parameters.P!=null&&parameters.P.Length>0)
	writer.WriteBytesPrimitive(parameters.P);
    if(parameters.Q!=null&&parameters.Q.Length>0)
	writer.WriteBytesPrimitive(parameters.Q);
    if(parameters.G!=null&&parameters.G.Length>0)
	writer.WriteBytesPrimitive(parameters.G);
    if(parameters.Y!=null&&parameters.Y.Length>0)
	writer.WriteBytesPrimitive(parameters.Y);
    if(parameters.X!=null&&parameters.X.Length>0)
	writer.WriteBytesPrimitive(parameters.X);
    return Asn1Codec.PemEncodingHelper.DecodeDefault(Asn1Codec.PemEncodingHelper.WrapPemLabel(writer.GetEncodedBytes(),
	Pbkdf2.JoinStrings<string, string, string>("DSA ", isPrivate ? "PRIVATE" : "PUBLIC", " KEY", 'Ɵ', 'Ɨ')));
}
/// <summary>
/// Parses comma-separated "type:value" entries into name elements. The colon must exist and not be
/// first; "dns:" with an empty value still passes. Types map to tags email 1, dns 2, uri 6, rid 8
/// and ip 7, and any other type throws. The tag is ORed with 128, the context-specific class bit,
/// so "dns:host" gets tag 130 and Text "host". Splitting happens first, so a value can't contain a
/// comma.
/// </summary>
public static SubjectAltNameCollection ParseSubjectAltNames(string text){
    SubjectAltNameCollection names=new SubjectAltNameCollection();
    string[] entries=Asn1Codec.PemEncodingHelper.SplitDefault(text, ",");
    for(int i=0;i<entries.Length;i++){
	string entry=entries[i];
	int colon=DotIndexFinder.f<string>(entry, ':', 3, 101);
	if(!(colon>0&&colon<AtomFeedWriter3.GetStringLength<string>(entry, '˥', 665)))
	    throw new CodecException("Bad format in SubjectAltNames");
	string type=CsvWriter.TransformValue<string>(ByteConverter.Substring(entry, 0, colon), 822, 812);
	string value=ByteConverter.SubstringFromIndex(entry, colon+1);
	int tag=0;
	SubjectAltNameExtension name=new SubjectAltNameExtension();
	name.Text=value;
	if(ZipEntryMetadata.EvaluateStringCondition<string, string>(type, "email", 675, 722))
	    tag=1;
	else if(ZipEntryMetadata.EvaluateStringCondition<string, string>(type, "uri", 203, 186))
	    tag=6;
	else if(ZipEntryMetadata.EvaluateStringCondition<string, string>(type, "dns", 539, 618))
	    tag=2;
	else if(ZipEntryMetadata.EvaluateStringCondition<string, string>(type, "rid", 471, 422))
	    tag=8;
	else if(ZipEntryMetadata.EvaluateStringCondition<string, string>(type, "ip", 817, 832))
	    tag=7;
	else
	    throw new CodecException(type + " not supported.");
	name.SetTag(tag | 128);
	names.AddChild(name);
    }
    return names;
}
/// <summary>
/// Accepts the extension value raw or wrapped in an OCTET STRING; a first byte of 4 marks the
/// wrapped form, which is unwrapped first. Entries with null Text are skipped, and the rest are
/// joined with "," as prefix plus text, the inverse of ParseSubjectAltNames. Tag 0 has no prefix,
/// and tag 4 shows as "dirname:". Tags 3, 5 and those above 8 throw, and empty data throws on
/// data[0].
/// </summary>
public static string FormatSubjectAltNames(byte[] data){
    if(data[0]==4){
	NumericTextSegment octets=new NumericTextSegment();
	octets.ReadExact(data);
	data=octets.Value;
    }
    SubjectAltNameCollection names=new SubjectAltNameCollection();
    names.ReadExact(data);
    string result="";
    for(int i=0;i<names.ChildCount();i++){
	SubjectAltNameExtension name=(SubjectAltNameExtension)names.GetChild(i);
	if(name.Text==null)
	    continue;
	if(AtomFeedWriter3.GetStringLength<string>(result, '̥', 857) > 0)
	    result=MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(result, ",", 152, 227);
	switch(name.TagType){
	case 0:
	    break;
	case 1:
	    result=MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(result, "email:", 629, 526);
	    break;
	case 2:
	    result=MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(result, "dns:", 261, 382);
	    break;
	case 4:
	    result=MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(result, "dirname:", 864, 795);
	    break;
	case 6:
	    result=MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(result, "uri:", 698, 705);
	    break;
	case 7:
	    result=MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(result, "ip:", 508, 391);
	    break;
	case 8:
	    result=MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(result, "rid:", 614, 541);
	    break;
	default:
	    throw new CodecException("SubjectAltName type is not supported.");
	}
	result=result+name.Text;
    }
    return result;
}
/// <summary>
/// Rounds bitLength up to a whole number of bytes: 1023 gives 1024, 1025 gives 1032, and 1024 stays
/// 1024.
/// </summary>
public static int GetBitLengthRounded(byte[] value){
    int bitLength=new CipherKey(value).U();
    int rounded=(bitLength+7)/8*8;
    return rounded;
}
/// <summary>
/// Measures the modulus of a modulus/exponent pair or the value of a bit-string key; any other key
/// element returns 0.
/// </summary>
public static int GetPublicKeyBitLength(SubjectPublicKeyInfo info){
    object key=info.KeyParser;
    if(key is AlgorithmPair){
	return GetBitLengthRounded(((AlgorithmPair)key).Primary.Value);
    }else if(key is Asn1BitStringElement){
	return GetBitLengthRounded(((Asn1BitStringElement)key).Value);
    }
    return 0;
}
/// <summary>
/// Returns "" for any key algorithm other than the three listed.
/// </summary>
public static string GetPublicKeyAlgorithmName(SubjectPublicKeyInfo info){
    string oid=info.Algorithm.Core.OidText;
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.1" ,265 ,375))
	return "RSA_RSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.10040.4.1", 859, 805))
	return "X957_DSA";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.10045.2.1", 181, 203))
	return "IdEcPublicKey";
    return "";
}
/// <summary>
/// Rebuilds a public key object from the key element's type. A modulus/exponent pair becomes an RSA
/// key. A bit-string value plus P, Q and G decoded from the algorithm parameters becomes a DSA key.
/// A SocketConnectionState point with its curve OID becomes an EC key. A failure inside a branch
/// becomes code 280, as does an unrecognised element type.
/// </summary>
public static IPublicKey ToPublicKeyObject(SubjectPublicKeyInfo info){
    IEncodable key=null;
    object keyData=info.KeyParser;
    if(keyData is AlgorithmPair){
	try{
	    KeyParser parser=KeyParser.CreateDefault("RSA");
	    CipherKey modulus=new CipherKey(1,((AlgorithmPair)keyData).Primary.Value);
	    CipherKey exponent=new CipherKey(1,((AlgorithmPair)keyData).Secondary.Value);
	    key=parser.CreatePublicEncoder(new PublicKeySpec(modulus,exponent));
	}catch(Exception){
	    throw new CodecException(280, "Could not validate key data.");
	}
    }else if(keyData is Asn1BitStringElement){
	try{
	    DateTimeEncoding domainParameters=new DateTimeEncoding();
	    domainParameters.ReadExact(info.Algorithm.Inner.DecodeValue());
	    CipherKey publicValue=new CipherKey(1,((Asn1BitStringElement)keyData).Value);
	    CipherKey prime=new CipherKey(1,domainParameters.Header.Value);
	    CipherKey subprime=new CipherKey(1,domainParameters.Value2.Value);
	    CipherKey generator=new CipherKey(1,domainParameters.Trailer.Value);
	    AlgorithmParams spec=new DsaKeySpec(publicValue,prime,subprime,generator);
	    KeyParser parser=KeyParser.CreateDefault("DSA");
	    key=parser.CreatePublicEncoder(spec);
	}catch(Exception){
	    throw new CodecException(280, "Could not validate key data.");
	}
    }else if(keyData is SocketConnectionState){
	try{
	    KeyParser parser=KeyParser.CreateDefault("EC");
	    string curveOid=((Asn1ObjectIdElement)info.Algorithm.Inner).OidText;
	    object curve=EcKeyBase.CurveFromName(curveOid);
	    object point=EcKeyBase.DecodePublicPoint(((Asn1Element)keyData).Value,curveOid);
	    key=parser.CreatePublicEncoder(new EcPublicKeySpec((EcPoint)point,(EcDomainParameters)curve));
	}catch(Exception){
	    throw new CodecException(280, "Could not validate key data.");
	}
    } else throw new CodecException(280, "Unrecognized public key format.");
    return (IPublicKey)key;
}
/// <summary>
/// The whole key-info structure is encoded and then labelled by algorithm OID; for any other
/// algorithm the DER bytes go through DecodeDefault with no PEM armour.
/// </summary>
public static string ToPublicKeyPem(SubjectPublicKeyInfo info){
    byte[] data=info.DecodeValue();
    string oid=info.Algorithm.Core.OidText;
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.1" ,969, 951))
	data=Asn1Codec.PemEncodingHelper.WrapPemLabel(data, "RSA PUBLIC KEY");
    else if(ObjectStack.AreStringsEqual<string, string>(oid,  "1.2.840.10040.4.1", 777, 887))
	data=Asn1Codec.PemEncodingHelper.WrapPemLabel(data, "DSA PUBLIC KEY");
    return Asn1Codec.PemEncodingHelper.DecodeDefault(data);
}
/// <summary>
/// Only the attribute with OID 1.2.840.113549.1.9.14 is read; its first value holds a list of
/// extensions. They are read by index until OpenContentAt throws, the loop's only exit. Each yields
/// an OID at position 0 and content at position 1 and is stored as non-critical. A request without
/// that attribute gives an empty collection.
/// </summary>
public static ExtensionCollection ParseAttributes(AttributeTypeSet attributes){
    ExtensionCollection result=new ExtensionCollection();
    for(int i=0;i<attributes.ChildCount();i++){
	PairEncoder attribute=(PairEncoder)attributes.GetChild(i);
	if(ObjectStack.AreStringsEqual<string, string>(attribute.primaryEncoder.OidText, "1.2.840.113549.1.9.14", 874, 788))
	{
	    Asn1Element value=(Asn1Element)attribute.secondaryEncoder.GetChild(0);
	    BerStream reader=new BerStream(value.Value);
	    for(int j=0;;j++)
	    {
		BerStream extension=null;
		try{
		    extension=reader.OpenContentAt(j);
		}
		catch (Exception)
		{
		    break;
		}
		string oid=(string)extension.ReadObjectIdString(0);
		BerStream content=extension.OpenContentAt(1);
		OptionalExtensionSequence entry=new OptionalExtensionSequence();
		entry.NameField.OidText=oid;
		entry.TrailingPart.Value=content.data;
		entry.OptionalPart.IsBer=false;
		result.AddChild(entry);
	    }
	}
    }
    return result;
}
/// <summary>
/// Each entry becomes a DataBlob of OID, payload and flag. The flag is true only when GetBer() is
/// true and the first byte is non-zero, matching how BuildCertificate writes IsBer and 255.
/// </summary>
public static ObjectList ParseAttributeValues(ExtensionCollection extensions){
    ObjectList result=new ObjectList();
    for(int i=0;i<extensions.ChildCount();i++){
	OptionalExtensionSequence entry=(OptionalExtensionSequence)extensions.GetChild(i);
	FinallyElement.AppendItem<object, ArrayList>(result, new DataBlob(entry.NameField.OidText,entry.TrailingPart.Value,
	    entry.OptionalPart.GetBer()&&entry.OptionalPart.Value[0]!=0), 273, 'Ŕ');
    }
    return result;
}
/// <summary>
/// Unlike ReadAllBytes, doesn't rely on a size known in advance: it reads 64 KB chunks until Read
/// returns 0 and hands each to the ByteBuffer. An inaccessible path gives an empty array rather
/// than an error, and a read failure gives code 305 naming the directory.
/// </summary>
public static byte[] ReadFileBytes(string file){
    Asn1Codec.FileItem entry=new Asn1Codec.FileItem(file);
    if(!entry.IsAccessible())
	return Asn1Codec.SessionBase.EmptyBytes;
    ByteBuffer buffer = new ByteBuffer();
    byte[] chunk = new byte[64*1024];
    int size = 0;
    ByteStreamReader reader = null;
    try
    {
	reader = new ByteStreamReader(entry);
	while ((size = reader.Read(chunk)) > 0)
	    buffer.n(chunk, 0, size);
	reader.Flush();
    }
    catch (Exception)
    {
	throw new CodecException(305, "Could not read file (" + entry.GetDirectoryName() + ").");
    }
    finally { if(reader!=null) try { reader.Flush(); } catch (Exception) { } }
    return buffer.B();
}
/// <summary>
/// Accepts a CSR as a file path or as text; when the string names an accessible file, its contents
/// replace it. PEM text with either pair of request markers has its body trimmed, stripped of CR
/// and LF, and Base64-decoded. Text without markers is taken byte for byte. The request must parse
/// and its signature must verify with the key it carries before a Certificate is built. Each stage
/// fails with its own message under code 0, and file errors use 303.
/// </summary>
public static Certificate ParseCertificateRequest(string csr, string[] info){
    Certificate cert=null;
    if(new Asn1Codec.FileItem(csr).IsAccessible())
	try{  csr=Asn1Codec.PemEncodingHelper.DecodeAsciiText(ReadFileBytes(csr));  }catch(Exception e){
	    throw new CodecException(303, "Failed to open CSR file.(error: "+
               CodecException.GetMessage(e) + ")");
	}
    string startTag = "-----BEGIN NEW CERTIFICATE REQUEST-----";
    string endTag = "-----END NEW CERTIFICATE REQUEST-----";
    string startTag2 = "-----BEGIN CERTIFICATE REQUEST-----";
    string endTag2 = "-----END CERTIFICATE REQUEST-----";
    byte[] buffer = null;
    if(csr.IndexOf(startTag)>-1){
	int start=csr.IndexOf(startTag)+startTag.Length;
	int end=csr.IndexOf(endTag);
	// An END marker that is missing (index -1) or before the BEGIN marker is reported here rather
	// than as a Base64 error.
	if(end<start)
	    throw new CodecException(0, "Cannot find \"" + endTag 
               + "\" in the CSR string.");
	string body=ByteConverter.Substring(csr,start,end);
	body=ValidateTag.TrimText<string>(body, 114, '\u0011');
	body=FormatPart.ReplaceText<string,string,string>(body, "\r", "", 346, 300);
	body=FormatPart.ReplaceText<string,string,string>(body, "\n", "", 569, 591);
	buffer = Asn1Codec.PemEncodingHelper.Base64DecodeToBytes(body);
    }else if(csr.IndexOf(startTag2)>-1){
	int start=csr.IndexOf(startTag2)+startTag2.Length;
	int end=csr.IndexOf(endTag2);
	if(end<start)
	    throw new CodecException(0, "Cannot find \"" + endTag2 
               + "\" in the CSR string.");
	string body=ByteConverter.Substring(csr,start,end);
	body=ValidateTag.TrimText<string>(body, 66, '!');
	body=FormatPart.ReplaceText<string,string,string>(body, "\r", "", 464, 422);
	body=FormatPart.ReplaceText<string,string,string>(body, "\n", "", 800, 854);
	buffer=Asn1Codec.PemEncodingHelper.Base64DecodeToBytes(body);
    }else{
	buffer = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(csr);
    }
    PrivateKeyInfo request = new PrivateKeyInfo();
    try{
	request.ReadExact(buffer);
    }catch(Exception e){
	throw new CodecException(0, "Failed to parse CSR ASN.1 data.(error: " + 
               CodecException.GetMessage(e) + ")");
    }
    try{
	// The signed region is recomputed from the raw buffer: the tagged first element is read, and
	// its bytes up to the position after SeekTo(1) are the data checked. The signature value goes
	// through RemoveLeadingZero. An unknown signature OID throws inside GetHashNameForSignature
	// and is reported as a verify failure.
	BerStream der=new BerStream(buffer);
	byte[] requestInfo=der.ReadBytesTagged(0);
	der=new BerStream(requestInfo);
	der.SeekTo(1);
	byte[] signedData=Asn1Codec.PemEncodingHelper.CopyRange(requestInfo, 0, der.GetPosition());
	if (!CryptoBridge.TryVerifySignature(ToRsaOrDsaParameters(request.Version.F),
		CryptoBridge.RemoveLeadingZero(request.PrivateKey.Value),signedData,
		GetHashNameForSignature(request.Algorithm.Core.OidText)))
	    throw new Exception("Verify Failed.");
    }catch(Exception ex){
	throw new CodecException(0, "Failed to verify CSR signature.(error: " + 
               CodecException.GetMessage(ex) + ")");
    }
    // The Certificate holds only the request's public key as PEM; encryption flag, tags, owner,
    // category and settings are then set on cert.F() from the request.
    cert=new Certificate(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(ToPublicKeyPem(request.Version.F)));
    cert.F().SetEncrypted(true);
    cert.F().SetTags("" + request.Version.S.IntValue);
    cert.F().SetOwner(GetSignatureAlgorithmName(request.Algorithm.Core.OidText));
    cert.F().SetCategory(FormatDistinguishedName(request.Version.J.T));
    cert.F().SetSettings(ParseAttributeValues(ParseAttributes(request.Version.B)));
    // With a non-empty info array, info[0] receives a text dump. The {0} to {5} markers are filled
    // with string.Replace rather than string.Format, so only those exact markers change and no
    // other brace needs escaping.
    if(info!=null&&info.Length>0){
	info[0]=("Certificate Request:\n" +
	    "    Data:\n" +
	    "        Version: {0} (0x{1})\n" + 
	    "        Subject: {2}\n" +
	    "        Subject Public Key Info:\n" + 
	    "            Public Key Algorithm: {3}\n" +
	    "                Public-Key: ({4} bit)\n" +
                FormatPublicKeyDump(request.Version.F, "                ", 16, "\n")
                + "        Attributes:\n"
                + FormatHexBlock(request.Version.B.Value, "            ", ":", false, 16, "\n")
                + "    Signature Algorithm: {5}\n"
                 + FormatHexBlock(request.PrivateKey.Value, "         ", ":", false, 16, "\n")
                 ).Replace("{0}", cert.Js()).Replace("{1}", 
                     Asn1Codec.PemEncodingHelper.FormatHex(request.Version.S.IntValue)).Replace("{2}",
                         cert.Yn()).Replace("{3}", cert.JJ() + " (" +
                             request.Version.F.Algorithm.Core.OidText + ")").Replace("{4}", cert.JR()
                                 + "").Replace("{5}", cert.Jq() + " ("
                                     + request.Algorithm.Core.OidText + ")");
    }
    return cert;
}
/// <summary>
/// RSA prints the modulus as a hex block and the exponent in decimal and hex. DSA prints pub, P, Q
/// and G from the algorithm parameters. A failure in either branch appends "Error!!!" instead of
/// throwing. Any other key element is dumped as raw hex with fixed 16-byte lines and "\n", ignoring
/// lineLength and newLine.
/// </summary>
public static string FormatPublicKeyDump(SubjectPublicKeyInfo info,string indent,int lineLength,string newLine){
    TextBuilder text=new TextBuilder(); 
    object key=info.KeyParser;
    if(key is AlgorithmPair){
	try{
	text.AppendString(indent+"Modulus:\n");
	text.AppendString(FormatHexBlock(((AlgorithmPair)key).Primary.Value, indent+"    ",
	    ":", false, lineLength, newLine));
	text.AppendString(indent+"Exponent: ");
	CipherKey exponent=new CipherKey(1,((AlgorithmPair)key).Secondary.Value);
	text.AppendString(exponent.YY()+" (0x");
	text.AppendString(Asn1Codec.PemEncodingHelper.FormatHex(exponent.YY())); text.AppendString(")\n");
	}catch(Exception){
	    text.AppendString(indent+"Error!!!");
	}
    }else if(key is Asn1BitStringElement){
	try{
	DateTimeEncoding domainParameters=new DateTimeEncoding();
	domainParameters.ReadExact(info.Algorithm.Inner.DecodeValue());
	text.AppendString(indent+"pub:\n");
	text.AppendString(FormatHexBlock(((Asn1BitStringElement)key).Value, indent+"    ",
	    ":", false, lineLength, newLine));
	text.AppendString(indent+"P:\n");
	text.AppendString(FormatHexBlock(domainParameters.Header.Value, indent+"    ",
	    ":", false, lineLength, newLine));
	text.AppendString(indent+"Q:\n");
	text.AppendString(FormatHexBlock(domainParameters.Value2.Value, indent+"    ",
	    ":", false, lineLength, newLine));
	text.AppendString(indent+"G:\n");
	text.AppendString(FormatHexBlock(domainParameters.Trailer.Value, indent+"    ",
	    ":", false, lineLength, newLine));
	}catch(Exception){
	    text.AppendString(indent+"Error!!!");
	}
    }else{
	text.AppendString(indent+"Data:\n");
	text.AppendString(FormatHexBlock(((Asn1Element)key).Value,indent+"    ",":",false,16, "\n"));
    } return text.ToString();
}
/// <summary>
/// Writes each byte as two hex digits plus separator. Each line starts with indent and breaks after
/// every lineLength bytes unless no bytes remain, and a final newLine always closes the block.
/// {0xAB,0x01,0xFF} with indent "  ", ":" and lineLength 2 gives "  ab:01:\n  ff:\n". Empty data
/// gives just newLine, and lineLength must be positive for non-empty data.
/// </summary>
public static string FormatHexBlock(byte[] data,string indent,string separator,bool upperCase,int lineLength,string newLine){
    TextBuilder text = new TextBuilder();
    int index=0;
    char[] digits=upperCase?("0123456789ABCDEF".ToCharArray())
           :("0123456789abcdef".ToCharArray());
    while(index<data.Length){
	if(index%lineLength==0) text.AppendString(indent);
	// (b & 240) >> 4 picks the high nibble and b & 15 the low one.
	text.AppendChar(digits[(data[index]& 240)>>(1<<2)]);
	text.AppendChar(digits[data[index]& 15]);
	text.AppendString(separator);
	index++;
	if(index%lineLength==0&&index<data.Length) text.AppendString(newLine);
    } text.AppendString(newLine);
    return MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(text, 31, 0);
}
/// <summary>
/// Returns boxed RSAParameters or DSAParameters holding the raw element bytes, with no padding or
/// stripping, for the signature check in ParseCertificateRequest. Any other key element type
/// throws.
/// </summary>
public static object ToRsaOrDsaParameters(SubjectPublicKeyInfo info){
    object key=info.KeyParser;
    object result;
    if(key is AlgorithmPair){
	try{
	    RSAParameters parameters=new RSAParameters();
	    parameters.Modulus=((AlgorithmPair)key).Primary.Value;
	    parameters.Exponent=((AlgorithmPair)key).Secondary.Value;
	    result=parameters;
	}catch(Exception){
	    throw new CodecException(0, "Failed to parse RSA public key.");
	}
    }else if(key is Asn1BitStringElement){
	try{
	    DateTimeEncoding domainParameters=new DateTimeEncoding();
	    domainParameters.ReadExact(info.Algorithm.Inner.DecodeValue());
	    DSAParameters parameters=new DSAParameters();
	    parameters.Y=((Asn1BitStringElement)key).Value;
	    parameters.P=domainParameters.Header.Value;
	    parameters.Q=domainParameters.Value2.Value;
	    parameters.G=domainParameters.Trailer.Value;
	    result=parameters;
	}catch(Exception){
	    throw new CodecException(0, "Failed to parse DSA public key.");
	}
    }else{
	throw new CodecException(0, "Failed to parse public key.");
    }
    return result;
}
/// <summary>
/// Maps DSA and RSA signature OIDs to hash names. Anything else, including ECDSA and MD5 OIDs,
/// throws code 0, which ParseCertificateRequest reports as a failed signature check.
/// </summary>
public static string GetHashNameForSignature(string oid){
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.10040.4.3", 341, 299))
	return "SHA1";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "2.16.840.1.101.3.4.3.2", 952, 966))
	return "SHA256";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.5", 98, 28))
	return "SHA1";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.11", 737, 671))
	return "SHA256";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.12", 217, 167))
	return "SHA384";
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.13", 823, 841))
	return "SHA512";
    throw new CodecException(0, "Unknown signature Hash algorithm: " + oid + ".");
}
/// <summary>
/// Re-exports a traditional PEM private key, optionally encrypted. The RSA branch is taken when
/// EvaluateStringCondition matches "RSA" against the text, otherwise the DSA one. The block is
/// parsed with an empty password and copied field by field, with missing parts left null. With a
/// password, the rebuilt PEM is unwrapped again to get its DER bytes, which EncryptPemBlock
/// encrypts with 3DES under Proc-Type and DEK-Info headers.
/// </summary>
public static string ExportPrivateKeyPem(string pem, string password){
    byte[] keyData = null;
    if(ZipEntryMetadata.EvaluateStringCondition<string, string>(pem, "RSA", 38, 86)) {
	keyData = Asn1Codec.PemEncodingHelper.ExtractPemBlock(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(pem), "RSA PRIVATE KEY");
        RsaKeyBase rsaKey = new RsaPkcs8Key(keyData, "");
	RSAParameters parameters=new RSAParameters();
	parameters.Exponent 
            = (rsaKey.PublicExponent == null ? null : rsaKey.PublicExponent.Yd());
	parameters.Modulus 
            = (rsaKey.Modulus == null ? null : rsaKey.Modulus.Yd());
	parameters.D 
            = (rsaKey.PrivateExponent == null ? null : rsaKey.PrivateExponent.Yd());
	parameters.DP 
            = (rsaKey.ExponentP == null ? null : rsaKey.ExponentP.Yd());
	parameters.DQ 
            = (rsaKey.ExponentQ == null ? null : rsaKey.ExponentQ.Yd());
	parameters.P 
            = (rsaKey.PrimeP == null ? null : rsaKey.PrimeP.Yd());
	parameters.Q 
            = (rsaKey.PrimeQ == null ? null : rsaKey.PrimeQ.Yd());
	parameters.InverseQ 
            = (rsaKey.Coefficient == null ? null : rsaKey.Coefficient.Yd());
	if (Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(password))
	    return RsaToPemPrivateKey(parameters);
	else
	{
	    byte[] encrypted = EncryptPemBlock(Asn1Codec.PemEncodingHelper.ExtractPemBlock(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(RsaToPemPrivateKey(parameters)), "RSA PRIVATE KEY"), "RSA PRIVATE KEY", password);
	    return Asn1Codec.PemEncodingHelper.DecodeAsciiText(encrypted);
	}
    }
    else
    {
	keyData = Asn1Codec.PemEncodingHelper.ExtractPemBlock(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(pem), "DSA PRIVATE KEY");
        DsaKeyBase dsaKey = new DsaAsn1Key(keyData, "");
	DSAParameters parameters=new DSAParameters();
	parameters.P 
            = (dsaKey.PrimeP == null ? null : dsaKey.PrimeP.Yd());
	parameters.Q 
            = (dsaKey.PrimeQ == null ? null : dsaKey.PrimeQ.Yd());
	parameters.G 
            = (dsaKey.Generator == null ? null : dsaKey.Generator.Yd());
	parameters.X 
            = (dsaKey.PrivateValue == null ? null : dsaKey.PrivateValue.Yd());
	parameters.Y 
            = (dsaKey.PublicValue == null ? null : dsaKey.PublicValue.Yd());
	if (Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(password))
	    return DsaToPemPrivateKey(parameters);
	else
	{
	    byte[] encrypted = EncryptPemBlock(Asn1Codec.PemEncodingHelper.ExtractPemBlock(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(DsaToPemPrivateKey(parameters)), "DSA PRIVATE KEY"), "DSA PRIVATE KEY", password);
	    return Asn1Codec.PemEncodingHelper.DecodeAsciiText(encrypted);
	}
    }
}
/// <summary>
/// Extracts the RSA or DSA PEM body as ExportPrivateKeyPem does. Without a password those bytes are
/// relabelled "PRIVATE KEY" unchanged; with one they go through EncryptPrivateKeyPkcs8 and are
/// labelled "ENCRYPTED PRIVATE KEY".
/// </summary>
public static string ExportEncryptedPrivateKey(string pem,string password){
    byte[] keyData = null;
    if(ZipEntryMetadata.EvaluateStringCondition<string, string>(pem, "RSA", 328, 312))
        keyData = Asn1Codec.PemEncodingHelper.ExtractPemBlock(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(pem), "RSA PRIVATE KEY");
    else
        keyData = Asn1Codec.PemEncodingHelper.ExtractPemBlock(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(pem), "DSA PRIVATE KEY");
    if(Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(password)){
        return Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.PemEncodingHelper.WrapPemLabel(keyData, "PRIVATE KEY"));
    }else{
        byte[] encrypted=EncryptPrivateKeyPkcs8(password,keyData);
        return Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.PemEncodingHelper.WrapPemLabel(encrypted, "ENCRYPTED PRIVATE KEY"));
    }
}
/// <summary>
/// Encrypts with 3DES-CBC, the cipher OID that GetOidFriendlyName names RSA_DES_EDE3_CBC. The key
/// comes from the password through PBKDF2 with "hmacsha1", 2048 iterations and a random 8-byte
/// salt. The random 8-byte IV is both encoded in the parameters and passed to EncryptCipherData,
/// where it overrides the salt-as-IV default. Salt, count and IV used to encrypt are exactly the
/// values written out.
/// </summary>
public static byte[] EncryptPrivateKeyPkcs8(string password,byte[] keyData){
    int iterations = 2048;
    string pbes2Oid = "1.2.840.113549.1.5.13";
    string pbkdf2Oid="1.2.840.113549.1.5.12",cipherOid="1.2.840.113549.3.7";
    byte[] salt=CryptoBridge.GenerateRandomBytes(8);
    byte[] iv=CryptoBridge.GenerateRandomBytes(8);
    // The parameters are built innermost first: salt and count, then the key-derivation OID, then
    // the cipher OID with the IV, then the scheme OID. The ciphertext is appended after that
    // algorithm identifier. Each new BerStream takes the previous one whole through WriteReader.
    BerStream outer=new BerStream();  outer.WriteOctetString(salt);
    outer.WriteIntegerValue(iterations);   outer.BeginSequence();
    BerStream inner=new BerStream();  inner.WriteObjectIdentifier(pbkdf2Oid);
    inner.WriteReader(outer);   inner.BeginSequence();
    outer=new BerStream(); outer.WriteReader(inner);
    inner=new BerStream(); inner.WriteObjectIdentifier(cipherOid);
    inner.WriteOctetString(iv);
    inner.BeginSequence();     outer.WriteReader(inner);
    outer.BeginSequence();     inner=new BerStream();
    inner.WriteObjectIdentifier(pbes2Oid);
    inner.WriteReader(outer);   inner.BeginSequence();
    outer=new BerStream(); outer.WriteReader(inner);
    byte[] encrypted=EncryptCipherData(keyData,password,"DES-EDE3-CBC",salt,"hmacsha1",iterations,iv);
    outer.WriteOctetString(encrypted);   outer.BeginSequence();
    return outer.GetEncodedBytes();
}
/// <summary>
/// Parses the certificate bytes as a CertificateChoice and the issuer bytes as a Certificate, then
/// defers to VerifySignedCertificate.
/// </summary>
public static bool VerifyCertificateSignature(byte[] certificateData,byte[] issuerData){
    CertificateChoice choice=new CertificateChoice();
    choice.ReadExact(certificateData);
    return VerifySignedCertificate(choice.CertificateValue,new Certificate(issuerData));
}
/// <summary>
/// Checks the certificate's signature against the issuer's key. When issuer.JY() is 1, VerifyDigest
/// runs over the encoded to-be-signed part with the hash for the certificate's signature OID, after
/// dropping the signature's leading unused-bits byte. When it is 2, the two integers are read
/// starting after that byte and concatenated for VerifyData. Any other value returns false.
/// </summary>
public static bool VerifySignedCertificate(Certificate2 certificate,Certificate issuer){
    if(issuer.JY()==1){
	RSAParameters parameters=(RSAParameters)
	GetRsaOrDsaParameters(issuer);
	PaddedRsaAlgorithm rsa=new PaddedRsaAlgorithm();
	CertificateStore2.k<RSA>(rsa, parameters, 911, 'φ');
	return rsa.VerifyDigest(certificate.TbsCertificate.DecodeValue(),GetHashForSignatureOid(certificate.SignatureAlgorithm.Core.OidText),Asn1Codec.PemEncodingHelper.CopyRange(certificate.SignatureValue.Value, 1, certificate.SignatureValue.Value.Length - 1));
    }else if(issuer.JY()==2){
	DSAParameters parameters=(DSAParameters)
	GetDsaParametersFromKey(issuer);
	Asn1Codec.ManagedDsa2 dsa=new Asn1Codec.ManagedDsa2();
	dsa.ImportParameters(parameters);
	EnumerableItems signature=new EnumerableItems();
	signature.ReadElement(certificate.SignatureValue.Value,1);
	byte[] rs=new byte[signature.Header.Value.Length+signature.Body.Value.Length];
	Array.Copy(signature.Header.Value,0,rs,0,signature.Header.Value.Length);
	Array.Copy(signature.Body.Value,0,rs,
		signature.Header.Value.Length,signature.Body.Value.Length);
	return dsa.VerifyData(certificate.TbsCertificate.DecodeValue(),rs);
    }
    return false;
}
/// <summary>
/// Creates a new hash object per call for the RSA signature OIDs, plus 1.3.14.3.2.29 for SHA-1. Any
/// other OID throws CryptographicException, so signing or verifying fails instead of using a
/// mismatched hash.
/// </summary>
private static HashAlgorithm GetHashForSignatureOid(string oid){
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.2", 377, 263))
	return new Asn1Codec.Md2Hash();
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.4", 139, 245))
	return new Asn1Codec.Md5Hash();
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.5", 501, 395))
	return new Sha1Algorithm();
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.3.14.3.2.29", 503, 393))
	return new Sha1Algorithm();
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.11", 302, 336))
	return new Sha256Algorithm();
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.12", 751, 657))
	return new Sha384();
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.113549.1.1.13", 362, 276))
	return new Sha512Base();
    if(oid.Equals("1.2.840.113549.1.1.14"))
	return new Sha224Algorithm();
    throw new CryptographicException("Unsupported hash.");
}
/// <summary>
/// ECDSA counterpart, mapping signature OIDs to SHA-1, SHA-224, SHA-256, SHA-384 or SHA-512; any
/// other OID throws.
/// </summary>
private static HashAlgorithm GetHashForEcdsaOid(string oid){
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.10045.4.1", 509, 387))
	return new Sha1Algorithm();
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.10045.4.3.2", 180, 202))
	return new Sha256Algorithm();
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.10045.4.3.3", 881, 783))
	return new Sha384();
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.10045.4.3.4", 626, 524))
	return new Sha512Base();
    if(ObjectStack.AreStringsEqual<string, string>(oid, "1.2.840.10045.4.3.1", 148, 234))
	return new Sha224Algorithm();
    throw new CryptographicException("Unsupported hash.");
}
/// <summary>
/// Takes the GetCurveBits result that BuildEcParameters stored. 0, 1 and 2 map to the OIDs that
/// GetHashForEcdsaOid resolves to SHA-256, SHA-384 and SHA-512, and any other value throws.
/// </summary>
private static string GetEcdsaSignatureOid(int curve){
    if(curve==0)
	return "1.2.840.10045.4.3.2";
    if(curve==1)
	return "1.2.840.10045.4.3.3";
    if(curve==2)
	return "1.2.840.10045.4.3.4";
    throw new CryptographicException("Unsupported curve.");
}
}
}
