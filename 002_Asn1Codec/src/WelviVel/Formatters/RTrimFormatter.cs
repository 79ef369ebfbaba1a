/*
 * Removes trailing white space from the attribute value by delegating to StringOps.Rtrim, ignoring
 * any parameters. Convert.ToString(object) turns a null result into an empty string.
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
	public class RTrimFormatter : EvdeFen.Internal.formatters.core. BaseFormatter, EvdeFen.Internal.formatters.core.IFormatterMetadata { 
		/// <summary>
		/// The title embeds this.Name, so the documented call syntax follows the formatter's Name.
		/// </summary>
		public string GetInfo()
		{
			// Function definition 
			object info = "<mirorel:info title='[rss:attr | " + this.Name + "()]' desc='Trims trailing white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></mirorel:info>";
			return (string)info;
		} 

		 // Transformation 
		 public override string Apply(string Attr, string[] parameters){ 
			// Value transformation and return 
			object ret = Attr;

				ret = MelmeTro.FunctionOps.StringOps.Rtrim(Attr);

			 // end transformation 
			return System.Convert.ToString(ret);
		} 
	  } 

}
