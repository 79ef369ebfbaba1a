using System.Data.SqlTypes;
using MelmeTro;
using System.Security.Cryptography;
using System.Net.Security;

namespace Asn1Codec
{
public class ForwardingHandle: ConnectionConfig
{
	/// <summary>
	/// Parameterless form passes a null callback to the base constructor.
	/// </summary>
	public ForwardingHandle() : this(null) {}
	public ForwardingHandle(CallbackBase e) : base(e) {}
}
}
