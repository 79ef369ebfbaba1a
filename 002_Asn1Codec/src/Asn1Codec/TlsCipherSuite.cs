/*
 * Models cipher suites: each instance holds a suite's id, name, key-exchange kind, hash kind,
 * cipher name, key size and minimum version. The static suite fields at the end build a fixed
 * catalog. Each of their constructors hands the instance to suitesById keyed by id and, for most
 * ids, appends it to the ordered allSuites list. FilterSuiteIds and SelectSuite choose from that
 * catalog, while FindByCode returns a clone on which InitializeCipher has run. That call creates
 * the symmetric algorithm and HMAC used by the key setters, transform getters and TransformWith*
 * methods. Static helpers build HMACs by hash kind and expand keys through ComputePHash, fed by
 * BuildHmacInput via ComputePrfBlock and ComputeTlsPrf.
 */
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
using MelmeTro.help.odata;
using EvdeFen.Functions;

namespace Asn1Codec {
internal sealed partial class TlsCipherSuite {

	/// <summary>
	/// Key-exchange kinds stored in keyExchange. GetKeyExchangeName and the Is* predicates test the
	/// raw numbers rather than these names, so renumbering one means editing those methods too.
	/// </summary>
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

	/// <summary>
	/// Hash kinds stored in hashKind. GetHashName maps all of 1 to 5, but CreateHmac has no case
	/// for 5, so a suite of that kind gets a null HMAC.
	/// </summary>
	public const int HashNone = 0;

	public const int HashMd5 = 1;

	public const int HashSha1 = 2;

	public const int HashSha256 = 3;

	public const int HashSha384 = 4;

	public const int HashSha512 = 5;

	/// <summary>
	/// Bit flags kept in suiteFlags. This class only returns them through GetSuiteFlags and never
	/// tests them. The catalog passes 0 or 12, which is FlagStream plus FlagDhAnon.
	/// </summary>
	public const int FlagExportable = 1;

	public const int FlagAead = 2;

	public const int FlagStream = 4;

	public const int FlagDhAnon = 8;

	private int keyExchange;

	private int hashKind;

	private int suiteFlags;

	/// <summary>
	/// Whole bytes, derived as key bits / 8 in the constructor; for example, 40 becomes 5 and 192
	/// becomes 24. Clone multiplies it back by 8.
	/// </summary>
	private int keySizeBytes;

	/// <summary>
	/// Null until InitializeCipher runs, so ComputeHash, SetMacKey and GetHashSizeBytes need that
	/// call first.
	/// </summary>
	private HmacBase hmac;

	private byte[] macKey;

	/// <summary>
	/// Null until InitializeCipher runs. While it is null, IsAeadCipher and IsStreamCipher both
	/// return false.
	/// </summary>
	private SymmetricAlgorithm cipher;

	/// <summary>
	/// Lazily built by GetEncryptor and GetDecryptor and then reused for every later call on this
	/// instance.
	/// </summary>
	private ICryptoTransform encryptor;

	private ICryptoTransform decryptor;

	private byte[] fixedIv;

	/// <summary>
	/// Compared against the caller's version limit in FilterSuiteIds and against 772 in
	/// FilterSuiteIds and SelectSuite. The catalog uses 768, 771 or 772.
	/// </summary>
	private int minVersion;

	/// <summary>
	/// Registers the suite and takes minVersion 768 through the chained constructors.
	/// </summary>
	public TlsCipherSuite(string f, int j, int o, int p, string t, int ac, int ad, int af) : this(f, j, o, p, t, ac, ad, af, true)
	{  
	}

	/// <summary>
	/// Leaves registration to the caller's flag and fixes minVersion at 768.
	/// </summary>
	public TlsCipherSuite(string f, int j, int o, int p, string t, int ac, int ad, int af, bool aj) : this(f, j, o, p, t, ac, ad, af, 768, aj)
	{
	}

	/// <summary>
	/// Holds the suite's name in FileName, its id in Length, its cipher name in Encoding, and the
	/// constructor's ad value in Position. GetVersionDependentSize returns that Position value.
	/// </summary>
	private MelmeTro.help.odata.pg_op_fileread_rst.ReadState state = new MelmeTro.help.odata.pg_op_fileread_rst.ReadState();

