namespace Ciphers
{
	/// <summary>
	/// The coded failure TextConverter and ValueTable are made as: a code, a message, or both,
	/// kept by CodecException.
	/// </summary>
	internal class ConversionBase : CodecException
	{
		public ConversionBase(int code) : base(code, "")
		{
		}

		public ConversionBase(int code, string message) : base(code, message)
		{
		}

		public ConversionBase(string message) : base(message)
		{
		}
	}
}
