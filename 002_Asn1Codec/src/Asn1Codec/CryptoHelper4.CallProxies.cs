using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>The names the OpenPGP key, keyring, armor and processor classes call the helpers by.</summary>
	internal sealed partial class CryptoHelper4
	{
		public static int jmx { get { return RetainLimit; } set { RetainLimit = value; } }
		public static int[] y { get { return LookupTable; } }
		public static string Y() { return GetProductName(); }
		public static void M(string f) { SetProductName(f); }
		public static bool c() { return IsFipsMode(); }
		public static void U(bool f) { SetFipsMode(f); }
		public static void g(ByteBuffer3 f) { TrimBufferToRetainLimit(f); }
		public static byte[] M() { return ReadKeyBytes(); }
		public static void M(byte[] f, int j) { AppendKeyBytes(f, j); }
		public static byte[] d() { return ReadIvBytes(); }
		public static void U(byte[] f, int j) { AppendIvBytes(f, j); }
		public static byte[] w() { return ReadTrailerBytes(); }
		public static void h(byte[] f, int j) { AppendTrailerBytes(f, j); }
		public static int e(int f) { return DaysToSeconds(f); }
		public static int w(int f) { return SecondsToDays(f); }
		public static void h(HashAlgorithm f, byte[] j, int l) { HashBlock(f, j, l); }
		public static void J(HashAlgorithm f, byte[] j, int l, int n) { HashRange(f, j, l, n); }
		public static HashAlgorithm a(int f) { return CreateHashAlgorithm(f); }
		public static HashAlgorithm c(HashAlgorithm f) { return UnwrapHashAlgorithm(f); }
		public static byte J(string f, int j, byte l) { return ChooseHashAlgorithm(f, j, l); }
		public static object a(int f, int j) { return CreateAsymmetricKey(f, j); }
		public static void c(ByteBuffer3 f, int j) { AppendInt(f, j); }
		public static bool J(string f) { return IsValidUserId(f); }
		public static bool UU(byte f) { return IsNotHighBitSet(f); }
		public static bool IsArmoredByte(byte f) { return IsNotHighBitSet(f); }
		public static bool UsesSeparateFiles(string f, string j, string l) { return IsPathValid(f, j, l); }
		public static bool Ue(string f) { return FileExists(f); }
		public static void N(string f, ByteBuffer3 j) { ReadFileInto(f, j); }
		public static void ReadFile(string f, ByteBuffer3 j) { ReadFileInto(f, j); }
		public static int Uw(string f) { return ParseIntOrZero(f); }
		public static void Ua(ByteBuffer3 f) { TrimLineEndings(f); }
		public static void T(byte[] f, int j, ByteBuffer3 l) { ConvertLineEndings(f, j, l); }
		public static void x(ByteBuffer3 f, ByteBuffer3 j) { UnwrapText(f, j); }
		public static void Q(byte[] f, int j, bool l, ByteBuffer3 n, ByteBuffer3 o) { UnwrapLinesInto(f, j, l, n, o); }
		public static bool Uc(string f) { return IsNullOrEmptyPath(f); }
		public static bool IsEmptyText(string f) { return IsNullOrEmptyPath(f); }
		public static string UR(int f) { return GetErrorMessage(f); }
		public static void x(ByteBuffer3 f, long j, int l) { AppendLongBytes(f, j, l); }
		public static void g(ByteBuffer3 f, byte[] j, int l, int n) { AppendEncodedBytes(f, j, l, n); }
		public static void F(string f, ByteBuffer3 j) { AppendInfoText(f, j); }
		public static void h(byte[] f, int j, byte[] l, int n, int o) { CopyBytes(f, j, l, n, o); }
		public static int UM(int f, int j) { return Min(f, j); }
		public static int UY(int f) { return GetSymmetricKeySize(f); }
		public static bool hh(byte[] f, int j, byte l) { return ContainsByte(f, j, l); }
		public static bool ContainsValue(byte[] f, int j, byte l) { return ContainsByte(f, j, l); }
		public static bool Up(char f) { return IsAlphanumeric(f); }
		public static byte Uk(string f) { return GetHashAlgorithmId(f); }
		public static byte Ux(string f) { return GetSymmetricAlgorithmId(f); }
		public static void hi(int f, long j, ByteBuffer3 l) { AppendExpirationDate(f, j, l); }
		public static void hV(long f, string j, ByteBuffer3 l) { AppendFormattedDate(f, j, l); }
		public static void hL(byte[] f, int j, ByteBuffer3 l) { AppendEncodedData(f, j, l); }
		public static void UU(string f, ByteBuffer3 j) { AppendDecodedBytes(f, j); }
		public static void Ut(int f, ByteBuffer3 j) { AppendKeyUsageFlags(f, j); }
		public static string Uq(int f) { return GetHashAlgorithmName(f); }
		public static string UJ(int f) { return GetPublicKeyAlgorithmName(f); }
		public static byte UF(string f) { return GetCompressionAlgorithmId(f); }
		public static string UB(int f) { return GetCompressionAlgorithmName(f); }
		public static string UV(int f) { return GetSymmetricAlgorithmName(f); }
	}
}
