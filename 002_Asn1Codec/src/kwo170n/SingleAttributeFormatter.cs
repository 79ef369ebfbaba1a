using System;

namespace kwo170n
{
	/// <summary>
	/// Base for formatters of one attribute value; any error comes back as ua with the class name
	/// as its code.
	/// </summary>
	public abstract class SingleAttributeFormatter
	{
		public string lW(string[] values, string[] parameters)
		{
			try
			{
				if (values.Length > 1)
				{
					throw new ua(GetType().Name, "This formatter accepts only single valued attributes.");
				}
				if (values.Length < 1)
				{
					throw new ua(GetType().Name, "Attribute value is required.");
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
