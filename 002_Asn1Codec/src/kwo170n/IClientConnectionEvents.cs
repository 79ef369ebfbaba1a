namespace kwo170n
{
	/// <summary>
	/// Events of a client connection: connect, data, errors, log, progress, status and close.
	/// </summary>
	internal interface IClientConnectionEvents
	{
		void OnClosed(int code);

		void OnConnected(string host, int port, string description);

		void OnDataIn(byte[] data, string token, string error, string detail, bool[] flags);

		void OnDisconnected(int code);

		void OnError(int code, string description);

		void OnLog(string message);

		void OnProgress(int direction, long bytes, int percent);

		void OnRedirect(string location);

		void OnStatus(int code, string description);
	}
}
