namespace Ciphers
{
	/// <summary>
	/// Told by the transcoder how far it has got, in percent.
	/// </summary>
	internal interface IProgressSink
	{
		void OnProgress(int percent);
	}
}
