namespace Ciphers
{
	/// <summary>
	/// Builds the MIRORELException the operation info checks throw: the code, and the message with
	/// its arguments filled in.
	/// </summary>
	internal static class OperationInfoErrors
	{
		internal static MelmeTro.MIRORELException x(string code, string format, object[] args)
		{
			return new MelmeTro.MIRORELException(code, string.Format(format, args));
		}
	}
}
