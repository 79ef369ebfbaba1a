namespace MelmeTro.AppOps
{
	public partial class DeleteConnection
	{
		/// <summary>The fields of Asn1Codec.CalendarAlarm: its action and repeat counts, attendees, summary, attachment and description.</summary>
		internal sealed class ConnectionUsage
		{
			internal int ResourceCount;
			internal int ActionCount;
			internal string ResourceNames;
			internal string ActionNames;
			internal string ScriptName;
			internal string Description;
		}
	}
}
