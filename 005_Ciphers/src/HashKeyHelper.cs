using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Ciphers {
	/// <summary>
	/// Holds integer constants. The Slot values are not contiguous, while the Step values run from
	/// 0 to 8.
	/// </summary>
	internal sealed class HashKeyHelper {
		internal const int SlotD = 143;

		internal const int SlotO = 191;

		internal const int SlotM = 192;

		internal const int SlotU = 193;

		internal const int SlotL = 194;

		internal const int SlotA = 195;

		internal const int SlotX = 196;

		internal const int SlotW = 197;

		internal const int SlotR = 198;

		internal const int SlotC = 199;

		internal const int SlotJ = 220;

		internal const int SlotB = 221;

		internal const int SlotS = 222;

		internal const int SlotK = 223;

		internal const int SlotI = 228;

		internal const int SlotN = 432;

		internal const int SlotP = 501;

		internal const int SlotV = 201;

		internal const int SlotF = 202;

		internal const int SlotH = 203;

		internal const int SlotG = 204;

		internal const int StepZero = 0;

		internal const int StepOne = 1;

		internal const int StepTwo = 2;

		internal const int StepThree = 3;

		internal const int StepFour = 4;

		internal const int StepFive = 5;

		internal const int StepSix = 6;

		internal const int StepSeven = 7;

		internal const int StepEight = 8;

		public HashKeyHelper() {
		}

		/// <summary>
		/// The key is set only when check XOR code equals 86. Otherwise the call does nothing.
		/// </summary>
		internal static void SetHashKey<T0>(T0 algorithm, byte[] key, int code, short check) where T0: KeyedHashAlgorithm {
			if (((check ^ code) - 86) == 0) {
				algorithm.Key = key;
			}
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct KeyEntry {
			internal string Name;

			internal string Value;

			internal FeedNode Options;
		}
	}
}
