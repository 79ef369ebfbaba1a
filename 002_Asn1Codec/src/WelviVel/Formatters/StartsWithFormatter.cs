/*
 * Tests whether the attribute value starts with the first parameter, using StringOps.StartsWith,
 * and returns one of two strings. The second and third parameters, when given, replace the default
 * results "true" and "false". An empty parameter array raises an AppException before any test
 * runs.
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
	public class StartsWithFormatter : EvdeFen.Internal.formatters.core. BaseFormatter, EvdeFen.Internal.formatters.core.IFormatterMetadata { 
		public string GetInfo()
		{
			// Function definition 
			object info = "<mirorel:info title='[rss:attr | startswith(substring[, iftrue][, iffalse])]' desc='Returns true (or iftrue) if the attribute value starts with the specified parameter, false (or iffalse) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string expected at the begining.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value starts with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not start with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></mirorel:info>";
			return (string)info;
		} 

		 // Transformation 
		 public override string Apply(string Attr, string[] parameters){ 
			// Value transformation and return 
			object ret;

				// The substring is mandatory, so an empty array stops here.
				if (!(parameters.Length >= 1))
				{
					throw new AppException(this.Name, "You must set one parameter.");
				}

				object equalTo = "true";
				// Missing optional parameters keep the "true" and "false" defaults.
				if ((parameters != null && parameters.Length > 1))
				{
					equalTo = parameters[1];
				}
				object elsevalue = "false";
				if ((parameters != null && parameters.Length > 2))
				{
					elsevalue = parameters[2];
				}
				// IIf chooses equalTo or elsevalue from the StartsWith result. Example: Attr "abc"
				// with ["ab", "Y", "N"] returns "Y", and with ["x"] returns "false".
				elsevalue = MelmeTro.FunctionOps.GeneralOps.IIf(MelmeTro.FunctionOps.StringOps.StartsWith(Attr, parameters[0]), equalTo, elsevalue);

				ret = elsevalue;

			 // end transformation 
			return System.Convert.ToString(ret);
		} 
	  } 

}
