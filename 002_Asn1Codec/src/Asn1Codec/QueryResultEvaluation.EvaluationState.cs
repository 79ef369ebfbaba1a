namespace Asn1Codec
{
	internal partial class QueryResultEvaluation
	{
		/// <summary>WebSocketClient's connection state: offset the state (0 handshake, 1 open, 2 closing, 3 closed), label the URL, target/source the frame and its bytes, isActive a frame being sent, length/tag the close code and reason, index the close code set.</summary>
		internal struct EvaluationState
		{
			internal int offset;
			internal string label;
			internal WebSocketFrame target;
			internal ByteBuilder source;
			internal bool isActive;
			internal int length;
			internal string tag;
			internal int index;
		}
	}
}
