/*
 * Collects the numeric codes, default strings, byte sets and size values shared across the codec.
 * The only members that hold data beyond a constant are the four static byte arrays. PgpKey2
 * passes them whole to ByteBuffer2.f as defaults when its primary signature is empty, and it
 * indexes SignatureTypes for its default hash value.
 */
namespace Asn1Codec {
internal sealed class PgpConstants {
	// Error codes
	public const int ErrorCode100 = 100;
	/// <summary>
	/// Error codes run from 100 to 141. PacketStreamReader passes 105 when it has no source, and
	/// PgpKey2 and PgpSubKey pass 119 when a signature fails to verify. Their index checks use 508,
	/// which is outside this range.
	/// </summary>
	public const int ErrorCode101 = 101;
	public const int ErrorCode102 = 102;
	public const int ErrorCode103 = 103;
	public const int ErrorCode104 = 104;
	public const int ErrorCode105 = 105;
	public const int ErrorCode106 = 106;
	public const int ErrorCode107 = 107;
	public const int ErrorCode108 = 108;
	public const int ErrorCode109 = 109;
	public const int ErrorCode110 = 110;
	public const int ErrorCode111 = 111;
	public const int ErrorCode112 = 112;
	public const int ErrorCode113 = 113;
	public const int ErrorCode114 = 114;
	public const int ErrorCode115 = 115;
	public const int ErrorCode116 = 116;
	public const int ErrorCode117 = 117;
	public const int ErrorCode118 = 118;
	public const int ErrorCode119 = 119;
	public const int ErrorCode120 = 120;
	public const int ErrorCode121 = 121;
	public const int ErrorCode122 = 122;
	public const int ErrorCode123 = 123;
	public const int ErrorCode124 = 124;
	public const int ErrorCode125 = 125;
	public const int ErrorCode126 = 126;
	public const int ErrorCode127 = 127;
	public const int ErrorCode128 = 128;
	public const int ErrorCode129 = 129;
	public const int ErrorCode130 = 130;
	public const int ErrorCode131 = 131;
	public const int ErrorCode132 = 132;
	public const int ErrorCode133 = 133;
	public const int ErrorCode134 = 134;
	public const int ErrorCode135 = 135;
	public const int ErrorCode136 = 136;
	public const int ErrorCode137 = 137;
	public const int ErrorCode138 = 138;
	public const int ErrorCode139 = 139;
	public const int ErrorCode140 = 140;
	public const int ErrorCode141 = 141;

	// Strings
	public const string VersionTag = "IPWorks! OpenPGP 2016";
	public const int StatusOk = 0;
	/// <summary>
	/// This is a custom DateTime format: two-digit day, abbreviated month name, four-digit year and
	/// 24-hour time, with hyphens, a space and colons as separators.
	/// </summary>
	public const string DateTimeFormat = "dd-MMM-yyyy HH:mm:ss";
	public const string WildcardPattern = "*";
	public const string PublicKeyRingFile = "pubring.gpg";
	public const string SecretKeyRingFile = "secring.gpg";

	/// <summary>
	/// Each Kind group restarts its own numbering, so equal values recur across groups; KindA0,
	/// KindC0 and KindE0 are all 0. Compare a value only with constants from the group it came
	/// from. Gaps, such as 15 and 16 in the B group, are values that group does not define.
	/// </summary>
	public const int KindA0 = 0;
	public const int KindA1 = 1;
	public const int KindA2 = 2;
	public const int KindA3 = 3;
	public const int KindA4 = 4;
	public const int KindA5 = 5;
	public const int KindA6 = 6;
	public const int KindA7 = 7;
	public const int KindA8 = 8;
	public const int KindB9 = 9;
	public const int KindB10 = 10;
	public const int KindB11 = 11;
	public const int KindB12 = 12;
	public const int KindB13 = 13;
	public const int KindB14 = 14;
	public const int KindB17 = 17;
	public const int KindB18 = 18;
	public const int KindB19 = 19;
	public const int KindB20 = 20;
	public const int KindC0 = 0;
	public const int KindC2 = 2;
	public const int KindC3 = 3;
	public const int KindC4 = 4;
	public const int KindC5 = 5;
	public const int KindC6 = 6;
	public const int KindC7 = 7;
	public const int KindC9 = 9;
	public const int KindC10 = 10;
	public const int KindC11 = 11;
	public const int KindC12 = 12;
	public const int KindC16 = 16;
	public const int KindC20 = 20;
	public const int KindC21 = 21;
	public const int KindC22 = 22;
	public const int KindC23 = 23;
	public const int KindD24 = 24;
	public const int KindD25 = 25;
	public const int KindD26 = 26;
	public const int KindD27 = 27;
	public const int KindD28 = 28;
	public const int KindD29 = 29;
	public const int KindD30 = 30;
	public const int KindD31 = 31;
	public const int KindD32 = 32;
	public const int KindE0 = 0;
	public const int KindE1 = 1;
	public const int KindE2 = 2;
	public const int KindE16 = 16;
	public const int KindE17 = 17;
	public const int KindE18 = 18;
	public const int KindE19 = 19;
	public const int KindE24 = 24;
	public const int KindE25 = 25;
	public const int KindE31 = 31;
	public const int KindE32 = 32;
	public const int KindE40 = 40;
	public const int KindE48 = 48;
	public const int KindE64 = 64;
	public const int KindE80 = 80;

