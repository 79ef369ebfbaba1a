/*
 * Replaces every occurrence of the first parameter in the attribute value with the second, using
 * StringOps.Replace. When a third parameter equals "true" after lower-casing, the first parameter
 * is read as a hexadecimal character code and turned into that single character first. An empty
 * search string returns the replacement itself, and an attribute that StringOps.IsNull accepts is
 * returned as is.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;
using System.Net.Mail;
using System.Security.Permissions;
using System.Security.Principal; 
using MelmeTro;
using execmodel;

 namespace  WelviVel.Formatters { 
	public class ReplaceFormatter : EvdeFen.Internal.formatters.core. BaseFormatter, EvdeFen.Internal.formatters.core.IFormatterMetadata { 
		public string GetInfo()
		{
			// Function definition 
			object info = "<mirorel:info title='[rss:attr | replace(oldvalue, newvalue[, ishex])]' desc='Replaces all occurrences of the first parameter in the string represented by the attribute value with the value of the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='oldvalue' desc='The string to be replaced.' required='true' /><input name='newvalue' desc='The string to replace all occurrences of the first parameter.' required='true' /><input name='ishex' desc='The optional boolean value specifying whether the first parameter is a hex representation of a character to replace. Default is false.' default='false' /><output desc='The attribute value with all occurrences of the first parameter replaced with the value of the second parameter.'/></mirorel:info>";
			return (string)info;
		} 

		 // Transformation 
		 public override string Apply(string Attr, string[] parameters){ 
			// Value transformation and return 
			object ret;

				// Both the old and new values are required; fewer than two parameters raise an
				// AppException.
				if (!(parameters.Length >= 2))
				{
					throw new AppException(this.Name, "You must set at least one parameter.");
				}

				if (!MelmeTro.FunctionOps.StringOps.IsNull(Attr))
				{
					if ((parameters.Length > 2 && "true" == MelmeTro.FunctionOps.StringOps.ToLower(((parameters[2] as string)))))
					{
						// The converted character is written back into the caller's parameters
						// array. Example: "41" with ishex "TRUE" becomes "A" before the replace.
						parameters[0] = convertToHexValue((parameters[0] as string)) as string;
					}
					// Example: parameters ["", "x"] return "x" whatever the attribute holds.
					if (parameters[0] == "")
					{
						ret = parameters[1];
					}
					else
					{
						Attr = MelmeTro.FunctionOps.StringOps.Replace(Attr, parameters[0] as string, parameters[1] as string);
						ret = Attr;
					}
				}
				else
				{
					ret = Attr;
				}

			 // end transformation 
			return System.Convert.ToString(ret);
		} 
		 /// <summary>
		 /// Parses val as base 16 and converts the int to one char. Convert.ToInt32 throws
		 /// FormatException on non-hex text, and Convert.ToChar throws OverflowException outside 0
		 /// to 0xFFFF. Apply does not catch either exception.
		 /// </summary>
		 private string convertToHexValue(string val) {
			 int x = Convert.ToInt32(((string)(val)), 16);
			 return Convert.ToChar(x).ToString() as string;
		}
	  } 

}
