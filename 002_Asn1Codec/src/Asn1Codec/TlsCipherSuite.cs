using System;
using System.Security.Cryptography;
using System.Collections;
using System.Drawing.Imaging;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Windows;
using System.Xml;
using System.Management;
using MelmeTro;
using MelmeTro.Providers;
using MelmeTro.help.odata;
using EvdeFen.Functions;

namespace Asn1Codec {
internal sealed class TlsCipherSuite {

	internal const int Tls13Aes128GcmId = 4865;

	internal const int Tls13Aes256GcmId = 4866;

	internal const int Tls13ChaCha20Id = 4867;

	internal const int Tls13Aes256GcmAltId = 4868;

	internal const int Tls13Aes128GcmAltId = 4869;

	public const int KxNull = 0;

	public const int KxRsa = 1;

	public const int KxRsaExport = 2;

	public const int KxDhDss = 3;

	public const int KxDhRsa = 4;

	public const int KxDheDss = 5;

	public const int KxDheDssExport = 6;

	public const int KxDheRsa = 7;

	public const int KxDheRsaExport = 8;

	public const int KxDhAnon = 9;

	public const int KxDhAnonExport = 10;

	public const int HashNone = 0;

	public const int HashMd5 = 1;

	public const int HashSha1 = 2;

	public const int HashSha256 = 3;

	public const int HashSha384 = 4;

	public const int HashSha512 = 5;

	public const int FixedIvLength = 12;

	public const int FlagExportable = 1;

	public const int FlagAead = 2;

	public const int FlagStream = 4;

	public const int FlagDhAnon = 8;

	public const int MacTagLength = 16;

	private int keyExchange;

	private int hashKind;

	private int suiteFlags;

	private int keySizeBytes;

	private HmacBase hmac;

	private byte[] macKey;

	private SymmetricAlgorithm cipher;

	private ICryptoTransform encryptor;

	private ICryptoTransform decryptor;

	private byte[] fixedIv;

	private int minVersion;

	internal static string NameOrUnknown(int f)
	{  
		object result = TlsCipherSuite.suiteNames[f];
		if (PemEncodingHelper.IsNullOrZeroLength((string)result))
		{
			result = MessageFormatter2.r<object, object, object>("Unknown (", f, ")", 'ϣ', 'Ϫ');
		}
		return (string)result;
	}

