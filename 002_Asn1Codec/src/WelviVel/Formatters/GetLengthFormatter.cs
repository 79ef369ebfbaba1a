/*
 * Returns the character count of the attribute value as a decimal string, or "0" when
 * StringOps.IsNull accepts the value. The count is string.Length, which counts UTF-16 code units,
 * so a character outside the Basic Multilingual Plane adds 2.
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
	public class GetLengthFormatter : EvdeFen.Internal.formatters.core. BaseFormatter, EvdeFen.Internal.formatters.core.IFormatterMetadata { 
		public string GetInfo()
		{
			// Function definition 
			object info = "<mirorel:info title='[rss:attr | getlength()]' desc='Returns the number of characters in the attribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The number of characters.'/></mirorel:info>";
			return (string)info;
		} 

		 // Transformation 
		 public override string Apply(string Attr, string[] parameters){ 
			// Value transformation and return 
			object ret;
			// Values that IsNull accepts yield "0" without reaching the Length access below.
			if (MelmeTro.FunctionOps.StringOps.IsNull(Attr))
			{
				ret = System.Convert.ToString(0);
			}
			else
			{
				ret = System.Convert.ToString((Attr as string).Length);

			}
			return System.Convert.ToString(ret);
		} 
	  } 

}
