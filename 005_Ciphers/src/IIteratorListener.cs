namespace Ciphers
{
	/// <summary>
	/// Told each time an operation iterator changes state.
	/// </summary>
	internal interface IIteratorListener
	{
		void I(int state);
	}
}
