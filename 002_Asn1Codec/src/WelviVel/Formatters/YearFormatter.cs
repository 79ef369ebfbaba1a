/*
 * Reads a date from the attribute value and returns its year as a string. The optional first
 * parameter is the input format. It goes with DateInfo.GetDateFormatsFromDates to the inherited
 * ParseDate, and the parsed Year is converted to text. Any exception is rethrown as an
 * AppException tagged with this.Name.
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
	public class YearFormatter : EvdeFen.Internal.formatters.core. BaseFormatter, EvdeFen.Internal.formatters.core.IFormatterMetadata { 
		public string GetInfo()
		{
			// Function definition 
			object info = "<mirorel:info title='[rss:attr | " + this.Name + "([inputformat])]' desc='Returns the year component of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The year.'/></mirorel:info>";
			return (string)info;
		} 

		 // Transformation 
		 public override string Apply(string Attr, string[] parameters){ 
			// Value transformation and return 
			IComparable ret;
			try {

				object inputFormat = null;
				// A null or empty parameter array leaves inputFormat null for ParseDate.
				if (parameters != null && parameters.Length > 0) {
					inputFormat = (string)(parameters[0]);
				}

				MelmeTro.ConversionOps.DateOps.DateInfo info = ParseDate(Attr, MelmeTro.ConversionOps.DateOps.DateInfo.GetDateFormatsFromDates(), (inputFormat as string));
				ret = Convert.ToString(((MelmeTro.ConversionOps.DateOps.DateInfo)info).Year );

			 // end transformation 
			} catch (Exception ex) {
				 // Only the message text survives, prefixed by the formatter's Name inside the
				 // AppException.
				 throw new AppException(this.Name , System.Convert.ToString(((Exception)ex) .Message ));
			} 
			return System.Convert.ToString(ret);
		} 
	  } 

}
