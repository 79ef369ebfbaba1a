namespace kwo170n
{
	/// <summary>
	/// The events a component raises to its listener; DriverEventSink is the adapter with empty bodies.
	/// </summary>
	internal interface IDriverEventSink
	{
		void OnError(int code, string description);
		void OnLog(string message, int level, string source);
		void OnWarning(int code, string message);
		void OnProgress(int percent);
		void OnNotice(int code, string message);
		void OnHeader(string name, string value);
		void OnMessage(int level, string category, string text);
		void OnColumns(string table, bool[] flags);
		void OnRecord(string first, string second, string third, string fourth, string fifth, bool last);
		void OnData(byte[] data, string name, string type, string path, bool[] flags);
		void OnStart(string name);
		void OnEnd(int status);
		void OnOutput(string name, int index, string value);
		void OnTransfer(int id, long offset, int length, byte[] buffer);
	}
}
