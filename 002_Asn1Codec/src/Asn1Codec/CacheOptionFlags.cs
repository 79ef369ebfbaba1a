/*
 * Defines bit values for cache options and tests a flags integer for each bit. FlagState groups a
 * SettingsFrame definition with an active flag and a priority.
 */
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec {
	public class CacheOptionFlags {
		public const int OptionNone = 0;
		public const int OptionAlpha = 2;
		public const int OptionBeta = 8;
		public const int OptionGamma = 16;

		/// <summary>
		/// Any other bits are ignored. For example, flags 10 (2|8) makes both IsOptionAlpha and
		/// IsOptionBeta return true.
		/// </summary>
		public static bool IsOptionAlpha(int flags) {
			bool result;
			result = (flags & Asn1Codec.CacheOptionFlags.OptionAlpha) > 0;
			return result;
		}

		public static bool IsOptionBeta(int flags) {
			bool result;
			result = (flags & Asn1Codec.CacheOptionFlags.OptionBeta) > 0;
			return result;
		}

		public static bool IsOptionGamma(int flags) {
			bool result;
			result = (flags & Asn1Codec.CacheOptionFlags.OptionGamma) > 0;
			return result;
		}

		internal sealed class FlagState {
			internal SettingsFrame Definition;

			internal bool isActive;

			internal int priority;

			internal FlagState() : base() {
			}
		}
	}
}
