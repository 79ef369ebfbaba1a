using Asn1Codec;
namespace MelmeTro.OdataOps
{
	public partial class WebEnd
	{
		internal sealed class WebEndState
		{
			internal ByteValue Session;
		}
	}
}
