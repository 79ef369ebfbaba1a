namespace Asn1Codec
{
	internal sealed partial class OperationDispatcher
	{
		internal sealed class Completion {
			internal bool IsDone;
			internal IRowEmitter Outcome;

			internal Completion() {
			}
		}
	}
}
