namespace Asn1Codec
{
	public abstract partial class CommandBase
	{
		internal static long GetTicks(ref System.DateTime value, short seed, char key) {
			return value.Ticks;
		}
	}
}