	/// <summary>
	/// Parameter order is name, id, key-exchange kind, hash kind, cipher name, key bits, the
	/// Position value, flags, minVersion and the register flag.
	/// </summary>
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
		// Clone passes false here, so copies never enter the shared tables. Lookups by id
		// therefore always reach the catalog instance.
		if (an) {
			ArrayCopyHelper.F(suitesById, j, this);
			// Only ids with zero in bits 16 to 23 (the 16711680 mask) join allSuites. FindByName
			// and FilterSuiteIds never see the others, though lookups by id still can.
			if ((j & 16711680) == 0) {
				SIGN.AddToList<ArrayList, object>(allSuites, this, 281, 'ď');
			}
		}
	}

	/// <summary>
	/// Must run before any hashing, key setting or transforming. The catalog instances never call
	/// it themselves, but Clone does.
	/// </summary>
	public void InitializeCipher()
	{
		this.cipher = CryptoHelper3.CreateSymmetricAlgorithm(this.state.Encoding);
		if (this.cipher == null)
		{
			// The cipher name is reported exactly as stored, so an unsupported catalog entry fails
			// here rather than later in a transform.
			throw new CryptographicException("Cipher Algorithm '" + this.state.Encoding + "' not supported");
		}
		// Only non-GCM algorithms are switched to CBC with no padding. Their transforms therefore
		// expect input that is already a whole number of blocks.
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

	/// <summary>
	/// Export-grade suites return 8 for DES and 16 otherwise; all other suites return their key
	/// size in bytes. For example, the 256-bit AES CBC suites give 32, and the DES40 export suites
	/// give 8 rather than their 5-byte key size.
	/// </summary>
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

	/// <summary>
	/// The two ids checked here get a fixed 12, and every other suite divides GetKeySizeBits by 8.
	/// That fallback needs the cipher, so InitializeCipher must have run first.
	/// </summary>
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
		// Kinds 1–2 give "RSA", 3–4 "DH", 5–8 "DH Ephemeral", and 9–10 "DH Anonymous". KxNull,
		// which the two 772-version suites use, yields null.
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

	/// <summary>
	/// f always becomes the IV, while j becomes the key only when it is non-null and non-empty.
	/// Passing an empty key therefore changes just the IV and leaves the previous key in place.
	/// </summary>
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
		// The value returned is the algorithm's IV, read back through CryptoHelper3.GetIV.
		byte[] result = (byte[])CryptoHelper3.GetIV(this.cipher);
		return result;
	}

	public void SetMacKey(byte[] f)
	{
		CryptoHelper3.SetHashKey(this.hmac, f);
		// Stored alongside the HMAC key so GetMacKey can return the exact array given, not a copy.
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
		// Gives 16 for GCM suites and 0 otherwise, so it reads as 0 until InitializeCipher has set
		// the cipher.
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
		// Only hashKind 1 selects the MD5 pad; every other kind, including 0, gets the SHA pad.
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

	/// <summary>
	/// Uses the instance HMAC, so any key set by SetMacKey applies here.
	/// </summary>
	public byte[] ComputeHash(byte[] f)
	{
		byte[] result = (byte[])ReplaySocket.ComputeKeyedHash<HashAlgorithm>(this.hmac, f, 262, 268);
		return result;
	}

	/// <summary>
	/// Does nothing for non-GCM suites. A non-empty o selects the decrypt side and passes f, j and
	/// o to it; a null or empty o sets the encrypt nonce with 128. Both casts rely on an
	/// AesGcmCipher producing these transform types.
	/// </summary>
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

	/// <summary>
	/// Encrypts f in place, so the caller's array is overwritten. GCM suites then append the
	/// final-block output and the encryptor's GetBlock result, giving a new array. Other suites
	/// return f itself.
	/// </summary>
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

	/// <summary>
	/// Decrypts f in place, as TransformWithTag does, and for GCM suites appends the final-block
	/// output. Unlike the encrypt side, it adds nothing from GetBlock.
	/// </summary>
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

	/// <summary>
	/// Covers kinds 1, 2, 4, 7 and 8, which includes the DHE_RSA kinds. SelectSuite drops these
	/// when the certificate's fh() returns 1.
	/// </summary>
	public bool IsRsaBased()
	{
		bool result = this.keyExchange == 1 || this.keyExchange == 2 || this.keyExchange == 4 || this.keyExchange == 7 || this.keyExchange == 8;
		return result;
	}

	/// <summary>
	/// Covers kinds 3, 5 and 6, which SelectSuite drops when the certificate's fh() returns 2. Kind
	/// 7 counts as RSA-based here, not as part of this group.
	/// </summary>
	public bool IsDhEphemeral()
	{
		bool result = this.keyExchange == 3 || this.keyExchange == 5 || this.keyExchange == 6;
		return result;
	}

	public bool IsExportGrade()
	{
		// Kinds 2, 6, 8 and 10. Besides filtering, this also changes GetBlockSizeBytes.
		bool result = this.keyExchange == 2 || this.keyExchange == 8 || this.keyExchange == 6 || this.keyExchange == 10;
		return result;
	}

	public bool ContainsName(string f)
	{
		// The suite's name is normalized first, and the result is tested against f through
		// StringIndexer.N. So f can carry several names and match any suite whose normalized name
		// StringIndexer.N finds in it.
		bool result = StringIndexer.N<string, string>(f, MelmeTro.unauth_rst.NormalizeName<string>(this.state.FileName, 832, 790), 626, 514) >= 0;
		return result;
	}

	public int GetVersionDependentSize(int f)
	{
		int result;
		// Only the low 16 bits are passed to the datagram check. Any other version returns 0
		// instead of the stored Position value.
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
		// Starts from every suite in allSuites, in registration order, so a wildcard filter keeps
		// the catalog's own ordering.
		ArrayList arrayList = new ObjectStack2();
		for (int i = 0; i < TlsCipherSuite.allSuites.GetCount(); i++)
		{
			SIGN.AddToList<ArrayList, object>(arrayList as ObjectStack2, TlsCipherSuite.allSuites.ReadAt(i), 240, 'æ');
		}
		// Without '*', the list is rebuilt from the ';'-separated names in f, in the order given.
		// Unknown names are skipped silently, so a filter of only unknown names gives an empty
		// result.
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
		// Unless export suites are allowed, a fresh list is built without them; the earlier list
		// is not edited in place.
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
		// Walks backwards so RemoveAt never shifts an entry that has not been checked yet. A suite
		// goes when its minVersion exceeds j, or when p is 12288 and its minVersion is below 772.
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
			// The returned ids keep the list's order, which is what SelectSuite later treats as
			// preference.
			array3[i] = ((TlsCipherSuite)arrayList[i]).state.Length;
		}
		return array3;
	}

