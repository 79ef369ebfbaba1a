namespace Asn1Codec
{
	internal sealed partial class UnaryExpression
	{
		/// <summary>The file a transfer client writes the received data to (FileTransferClient).</summary>
		internal struct LayoutSlot
		{
			internal StreamFile Value;
		}
	}
}
