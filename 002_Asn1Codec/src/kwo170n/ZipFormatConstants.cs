/*
 * Holds sizes, signatures and limits for the zip format; FHC writes the same signature values as
 * literals and uses a and joc as limits.
 */
namespace kwo170n
{
	internal sealed class ZipFormatConstants
	{
		
		public const int A = 30;
		
		public const int b = 67324752;
		
		public const int m = 4;
		
		public const int g = 6;
		
		public const int T = 14;
		
		public const int F = 26;
		
		public const int j = 30;
		
		public const int U = 1;
		
		public const int C = 0x9901;
		
		public const int e = 23;
		
		/// <summary>
		/// A central directory start above joc is written as -1.
		/// </summary>
		public static long joc = 4200000000L;
		
		public const int S = 0x8074b50;
		
		public const int X = 16;
		
		public const int N = 0x6064b50;
		
		public const int w = 0x7064b50;
		
		public const int V = 20;
		
		public const int h = 0x2014b50;
		
		public const int K = 46;
		
		public const int q = 6;
		
		public const int O = 8;
		
		public const int Y = 10;
		
		public const int l = 28;
		
		public const int P = 30;
		
		public const int I = 32;
		
		public const int D = 42;
		
		public const int r = 0x6054b50;
		
		public const int Z = 22;
		
		public const int bA = 10;
		
		public const int bb = 16;
		
		public const int bm = 20;
		
		public const int bg = 65557;
		
		public const int bT = 0xfffe;
		
		/// <summary>
		/// Sizes or offsets above a need Zip64 fields: 4294967295 does, 4294967294 does not.
		/// </summary>
		public static long a = 4294967294L;
	}
}
