namespace Ciphers
{
	/// <summary>
	/// Receives a codec stream's output: O gets encoded data, V decoded data.
	/// </summary>
	internal interface IDataSink
	{
		void O(byte[] encoded);
		void V(byte[] decoded);
	}
}