	/// <summary>
	/// Returns a fresh clone with its cipher initialized, so callers can set keys without touching
	/// the shared catalog entry. Unknown ids give null.
	/// </summary>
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
		// The '*' test turns off name matching for the whole call.
		bool flag = StringIndexer.N<string, string>(o, "*", 715, 699) >= 0;
		ArrayList arrayList = new ObjectStack2();
		for (int i = 0; i < f.Length; i++)
		{
			// Walks the offered ids in order, so the first id that passes every filter wins. Ids
			// with no catalog entry are skipped.
			TlsCipherSuite suite = (TlsCipherSuite)TlsCipherSuite.suitesById[f[i]];
			if (suite != null)
			{
				if (!(!t && suite.IsExportGrade()))
				{
					if (flag || suite.ContainsName(o))
					{
						// Anonymous DH needs p. With a certificate, three further rules apply:
						// suites whose minVersion is 772 are dropped when ac is set, RSA-based
						// suites when fh() returns 1, and the kind 3, 5 and 6 suites when fh()
						// returns 2. A null certificate skips all three rules.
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
			// This is the shared catalog instance, not a clone, and its cipher is not initialized.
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
		// The name followed by the id formatted by LongToTextFlag inside " (0x" and ")".
		string result = ParameterHandlerBase.ConcatStrings<string, string, string, string>(this.state.FileName, " (0x", PemEncodingHelper.LongToTextFlag((long)this.state.Length, 2, false), ")", '͈', 865);
		return result;
	}

	public TlsCipherSuite Clone()
	{
		// Rebuilds from the stored fields with registration off. The key bits are restored as
		// keySizeBytes × 8, and minVersion comes from the nine-argument chain.
		TlsCipherSuite copy = new TlsCipherSuite(this.state.FileName, this.state.Length, this.keyExchange, this.hashKind, this.state.Encoding, this.keySizeBytes * 8, this.state.Position, this.suiteFlags, false);
		// Gives the copy its own algorithm, HMAC and empty transform caches, so state never leaks
		// between copies.
		copy.InitializeCipher();
		return copy;
	}

	public HmacBase CreateHash()
	{
		HmacBase result = TlsCipherSuite.CreateHmac(this.hashKind);
		return result;
	}

	/// <summary>
	/// Each call makes a new HMAC object. ComputePHash depends on this to start every round
	/// unkeyed-state fresh.
	/// </summary>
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

	/// <summary>
	/// Linear scan of allSuites that returns the first name match. Suites kept out of allSuites by
	/// the id mask cannot be found by name.
	/// </summary>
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

	/// <summary>
	/// A one-off HMAC of o under key j. Because CreateHmac returns null for kinds outside 1 to 4,
	/// such kinds fail here.
	/// </summary>
	public static byte[] ComputeHmac(int f, byte[] j, byte[] o)
	{
		object obj = TlsCipherSuite.CreateHmac(f);
		(obj as HmacBase).SetKey(j);
		object obj2 = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(obj as HashAlgorithm, o, 983, 989);
		return obj2 as byte[];
	}

	/// <summary>
	/// Produces p bytes by chaining HMAC rounds. Each round hashes the previous round's output,
	/// then o, then the round number as one byte, all keyed with j. For example, with a 32-byte
	/// hash and p = 48, round 1 gives 32 bytes and round 2 brings the total to 64, so the first 48
	/// are returned. A p of 0 or less yields one hash length.
	/// </summary>
	public static byte[] ComputePHash(int f, byte[] j, byte[] o, int p)
	{
		byte[] result;
		try
		{
			HmacBase obj = TlsCipherSuite.CreateHmac(f);
			int num = p;
			// num is the larger of p and the hash size, which caps the loop. The break on length
			// normally ends the loop far earlier.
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
				// A new HMAC is built each round so no state carries over between rounds.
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
			// Any failure, including a null HMAC for an unmapped kind, surfaces wrapped in
			// MimeCodecException.
			throw new MimeCodecException(ex);
		}
		return result;
	}

	/// <summary>
	/// Layout: j as a 16-bit value, then the combined length of p and f, then p, then f, then o's
	/// length, then o. For example, a 6-byte p and 7-byte f write 13 before those 13 bytes.
	/// </summary>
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
		// The requested length t is both encoded into the input and used as the output length, so
		// the two always agree.
		byte[] array = TlsCipherSuite.BuildHmacInput(o, t, p, ac);
		byte[] result = (byte[])TlsCipherSuite.ComputePHash(f, j, array, t);
		return result;
	}

	public static byte[] ComputeTlsPrf(int f, byte[] j, byte[] o, byte[] p, byte[] t)
	{
		// The output length is one full hash of kind f, for example 32 bytes for kind 3 or 48 for
		// kind 4.
		int num = CryptoHelper3.GetHashSize(TlsCipherSuite.CreateHmac(f)) / 8;
		byte[] result = (byte[])TlsCipherSuite.ComputePrfBlock(f, j, o, p, num, t);
		return result;
	}

	/// <summary>
	/// Declared before the catalog fields, so static initialization, which runs in textual order,
	/// creates both tables before any catalog constructor registers into them.
	/// </summary>
	private static ObjectHashtable suitesById = new ObjectHashtable();

	private static ObjectStack2 allSuites = new ObjectStack2();

	/// <summary>
	/// Selected by GetInnerPad and GetOuterPad for hashKind 1. These arrays are public and mutable,
	/// so writes to them affect every suite.
	/// </summary>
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

	/// <summary>
	/// Suites with KxNull get a null GetKeyExchangeName, and every Is* predicate returns false for
	/// them. Their minVersion of 772 is what FilterSuiteIds keeps when p is 12288.
	/// </summary>
	internal static TlsCipherSuite Tls13Aes128GcmSha256Suite = new TlsCipherSuite("TLS_AES_128_GCM_SHA256", TlsCipherSuite.Tls13Aes128GcmId, 0, 3, "AES-GCM", 128, 1, 0, 772, true);

	internal static TlsCipherSuite Tls13Aes256GcmSha384Suite = new TlsCipherSuite("TLS_AES_256_GCM_SHA384", 4866, 0, 4, "AES-GCM", 256, 2, 0, 772, true);

	internal static TlsCipherSuite DheRsaAes256CbcSha256Suite = new TlsCipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA256", 107, 7, 3, "AES", 256, 1, 12, 771, true);

	internal static TlsCipherSuite DheDssAes256CbcSha256Suite = new TlsCipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA256", 106, 5, 3, "AES", 256, 1, 12, 771, true);

	/// <summary>
	/// Without the two trailing arguments, minVersion is 768 and the suite is registered. This line
	/// passes kind 7, which IsRsaBased counts, with hash kind 2.
	/// </summary>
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

	/// <summary>
	/// Kind 6 makes this export-grade. The key size is stored as 40 / 8 = 5 bytes, but
	/// GetBlockSizeBytes returns 8 because the cipher is DES.
	/// </summary>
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

	/// <summary>
	/// Hash kind 1 selects an MD5 HMAC and the MD5 pad arrays.
	/// </summary>
	internal static TlsCipherSuite RsaRc4128Md5Suite = new TlsCipherSuite("TLS_RSA_WITH_RC4_128_MD5", 4, 1, 1, "RC4", 128, 1, 12);

	internal static TlsCipherSuite RsaRc4128Sha1Suite = new TlsCipherSuite("TLS_RSA_WITH_RC4_128_SHA", 5, 1, 2, "RC4", 128, 1, 12);

	internal static TlsCipherSuite DhAnonRc4128Md5Suite = new TlsCipherSuite("TLS_DH_anon_WITH_RC4_128_MD5", 24, 9, 1, "RC4", 128, 1, 12);

	/// <summary>
	/// The GCM suites make IsAeadCipher true once initialized. The 256-bit ones pass 2 as the
	/// Position value, where the 128-bit ones pass 1.
	/// </summary>
	internal static TlsCipherSuite RsaAes128GcmSha256Suite = new TlsCipherSuite("TLS_RSA_WITH_AES_128_GCM_SHA256", 156, 1, 3, "AES-GCM", 128, 1, 12, 771, true);

	internal static TlsCipherSuite RsaAes256GcmSha384Suite = new TlsCipherSuite("TLS_RSA_WITH_AES_256_GCM_SHA384", 157, 1, 4, "AES-GCM", 256, 2, 12, 771, true);

	internal static TlsCipherSuite DheRsaAes128GcmSha256Suite = new TlsCipherSuite("TLS_DHE_RSA_WITH_AES_128_GCM_SHA256", 158, 7, 3, "AES-GCM", 128, 1, 12, 771, true);

	internal static TlsCipherSuite DheRsaAes256GcmSha384Suite = new TlsCipherSuite("TLS_DHE_RSA_WITH_AES_256_GCM_SHA384", 159, 7, 4, "AES-GCM", 256, 2, 12, 771, true);

	/// <summary>
	/// Kind 4 is DH_RSA, which IsRsaBased counts but IsDhEphemeral does not.
	/// </summary>
	internal static TlsCipherSuite DhRsaAes128GcmSha256Suite = new TlsCipherSuite("TLS_DH_RSA_WITH_AES_128_GCM_SHA256", 160, 4, 3, "AES-GCM", 128, 1, 12, 771, true);

	internal static TlsCipherSuite DhRsaAes256GcmSha384Suite = new TlsCipherSuite("TLS_DH_RSA_WITH_AES_256_GCM_SHA384", 161, 4, 4, "AES-GCM", 256, 2, 12, 771, true);

	internal static TlsCipherSuite DheDssAes128GcmSha256Suite = new TlsCipherSuite("TLS_DHE_DSS_WITH_AES_128_GCM_SHA256", 162, 5, 3, "AES-GCM", 128, 1, 12, 771, true);

	internal static TlsCipherSuite DheDssAes256GcmSha384Suite = new TlsCipherSuite("TLS_DHE_DSS_WITH_AES_256_GCM_SHA384", 163, 5, 4, "AES-GCM", 256, 2, 12, 771, true);

	/// <summary>
	/// Kind 3 is DH_DSS, which IsDhEphemeral counts even though it is not an ephemeral kind by
	/// name.
	/// </summary>
	internal static TlsCipherSuite DhDssAes128GcmSha256Suite = new TlsCipherSuite("TLS_DH_DSS_WITH_AES_128_GCM_SHA256", 164, 3, 3, "AES-GCM", 128, 1, 12, 771, true);

	internal static TlsCipherSuite DhDssAes256GcmSha384Suite = new TlsCipherSuite("TLS_DH_DSS_WITH_AES_256_GCM_SHA384", 165, 3, 4, "AES-GCM", 256, 2, 12, 771, true);

	internal static TlsCipherSuite DhAnonAes128GcmSha256Suite = new TlsCipherSuite("TLS_DH_anon_WITH_AES_128_GCM_SHA256", 166, 9, 3, "AES-GCM", 128, 1, 12, 771, true);

	/// <summary>
	/// The last catalog entry, so it sits last in allSuites and in wildcard FilterSuiteIds results.
	/// </summary>
	internal static TlsCipherSuite DhAnonAes256GcmSha384Suite = new TlsCipherSuite("TLS_DH_anon_WITH_AES_256_GCM_SHA384", 167, 9, 4, "AES-GCM", 256, 2, 12, 771, true);
}
}
