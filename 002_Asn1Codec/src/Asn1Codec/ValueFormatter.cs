using System.Collections.Generic;
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// Formats an item as an attribute value.
	/// </summary>
	internal sealed class ValueFormatter : MIRORELFormatter
	{

		public string Format(string[] c, string[] d)
		{
			if (c.Length > 1)
			{
				throw ErrorFactory.Y("mirorel:evaluation", "An array was accessed as a value. Use name# to get the count, or name#1 to reference a value.", new object[0]);
			}
			if (c.Length <= 0 || c[0] == null)
			{
				throw ErrorFactory.Y("mirorel:evaluation", "The value of the attribute could not be accessed: The attribute does not exist.", new object[0]);
			}
			IEnumerable<char> result2 = c[0];
			return (string)((object)result2);
		}

		public string Info()
		{
			string result2 = "<mirorel:info title='[item.attr]' descr='Gets the value of the attribute specified.'/>";
			return (string)((object)result2);
		}
	}
}