	/// <summary>
	/// FlagByteA holds the same seven values as SignatureTypes. LimitSeven equals that array's
	/// length, which PgpKey2.WriteUserPacket passes as a literal 7.
	/// </summary>
	public const byte FlagByteA1 = 0x01;
	public const byte FlagByteA2 = 0x02;
	public const byte FlagByteA3 = 0x03;
	public const byte FlagByteA8 = 0x08;
	public const byte FlagByteA9 = 0x09;
	public const byte FlagByteA10 = 0x0A;
	public const byte FlagByteA11 = 0x0B;

	public const int LimitSeven = 7;
	/// <summary>
	/// FlagByteB1 to FlagByteB17 match the three HashAlgorithms entries, and FlagByteMax is the one
	/// 0xFF value in the class.
	/// </summary>
	public const byte FlagByteB1 = 0x01;
	public const byte FlagByteB2 = 0x02;
	public const byte FlagByteB3 = 0x03;
	public const byte FlagByteB16 = 0x10;
	public const byte FlagByteB17 = 0x11;
	public const byte FlagByteMax = 0xFF;

	/// <summary>
	/// LevelThree equals the HashAlgorithms length. SizeEight equals the CipherAlgorithms length,
	/// and that array's entries are LevelC1 to LevelC10 in another order. ByteTableB equals the
	/// CompressionAlgorithms length, whose entries are LevelD0 to LevelD3.
	/// </summary>
	public const int LevelThree = 3;
	public const byte LevelC0 = 0x00;
	public const byte LevelC1 = 0x01;
	public const byte LevelC2 = 0x02;
	public const byte LevelC3 = 0x03;
	public const byte LevelC4 = 0x04;
	public const byte LevelC7 = 0x07;
	public const byte LevelC8 = 0x08;
	public const byte LevelC9 = 0x09;
	public const byte LevelC10 = 0x0A;
	public const int SizeEight = 8;
	public const byte LevelD0 = 0x00;
	public const byte LevelD1 = 0x01;
	public const byte LevelD2 = 0x02;
	public const byte LevelD3 = 0x03;
	public const int ByteTableB = 4;

	//Sets
	public static byte[] SignatureTypes = { 0x02, 0x08, 0x09, 0x0A, 0x0B, 0x01, 0x03 };
	/// <summary>
	/// Order matters here. PgpKey2 passes each array in the order listed, and AddUserId takes
	/// SignatureTypes[0], 0x02, as the hash value of a new primary signature; GetKeyUsage returns
	/// that same 2 when there is no primary. These arrays are static and not readonly, so changing
	/// an element affects every caller.
	/// </summary>
	public static byte[] HashAlgorithms = { 0x01, 0x10, 0x11 };
	public static byte[] CipherAlgorithms = { 0x03, 0x02, 0x09, 0x08, 0x07, 0x04, 0x0A, 0x01 };
	public static byte[] CompressionAlgorithms = { 0x01, 0x02, 0x03, 0x00 };

	public const int BitOne = 0x01;
	public const int BitTwo = 0x02;
	//Size Constants
	public const int BitFour = 4;
	public const int BitEight = 8;
	public const int BitTwelve = 12;
	public const int BitSixteen = 16;
	public const int BitThirtyTwo = 32;
	public const int BitOneTwentyEight = 128;
	public const int TagNinetyEight = 98;
	public const int TagOneHundredSixteen = 116;
	public const int TagOneHundredSeventeen = 117;
	public const int TagOneHundredEight = 108;
	public const int SizeFour = 4;

	public const int SizeEightB = 8;
	public const int SizeTwenty = 20;

	/// <summary>
	/// This has the same size as the array PacketStreamReader allocates with a literal 131072, so
	/// editing this constant does not resize that buffer. BufferLimit is 12 times this value (12 ×
	/// 131072 = 1572864), and BufferSizeB repeats it.
	/// </summary>
	public const int BufferSize = 131072;
	public const int BufferLimit = 1572864;
	public const int CountSeventeen = 17;
	public const int BufferSizeB = 131072;

	/// <summary>
	/// Like the Kind groups, the Mode and Option groups restart at 0, so their values overlap and
	/// are meaningful only within one group.
	/// </summary>
	public const int ModeZero = 0x00;
	public const int ModeOne = 0x01;
	public const int ModeTwo = 0x02;
	public const int ModeThree = 0x03;
	public const int ModeFour = 0x04;

	public const int MagicNumber = 11994318;

	public const int OptionZeroA = 0;
	public const int OptionOneA = 1;

	public const int OptionZeroB = 0;
	public const int OptionOneB = 1;
	public const int OptionTwoB = 2;
	public const int OptionThreeB = 3;

	public const int OptionZeroC = 0;
	public const int OptionOneC = 1;
	public const int OptionTwoC = 2;
	public const int OptionThreeC = 3;
	public const int OptionThirtyTwo = 32;

	public const int OptionZeroD = 0;
	public const int OptionOneD = 1;
	public const int OptionTwoD = 2;
	public const int OptionThreeD = 3;

	public const int OptionZeroE = 0;
	public const int OptionOneE = 1;
	public const int OptionTwoE = 2;
}
} // namespace Asn1Codec
