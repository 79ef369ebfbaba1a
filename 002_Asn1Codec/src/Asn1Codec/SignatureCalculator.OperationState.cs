using System.Threading;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed partial class SignatureCalculator
	{
		/// <summary>
		/// The settings of one background operation call (OperationIterator): the worker thread,
		/// the cloned session, the call kind and its target, the queue bound and the overflow
		/// policy.
		/// </summary>
		internal sealed class OperationState
		{
			internal Thread Worker;
			internal long StartTicks;
			internal RequestContext Session;
			internal string Label;
			internal MIRORELOperation Operation;
			internal MIRORELItem Item;
			internal int StartIndex;
			internal int Length;
			internal int Retries;

			internal OperationState()
			{
			}
		}
	}
}
