/*
 * Holds SSH message codes, algorithm names and Diffie-Hellman group data, and negotiates which
 * algorithms to use from a request. Each Parse*List method splits a comma-separated string and
 * passes the names to a Negotiate* method. That method builds the local list with a Build* method
 * and hands both lists to NegotiateAlgorithm, so the result keeps the requested order. The cipher,
 * MAC and public-key lists depend on what CryptoProviderBase2.GetDefaultProvider reports at call
 * time, while the key-exchange and compression lists are fixed. The GSSAPI helpers read
 * BER-encoded OIDs through BerCodec, map the two known ones to "Kerberos" or "NTLM" and use a bit
 * mask to choose which are allowed. Several static fields are computed from earlier ones during
 * type initialization, so their order in the file matters.
 */
namespace Asn1Codec
{
    using System.Collections;

    /// <summary>
    /// Every member is static, so callers reach it only through the type name.
    /// </summary>
    internal sealed class SshAlgorithms
    {
        /// <summary>
        /// One-byte message codes. Several codes are shared by names from different families (30 to
        /// 34 among the key-exchange names, 60 and 61 among the authentication names), so a
        /// received code can only be mapped to one name once the method in use is known.
        /// </summary>
        public const byte DisconnectMessage = 1;
        public const byte IgnoreMessage = 2;
        public const int Level1Alt = 1;
        public const int Level2 = 2;
        public const int Level3 = 3;
        public const int Level4 = 4;
        public const byte UnimplementedMessage = 3;
        public const byte DebugMessage = 4;
        public const byte ServiceRequestMessage = 5;
        public const byte ServiceAcceptMessage = 6;
        public const int Option1 = 1;
        public const int Option2 = 2;
        public const int Option3 = 3;
        public const int Option4 = 4;
        public const int Option5 = 5;
        public const int Option6 = 6;
        public const int Option7 = 7;
        public const int Option8 = 8;
        public const int Option9 = 9;
        public const int Option10 = 10;
        public const int Option11 = 11;
        public const int Option12 = 12;
        public const int Option13 = 13;
        public const int Option14 = 14;
        public const int Option15 = 15;
        public const byte KexInitMessage = 20;
        public const byte NewKeysMessage = 21;
        /// <summary>
        /// KexDhInit, KexGexRequest, KexEcdhInit and KeyAgreementInit all hold 30, and their first
        /// replies all hold 31; KexGexInit and KeyAgreementExtra both hold 32.
        /// </summary>
        public const byte KexDhInitMessage = 30;
        public const byte KexDhReplyMessage = 31;
        public const byte KexGexRequestMessage = 30;
        public const byte KexGexGroupMessage = 31;
        public const byte KexEcdhInitMessage = 30;
        public const byte KexEcdhReplyMessage = 31;
        public const byte KexGexInitMessage = 32;
        public const byte KexGexReplyMessage = 33;
        public const byte KexGssInitMessage = 34;
        public const byte DhGroupRequestMessage = 40;
        public const byte DhGroupMessage = 41;
        public const byte KeyAgreementInitMessage = 30;
        public const byte KeyAgreementCompleteMessage = 34;
        public const byte KeyAgreementReplyMessage = 31;
        public const byte KeyAgreementExtraMessage = 32;
        public const byte KeyAgreementFinalMessage = 33;
        public const byte UserAuthRequestMessage = 50;
        public const byte UserAuthFailureMessage = 51;
        public const byte UserAuthSuccessMessage = 52;
        public const byte UserAuthBannerMessage = 53;
        /// <summary>
        /// Four names share 60 here, and InfoResponse and GssError both hold 61, so a switch on
        /// these constants cannot list them as separate cases.
        /// </summary>
        public const byte UserAuthInfoRequestMessage = 60;
        public const byte UserAuthPkOkMessage = 60;
        public const byte UserAuthPasswdChangeMessage = 60;
        public const byte UserAuthInfoResponseMessage = 61;
        public const byte UserAuthGssExchangeMessage = 60;
        public const byte UserAuthGssErrorMessage = 61;
        public const byte UserAuthGssMicMessage = 63;
        public const byte UserAuthGssTokenMessage = 64;
        public const byte UserAuthGssResultMessage = 65;
        public const byte UserAuthGssStatusMessage = 66;
        public const byte GlobalRequestMessage = 80;
        public const byte RequestSuccessMessage = 81;
        public const byte RequestFailureMessage = 82;
        public const byte ChannelOpenMessage = 90;
        public const byte ChannelOpenConfirmationMessage = 91;
        public const byte ChannelOpenFailureMessage = 92;
        public const byte ChannelWindowAdjustMessage = 93;
        public const byte ChannelDataMessage = 94;
        public const byte ChannelExtendedDataMessage = 95;
        public const byte ChannelEofMessage = 96;
        public const byte ChannelCloseMessage = 97;
        public const byte ChannelRequestMessage = 98;
        public const byte ChannelSuccessMessage = 99;
        public const byte ChannelFailureMessage = 100;
        public const int Level1 = 1;
        /// <summary>
        /// Each named group pairs a name, a bit size and a prime given as hexadecimal text:
        /// DhGroup1Bits goes with Dh1024BitPrime and DhGroup14Bits goes with Dh2048BitPrime. The
        /// primes are kept as text and are not parsed in this class.
        /// </summary>
        public const string DhGroup1Name = "group1";
        public const int DhGroup1Bits = 1024;
        public const string Dh1024BitPrime = "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF";
        public const string DhGroup14Name = "group14";
        public const int DhGroup14Bits = 2048;
        public const string Dh2048BitPrime = "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF";
        /// <summary>
        /// These name parts have the same text as the literals passed to BuildDhKexName and
        /// BuildGssKexName further down, so editing a constant here does not change the generated
        /// names.
        /// </summary>
        public const string GroupExchangeName = "group-exchange";
        public const string Sha1Name = "sha1";
        public const string Sha256Name = "sha256";
        public const string Md5Name = "md5";
        /// <summary>
        /// GetGssMechanismName, NegotiateGssMechanism and BuildGssMechanismOids compare against
        /// literal copies of these two strings rather than reading the constants.
        /// </summary>
        public const string KerberosOid = "1.2.840.113554.1.2.2";
        public const string NtlmOid = "1.3.6.1.4.1.311.2.2.10";
        public const string EcdhNistp256Name = "ecdh-sha2-nistp256";
        public const string EcdhNistp384Name = "ecdh-sha2-nistp384";
        public const string EcdhNistp521Name = "ecdh-sha2-nistp521";
        public const string NoneName = "none";
        /// <summary>
        /// Static but not const, and read by SlashText's initializer, which runs later in text
        /// order. If SlashText were moved above this field, it would capture the default char
        /// instead of '/'. Assigning this field later does not update SlashText.
        /// </summary>
        public static char SlashChar = '/';
        public const string Aes256CbcName = "aes256-cbc";
        public const string Aes192CbcName = "aes192-cbc";
        public const string Aes128CbcName = "aes128-cbc";
        public const string TripleDesCbcName = "3des-cbc";
        public const string Aes256CtrName = "aes256-ctr";
        public const string Aes192CtrName = "aes192-ctr";
        public const string Aes128CtrName = "aes128-ctr";
        public const string TripleDesCtrName = "3des-ctr";
        public const string Cast128CbcName = "cast128-cbc";
        public const string BlowfishCbcName = "blowfish-cbc";
        public const string ArcFourName = "arcfour";
        public const string ArcFour128Name = "arcfour128";
        public const string ArcFour256Name = "arcfour256";
        public const string Aes128GcmName = "aes128-gcm@openssh.com";
        public const string Aes256GcmName = "aes256-gcm@openssh.com";
        public const string ZlibName = "zlib";
        public const string ZlibOpenSshName = "zlib@openssh.com";
        public const string HmacSha1Name = "hmac-sha1";
        public const string HmacSha196Name = "hmac-sha1-96";
        public const string HmacMd5Name = "hmac-md5";
        public const string HmacMd596Name = "hmac-md5-96";
        public const string HmacSha256Name = "hmac-sha2-256";
        public const string HmacSha25696Name = "hmac-sha2-256-96";
        public const string HmacSha512Name = "hmac-sha2-512";
        public const string HmacSha51296Name = "hmac-sha2-512-96";
        public const string HmacRipemd160Name = "hmac-ripemd160";
        public const string HmacRipemd16096Name = "hmac-ripemd160-96";
        /// <summary>
        /// The static PublicKeyAlgorithms array omits RsaCertName, but BuildPublicKeyAlgorithms
        /// adds it, and negotiation uses the builder.
        /// </summary>
        public const string RsaKeyName = "ssh-rsa";
        public const string DssKeyName = "ssh-dss";
        public const string RsaCertName = "ssh-rsa-cert-v01@openssh.com";
        public const string X509RsaName = "x509v3-sign-rsa";
        public const string X509DssName = "x509v3-sign-dss";
        public const string EcdsaNistp256Name = "ecdsa-sha2-nistp256";
        public const string EcdsaNistp384Name = "ecdsa-sha2-nistp384";
        public const string EcdsaNistp521Name = "ecdsa-sha2-nistp521";
        public const string KeepAliveName = "keepalive@openssh.com";
        /// <summary>
        /// NormalizeDhGroupBits repeats these bounds as the literals 0x400 and 0x2000, so changing
        /// these constants alone does not change how it clamps.
        /// </summary>
        public const int MinDhGroupBits = 1024;
        public const int MaxDhGroupBits = 8192;
        public const int DefaultDhGroupBits = 1024;
        /// <summary>
        /// These primes fill DhGroupPrimes at indexes 1, 3, 4, 5 and 6, next to the sizes 1536,
        /// 3072, 4096, 6144 and 8192 in DhGroupSizes.
        /// </summary>
        public const string Dh1536BitPrime = "DF09936D6567325CD4EDE975CB3B9BFFB26C5EC31A71ABA0931BE89AEEB81A531708540B7EA03875E5DF4935ED021F3955D5C941BB682DBDA5425F4EF84DD1F42C6DCC5E313D64DE5B658682A51785102358771DDB6C2B86079C3D0A4EB0DA149E7B2CAC0AC254FFBCD82DF11D74A4E0BBE3FA0AD0675B8A3C6E794E943B7F3799BA8C0F80D602F85D3032D206A96EB16DAFD2C036F8D4F3DA1CCDB2178F08BD851D7BB1C2E964F48F91B2546916E76A80D8E16F700E1FC194308DD6AF5B1533";
        public const string Dh3072BitPrime = "D3230D237572ECE9F92358715EBAC3A4D89F2D6B4DC39F056450263BEF1665FBD7B93916ABC867B7064802159D273C7EB01C5F9281A3D6DCCB7CF997D385998EC0E1FA3319AFE771A90ADBACEB414A020630D7C7F161FAFEC6C9FC06D3205C712AAE8848A1B2C21DFF301C7FFC0B75D13F060A313C32AFEEAF1493F641760EBEF38829B3371699D2A3264D0ECEB4E5C19581ED8C57699F559B9828BBFE147952E289F0E171C9C60335DD2F492CB409A4DB97BDF86E2DBA605064DB040A3DF5678E24F66718CA115C95C892FF7AEDFAABC2E6414716298CEC1A604270FEADF191B7C8A59C238C395A65442C0B963BF83025BED3951A271B7440EC7687C31DE63355DA7FEAC15DC962C7BF7614EB59B077B9889AD8703DFE98AC99615B722A0ABE89956D1058E025C7733420CB51D7E1608EFF2C0A30C9A5EB77CCA02C6B00CE781B172001C6C458630890062E27CE307D513A7686A69D1D548DE8334B13136D9E842A5E17FD67522C93823E03F08AEE8024AF5D88B2EE01D4D9980084F01CBFBB";
        public const string Dh4096BitPrime = "DA110847314B537539F2A20681212A0B2ED264BF1F2595B817CC516D5AA4211585948B248F77277B11AB206738C71B5FB2FCC4041927B40B985282795A89EF66BDB111E1D07D790AC487DA5841B66FC407ED5DD8612703136422C442139C12040CE776FEB6C8B59B95408F31FB50073AD54B03F97113E61BE577E76D13AA971BA82CEE621C31C4770A7E076245A16689A9FE3E9190FB617FB330AA70AAC623B447D1858C24993D486C2B9A3C63FFCB3F230E7185F163C1EED434C24EE11EAC5B2369FEAF790523BD8BF7E8F9C87467ED6C89E5596974DCA6960E537259EA3AA587BF5198B26CE37638BC57012851903BB4CC0E2A28EC741EECB6220556EC5C118AE0142E5374AE2A3D1CEF165C09C0988A37877BCA6BBCAE28D52DA6701BF077307195C3618D4CAC58DDF64B6A8C2BF8E2FDCC0840973A8ED1F8413689BE05EA54AB6CD30464F94DD926D8CEC6B56704F534C6D8329A27ECAD9836721BC0C283E63CDA54FCEA851C0203E747BB02B75C92036928EFC201FFCBB747A2E093CCED157C3C3F74258D5607B6B8AA330DECCF42A73A6F81D300BAFCA921BAFF635DFC90824938F7454B258C1967FF90C1D828E028F9FA86AA7B287A87EC750EDCECEEEC223EAEA78511CB3C0130043950478737FDF6D56EA2B705D5E4C57701E955A9C862DBCAF36D0624D2F2C20616AA3E0478A4A722BBA577BC02578EE58DD7278B";
        public const string Dh6144BitPrime = "E95A4131F86234D27EE1E51791599559EEDB618912E4FE36B81B80CDA4D497959DBFAEE929317A66BE64A328BAB6183EA5A5CBB3581490B4B613B225ADD00EFD38540356E0F4716229CDDB260283AF044FDAF1EF9248BB0CE9031C117CF15D3259B3E7B0301CA1AAC91AFA7A57CCDEED2DA4EFC2DBC7A9FC53BB4D3CB2D57D209D5DDEF25DE14F8226404296BD504EC14F6340F0AA2A1A943B9552C4B91D3EB48C08A13671C36EE5042857625DD2CB58965C0975EB775057FF82BC2B8B69D0BF26E2F80115B3E1A984D1D73D9D02AD69C3A1AF90EC915DE6FC9F574BD755B2EF6BBE62F3717E128DC797A06FE35C1C28CED57A0F64F61A4439ACFE7A7B95A1A948417A5B8B69916A32989B00E2C3FB7C74139A4DA9E533C439E59FC7C4F90780D2BBCDF012C499C15A1E0B5C318F84FB17DF97AB3EC356FD0072CFA3884EFBED319009DE6DBF2A5C7C87A93DEB04CCD9147EF8C9BEC2FD713793E4F0BF8C4EFCEBFBF95D555E523AB5D742808C4E425979A1C216C8CB2B42C7715B8CA5907E84E6FBC35DA7BFBFC892870B659C882C6E3697E0DCC6C24771F26D51A890786DA516DBC2D161680B134F1715B32F734E667650398EC2241AF78877BB3D61D83D0158DDE894862EE6E1BEE278724EA7B34C74F0A5D6B7F79F1322E20AD5757E11D9AC31BFE27C56ABB23A275130533433DC41DDBA1081E3A018E0D0B55DF33ECAE104909DC74F1CA2256CFD423A859B0AC2112A0AE684396C0029AD07D0D30AC84FFD2C2E80B74DE29310FCAFE7D0CB8864729B6FD1F86052D7DD9A9CB085A186259A67C175B3F81C5DA19AFED1BF9C5C07F40A29ED47ED4F1C7DE878B8411E3239ED15AC0E4CCC1D7F8842E9FD9C989F301E2689F800C3D14A38810906A36EEA34207014E99C843C599D56FCFBC14278A2A009C13B6E4AC7460B54D2C7EF38D72AC450540097D2AF609D3FFF874D14582FA8FF21027DEC92844BD22A9A7EC14C66BCC8DB1E058B95AF87ACB60A5725767A76C9185744E483BCCD9278ED9FF15A04061D0F6E32D98B6853A39AA498673C7DD012982B1913B3C3CE2C7080E809C413";
        public const string Dh8192BitPrime = "D2D64D8CC6FDFA9897C8AE805EA7CB972D7A10F5A268EB5B33B0CCE2C75E480365A49070185D8B316872BAF0F3AAF94498A8E0007A13D574C905441F19D4B0D55A83E2A70C09F7B3E353DEA76F5FEB4191E31F4A52D0BC643B9FD1959BDF8B99C13F245B5D9E8589D6C18A844814486F25A8E189B964A9E72675DDE4D759C901C09F7C24CB3E939B54D2009AE9331446C1EDE5FA9D0A33B36F6A6C9B55E956A94169FBE9C1A24EC9A3E497371F4131F2B1E4FB25A1BB27B23A6661155F37C6EC913E5CB207AD894C2319852C556CA040C6B72DE6E913BCF419E5914507119F771206FAB25B1D6BAD57AFEAF74D807CC576549CD979B0AAC13F5D2B637CCF4A54D2D903A4B29C16B9E8BEE8AD6200D24E4E3E97EB25B2DD13C31AE2A4F27D6EFBFA113F9334F92204FCFFCAA5EBDCCBA986C5B6E665FE71D6654ACA3C8051424133597FD65A18BB2AA24FFDD8B09A8758D984E09BE1F55B16A37B36B058295B1E9942A89D386D4B4DB58C516429248052D97DE42BFC32AB14F13D7F963E86867B8B7245062061C9F315EA94C38FCC0E118373BEFC41D1004CF0FA6D951E20BAC5D2C15F5796163469B88A75FE5F5D2C69C949DA47DAC75D22869F37FAB2490791FA5A5854360EAA13701CEE40EC371797272A12746ABA9CB303224B82F8CCE3F62C0D3EA0D62BF3B2C387E015B1A96A4C4A2A73ADA521B0536B81A536A5119EC559D524BA7F2B25A094A164A4EEBB8ADA886DCBA9647FC4D2D4A91BA0DB32805EDA75B61E09F44BC49862D70B8F28C8E630CD6F0DF245535D79DCD75ECBDE51B29AA6DD3F59736E5028E3AB1E75CFCDA1FF9E6F8D52027A4BC218FC9A9E660BF7EB14D300F4199C04B24725405AFA6535DF0837FEF33C0F8B57B9BDFFB1D956E7B40E822FF40603FB5417523B115FE5864094001CEF2526395C19532F153C4630B95E9835FAC985E1C9DF62188DBA12D5B8BEEB414FFD90AFEDF8F986DF33EF5BC7F7C16ACDC4D40A00822CE17A9724066EED89127195BB9D037CB7FB74AA7178A1A4CBECC5D9F67747AA74156C70E54BABA8641A55B93637385A0D1D56E5220867B5A11ED44CFC405AC238DC39690A966A2DE238FFA1E3B3C859D988DE14916C32AB2A2CB35C57F3609C34F1E8E4B5FAC2F446E0EB78CFD64DD7A3570677D373E8FEC6FF47D5471577D92F22B115D03F302C8CD1A43FCDCEBBA823EE942D7733FF7F78672BEAACCEA279744CC14D60E3912E81A14421989CF5B2C10FD1CDB6CA95E2CA8C574AA6C4F3856602A0D32A9978697752878C0DCB50EF5463EE61C83F776AB9D8098755AF00D2972D3E5E502C39A9CE52C8588472C1D3242CA658290F472D48CB0876752643C2F63CFEB66DF6E93C8BE2404DFA10AB3D8EEF214C371DC0EC29755C086574B1AA92A892B517F6E01056DD5EFEB2437E23100E4A4C3B0B";
        /// <summary>
        /// Concatenating with an empty string turns the char into a one-character string, "/", at
        /// type initialization.
        /// </summary>
        public static string SlashText = ("" + SlashChar);
        /// <summary>
        /// Built when the type initializes, for example ("group1", "sha1") gives
        /// "diffie-hellman-group1-sha1". KexAlgorithms and GssGroup*Kex are computed afterwards,
        /// and KexAlgorithms reads these four fields, so they must stay above it or it would
        /// capture nulls.
        /// </summary>
        public static string KexGroup1Sha1 = BuildDhKexName("group1", "sha1");
        public static string KexGroup14Sha1 = BuildDhKexName("group14", "sha1");
        public static string KexGroupExchangeSha1 = BuildDhKexName("group-exchange", "sha1");
        public static string KexGroupExchangeSha256 = BuildDhKexName("group-exchange", "sha256");
        /// <summary>
        /// These public arrays are writable, and the Negotiate* methods use the Build* lists
        /// instead. Editing these arrays therefore does not change what NegotiateAlgorithm accepts.
        /// Compared with BuildKeyExchangeAlgorithms, this array lists the sha256 group-exchange
        /// name before the sha1 one.
        /// </summary>
        public static string[] KexAlgorithms = new string[] { KexGroup14Sha1, KexGroup1Sha1, KexGroupExchangeSha256, KexGroupExchangeSha1, "ecdh-sha2-nistp256", "ecdh-sha2-nistp384", "ecdh-sha2-nistp521" };
        public static string[] CipherAlgorithms = new string[] { "aes256-ctr", "aes192-ctr", "aes128-ctr", "aes256-cbc", "aes192-cbc", "aes128-cbc", "3des-ctr", "3des-cbc", "blowfish-cbc", "arcfour256", "arcfour128", "arcfour", "cast128-cbc", "aes256-gcm@openssh.com", "aes128-gcm@openssh.com" };
        public static string[] CompressionAlgorithms = new string[] { "none", "zlib" };
        public static string[] MacAlgorithms = new string[] { "hmac-sha1", "hmac-md5", "hmac-sha2-256", "hmac-sha2-512", "hmac-ripemd160", "hmac-sha1-96", "hmac-md5-96", "hmac-sha2-256-96", "hmac-sha2-512-96", "hmac-ripemd160-96" };
        /// <summary>
        /// Computed through BuildGssKexName, which runs BerCodec during type initialization; an
        /// exception there surfaces as a TypeInitializationException on first use of the class.
        /// </summary>
        public static string GssGroup14Sha1Kex = BuildGssKexName("group14", "sha1", "1.2.840.113554.1.2.2");
        public static string GssGroup1Sha1Kex = BuildGssKexName("group1", "sha1", "1.2.840.113554.1.2.2");
        public static string[] PublicKeyAlgorithms = new string[] { "ssh-rsa", "ssh-dss", "x509v3-sign-rsa", "x509v3-sign-dss", "ecdsa-sha2-nistp256", "ecdsa-sha2-nistp384", "ecdsa-sha2-nistp521" };
        /// <summary>
        /// Seven sizes in bits: 1024, 1536, 2048, 3072, 4096, 6144 and 8192. They line up by index
        /// with DhGroupPrimes, so both arrays must keep the same length and order.
        /// </summary>
        public static int[] DhGroupSizes = new int[] { 0x400, 0x600, 0x800, 0xc00, 0x1000, 0x1800, 0x2000 };
        /// <summary>
        /// Indexes 0 and 2 are written out as literals, and the rest refer to the named constants.
        /// Entry i is meant for the size at DhGroupSizes[i].
        /// </summary>
        public static string[] DhGroupPrimes = new string[] { "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF", Dh1536BitPrime, "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", Dh3072BitPrime, Dh4096BitPrime, Dh6144BitPrime, Dh8192BitPrime };
        /// <summary>
        /// Not provider-gated: every call returns the same seven names. "none" is absent, so
        /// supported[0] is never "none" here, and an empty request to NegotiateKeyExchange ends in
        /// the exception from NegotiateAlgorithm.
        /// </summary>
        public static string[] BuildKeyExchangeAlgorithms()
        {
            ArrayList list = new ArrayList();
            list.Add(KexGroup14Sha1);
            list.Add(KexGroup1Sha1);
            list.Add(KexGroupExchangeSha1);
            list.Add(KexGroupExchangeSha256);
            list.Add("ecdh-sha2-nistp256");
            list.Add("ecdh-sha2-nistp384");
            list.Add("ecdh-sha2-nistp521");
            // ToArray(typeof(string)) builds a typed array, so the cast to string[] holds; every
            // Build* method ends this way.
            return (string[]) list.ToArray(typeof(string));
        }
        public static bool IsGroupExchangeKex(string name)
        {
            // Compares against the two computed group-exchange names without regard to case, so
            // "DIFFIE-HELLMAN-GROUP-EXCHANGE-SHA256" also counts.
            return (PemEncodingHelper.EqualsIgnoreCase(name, KexGroupExchangeSha1) || PemEncodingHelper.EqualsIgnoreCase(name, KexGroupExchangeSha256));
        }
        public static bool IsEcdhKex(string name)
        {
            // Uses literal names with the same text as the EcdhNistp* constants. Any other name,
            // including the diffie-hellman ones, gives false.
            return ((PemEncodingHelper.EqualsIgnoreCase(name, "ecdh-sha2-nistp256") || PemEncodingHelper.EqualsIgnoreCase(name, "ecdh-sha2-nistp384")) || PemEncodingHelper.EqualsIgnoreCase(name, "ecdh-sha2-nistp521"));
        }
        /// <summary>
        /// "none" comes last, so NegotiateAlgorithm never picks it for an empty list: only a list
        /// that names it gets it. Each family is added only when the current provider reports it.
        /// </summary>
        public static string[] BuildCipherAlgorithms()
        {
            // Fetched on every call, so the list reflects whichever provider is the default at
            // that moment rather than at type initialization.
            CryptoProviderBase2 provider = CryptoProviderBase2.GetDefaultProvider();
            ArrayList list = new ArrayList();
            if (provider.IsSymmetricName("AES"))
            {
                list.Add("aes256-ctr");
                list.Add("aes256-cbc");
                list.Add("aes192-ctr");
                list.Add("aes192-cbc");
                list.Add("aes128-ctr");
                list.Add("aes128-cbc");
                // Within the AES family, each size lists ctr before cbc, and the two gcm names
                // follow all of them.
                list.Add("aes128-gcm@openssh.com");
                list.Add("aes256-gcm@openssh.com");
            }
            if (provider.IsSymmetricName("3DES"))
            {
                list.Add("3des-ctr");
                list.Add("3des-cbc");
            }
            // Either provider name enables the single "cast128-cbc" entry, so it is added at most
            // once.
            if (provider.IsSymmetricName("CAST5") || provider.IsSymmetricName("CAST128"))
            {
                list.Add("cast128-cbc");
            }
            if (provider.IsSymmetricName("BLOWFISH"))
            {
                list.Add("blowfish-cbc");
            }
            if (provider.IsSymmetricName("ARCFOUR"))
            {
                list.Add("arcfour");
                list.Add("arcfour128");
                list.Add("arcfour256");
            }
            list.Add("none");
            return (string[]) list.ToArray(typeof(string));
        }
        /// <summary>
        /// "none" is never added, so an empty request to NegotiatePublicKey raises an exception. If
        /// the provider reports none of RSA, DSA or ECC, the list comes back empty and any request
        /// fails to match.
        /// </summary>
        public static string[] BuildPublicKeyAlgorithms()
        {
            CryptoProviderBase2 provider = CryptoProviderBase2.GetDefaultProvider();
            ArrayList list = new ArrayList();
            if (provider.IsAsymmetricName("RSA"))
            {
                list.Add("ssh-rsa");
                // The certificate and x509 RSA names depend only on the RSA check, just as the DSS
                // pair depends only on the DSA check.
                list.Add(RsaCertName);
                list.Add(X509RsaName);
            }
            if (provider.IsAsymmetricName("DSA"))
            {
                list.Add(DssKeyName);
                list.Add(X509DssName);
            }
            if (provider.IsAsymmetricName("ECC"))
            {
                list.Add(EcdsaNistp256Name);
                list.Add(EcdsaNistp384Name);
                list.Add(EcdsaNistp521Name);
            }
            return (string[]) list.ToArray(typeof(string));
        }
        public static string[] BuildCompressionAlgorithms()
        {
            ArrayList list = new ArrayList();
            list.Add("none");
            list.Add("zlib");
            list.Add("zlib@openssh.com");
            return (string[]) list.ToArray(typeof(string));
        }
        /// <summary>
        /// "none" comes last here as well. Within each family the order differs: for SHA1 the
        /// 96-bit variant is listed first, for the others the full-length one is.
        /// </summary>
        public static string[] BuildMacAlgorithms()
        {
            // The provider's keyed-hash names gate each pair, so a provider without HMACSHA512,
            // for example, drops both SHA-512 names together.
            CryptoProviderBase2 provider = CryptoProviderBase2.GetDefaultProvider();
            ArrayList list = new ArrayList();
            if (provider.IsKeyedHashName("HMACSHA1"))
            {
                list.Add(HmacSha196Name);
                list.Add(HmacSha1Name);
            }
            if (provider.IsKeyedHashName("HMACMD5"))
            {
                list.Add(HmacMd5Name);
                list.Add(HmacMd596Name);
            }
            if (provider.IsKeyedHashName("HMACSHA256"))
            {
                list.Add(HmacSha256Name);
                list.Add(HmacSha25696Name);
            }
            if (provider.IsKeyedHashName("HMACSHA512"))
            {
                list.Add(HmacSha512Name);
                list.Add(HmacSha51296Name);
            }
            if (provider.IsKeyedHashName("HMACRIPEMD160"))
            {
                list.Add(HmacRipemd160Name);
                list.Add(HmacRipemd16096Name);
            }
            list.Add("none");
            return (string[]) list.ToArray(typeof(string));
        }
        /// <summary>
        /// Returns the OIDs allowed by the mask, always in the same order: bit 1 first, then bit 2.
        /// Other bits have no effect, so mask 4 returns an empty array without error.
        /// </summary>
        public static string[] BuildGssMechanismOids(int mask)
        {
            ArrayList list = new ArrayList();
            if (mask == 0)
            {
                // Zero means no restriction: 0xff sets both tested bits, so mask 0 returns both
                // OIDs, exactly as mask 3 does.
                mask = 0xff;
            }
            if ((mask & 1) != 0)
            {
                list.Add("1.2.840.113554.1.2.2");
            }
            if ((mask & 2) != 0)
            {
                list.Add("1.3.6.1.4.1.311.2.2.10");
            }
            return (string[]) list.ToArray(typeof(string));
        }
        /// <summary>
        /// Reads one tagged OID from the BER data and names it. Any other OID raises OpmlException
        /// with the OID text in the message, so callers get either one of the two names or an
        /// exception.
        /// </summary>
        public static string GetGssMechanismName(byte[] data)
        {
            BerCodec codec = new BerCodec(data);
            string oid = codec.ReadTaggedOidString();
            // For strings, == compares values ordinally in C#, so the match is exact and
            // case-sensitive, unlike the algorithm-name checks elsewhere here.
            if ("1.2.840.113554.1.2.2" == oid)
            {
                return "Kerberos";
            }
            if ("1.3.6.1.4.1.311.2.2.10" == oid)
            {
                return "NTLM";
            }
            throw new OpmlException(0x3ed, "Unknown GSSAPI Mechanism: " + oid);
        }
        /// <summary>
        /// Consumes a 32-bit count from the packet, then up to that many length-prefixed
        /// BER-encoded OIDs, and returns the first one the mask allows. Packet order decides, not
        /// mask order: for NTLM listed before Kerberos, mask 3 gives "NTLM" while mask 1 skips it
        /// and gives "Kerberos".
        /// </summary>
        public static string NegotiateGssMechanism(ByteBuffer packet, int mask)
        {
            int count = packet.ReadInt32();
            if (mask == 0)
            {
                // As in BuildGssMechanismOids, zero is treated as every mechanism allowed.
                mask = 0xff;
            }
            // A count of zero or less skips the loop and goes straight to the exception. Returning
            // from inside the loop leaves any later entries unread in the packet.
            for (int index = 0; index < count; index++)
            {
                byte[] data = packet.ReadPrefixedBytes();
                string oid = new BerCodec(data).ReadTaggedOidString();
                if (((mask & 1) != 0) && (oid == "1.2.840.113554.1.2.2"))
                {
                    return "Kerberos";
                }
                if (((mask & 2) != 0) && (oid == "1.3.6.1.4.1.311.2.2.10"))
                {
                    return "NTLM";
                }
            }
            // Reached once every listed OID is unknown or masked out.
            throw new OpmlException(0x3ed, "Could not agree on GSSAPI Mechanism.");
        }
        private static string BuildDhKexName(string group, string hash)
        {
            // Joins the parts with hyphens, for example ("group14", "sha1") gives
            // "diffie-hellman-group14-sha1".
            return ("diffie-hellman-" + group + "-" + hash);
        }
        /// <summary>
        /// Called only from static field initializers, so it runs when the type initializes.
        /// </summary>
        private static string BuildGssKexName(string group, string hash, string oid)
        {
            BerCodec codec = new BerCodec();
            codec.WriteObjectId(oid);
            byte[] buffer = codec.ToBytes();
            // The BER bytes of the OID go through PemEncodingHelper.RunTransformAll with mode 1,
            // and DecodeDefault turns the result into text. That text is appended after "gss-"
            // plus the group and hash, each joined by hyphens.
            return ("gss-" + group + "-" + hash + "-" + PemEncodingHelper.DecodeDefault(PemEncodingHelper.RunTransformAll(1, buffer)));
        }
        /// <summary>
        /// Each Parse*List method splits on commas through SplitWithOptions with the flag true and
        /// negotiates the pieces against the matching Build* list.
        /// </summary>
        public static string[] ParseCompressionList(string list)
        {
            string[] names = PemEncodingHelper.SplitWithOptions(list, ",", true);
            return NegotiateCompression(names);
        }
        public static string[] ParseCipherList(string list)
        {
            string[] names = PemEncodingHelper.SplitWithOptions(list, ",", true);
            return NegotiateCipher(names);
        }
        public static string[] ParseKeyExchangeList(string list)
        {
            string[] names = PemEncodingHelper.SplitWithOptions(list, ",", true);
            return NegotiateKeyExchange(names);
        }
        public static string[] ParseMacList(string list)
        {
            string[] names = PemEncodingHelper.SplitWithOptions(list, ",", true);
            return NegotiateMac(names);
        }
        public static string[] ParsePublicKeyList(string list)
        {
            string[] names = PemEncodingHelper.SplitWithOptions(list, ",", true);
            return NegotiatePublicKey(names);
        }
        public static string[] NegotiateCompression(string[] requested)
        {
            return NegotiateAlgorithm(requested, "compression", BuildCompressionAlgorithms());
        }
        public static string[] NegotiateCipher(string[] requested)
        {
            return NegotiateAlgorithm(requested, "cipher", BuildCipherAlgorithms());
        }
        public static string[] NegotiateKeyExchange(string[] requested)
        {
            return NegotiateAlgorithm(requested, "key exchange", BuildKeyExchangeAlgorithms());
        }
        public static string[] NegotiateMac(string[] requested)
        {
            return NegotiateAlgorithm(requested, "message authentication code", BuildMacAlgorithms());
        }
        public static string[] NegotiatePublicKey(string[] requested)
        {
            return NegotiateAlgorithm(requested, "public key", BuildPublicKeyAlgorithms());
        }
        /// <summary>
        /// Returns the requested names that are supported, in the requested order, each spelled as
        /// in the supported list. It returns ["none"] for an empty or null request when supported
        /// starts with "none", and throws OpmlException when nothing matches.
        /// </summary>
        public static string[] NegotiateAlgorithm(string[] requested, string kind, string[] supported)
        {
            ArrayList list = new ArrayList();
            if ((requested != null) && (requested.Length > 0))
            {
                // Names that match nothing are dropped silently; the request fails only if every
                // name is dropped.
                for (int i = 0; i < requested.Length; i++)
                {
                    string str = requested[i];
                    for (int j = 0; j < supported.Length; j++)
                    {
                        // Case is ignored, and the added value is the supported entry, so
                        // "AES128-CTR" comes back as "aes128-ctr". The break stops after the first
                        // match, but a name repeated in the request is added once per repeat.
                        if (PemEncodingHelper.EqualsIgnoreCase(str, supported[j]))
                        {
                            list.Add(supported[j]);
                            break;
                        }
                    }
                }
            }
            else if (PemEncodingHelper.EqualsIgnoreCase("none", supported[0]))
            {
                // Only supported[0] is checked, so the compression list, with "none" first, gives
                // ["none"]. The cipher list with AES available starts with "aes256-ctr" and falls
                // through to the exception.
                list.Add("none");
            }
            if (list.Count == 0)
            {
                // The message lists both the request and the whole supported list.
                throw new OpmlException(0x3ed, "There were no known " + kind + " algorithms in algorithm list \"" + PemEncodingHelper.JoinWithLastSeparator(requested, ",") + "\". Please use one of the following algorithms: \"" + PemEncodingHelper.JoinWithLastSeparator(supported, ",") + "\".");
            }
            return (string[]) list.ToArray(typeof(string));
        }
        /// <summary>
        /// Clamps nothing: any value outside 1024 to 8192 is replaced by 1024, and values inside
        /// pass unchanged, so 512 and 9000 both become 1024 while 3000 stays 3000 even though no
        /// group of that size exists.
        /// </summary>
        public static int NormalizeDhGroupBits(int bits)
        {
            if ((bits < 0x400) || (bits > 0x2000))
            {
                bits = 0x400;
            }
            return bits;
        }
    }
}
