using System;
using MelmeTro;
namespace Asn1Codec
{
public class XmppClient : XmppAgent
{
	public XmppClient(EventVisitorBase options)
		: base((IRecordCodec) options)
	{
	}
	public XmppClient()
		: this(null)
	{
	}
}
}

namespace MelmeTro.core
{
public partial class CloseHttpConnection: MIRORELOperation
{
	public string Info()
	{
		return "<mirorel:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></mirorel:info>";
	}

	public void Exec(MIRORELContext context)
	{
		Asn1Codec.HttpRequest2.ClearTestFiles(context.GetInput("connectionid"));
	}

	internal sealed class CloseFailureInfo
	{
		internal Exception Error;
		internal Asn1Codec.TextBuilder Message;

		internal CloseFailureInfo()
		{
		}
	}
}
}
