namespace Asn1Codec {
	internal partial class UdpControl {
		internal static long GetTimeoutTicks(ref System.TimeSpan value, int key1, int key2) {
			return value.Ticks;
		}
	}
}
