/*
 * Removes leading white space from the attribute value by delegating to StringOps.Ltrim, ignoring
 * any parameters. The result goes through Convert.ToString(object), which turns a null into an
 * empty string.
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
	public class LTrimFormatter : EvdeFen.Internal.formatters.core. BaseFormatter, EvdeFen.Internal.formatters.core.IFormatterMetadata { 
		/// <summary>
		/// The title embeds this.Name, so the documented call syntax follows the formatter's Name.
		/// </summary>
		public string GetInfo()
		{
			// Function definition 
			object info = "<mirorel:info title='[rss:attr | " + this.Name + "()]' desc='Trims leading white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></mirorel:info>";
			return (string)info;
		} 

		 // Transformation 
		 public override string Apply(string Attr, string[] parameters){ 
			// Value transformation and return 
			object ret = Attr;

				ret = MelmeTro.FunctionOps.StringOps.Ltrim(Attr);

			 // end transformation 
			return System.Convert.ToString(ret);
		} 
	  } 

}
