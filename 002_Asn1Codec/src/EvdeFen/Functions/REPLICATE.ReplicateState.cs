using System;
using Asn1Codec;

namespace EvdeFen.Functions
{
public partial class REPLICATE
{
		/// <summary>
		/// Not referenced by Evaluate.
		/// </summary>
		internal sealed class ReplicateState
		{
			internal IBatchSink Source;
			internal string Text;
			internal int Repeat;
			internal int Index;
			internal int Limit;
			internal EntryList Target;
			internal ODataEntry Writer;
			internal string Label;
			internal int Marker;
			internal int Step;
		}
}
}
