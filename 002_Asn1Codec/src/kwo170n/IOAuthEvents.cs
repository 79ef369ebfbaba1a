namespace kwo170n
{
	/// <summary>
	/// The events a component raises to its listener; EventSinkBase is the adapter with empty bodies.
	/// </summary>
	internal interface IOAuthEvents
	{
		void OnError(int code, string description);
		void OnMessage(string source, int code, string text);
		void OnStatus(int code, string message);
		void OnProgress(int value);
		void OnLog(int level, string message);
		void OnHeader(string name, string value);
		void OnHeaders(string[] names, string[] values);
		void OnNotice(int code, string name, string value);
		void OnFlags(string name, bool[] flags);
		void OnRequest(string method, string url, string[] names, string[] values);
		void OnConnection(string host, string port, string user, string protocol, string description, bool secure);
		void OnCertificate(byte[] encoded, string subject, string issuer, string status, bool[] accept);
		void OnText(string text);
		void OnCount(int count);
		void OnResponse(string source, int code, string text);
		void OnData(int direction, long bytesTransferred, int percent, byte[] data);
	}
}
