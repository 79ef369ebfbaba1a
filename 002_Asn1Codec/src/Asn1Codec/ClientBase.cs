using System;

namespace Asn1Codec
{
	/// <summary>
	/// The HTTP engine the web clients (OAuth, RSS/Atom, WebDAV, OData, multipart, WebSocket) stand on.
	/// </summary>
	internal class ClientBase : FileTransferClient
	{
		public ClientBase(object owner, object listener) : base(owner, listener)
		{
		}
	}
}
