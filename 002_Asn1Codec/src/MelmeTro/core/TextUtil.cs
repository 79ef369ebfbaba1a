/*
 * Null-tolerant string helpers: IsBlank treats null and whitespace-only text as blank, and ToText
 * maps null to an empty string.
 */
using System;

namespace MelmeTro.Core
{
	internal sealed class TextUtil
	{
		public static bool IsBlank(string value)
		{
			if ( value == null || value.Trim() == "" )
			{
				return true;
			}

			return false;
		}

		public static string ToText(object value)
		{
			return value == null ? "" : value.ToString();
		}
	}
}
