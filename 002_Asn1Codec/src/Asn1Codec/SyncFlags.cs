/*
 * Holds three integer bit-flag constants, 1, 4 and 512, with no behaviour.
 */
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec {
	public class SyncFlags {
		public const int SkipFlag = 1;
		public const int StrictFlag = 512;
		public const int TraceFlag = 4;
	}
}
