using System;

namespace kwo170n
{
	/// <summary>
	/// Base for formatters of one attribute value that must exist; any error comes back as ua
	/// with the class name as its code.
	/// </summary>
	public abstract class ExistingAttributeFormatter
	{
		public string lW(string[] values, string[] parameters)
		{
			try
			{
				if (values.Length > 1)
				{
					throw new ua(GetType().Name, "This formatter accepts only single valued attributes.");
				}
				if (values.Length < 1 || values[0] == null)
				{
					throw new ua(GetType().Name, "The attribute does not exist. This formatter cannot be called with non-existent attributes.");
				}
				return lW(values[0], parameters);
			}
			catch (Exception ex)
			{
				throw new ua(GetType().Name, ex.Message);
			}
		}

		public abstract string lW(string value, string[] parameters);
	}
}
