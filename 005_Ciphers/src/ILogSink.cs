namespace Ciphers
{
	/// <summary>
	/// Receives each line SharedLogger writes, with its level.
	/// </summary>
	internal interface ILogSink
	{
		void Write(string message, int level);
	}
}
