namespace Ciphers
{
	/// <summary>
	/// The connection a secure channel works for (members named as BufferedSocketBase has them):
	/// decrypted data is handed to it, encrypted records are sent through it, and it is told of
	/// errors and of the channel's close.
	/// </summary>
	internal interface IConnection
	{
		/// <summary>Takes as much of the data as fits; returns how many bytes it took.</summary>
		int WriteBytes(byte[] data, int offset, int count);

		void SendWithAction(byte[] data, int offset, int count, int mode, int action);

		void SendPending(byte[] data);

		void OnHostError(CodecException error);

		void OnHostReady();

		void SetSinkAndReset(bool close);
	}
}
