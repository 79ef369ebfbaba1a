/*
 * Adapts the array-shaped Format call to the single-string abstract Format. It requires exactly
 * one value, and that value must not be null.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal abstract class FormatterBase
	{
		public abstract string Format(string value, string[] parameters);
		public string Format(string[] values, string[] parameters)
		{
			string result;
			try
			{
				if (values.Length > 1)
				{
					throw new NamedException(Utilities.GetTypeName(this), "This formatter accepts only single valued attributes.");
				}
				if (values.Length < 1 || values[0] == null)
				{
					throw new NamedException(Utilities.GetTypeName(this), "The attribute does not exist. This formatter cannot be called with nonexistent attributes.");
				}
				result = Format(values[0], parameters);
			}
			catch (Exception ex)
			{
				// Exceptions from the checks above and from the subclass are all rewrapped with
				// this formatter's type name and the original message.
				throw new NamedException(Utilities.GetTypeName(this), Utilities.GetMessage(ex));
			}
			return result;
		}
	}
}
