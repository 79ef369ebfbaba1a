namespace Asn1Codec
{
	/// <summary>
	/// The exception the public client components (mail, XMPP, SFTP, LDAP, the data connections,
	/// ...) throw: CryptoWrapperException under the name their callers use, wrapping the
	/// OpmlException of the engine below with its code and message.
	/// </summary>
	internal class AgentWrapperException : CryptoWrapperException
	{
		internal AgentWrapperException(OpmlException exception) : base(exception)
		{
		}
	}
}
