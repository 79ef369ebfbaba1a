namespace Ciphers
{
	/// <summary>
	/// Told by a secure channel of its progress (one line a step) and asked whether to accept the
	/// server's certificate (members named as 002's AlertSinkBase).
	/// </summary>
	internal interface IConnectionEvents
	{
		void AddCookies(string line);

		/// <summary>Accept is an array, so the handler's decision can be written back to the caller.</summary>
		void Authorize(byte[] certificate, string subject, string issuer, string status, bool[] accept);
	}
}
