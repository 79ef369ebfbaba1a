namespace kwo170n
{
	internal partial class Fka
	{
		/// <summary>
		/// Holder of the ATN2 function (S) that ATAN2 (Atan2Function) hands its arguments to.
		/// </summary>
		internal sealed class akh
		{
			internal Atn2Function S;
		}
	}
}
