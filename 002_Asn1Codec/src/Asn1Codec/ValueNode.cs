/*
 * Leaf node for tokens of tokenizer state 3: it keeps the raw token text, and Compute returns it
 * unchanged, ignoring parts.
 */
namespace Asn1Codec
{
	sealed class ValueNode : Expression
	{
		internal int Position;
		FtpSession.ScratchHolder holder = new FtpSession.ScratchHolder();
		public ValueNode(int t, string str, int pos) : base(pos)
		{
			Position = t;
			holder.Payload = str;
		}
		protected internal override object Compute(string[] parts) => holder.Payload;
		public override int GetPosition()
		{
			return this.Position;
		}
	}
}
