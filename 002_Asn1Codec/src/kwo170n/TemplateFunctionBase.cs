using System.Collections.Generic;

namespace kwo170n
{
	/// <summary>
	/// Base for the template SQL functions: each subclass parses and validates its own string
	/// arguments and returns the result as a string.
	/// </summary>
	public abstract class TemplateFunctionBase
	{
		public abstract string Wq(string[] args);

		/// <summary>
		/// A piped value list comes first, so for values {"a"} and parameters {"b","c"} the
		/// subclass sees {"a","b","c"}; parameters must not be null.
		/// </summary>
		public string lW(string[] values, string[] parameters)
		{
			List<string> args = new List<string>();
			if (values != null)
			{
				args.AddRange(values);
			}
			args.AddRange(parameters);
			return Wq(args.ToArray());
		}
	}
}
