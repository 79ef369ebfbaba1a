namespace kwo170n
{
	/// <summary>
	/// CURRENT_TIMESTAMP and the functions equal to it: the current date and time in the date
	/// function's default format.
	/// </summary>
	public abstract class CurrentTimestampTemplateFunction : TemplateFunctionBase
	{
		private static ETZ date = new ETZ();

		public abstract string Iq();

		public override string Wq(string[] args)
		{
			if (args.Length > 0)
			{
				throw SqlFunctionMessages.f(GetType().FullName, "No parameters are accepted.");
			}
			return date.lW("", new string[0]);
		}
	}
}
