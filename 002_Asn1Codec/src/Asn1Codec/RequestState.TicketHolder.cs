namespace Asn1Codec
{
	internal static partial class RequestState
	{
		/// <summary>What a check or print keyword holds: the parsed text of one of its attributes.</summary>
		internal sealed class TicketHolder
		{
			internal FormatParser Payload;
		}
	}
}
