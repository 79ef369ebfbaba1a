namespace kwo170n
{
	/// <summary>
	/// The provider's log: messages at a verbosity level, with details.
	/// </summary>
	internal interface IProviderLog
	{
		void q(int verbosity, string message, string details, string[] keywords);

		void r();

		void xx(int verbosity, string message, byte[] details);

		void xx(int verbosity, string message, string details);
	}
}
