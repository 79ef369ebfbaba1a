/*
 * Passes the attribute value through unchanged, including null. The base class matters here:
 * SingleValueFormatterBase, unlike FormatterBase, lets a null single value reach Format, so a
 * missing attribute yields null instead of an error.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class AllowNullFormatter : SingleValueFormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | allownull()]' desc='Returns NULL if the attribute does not exist or the value if it does.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='Returns NULL if the attribute does not exist or the value if it does.'/></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			string result;
			if (value == null)
			{
				result = null;
			}
			else
			{
				result = value;
			}
			return result;
		}
	}
}
