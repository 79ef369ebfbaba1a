/*
 * Handles "CURRENT_TIMESTAMP": kF returns the EHa.y() value as is, where CurrentDateFunction
 * rebuilds a new EHa from three of its parts.
 */
namespace kwo170n
{
	public class CurrentTimestampFunction : nvi
	{
		public CurrentTimestampFunction()
			: base("CURRENT_TIMESTAMP", 6, 0, 0)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			object result = EHa.y();
			return result;
		}
	}
}
