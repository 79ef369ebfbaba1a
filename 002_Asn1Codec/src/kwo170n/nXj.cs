namespace kwo170n
{
	/// <summary>
	/// Messages and exceptions of the SQL functions.
	/// </summary>
	public static class nXj
	{
		public static string S(string message, params object[] args)
		{
			return args == null || args.Length == 0 ? message : string.Format(message, args);
		}

		public static MelmeTro.MIRORELException f(string code, string message, params object[] args)
		{
			return new MelmeTro.MIRORELException(code, S(message, args));
		}
	}
}
