/*
 * Implements IDriverEventSink with empty virtual callbacks, so a subclass overrides only the
 * events it needs and every other event is silently ignored.
 */
namespace kwo170n
{
	internal abstract class DriverEventSink : kwo170n.IDriverEventSink
	{
		public virtual void OnError(int code, string description)
		{
		}
		public virtual void OnLog(string message, int level, string source)
		{
		}
		public virtual void OnWarning(int code, string message)
		{
		}
		/// <summary>
		/// The base checks no range on percent, so any int value reaches an override unchanged.
		/// </summary>
		public virtual void OnProgress(int percent)
		{
		}
		
		public virtual void OnNotice(int code, string message)
		{
		}
		public virtual void OnHeader(string name, string value)
		{
		}
		public virtual void OnMessage(int level, string category, string text)
		{
		}
		public virtual void OnColumns(string table, bool[] flags)
		{
		}
		public virtual void OnRecord(string first, string second, string third, string fourth, string fifth, bool last)
		{
		}
		public virtual void OnData(byte[] data, string name, string type, string path, bool[] flags)
		{
		}
		public virtual void OnStart(string name)
		{
		}
		public virtual void OnEnd(int status)
		{
		}
		public virtual void OnOutput(string name, int index, string value)
		{
		}

		/// <summary>
		/// The base neither reads nor keeps buffer, offset or length.
		/// </summary>
		public virtual void OnTransfer(int id, long offset, int length, byte[] buffer)
		{
		}
	}
}
