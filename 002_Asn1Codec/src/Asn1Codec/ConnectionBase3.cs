namespace Asn1Codec
{
	/// <summary>
	/// A generic handler with callback methods for a connection.
	/// </summary>
	public class ConnectionBase3
	{
		/// <summary>
		/// Does nothing here; subclasses override it to act when a connection is initialized.
		/// </summary>
		public virtual void Initialize(ApiServerConnectionBase conn)
		{
		}
	}
}
