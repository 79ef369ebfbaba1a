/*
 * Computes a single mod 10 check digit over the attribute's digits using the GS1-128 weighting,
 * which is the only type accepted. Null or empty input returns an empty string.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class ChecksumFormatter : FormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | checksum([type])]' desc='Returns the checksum of the attribute value and the type specified by the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='type' desc='The optional checksum type to calculate the specified attribute value. Default is GS1-128.' default='GS1-128'/><output desc='Result of checksum the specified parameter type to the attribute value.'/></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			string result;
			if (Utilities.IsNullOrEmpty(value))
			{
				result = "";
			}
			else
			{
				int checksumType = 0;
				if (parameters != null && parameters.Length > 0)
				{
					// The type name is compared with EqualsIgnoreCase2. Any other name throws,
					// while leaving the parameter out selects GS1-128.
					if (Utilities.EqualsIgnoreCase2("GS1-128", parameters[0]))
					{
						checksumType = 0;
					}
					else
					{
						throw new NamedException("checksum", "Unknown checksum type: " + parameters[0] + ".");
					}
				}
				int sum = 0;
				if (checksumType == 0)
				{
					// Digits at odd positions counted from the right are weighted 3 and the others
					// 1. A non-digit character parses to the fallback 0.
					for (int i = value.Length - 1; i >= 0; i -= 2)
					{
						sum += Utilities.ParseInt(StringUtil.SliceOf(value, i, i + 1), 0);
					}
					sum *= 3;
					for (int j = value.Length - 2; j >= 0; j -= 2)
					{
						sum += Utilities.ParseInt(StringUtil.SliceOf(value, j, j + 1), 0);
					}
					// The final modulo below turns a sum that is already a multiple of 10 into 0.
					// For example, "123" gives (3+1)*3 + 2 = 14, then 10 - 4 = 6.
					sum = 10 - sum % 10;
				}
				result = Utilities.IntToString(sum % 10);
			}
			return result;
		}
	}
}
