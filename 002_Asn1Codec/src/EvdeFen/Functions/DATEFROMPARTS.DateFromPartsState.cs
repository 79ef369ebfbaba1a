namespace EvdeFen.Functions
{
	public partial class DATEFROMPARTS
	{
		/// <summary>
		/// A script session's recording and culture state (Asn1Codec.ScriptSession): whether the
		/// session is set up (IsSet), the open record file (Calendar), and the thread culture and UI
		/// culture names (FirstValue, SecondValue).
		/// </summary>
		internal sealed class DateFromPartsState
		{
			internal bool IsSet;
			internal Asn1Codec.FileOutputStream Calendar;
			internal string FirstValue;
			internal string SecondValue;
		}
	}
}