	internal static ObjectHashtable BuildNameTable()
	{  
		ObjectHashtable table = new ObjectHashtable();
		ArrayCopyHelper.F(table, 1, "TLS_RSA_WITH_NULL_MD5 (0x0001)");
		ArrayCopyHelper.F(table, 2, "TLS_RSA_WITH_NULL_SHA (0x0002)");
		ArrayCopyHelper.F(table, 3, "TLS_RSA_EXPORT_WITH_RC4_40_MD5 (0x0003)");
		ArrayCopyHelper.F(table, 4, "TLS_RSA_WITH_RC4_128_MD5 (0x0004)");
		ArrayCopyHelper.F(table, 5, "TLS_RSA_WITH_RC4_128_SHA (0x0005)");
		ArrayCopyHelper.F(table, 6, "TLS_RSA_EXPORT_WITH_RC2_CBC_40_MD5 (0x0006)");
		ArrayCopyHelper.F(table, 7, "TLS_RSA_WITH_IDEA_CBC_SHA (0x0007)");
		ArrayCopyHelper.F(table, 8, "TLS_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0008)");
		ArrayCopyHelper.F(table, 9, "TLS_RSA_WITH_DES_CBC_SHA (0x0009)");
		ArrayCopyHelper.F(table, 10, "TLS_RSA_WITH_3DES_EDE_CBC_SHA (0x000a)");
		ArrayCopyHelper.F(table, 11, "TLS_DH_DSS_EXPORT_WITH_DES40_CBC_SHA (0x000b)");
		ArrayCopyHelper.F(table, TlsCipherSuite.FixedIvLength, "TLS_DH_DSS_WITH_DES_CBC_SHA (0x000c)");
		ArrayCopyHelper.F(table, 13, "TLS_DH_DSS_WITH_3DES_EDE_CBC_SHA (0x000d)");
		ArrayCopyHelper.F(table, 14, "TLS_DH_RSA_EXPORT_WITH_DES40_CBC_SHA (0x000e)");
		ArrayCopyHelper.F(table, 15, "TLS_DH_RSA_WITH_DES_CBC_SHA (0x000f)");
		ArrayCopyHelper.F(table, TlsCipherSuite.MacTagLength, "TLS_DH_RSA_WITH_3DES_EDE_CBC_SHA (0x0010)");
		ArrayCopyHelper.F(table, 17, "TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA (0x0011)");
		ArrayCopyHelper.F(table, 18, "TLS_DHE_DSS_WITH_DES_CBC_SHA (0x0012)");
		ArrayCopyHelper.F(table, 19, "TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA (0x0013)");
		ArrayCopyHelper.F(table, 20, "TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0014)");
		ArrayCopyHelper.F(table, 21, "TLS_DHE_RSA_WITH_DES_CBC_SHA (0x0015)");
		ArrayCopyHelper.F(table, 22, "TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA (0x0016)");
		ArrayCopyHelper.F(table, 23, "TLS_DH_anon_EXPORT_WITH_RC4_40_MD5 (0x0017)");
		ArrayCopyHelper.F(table, 24, "TLS_DH_anon_WITH_RC4_128_MD5 (0x0018)");
		ArrayCopyHelper.F(table, 25, "TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA (0x0019)");
		ArrayCopyHelper.F(table, 26, "TLS_DH_anon_WITH_DES_CBC_SHA (0x001a)");
		ArrayCopyHelper.F(table, 27, "TLS_DH_anon_WITH_3DES_EDE_CBC_SHA (0x001b)");
		ArrayCopyHelper.F(table, 28, "SSL_FORTEZZA_KEA_WITH_NULL_SHA (0x001c)");
		ArrayCopyHelper.F(table, 29, "SSL_FORTEZZA_KEA_WITH_FORTEZZA_CBC_SHA (0x001d)");
		ArrayCopyHelper.F(table, 30, "TLS_KRB5_WITH_DES_CBC_SHA (0x001e)");
		ArrayCopyHelper.F(table, 31, "TLS_KRB5_WITH_3DES_EDE_CBC_SHA (0x001f)");
		ArrayCopyHelper.F(table, 32, "TLS_KRB5_WITH_RC4_128_SHA (0x0020)");
		ArrayCopyHelper.F(table, 33, "TLS_KRB5_WITH_IDEA_CBC_SHA (0x0021)");
		ArrayCopyHelper.F(table, 34, "TLS_KRB5_WITH_DES_CBC_MD5 (0x0022)");
		ArrayCopyHelper.F(table, 35, "TLS_KRB5_WITH_3DES_EDE_CBC_MD5 (0x0023)");
		ArrayCopyHelper.F(table, 36, "TLS_KRB5_WITH_RC4_128_MD5 (0x0024)");
		ArrayCopyHelper.F(table, 37, "TLS_KRB5_WITH_IDEA_CBC_MD5 (0x0025)");
		ArrayCopyHelper.F(table, 38, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_SHA (0x0026)");
		ArrayCopyHelper.F(table, 39, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_SHA (0x0027)");
		ArrayCopyHelper.F(table, 40, "TLS_KRB5_EXPORT_WITH_RC4_40_SHA (0x0028)");
		ArrayCopyHelper.F(table, 41, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_MD5 (0x0029)");
		ArrayCopyHelper.F(table, 42, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_MD5 (0x002a)");
		ArrayCopyHelper.F(table, 43, "TLS_KRB5_EXPORT_WITH_RC4_40_MD5 (0x002b)");
		ArrayCopyHelper.F(table, 44, "TLS_PSK_WITH_NULL_SHA (0x002c)");
		ArrayCopyHelper.F(table, 45, "TLS_DHE_PSK_WITH_NULL_SHA (0x002d)");
		ArrayCopyHelper.F(table, 46, "TLS_RSA_PSK_WITH_NULL_SHA (0x002e)");
		ArrayCopyHelper.F(table, 47, "TLS_RSA_WITH_AES_128_CBC_SHA (0x002f)");
		ArrayCopyHelper.F(table, 48, "TLS_DH_DSS_WITH_AES_128_CBC_SHA (0x0030)");
		ArrayCopyHelper.F(table, 49, "TLS_DH_RSA_WITH_AES_128_CBC_SHA (0x0031)");
		ArrayCopyHelper.F(table, 50, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA (0x0032)");
		ArrayCopyHelper.F(table, 51, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA (0x0033)");
		ArrayCopyHelper.F(table, 52, "TLS_DH_anon_WITH_AES_128_CBC_SHA (0x0034)");
		ArrayCopyHelper.F(table, 53, "TLS_RSA_WITH_AES_256_CBC_SHA (0x0035)");
		ArrayCopyHelper.F(table, 54, "TLS_DH_DSS_WITH_AES_256_CBC_SHA (0x0036)");
		ArrayCopyHelper.F(table, 55, "TLS_DH_RSA_WITH_AES_256_CBC_SHA (0x0037)");
		ArrayCopyHelper.F(table, 56, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA (0x0038)");
		ArrayCopyHelper.F(table, 57, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA (0x0039)");
		ArrayCopyHelper.F(table, 58, "TLS_DH_anon_WITH_AES_256_CBC_SHA (0x003a)");
		ArrayCopyHelper.F(table, 59, "TLS_RSA_WITH_NULL_SHA256 (0x003b)");
		ArrayCopyHelper.F(table, 60, "TLS_RSA_WITH_AES_128_CBC_SHA256 (0x003c)");
		ArrayCopyHelper.F(table, 61, "TLS_RSA_WITH_AES_256_CBC_SHA256 (0x003d)");
		ArrayCopyHelper.F(table, 62, "TLS_DH_DSS_WITH_AES_128_CBC_SHA256 (0x003e)");
		ArrayCopyHelper.F(table, 63, "TLS_DH_RSA_WITH_AES_128_CBC_SHA256 (0x003f)");
		ArrayCopyHelper.F(table, 64, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA256 (0x0040)");
		ArrayCopyHelper.F(table, 65, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0041)");
		ArrayCopyHelper.F(table, 66, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0042)");
		ArrayCopyHelper.F(table, 67, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0043)");
		ArrayCopyHelper.F(table, 68, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0044)");
		ArrayCopyHelper.F(table, 69, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0045)");
		ArrayCopyHelper.F(table, 70, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA (0x0046)");
		ArrayCopyHelper.F(table, 96, "TLS_RSA_EXPORT1024_WITH_RC4_56_MD5 (0x0060)");
		ArrayCopyHelper.F(table, 97, "TLS_RSA_EXPORT1024_WITH_RC2_CBC_56_MD5 (0x0061)");
		ArrayCopyHelper.F(table, 98, "TLS_RSA_EXPORT1024_WITH_DES_CBC_SHA (0x0062)");
		ArrayCopyHelper.F(table, 99, "TLS_DHE_DSS_EXPORT1024_WITH_DES_CBC_SHA (0x0063)");
		ArrayCopyHelper.F(table, 100, "TLS_RSA_EXPORT1024_WITH_RC4_56_SHA (0x0064)");
		ArrayCopyHelper.F(table, 101, "TLS_DHE_DSS_EXPORT1024_WITH_RC4_56_SHA (0x0065)");
		ArrayCopyHelper.F(table, 102, "TLS_DHE_DSS_WITH_RC4_128_SHA (0x0066)");
		ArrayCopyHelper.F(table, 103, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA256 (0x0067)");
		ArrayCopyHelper.F(table, 104, "TLS_DH_DSS_WITH_AES_256_CBC_SHA256 (0x0068)");
		ArrayCopyHelper.F(table, 105, "TLS_DH_RSA_WITH_AES_256_CBC_SHA256 (0x0069)");
		ArrayCopyHelper.F(table, 106, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA256 (0x006a)");
		ArrayCopyHelper.F(table, 107, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA256 (0x006b)");
		ArrayCopyHelper.F(table, 108, "TLS_DH_anon_WITH_AES_128_CBC_SHA256 (0x006c)");
		ArrayCopyHelper.F(table, 109, "TLS_DH_anon_WITH_AES_256_CBC_SHA256 (0x006d)");
		ArrayCopyHelper.F(table, 128, "TLS_GOSTR341094_WITH_28147_CNT_IMIT (0x0080)");
		ArrayCopyHelper.F(table, 129, "TLS_GOSTR341001_WITH_28147_CNT_IMIT (0x0081)");
		ArrayCopyHelper.F(table, 130, "TLS_GOSTR341094_WITH_NULL_GOSTR3411 (0x0082)");
		ArrayCopyHelper.F(table, 131, "TLS_GOSTR341001_WITH_NULL_GOSTR3411 (0x0083)");
		ArrayCopyHelper.F(table, 132, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0084)");
		ArrayCopyHelper.F(table, 133, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0085)");
		ArrayCopyHelper.F(table, 134, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0086)");
		ArrayCopyHelper.F(table, 135, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0087)");
		ArrayCopyHelper.F(table, 136, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0088)");
		ArrayCopyHelper.F(table, 137, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA (0x0089)");
		ArrayCopyHelper.F(table, 138, "TLS_PSK_WITH_RC4_128_SHA (0x008a)");
		ArrayCopyHelper.F(table, 139, "TLS_PSK_WITH_3DES_EDE_CBC_SHA (0x008b)");
		ArrayCopyHelper.F(table, 140, "TLS_PSK_WITH_AES_128_CBC_SHA (0x008c)");
		ArrayCopyHelper.F(table, 141, "TLS_PSK_WITH_AES_256_CBC_SHA (0x008d)");
		ArrayCopyHelper.F(table, 142, "TLS_DHE_PSK_WITH_RC4_128_SHA (0x008e)");
		ArrayCopyHelper.F(table, 143, "TLS_DHE_PSK_WITH_3DES_EDE_CBC_SHA (0x008f)");
		ArrayCopyHelper.F(table, 144, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA (0x0090)");
		ArrayCopyHelper.F(table, 145, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA (0x0091)");
		ArrayCopyHelper.F(table, 146, "TLS_RSA_PSK_WITH_RC4_128_SHA (0x0092)");
		ArrayCopyHelper.F(table, 147, "TLS_RSA_PSK_WITH_3DES_EDE_CBC_SHA (0x0093)");
		ArrayCopyHelper.F(table, 148, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA (0x0094)");
		ArrayCopyHelper.F(table, 149, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA (0x0095)");
		ArrayCopyHelper.F(table, 150, "TLS_RSA_WITH_SEED_CBC_SHA (0x0096)");
		ArrayCopyHelper.F(table, 151, "TLS_DH_DSS_WITH_SEED_CBC_SHA (0x0097)");
		ArrayCopyHelper.F(table, 152, "TLS_DH_RSA_WITH_SEED_CBC_SHA (0x0098)");
		ArrayCopyHelper.F(table, 153, "TLS_DHE_DSS_WITH_SEED_CBC_SHA (0x0099)");
		ArrayCopyHelper.F(table, 154, "TLS_DHE_RSA_WITH_SEED_CBC_SHA (0x009a)");
		ArrayCopyHelper.F(table, 155, "TLS_DH_anon_WITH_SEED_CBC_SHA (0x009b)");
		ArrayCopyHelper.F(table, 156, "TLS_RSA_WITH_AES_128_GCM_SHA256 (0x009c)");
		ArrayCopyHelper.F(table, 157, "TLS_RSA_WITH_AES_256_GCM_SHA384 (0x009d)");
		ArrayCopyHelper.F(table, 158, "TLS_DHE_RSA_WITH_AES_128_GCM_SHA256 (0x009e)");
		ArrayCopyHelper.F(table, 159, "TLS_DHE_RSA_WITH_AES_256_GCM_SHA384 (0x009f)");
		ArrayCopyHelper.F(table, 160, "TLS_DH_RSA_WITH_AES_128_GCM_SHA256 (0x00a0)");
		ArrayCopyHelper.F(table, 161, "TLS_DH_RSA_WITH_AES_256_GCM_SHA384 (0x00a1)");
		ArrayCopyHelper.F(table, 162, "TLS_DHE_DSS_WITH_AES_128_GCM_SHA256 (0x00a2)");
		ArrayCopyHelper.F(table, 163, "TLS_DHE_DSS_WITH_AES_256_GCM_SHA384 (0x00a3)");
		ArrayCopyHelper.F(table, 164, "TLS_DH_DSS_WITH_AES_128_GCM_SHA256 (0x00a4)");
		ArrayCopyHelper.F(table, 165, "TLS_DH_DSS_WITH_AES_256_GCM_SHA384 (0x00a5)");
		ArrayCopyHelper.F(table, 166, "TLS_DH_anon_WITH_AES_128_GCM_SHA256 (0x00a6)");
		ArrayCopyHelper.F(table, 167, "TLS_DH_anon_WITH_AES_256_GCM_SHA384 (0x00a7)");
		ArrayCopyHelper.F(table, 168, "TLS_PSK_WITH_AES_128_GCM_SHA256 (0x00a8)");
		ArrayCopyHelper.F(table, 169, "TLS_PSK_WITH_AES_256_GCM_SHA384 (0x00a9)");
		ArrayCopyHelper.F(table, 170, "TLS_DHE_PSK_WITH_AES_128_GCM_SHA256 (0x00aa)");
		ArrayCopyHelper.F(table, 171, "TLS_DHE_PSK_WITH_AES_256_GCM_SHA384 (0x00ab)");
		ArrayCopyHelper.F(table, 172, "TLS_RSA_PSK_WITH_AES_128_GCM_SHA256 (0x00ac)");
		ArrayCopyHelper.F(table, 173, "TLS_RSA_PSK_WITH_AES_256_GCM_SHA384 (0x00ad)");
		ArrayCopyHelper.F(table, 174, "TLS_PSK_WITH_AES_128_CBC_SHA256 (0x00ae)");
		ArrayCopyHelper.F(table, 175, "TLS_PSK_WITH_AES_256_CBC_SHA384 (0x00af)");
		ArrayCopyHelper.F(table, 176, "TLS_PSK_WITH_NULL_SHA256 (0x00b0)");
		ArrayCopyHelper.F(table, 177, "TLS_PSK_WITH_NULL_SHA384 (0x00b1)");
		ArrayCopyHelper.F(table, 178, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA256 (0x00b2)");
		ArrayCopyHelper.F(table, 179, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA384 (0x00b3)");
		ArrayCopyHelper.F(table, 180, "TLS_DHE_PSK_WITH_NULL_SHA256 (0x00b4)");
		ArrayCopyHelper.F(table, 181, "TLS_DHE_PSK_WITH_NULL_SHA384 (0x00b5)");
		ArrayCopyHelper.F(table, 182, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA256 (0x00b6)");
		ArrayCopyHelper.F(table, 183, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA384 (0x00b7)");
		ArrayCopyHelper.F(table, 184, "TLS_RSA_PSK_WITH_NULL_SHA256 (0x00b8)");
		ArrayCopyHelper.F(table, 185, "TLS_RSA_PSK_WITH_NULL_SHA384 (0x00b9)");
		ArrayCopyHelper.F(table, 186, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00ba)");
		ArrayCopyHelper.F(table, 187, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bb)");
		ArrayCopyHelper.F(table, 188, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00bc)");
		ArrayCopyHelper.F(table, 189, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bd)");
		ArrayCopyHelper.F(table, 190, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00be)");
		ArrayCopyHelper.F(table, 191, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA256 (0x00bf)");
		ArrayCopyHelper.F(table, 192, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c0)");
		ArrayCopyHelper.F(table, 193, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c1)");
		ArrayCopyHelper.F(table, 194, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c2)");
		ArrayCopyHelper.F(table, 195, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c3)");
		ArrayCopyHelper.F(table, 196, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c4)");
		ArrayCopyHelper.F(table, 197, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA256 (0x00c5)");
		ArrayCopyHelper.F(table, 49153, "TLS_ECDH_ECDSA_WITH_NULL_SHA (0xc001)");
		ArrayCopyHelper.F(table, 49154, "TLS_ECDH_ECDSA_WITH_RC4_128_SHA (0xc002)");
		ArrayCopyHelper.F(table, 49155, "TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc003)");
		ArrayCopyHelper.F(table, 49156, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA (0xc004)");
		ArrayCopyHelper.F(table, 49157, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA (0xc005)");
		ArrayCopyHelper.F(table, 49158, "TLS_ECDHE_ECDSA_WITH_NULL_SHA (0xc006)");
		ArrayCopyHelper.F(table, 49159, "TLS_ECDHE_ECDSA_WITH_RC4_128_SHA (0xc007)");
		ArrayCopyHelper.F(table, 49160, "TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc008)");
		ArrayCopyHelper.F(table, 49161, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA (0xc009)");
		ArrayCopyHelper.F(table, 49162, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA (0xc00a)");
		ArrayCopyHelper.F(table, 49163, "TLS_ECDH_RSA_WITH_NULL_SHA (0xc00b)");
		ArrayCopyHelper.F(table, 49164, "TLS_ECDH_RSA_WITH_RC4_128_SHA (0xc00c)");
		ArrayCopyHelper.F(table, 49165, "TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA (0xc00d)");
		ArrayCopyHelper.F(table, 49166, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA (0xc00e)");
		ArrayCopyHelper.F(table, 49167, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA (0xc00f)");
		ArrayCopyHelper.F(table, 49168, "TLS_ECDHE_RSA_WITH_NULL_SHA (0xc010)");
		ArrayCopyHelper.F(table, 49169, "TLS_ECDHE_RSA_WITH_RC4_128_SHA (0xc011)");
		ArrayCopyHelper.F(table, 49170, "TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA (0xc012)");
		ArrayCopyHelper.F(table, 49171, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA (0xc013)");
		ArrayCopyHelper.F(table, 49172, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA (0xc014)");
		ArrayCopyHelper.F(table, 49173, "TLS_ECDH_anon_WITH_NULL_SHA (0xc015)");
		ArrayCopyHelper.F(table, 49174, "TLS_ECDH_anon_WITH_RC4_128_SHA (0xc016)");
		ArrayCopyHelper.F(table, 49175, "TLS_ECDH_anon_WITH_3DES_EDE_CBC_SHA (0xc017)");
		ArrayCopyHelper.F(table, 49176, "TLS_ECDH_anon_WITH_AES_128_CBC_SHA (0xc018)");
		ArrayCopyHelper.F(table, 49177, "TLS_ECDH_anon_WITH_AES_256_CBC_SHA (0xc019)");
		ArrayCopyHelper.F(table, 49178, "TLS_SRP_SHA_WITH_3DES_EDE_CBC_SHA (0xc01a)");
		ArrayCopyHelper.F(table, 49179, "TLS_SRP_SHA_RSA_WITH_3DES_EDE_CBC_SHA (0xc01b)");
		ArrayCopyHelper.F(table, 49180, "TLS_SRP_SHA_DSS_WITH_3DES_EDE_CBC_SHA (0xc01c)");
		ArrayCopyHelper.F(table, 49181, "TLS_SRP_SHA_WITH_AES_128_CBC_SHA (0xc01d)");
		ArrayCopyHelper.F(table, 49182, "TLS_SRP_SHA_RSA_WITH_AES_128_CBC_SHA (0xc01e)");
		ArrayCopyHelper.F(table, 49183, "TLS_SRP_SHA_DSS_WITH_AES_128_CBC_SHA (0xc01f)");
		ArrayCopyHelper.F(table, 49184, "TLS_SRP_SHA_WITH_AES_256_CBC_SHA (0xc020)");
		ArrayCopyHelper.F(table, 49185, "TLS_SRP_SHA_RSA_WITH_AES_256_CBC_SHA (0xc021)");
		ArrayCopyHelper.F(table, 49186, "TLS_SRP_SHA_DSS_WITH_AES_256_CBC_SHA (0xc022)");
		ArrayCopyHelper.F(table, 49187, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256 (0xc023)");
		ArrayCopyHelper.F(table, 49188, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384 (0xc024)");
		ArrayCopyHelper.F(table, 49189, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256 (0xc025)");
		ArrayCopyHelper.F(table, 49190, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384 (0xc026)");
		ArrayCopyHelper.F(table, 49191, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256 (0xc027)");
		ArrayCopyHelper.F(table, 49192, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384 (0xc028)");
		ArrayCopyHelper.F(table, 49193, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256 (0xc029)");
		ArrayCopyHelper.F(table, 49194, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384 (0xc02a)");
		ArrayCopyHelper.F(table, 49195, "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02b)");
		ArrayCopyHelper.F(table, 49196, "TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02c)");
		ArrayCopyHelper.F(table, 49197, "TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02d)");
		ArrayCopyHelper.F(table, 49198, "TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02e)");
		ArrayCopyHelper.F(table, 49199, "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256 (0xc02f)");
		ArrayCopyHelper.F(table, 49200, "TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384 (0xc030)");
		ArrayCopyHelper.F(table, 49201, "TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256 (0xc031)");
		ArrayCopyHelper.F(table, 49202, "TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384 (0xc032)");
		ArrayCopyHelper.F(table, 49203, "TLS_ECDHE_PSK_WITH_RC4_128_SHA (0xc033)");
		ArrayCopyHelper.F(table, 49204, "TLS_ECDHE_PSK_WITH_3DES_EDE_CBC_SHA (0xc034)");
		ArrayCopyHelper.F(table, 49205, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA (0xc035)");
		ArrayCopyHelper.F(table, 49206, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA (0xc036)");
		ArrayCopyHelper.F(table, 49207, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA256 (0xc037)");
		ArrayCopyHelper.F(table, 49208, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA384 (0xc038)");
		ArrayCopyHelper.F(table, 49209, "TLS_ECDHE_PSK_WITH_NULL_SHA (0xc039)");
		ArrayCopyHelper.F(table, 49210, "TLS_ECDHE_PSK_WITH_NULL_SHA256 (0xc03a)");
		ArrayCopyHelper.F(table, 49211, "TLS_ECDHE_PSK_WITH_NULL_SHA384 (0xc03b)");
		ArrayCopyHelper.F(table, 49212, "TLS_RSA_WITH_ARIA_128_CBC_SHA256 (0xc03c)");
		ArrayCopyHelper.F(table, 49213, "TLS_RSA_WITH_ARIA_256_CBC_SHA384 (0xc03d)");
		ArrayCopyHelper.F(table, 49214, "TLS_DH_DSS_WITH_ARIA_128_CBC_SHA256 (0xc03e)");
		ArrayCopyHelper.F(table, 49215, "TLS_DH_DSS_WITH_ARIA_256_CBC_SHA384 (0xc03f)");
		ArrayCopyHelper.F(table, 49216, "TLS_DH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc040)");
		ArrayCopyHelper.F(table, 49217, "TLS_DH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc041)");
		ArrayCopyHelper.F(table, 49218, "TLS_DHE_DSS_WITH_ARIA_128_CBC_SHA256 (0xc042)");
		ArrayCopyHelper.F(table, 49219, "TLS_DHE_DSS_WITH_ARIA_256_CBC_SHA384 (0xc043)");
		ArrayCopyHelper.F(table, 49220, "TLS_DHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc044)");
		ArrayCopyHelper.F(table, 49221, "TLS_DHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc045)");
		ArrayCopyHelper.F(table, 49222, "TLS_DH_anon_WITH_ARIA_128_CBC_SHA256 (0xc046)");
		ArrayCopyHelper.F(table, 49223, "TLS_DH_anon_WITH_ARIA_256_CBC_SHA384 (0xc047)");
		ArrayCopyHelper.F(table, 49224, "TLS_ECDHE_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc048)");
		ArrayCopyHelper.F(table, 49225, "TLS_ECDHE_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc049)");
		ArrayCopyHelper.F(table, 49226, "TLS_ECDH_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc04a)");
		ArrayCopyHelper.F(table, 49227, "TLS_ECDH_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc04b)");
		ArrayCopyHelper.F(table, 49228, "TLS_ECDHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04c)");
		ArrayCopyHelper.F(table, 49229, "TLS_ECDHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04d)");
		ArrayCopyHelper.F(table, 49230, "TLS_ECDH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04e)");
		ArrayCopyHelper.F(table, 49231, "TLS_ECDH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04f)");
		ArrayCopyHelper.F(table, 49232, "TLS_RSA_WITH_ARIA_128_GCM_SHA256 (0xc050)");
		ArrayCopyHelper.F(table, 49233, "TLS_RSA_WITH_ARIA_256_GCM_SHA384 (0xc051)");
		ArrayCopyHelper.F(table, 49234, "TLS_DHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc052)");
		ArrayCopyHelper.F(table, 49235, "TLS_DHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc053)");
		ArrayCopyHelper.F(table, 49236, "TLS_DH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc054)");
		ArrayCopyHelper.F(table, 49237, "TLS_DH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc055)");
		ArrayCopyHelper.F(table, 49238, "TLS_DHE_DSS_WITH_ARIA_128_GCM_SHA256 (0xc056)");
		ArrayCopyHelper.F(table, 49239, "TLS_DHE_DSS_WITH_ARIA_256_GCM_SHA384 (0xc057)");
		ArrayCopyHelper.F(table, 49240, "TLS_DH_DSS_WITH_ARIA_128_GCM_SHA256 (0xc058)");
		ArrayCopyHelper.F(table, 49241, "TLS_DH_DSS_WITH_ARIA_256_GCM_SHA384 (0xc059)");
		ArrayCopyHelper.F(table, 49242, "TLS_DH_anon_WITH_ARIA_128_GCM_SHA256 (0xc05a)");
		ArrayCopyHelper.F(table, 49243, "TLS_DH_anon_WITH_ARIA_256_GCM_SHA384 (0xc05b)");
		ArrayCopyHelper.F(table, 49244, "TLS_ECDHE_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05c)");
		ArrayCopyHelper.F(table, 49245, "TLS_ECDHE_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05d)");
		ArrayCopyHelper.F(table, 49246, "TLS_ECDH_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05e)");
		ArrayCopyHelper.F(table, 49247, "TLS_ECDH_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05f)");
		ArrayCopyHelper.F(table, 49248, "TLS_ECDHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc060)");
		ArrayCopyHelper.F(table, 49249, "TLS_ECDHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc061)");
		ArrayCopyHelper.F(table, 49250, "TLS_ECDH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc062)");
		ArrayCopyHelper.F(table, 49251, "TLS_ECDH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc063)");
		ArrayCopyHelper.F(table, 49252, "TLS_PSK_WITH_ARIA_128_CBC_SHA256 (0xc064)");
		ArrayCopyHelper.F(table, 49253, "TLS_PSK_WITH_ARIA_256_CBC_SHA384 (0xc065)");
		ArrayCopyHelper.F(table, 49254, "TLS_DHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc066)");
		ArrayCopyHelper.F(table, 49255, "TLS_DHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc067)");
		ArrayCopyHelper.F(table, 49256, "TLS_RSA_PSK_WITH_ARIA_128_CBC_SHA256 (0xc068)");
		ArrayCopyHelper.F(table, 49257, "TLS_RSA_PSK_WITH_ARIA_256_CBC_SHA384 (0xc069)");
		ArrayCopyHelper.F(table, 49258, "TLS_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06a)");
		ArrayCopyHelper.F(table, 49259, "TLS_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06b)");
		ArrayCopyHelper.F(table, 49260, "TLS_DHE_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06c)");
		ArrayCopyHelper.F(table, 49261, "TLS_DHE_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06d)");
		ArrayCopyHelper.F(table, 49262, "TLS_RSA_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06e)");
		ArrayCopyHelper.F(table, 49263, "TLS_RSA_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06f)");
		ArrayCopyHelper.F(table, 49264, "TLS_ECDHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc070)");
		ArrayCopyHelper.F(table, 49265, "TLS_ECDHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc071)");
		ArrayCopyHelper.F(table, 49266, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc072)");
		ArrayCopyHelper.F(table, 49267, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc073)");
		ArrayCopyHelper.F(table, 49268, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc074)");
		ArrayCopyHelper.F(table, 49269, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc075)");
		ArrayCopyHelper.F(table, 49270, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc076)");
		ArrayCopyHelper.F(table, 49271, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc077)");
		ArrayCopyHelper.F(table, 49272, "TLS_ECDH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc078)");
		ArrayCopyHelper.F(table, 49273, "TLS_ECDH_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc079)");
		ArrayCopyHelper.F(table, 49274, "TLS_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07a)");
		ArrayCopyHelper.F(table, 49275, "TLS_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07b)");
		ArrayCopyHelper.F(table, 49276, "TLS_DHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07c)");
		ArrayCopyHelper.F(table, 49277, "TLS_DHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07d)");
		ArrayCopyHelper.F(table, 49278, "TLS_DH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07e)");
		ArrayCopyHelper.F(table, 49279, "TLS_DH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07f)");
		ArrayCopyHelper.F(table, 49280, "TLS_DHE_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc080)");
		ArrayCopyHelper.F(table, 49281, "TLS_DHE_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc081)");
		ArrayCopyHelper.F(table, 49282, "TLS_DH_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc082)");
		ArrayCopyHelper.F(table, 49283, "TLS_DH_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc083)");
		ArrayCopyHelper.F(table, 49284, "TLS_DH_anon_WITH_CAMELLIA_128_GCM_SHA256 (0xc084)");
		ArrayCopyHelper.F(table, 49285, "TLS_DH_anon_WITH_CAMELLIA_256_GCM_SHA384 (0xc085)");
		ArrayCopyHelper.F(table, 49286, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc086)");
		ArrayCopyHelper.F(table, 49287, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc087)");
		ArrayCopyHelper.F(table, 49288, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc088)");
		ArrayCopyHelper.F(table, 49289, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc089)");
		ArrayCopyHelper.F(table, 49290, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08a)");
		ArrayCopyHelper.F(table, 49291, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08b)");
		ArrayCopyHelper.F(table, 49292, "TLS_ECDH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08c)");
		ArrayCopyHelper.F(table, 49293, "TLS_ECDH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08d)");
		ArrayCopyHelper.F(table, 49294, "TLS_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc08e)");
		ArrayCopyHelper.F(table, 49295, "TLS_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc08f)");
		ArrayCopyHelper.F(table, 49296, "TLS_DHE_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc090)");
		ArrayCopyHelper.F(table, 49297, "TLS_DHE_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc091)");
		ArrayCopyHelper.F(table, 49298, "TLS_RSA_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc092)");
		ArrayCopyHelper.F(table, 49299, "TLS_RSA_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc093)");
		ArrayCopyHelper.F(table, 49300, "TLS_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc094)");
		ArrayCopyHelper.F(table, 49301, "TLS_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc095)");
		ArrayCopyHelper.F(table, 49302, "TLS_DHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc096)");
		ArrayCopyHelper.F(table, 49303, "TLS_DHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc097)");
		ArrayCopyHelper.F(table, 49304, "TLS_RSA_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc098)");
		ArrayCopyHelper.F(table, 49305, "TLS_RSA_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc099)");
		ArrayCopyHelper.F(table, 49306, "TLS_ECDHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc09a)");
		ArrayCopyHelper.F(table, 49307, "TLS_ECDHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc09b)");
		ArrayCopyHelper.F(table, 49308, "TLS_RSA_WITH_AES_128_CCM (0xc09c)");
		ArrayCopyHelper.F(table, 49309, "TLS_RSA_WITH_AES_256_CCM (0xc09d)");
		ArrayCopyHelper.F(table, 49310, "TLS_DHE_RSA_WITH_AES_128_CCM (0xc09e)");
		ArrayCopyHelper.F(table, 49311, "TLS_DHE_RSA_WITH_AES_256_CCM (0xc09f)");
		ArrayCopyHelper.F(table, 49312, "TLS_RSA_WITH_AES_128_CCM_8 (0xc0a0)");
		ArrayCopyHelper.F(table, 49313, "TLS_RSA_WITH_AES_256_CCM_8 (0xc0a1)");
		ArrayCopyHelper.F(table, 49314, "TLS_DHE_RSA_WITH_AES_128_CCM_8 (0xc0a2)");
		ArrayCopyHelper.F(table, 49315, "TLS_DHE_RSA_WITH_AES_256_CCM_8 (0xc0a3)");
		ArrayCopyHelper.F(table, 49316, "TLS_PSK_WITH_AES_128_CCM (0xc0a4)");
		ArrayCopyHelper.F(table, 49317, "TLS_PSK_WITH_AES_256_CCM (0xc0a5)");
		ArrayCopyHelper.F(table, 49318, "TLS_DHE_PSK_WITH_AES_128_CCM (0xc0a6)");
		ArrayCopyHelper.F(table, 49319, "TLS_DHE_PSK_WITH_AES_256_CCM (0xc0a7)");
		ArrayCopyHelper.F(table, 49320, "TLS_PSK_WITH_AES_128_CCM_8 (0xc0a8)");
		ArrayCopyHelper.F(table, 49321, "TLS_PSK_WITH_AES_256_CCM_8 (0xc0a9)");
		ArrayCopyHelper.F(table, 49322, "TLS_PSK_DHE_WITH_AES_128_CCM_8 (0xc0aa)");
		ArrayCopyHelper.F(table, 49323, "TLS_PSK_DHE_WITH_AES_256_CCM_8 (0xc0ab)");
		ArrayCopyHelper.F(table, 49324, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM (0xc0ac)");
		ArrayCopyHelper.F(table, 49325, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM (0xc0ad)");
		ArrayCopyHelper.F(table, 49326, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM_8 (0xc0ae)");
		ArrayCopyHelper.F(table, 49327, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM_8 (0xc0af)");
		ArrayCopyHelper.F(table, 52243, "TLS_ECDHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc13)");
		ArrayCopyHelper.F(table, 52244, "TLS_ECDHE_ECDSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc14)");
		ArrayCopyHelper.F(table, 52245, "TLS_DHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc15)");
		ArrayCopyHelper.F(table, 65278, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xfefe)");
		ArrayCopyHelper.F(table, 65279, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xfeff)");
		ArrayCopyHelper.F(table, 65504, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xffe0)");
		ArrayCopyHelper.F(table, 65505, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xffe1)");
		ArrayCopyHelper.F(table, 65664, "SSL2_RC4_128_WITH_MD5 (0x010080)");
		ArrayCopyHelper.F(table, 131200, "SSL2_RC4_128_EXPORT40_WITH_MD5 (0x020080)");
		ArrayCopyHelper.F(table, 196736, "SSL2_RC2_128_CBC_WITH_MD5 (0x030080)");
		ArrayCopyHelper.F(table, 262272, "SSL2_RC2_128_CBC_EXPORT40_WITH_MD5 (0x040080)");
		ArrayCopyHelper.F(table, 327808, "SSL2_IDEA_128_CBC_WITH_MD5 (0x050080)");
		ArrayCopyHelper.F(table, 393280, "SSL2_DES_64_CBC_WITH_MD5 (0x060040)");
		ArrayCopyHelper.F(table, 458944, "SSL2_DES_192_EDE3_CBC_WITH_MD5 (0x0700c0)");
		ArrayCopyHelper.F(table, TlsCipherSuite.Tls13Aes128GcmId, "TLS_AES_128_GCM_SHA256 (0x1301)");
		ArrayCopyHelper.F(table, 4866, "TLS_AES_256_GCM_SHA384 (0x1302)");
		ArrayCopyHelper.F(table, 4867, "TLS_CHACHA20_POLY1305_SHA256 (0x1303)");
		ArrayCopyHelper.F(table, TlsCipherSuite.Tls13Aes256GcmAltId, "TLS_AES_256_GCM_SHA384 (0x1304)");
		ArrayCopyHelper.F(table, 4869, "TLS_AES_128_GCM_SHA256 (0x1305)");
		return table;
	}

	public TlsCipherSuite(string f, int j, int o, int p, string t, int ac, int ad, int af) : this(f, j, o, p, t, ac, ad, af, true)
	{  
	}

	public TlsCipherSuite(string f, int j, int o, int p, string t, int ac, int ad, int af, bool aj) : this(f, j, o, p, t, ac, ad, af, 768, aj)
	{
	}

	private MelmeTro.help.odata.pg_op_fileread_rst.ReadState state = new MelmeTro.help.odata.pg_op_fileread_rst.ReadState();

	public TlsCipherSuite(string f, int j, int o, int p, string t, int ac, int ad, int af, int aj, bool an) {
		state.FileName = f;
		state.Length = j;
		this.keyExchange = o;
		this.suiteFlags = af;
		this.hashKind = p;
		state.Position = ad;
		state.Encoding = t;
		this.keySizeBytes = ac / 8;
		this.minVersion = aj;
		if (an) {
			ArrayCopyHelper.F(suitesById, j, this);
			if ((j & 16711680) == 0) {
				SIGN.AddToList<ArrayList, object>(allSuites, this, 281, 'ď');
			}
		}
	}

	public void InitializeCipher()
	{
		this.cipher = CryptoHelper3.CreateSymmetricAlgorithm(this.state.Encoding);
		if (this.cipher == null)
		{
			throw new CryptographicException("Cipher Algorithm '" + this.state.Encoding + "' not supported");
		}
		if (!this.IsAeadCipher())
		{
			CryptoHelper3.SetCipherMode(this.cipher, CipherMode.CBC);
			CryptoHelper3.SetPaddingMode(this.cipher, PaddingMode.None);
		}
		this.hmac = this.CreateHash();
	}

	public string GetCipherName()
	{
		return this.state.Encoding;
	}

	public int GetHashSizeBytes()
	{
		int result = CryptoHelper3.GetHashSize(this.hmac) / 8;
		return result;
	}

	public int GetKeySizeBits()
	{
		int result = IntSizeReader.y<SymmetricAlgorithm>(this.cipher, 763, 696);
		return result;
	}

	public int GetKeySizeBytes()
	{
		int result = this.keySizeBytes;
		return result;
	}

	public int GetBlockSizeBytes()
	{
		int result2;
		if (this.IsExportGrade())
		{
			int result;
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.state.Encoding, "DES", 844, 817))
			{
				result = 8;
			}
			else
			{
				result = 16;
			}
			result2 = result;
		}
		else
		{
			result2 = this.GetKeySizeBytes();
		}
		return result2;
	}

	public int GetNonceSize()
	{
		int result2;
		if (this.state.Length == TlsCipherSuite.Tls13Aes128GcmId || this.state.Length == 4866)
		{
			result2 = 12;
		}
		else
		{
			int result = this.GetKeySizeBits() / 8;
			result2 = result;
		}
		return result2;
	}

	public int GetKeyExchangeKind()
	{
		int kind = this.keyExchange;
		return kind;
	}

	public string GetKeyExchangeName()
	{
		string result;
		switch (this.GetKeyExchangeKind())
		{
		case 1:
		case 2:
			result = "RSA";
			break;
		case 3:
		case 4:
			result = "DH";
			break;
		case 5:
		case 6:
		case 7:
		case 8:
			result = "DH Ephemeral";
			break;
		case 9:
		case 10:
			result = "DH Anonymous";
			break;
		default:
			result = null;
			break;
		}
		return result;
	}

	public void SetKeyAndIv(byte[] f, byte[] j)
	{
		if (!(j == null || j.Length <= 0))
		{
			CryptoHelper3.SetKey(this.cipher, j);
		}
		CryptoHelper3.SetIV(this.cipher, f);
	}

	public byte[] GetCipherKey()
	{
		byte[] result = (byte[])CryptoHelper3.GetIV(this.cipher);
		return result;
	}

	public void SetMacKey(byte[] f)
	{
		CryptoHelper3.SetHashKey(this.hmac, f);
		this.macKey = f;
	}

	public void SetFixedIv(byte[] f)
	{
		this.fixedIv = f;
	}

	public byte[] GetFixedIv()
	{
		byte[] array = this.fixedIv;
		return array;
	}

	public int GetAeadTagLength()
	{
		int result = (!this.IsAeadCipher()) ? 0 : 16;
		return result;
	}

	public byte[] GetMacKey()
	{
		byte[] array = this.macKey;
		return array;
	}

	public bool IsStreamCipher()
	{
		bool result = this.cipher is WideKeyCipher;
		return result;
	}

	public bool IsAeadCipher()
	{
		bool result = this.cipher is AesGcmCipher;
		return result;
	}

	public ICryptoTransform GetEncryptor()
	{
		if (this.encryptor == null)
		{
			this.encryptor = CryptoTransformBase.CreateCipherTransform<SymmetricAlgorithm>(this.cipher, 'ł', 'ŧ');
		}
		ICryptoTransform result = this.encryptor;
		return result;
	}

	public ICryptoTransform GetDecryptor()
	{
		if (this.decryptor == null)
		{
			this.decryptor = DebugRequestHandler.CreateDecryptor<SymmetricAlgorithm>(this.cipher, 607, 'Ȯ');
		}
		ICryptoTransform result = this.decryptor;
		return result;
	}

	public byte[] GetInnerPad()
	{
		byte[] array = (this.hashKind != 1) ? TlsCipherSuite.ShaInnerPad : TlsCipherSuite.Md5InnerPad;
		return array;
	}

	public byte[] GetOuterPad()
	{
		byte[] array = (this.hashKind != 1) ? TlsCipherSuite.ShaOuterPad : TlsCipherSuite.Md5OuterPad;
		return array;
	}

	public string GetHashName()
	{
		string result;
		switch (this.hashKind)
		{
		case 1:
			result = "MD5";
			break;
		case 2:
			result = "SHA1";
			break;
		case 3:
			result = "SHA256";
			break;
		case 4:
			result = "SHA384";
			break;
		case 5:
			result = "SHA512";
			break;
		default:
			result = null;
			break;
		}
		return result;
	}

	public int GetHashKind()
	{
		int kind = this.hashKind;
		return kind;
	}

	public byte[] ComputeHash(byte[] f)
	{
		byte[] result = (byte[])ReplaySocket.ComputeKeyedHash<HashAlgorithm>(this.hmac, f, 262, 268);
		return result;
	}

	public void ProcessAuthenticatedData(byte[] f, byte[] j, byte[] o)
	{
		if (this.IsAeadCipher())
		{
			if (o != null && o.Length > 0)
			{
				AesGcmCipher.AesGcmDecryptor gcmDecryptor = (AesGcmCipher.AesGcmDecryptor)this.GetDecryptor();
				gcmDecryptor.SetParameters(f, j, o);
			}
			else
			{
				AesGcmCipher.AesGcmEncryptor gcmEncryptor = (AesGcmCipher.AesGcmEncryptor)this.GetEncryptor();
				gcmEncryptor.SetNonce(f, j, 128);
			}
		}
	}

	public byte[] TransformWithTag(byte[] f)
	{
		ICryptoTransform cryptoTransform = this.GetEncryptor();
		Array array = f;
		int array2 = cryptoTransform.TransformBlock(f, 0, f.Length, (byte[])array, 0);
		if (this.IsAeadCipher())
		{
			byte[] b = cryptoTransform.TransformFinalBlock(EmptyByteArrays.bcg, 0, 0);
			array = TlsConstants2.ConcatThree((byte[])array, b, ((AesGcmCipher.AesGcmEncryptor)cryptoTransform).GetBlock());
		}
		byte[] result = (byte[])array;
		return result;
	}

	public byte[] TransformWithHmac(byte[] f)
	{
		ICryptoTransform cryptoTransform = this.GetDecryptor();
		Array array = f;
		int array2 = cryptoTransform.TransformBlock(f, 0, f.Length, (byte[])array, 0);
		if (this.IsAeadCipher())
		{
			byte[] array3 = cryptoTransform.TransformFinalBlock(EmptyByteArrays.bcg, 0, 0);
			array = TlsConstants2.ConcatTwo((byte[])array, array3);
		}
		byte[] result = (byte[])array;
		return result;
	}

	public int GetSuiteId()
	{
		int id = this.state.Length;
		return id;
	}

	public bool IsDhAnonymous()
	{
		bool result = this.keyExchange == 9 || this.keyExchange == 10;
		return result;
	}

	public bool IsRsaBased()
	{
		bool result = this.keyExchange == 1 || this.keyExchange == 2 || this.keyExchange == 4 || this.keyExchange == 7 || this.keyExchange == 8;
		return result;
	}

	public bool IsDhEphemeral()
	{
		bool result = this.keyExchange == 3 || this.keyExchange == 5 || this.keyExchange == 6;
		return result;
	}

	public bool IsExportGrade()
	{
		bool result = this.keyExchange == 2 || this.keyExchange == 8 || this.keyExchange == 6 || this.keyExchange == 10;
		return result;
	}

	public bool ContainsName(string f)
	{
		bool result = StringIndexer.N<string, string>(f, MelmeTro.unauth_rst.NormalizeName<string>(this.state.FileName, 832, 790), 626, 514) >= 0;
		return result;
	}

	public int GetVersionDependentSize(int f)
	{
		int result;
		if (f == 771 || TlsSecurityContext.IsDatagramVersion((short)(f & 65535)))
		{
			result = this.state.Position;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public int GetSuiteFlags()
	{
		int flags = this.suiteFlags;
		return flags;
	}

	public static int[] FilterSuiteIds(string f, int j, bool o, int p)
	{  
		ArrayList arrayList = new ObjectStack2();
		for (int i = 0; i < TlsCipherSuite.allSuites.GetCount(); i++)
		{
			SIGN.AddToList<ArrayList, object>(arrayList as ObjectStack2, TlsCipherSuite.allSuites.ReadAt(i), 240, 'æ');
		}
		if (StringIndexer.N<string, string>(f, "*", 661, 741) == -1)
		{
			string[] array = PemEncodingHelper.SplitWithOptions(f, ";", true);
			arrayList = new ObjectStack2();
			for (int j2 = 0; j2 < array.Length; j2++)
			{
				TlsCipherSuite suite = TlsCipherSuite.FindByName(array[j2]);
				if (suite != null)
				{
					SIGN.AddToList<ArrayList, object>(arrayList as ObjectStack2, suite, 808, '̾');
				}
			}
		}
		if (!o)
		{
			ArrayList arrayList2 = arrayList as ObjectStack2;
			arrayList = new ObjectStack2();
			for (int k = 0; k < arrayList2.Count; k++)
			{
				TlsCipherSuite suite = (TlsCipherSuite)arrayList2[k];
				if (!suite.IsExportGrade())
				{
					SIGN.AddToList<ArrayList, object>(arrayList as ObjectStack2, suite, 218, 'Ì');
				}
			}
		}
		for (int i = arrayList.Count - 1; i >= 0; i--)
		{
			TlsCipherSuite suite = (TlsCipherSuite)arrayList[i];
			if (suite.minVersion > j)
			{
				arrayList.RemoveAt(i);
			}
			else if (p == 12288 && suite.minVersion < 772)
			{
				arrayList.RemoveAt(i);
			}
		}
		int[] array3 = new int[arrayList.Count];
		for (int i = 0; i < array3.Length; i++)
		{
			array3[i] = ((TlsCipherSuite)arrayList[i]).state.Length;
		}
		return array3;
	}

	public static TlsCipherSuite FindByCode(int f)
	{
		TlsCipherSuite result = null;
		object obj = TlsCipherSuite.suitesById[f];
		if (obj != null)
		{
			result = ((TlsCipherSuite)obj).Clone();
		}
		return result;
	}

	public static TlsCipherSuite SelectSuite(int[] f, Certificate j, string o, bool p, bool t, bool ac)
	{  
		bool flag = StringIndexer.N<string, string>(o, "*", 715, 699) >= 0;
		ArrayList arrayList = new ObjectStack2();
		for (int i = 0; i < f.Length; i++)
		{
			TlsCipherSuite suite = (TlsCipherSuite)TlsCipherSuite.suitesById[f[i]];
			if (suite != null)
			{
				if (!(!t && suite.IsExportGrade()))
				{
					if (flag || suite.ContainsName(o))
					{
						if ((!suite.IsDhAnonymous() || p) && (j == null || ((!ac || suite.minVersion != 772) && (j.fh() != 1 || !suite.IsRsaBased()) && (j.fh() != 2 || !suite.IsDhEphemeral()))))
						{
							SIGN.AddToList<ArrayList, object>(arrayList as ObjectStack2, suite, 769, '̗');
						}
					}
				}
			}
		}
		TlsCipherSuite result;
		if (((ObjectStack2)arrayList).GetCount() > 0)
		{
			result = (TlsCipherSuite)((ObjectStack2)arrayList).ReadAt(0);
		}
		else
		{
			result = null;
		}
		return result;
	}

	public override string ToString()
	{
		string result = ParameterHandlerBase.ConcatStrings<string, string, string, string>(this.state.FileName, " (0x", PemEncodingHelper.LongToTextFlag((long)this.state.Length, 2, false), ")", '͈', 865);
		return result;
	}

	public TlsCipherSuite Clone()
	{
		TlsCipherSuite copy = new TlsCipherSuite(this.state.FileName, this.state.Length, this.keyExchange, this.hashKind, this.state.Encoding, this.keySizeBytes * 8, this.state.Position, this.suiteFlags, false);
		copy.InitializeCipher();
		return copy;
	}

	public HmacBase CreateHash()
	{
		HmacBase result = TlsCipherSuite.CreateHmac(this.hashKind);
		return result;
	}

	private static HmacBase CreateHmac(int f)
	{  
		HmacBase result;
		switch (f)
		{
		case 1:
			result = new HmacMd54();
			break;
		case 2:
			result = new HmacSha12();
			break;
		case 3:
			result = new HmacSha2562();
			break;
		case 4:
			result = new HmacSha3842();
			break;
		default:
			result = null;
			break;
		}
		return result;
	}

	private static TlsCipherSuite FindByName(string f)
	{  
		for (int i = 0; i < TlsCipherSuite.allSuites.GetCount(); i++)
		{
			TlsCipherSuite suite = (TlsCipherSuite)TlsCipherSuite.allSuites.ReadAt(i);
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(f, suite.state.FileName, 75, 54))
			{
				return suite;
			}
		}
		return null;
	}

	public static byte[] ComputeHmac(int f, byte[] j, byte[] o)
	{
		object obj = TlsCipherSuite.CreateHmac(f);
		(obj as HmacBase).SetKey(j);
		object obj2 = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(obj as HashAlgorithm, o, 983, 989);
		return obj2 as byte[];
	}

	public static byte[] ComputePHash(int f, byte[] j, byte[] o, int p)
	{
		byte[] result;
		try
		{
			HmacBase obj = TlsCipherSuite.CreateHmac(f);
			int num = p;
			if (CryptoHelper3.GetHashSize(obj) / 8 > num)
			{
				num = CryptoHelper3.GetHashSize(obj) / 8;
			}
			if (p <= 0)
			{
				p = num;
			}
			ByteBuffer6 output = new ByteBuffer6();
			byte[] array = new byte[0];
			for (int i = 1; i <= num; i++)
			{
				obj = TlsCipherSuite.CreateHmac(f);
				obj.SetKey(j);
				ByteBuffer6 input = new ByteBuffer6(array);
				input.AppendBytes(o);
				input.AppendByte((byte)(i & 255));
				byte[] array2 = (byte[])ReplaySocket.ComputeKeyedHash<HashAlgorithm>(obj, input.ToArray(), 324, 334);
				output.AppendBytes(array2);
				if (output.GetLength() >= p)
				{
					break;
				}
				array = array2;
			}
			result = output.GetRange(0, p);
		}
		catch (Exception ex)
		{
			throw new MimeCodecException(ex);
		}
		return result;
	}

	public static byte[] BuildHmacInput(byte[] f, int j, byte[] o, byte[] p)
	{
		object obj = new PacketBuffer();
		(obj as PacketBuffer).WriteInt16(j);
		(obj as PacketBuffer).WriteByteValue(p.Length + f.Length);
		(obj as PacketBuffer).WriteBytes(p);
		(obj as PacketBuffer).WriteBytes(f);
		(obj as PacketBuffer).WriteByteValue(o.Length);
		(obj as PacketBuffer).WriteBytes(o);
		byte[] array = (obj as PacketBuffer).ToArray();
		return (byte[])array;
	}

	public static byte[] ComputePrfBlock(int f, byte[] j, byte[] o, byte[] p, int t, byte[] ac)
	{
		byte[] array = TlsCipherSuite.BuildHmacInput(o, t, p, ac);
		byte[] result = (byte[])TlsCipherSuite.ComputePHash(f, j, array, t);
		return result;
	}

	public static byte[] ComputeTlsPrf(int f, byte[] j, byte[] o, byte[] p, byte[] t)
	{
		int num = CryptoHelper3.GetHashSize(TlsCipherSuite.CreateHmac(f)) / 8;
		byte[] result = (byte[])TlsCipherSuite.ComputePrfBlock(f, j, o, p, num, t);
		return result;
	}

	private static ObjectHashtable suitesById = new ObjectHashtable();

	private static ObjectStack2 allSuites = new ObjectStack2();

	private static ObjectHashtable suiteNames = TlsCipherSuite.BuildNameTable();

	public static byte[] Md5InnerPad = new byte[]{
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54
	};

	public static byte[] ShaInnerPad = new byte[]{
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54,
		54
	};

	public static byte[] Md5OuterPad = new byte[]{
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92
	};

	public static byte[] ShaOuterPad = new byte[]{
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92,
		92
	};

	internal static TlsCipherSuite Tls13Aes128GcmSha256Suite = new TlsCipherSuite("TLS_AES_128_GCM_SHA256", TlsCipherSuite.Tls13Aes128GcmId, 0, 3, "AES-GCM", 128, 1, 0, 772, true);

	internal static TlsCipherSuite Tls13Aes256GcmSha384Suite = new TlsCipherSuite("TLS_AES_256_GCM_SHA384", 4866, 0, 4, "AES-GCM", 256, 2, 0, 772, true);

	internal static TlsCipherSuite DheRsaAes256CbcSha256Suite = new TlsCipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA256", 107, 7, 3, "AES", 256, 1, 12, 771, true);

	internal static TlsCipherSuite DheDssAes256CbcSha256Suite = new TlsCipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA256", 106, 5, 3, "AES", 256, 1, 12, 771, true);

	internal static TlsCipherSuite DheRsaAes256CbcSha1Suite = new TlsCipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA", 57, 7, 2, "AES", 256, 1, 12);

	internal static TlsCipherSuite DheDssAes256CbcSha1Suite = new TlsCipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA", 56, 5, 2, "AES", 256, 1, 12);

	internal static TlsCipherSuite DheRsaAes128CbcSha256Suite = new TlsCipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA256", 103, 7, 3, "AES", 128, 1, 12, 771, true);

	internal static TlsCipherSuite DheDssAes128CbcSha256Suite = new TlsCipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA256", 64, 5, 3, "AES", 128, 1, 12, 771, true);

	internal static TlsCipherSuite DheRsaAes128CbcSha1Suite = new TlsCipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA", 51, 7, 2, "AES", 128, 1, 12);

	internal static TlsCipherSuite DheDssAes128CbcSha1Suite = new TlsCipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA", 50, 5, 2, "AES", 128, 1, 12);

	internal static TlsCipherSuite DheRsa3DesCbcSha1Suite = new TlsCipherSuite("TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA", 22, 7, 2, "3DES", 192, 1, 12);

	internal static TlsCipherSuite DheDss3DesCbcSha1Suite = new TlsCipherSuite("TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA", 19, 5, 2, "3DES", 192, 1, 12);

	internal static TlsCipherSuite DheRsaDesCbcSha1Suite = new TlsCipherSuite("TLS_DHE_RSA_WITH_DES_CBC_SHA", 21, 7, 2, "DES", 64, 1, 12);

	internal static TlsCipherSuite DheDssDesCbcSha1Suite = new TlsCipherSuite("TLS_DHE_DSS_WITH_DES_CBC_SHA", 18, 5, 2, "DES", 64, 1, 12);

	internal static TlsCipherSuite DheDssExportDes40Suite = new TlsCipherSuite("TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA", 17, 6, 2, "DES", 40, 1, 12);

	internal static TlsCipherSuite DheRsaExportDes40Suite = new TlsCipherSuite("TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA", 20, 8, 2, "DES", 40, 1, 12);

	internal static TlsCipherSuite RsaAes256CbcSha256Suite = new TlsCipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA256", 61, 1, 3, "AES", 256, 1, 12, 771, true);

	internal static TlsCipherSuite DhAnonAes256CbcSha256Suite = new TlsCipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA256", 109, 9, 3, "AES", 256, 1, 12, 771, true);

	internal static TlsCipherSuite RsaAes256CbcSha1Suite = new TlsCipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA", 53, 1, 2, "AES", 256, 1, 12);

	internal static TlsCipherSuite DhAnonAes256CbcSha1Suite = new TlsCipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA", 58, 9, 2, "AES", 256, 1, 12);

	internal static TlsCipherSuite RsaAes128CbcSha256Suite = new TlsCipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA256", 60, 1, 3, "AES", 128, 1, 12, 771, true);

	internal static TlsCipherSuite DhAnonAes128CbcSha256Suite = new TlsCipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA256", 108, 9, 3, "AES", 128, 1, 12, 771, true);

	internal static TlsCipherSuite RsaAes128CbcSha1Suite = new TlsCipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA", 47, 1, 2, "AES", 128, 1, 12);

	internal static TlsCipherSuite DhAnonAes128CbcSha1Suite = new TlsCipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA", 52, 9, 2, "AES", 128, 1, 12);

	internal static TlsCipherSuite Rsa3DesCbcSha1Suite = new TlsCipherSuite("TLS_RSA_WITH_3DES_EDE_CBC_SHA", 10, 1, 2, "3DES", 192, 1, 12);

	internal static TlsCipherSuite DhAnon3DesCbcSha1Suite = new TlsCipherSuite("TLS_DH_ANON_WITH_3DES_EDE_CBC_SHA", 27, 9, 2, "3DES", 192, 1, 12);

	internal static TlsCipherSuite RsaDesCbcSha1Suite = new TlsCipherSuite("TLS_RSA_WITH_DES_CBC_SHA", 9, 1, 2, "DES", 64, 1, 12);

	internal static TlsCipherSuite DhAnonDesCbcSha1Suite = new TlsCipherSuite("TLS_DH_ANON_WITH_DES_CBC_SHA", 26, 9, 2, "DES", 64, 1, 12);

	internal static TlsCipherSuite RsaExportDes40Suite = new TlsCipherSuite("TLS_RSA_EXPORT_WITH_DES40_CBC_SHA", 8, 2, 2, "DES", 40, 1, 12);

	internal static TlsCipherSuite DhAnonExportDes40Suite = new TlsCipherSuite("TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA", 25, 10, 2, "DES", 40, 1, 12);

	internal static TlsCipherSuite RsaRc4128Md5Suite = new TlsCipherSuite("TLS_RSA_WITH_RC4_128_MD5", 4, 1, 1, "RC4", 128, 1, 12);

	internal static TlsCipherSuite RsaRc4128Sha1Suite = new TlsCipherSuite("TLS_RSA_WITH_RC4_128_SHA", 5, 1, 2, "RC4", 128, 1, 12);

	internal static TlsCipherSuite DhAnonRc4128Md5Suite = new TlsCipherSuite("TLS_DH_anon_WITH_RC4_128_MD5", 24, 9, 1, "RC4", 128, 1, 12);

	internal static TlsCipherSuite RsaAes128GcmSha256Suite = new TlsCipherSuite("TLS_RSA_WITH_AES_128_GCM_SHA256", 156, 1, 3, "AES-GCM", 128, 1, 12, 771, true);

	internal static TlsCipherSuite RsaAes256GcmSha384Suite = new TlsCipherSuite("TLS_RSA_WITH_AES_256_GCM_SHA384", 157, 1, 4, "AES-GCM", 256, 2, 12, 771, true);

	internal static TlsCipherSuite DheRsaAes128GcmSha256Suite = new TlsCipherSuite("TLS_DHE_RSA_WITH_AES_128_GCM_SHA256", 158, 7, 3, "AES-GCM", 128, 1, 12, 771, true);

	internal static TlsCipherSuite DheRsaAes256GcmSha384Suite = new TlsCipherSuite("TLS_DHE_RSA_WITH_AES_256_GCM_SHA384", 159, 7, 4, "AES-GCM", 256, 2, 12, 771, true);

	internal static TlsCipherSuite DhRsaAes128GcmSha256Suite = new TlsCipherSuite("TLS_DH_RSA_WITH_AES_128_GCM_SHA256", 160, 4, 3, "AES-GCM", 128, 1, 12, 771, true);

	internal static TlsCipherSuite DhRsaAes256GcmSha384Suite = new TlsCipherSuite("TLS_DH_RSA_WITH_AES_256_GCM_SHA384", 161, 4, 4, "AES-GCM", 256, 2, 12, 771, true);

	internal static TlsCipherSuite DheDssAes128GcmSha256Suite = new TlsCipherSuite("TLS_DHE_DSS_WITH_AES_128_GCM_SHA256", 162, 5, 3, "AES-GCM", 128, 1, 12, 771, true);

	internal static TlsCipherSuite DheDssAes256GcmSha384Suite = new TlsCipherSuite("TLS_DHE_DSS_WITH_AES_256_GCM_SHA384", 163, 5, 4, "AES-GCM", 256, 2, 12, 771, true);

	internal static TlsCipherSuite DhDssAes128GcmSha256Suite = new TlsCipherSuite("TLS_DH_DSS_WITH_AES_128_GCM_SHA256", 164, 3, 3, "AES-GCM", 128, 1, 12, 771, true);

	internal static TlsCipherSuite DhDssAes256GcmSha384Suite = new TlsCipherSuite("TLS_DH_DSS_WITH_AES_256_GCM_SHA384", 165, 3, 4, "AES-GCM", 256, 2, 12, 771, true);

	internal static TlsCipherSuite DhAnonAes128GcmSha256Suite = new TlsCipherSuite("TLS_DH_anon_WITH_AES_128_GCM_SHA256", 166, 9, 3, "AES-GCM", 128, 1, 12, 771, true);

	internal static TlsCipherSuite DhAnonAes256GcmSha384Suite = new TlsCipherSuite("TLS_DH_anon_WITH_AES_256_GCM_SHA384", 167, 9, 4, "AES-GCM", 256, 2, 12, 771, true);
}
}
