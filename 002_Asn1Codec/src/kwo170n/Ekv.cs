/*
 * Implements FROM_UNIXTIME. Wq parses an epoch timestamp and, when issecond is true, scales it
 * from seconds to milliseconds. It then converts it with m to an EHa and formats it with the given
 * pattern, or with "yyyy-MM-dd HH:mm:ss" when none is usable.
 */
using System;
using System.Linq;

namespace kwo170n
{
	/// <summary>
	/// Returns a representation of the unix_timestamp argument as a value in 'YYYY-MM-DD HH:MM:SS' or YYYYMMDDHHMMSS format.  The default format value is expressed in the current time zone.
	/// </summary>
	public class Ekv : TemplateFunctionBase, iw
	{
		public string Iq()
		{
			object w05o51 = @"<mirorel:info title='FROM_UNIXTIME(time, format, issecond)' desc='Returns a representation of the unix_timestamp argument as a value in 'YYYY-MM-DD HH:MM:SS' or YYYYMMDDHHMMSS format.  The default format value is expressed in the current time zone'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='time' desc='The time stamp value from epoch time, milliseconds is accepted.' required='true'/><input name='format' desc='The format of output.'/><input name='issecond' desc='Indicate the time stamp value is milliseconds to epoch time.'/><output desc='Returns a representation of the unix_timestamp argument as a value in 'YYYY-MM-DD HH:MM:SS' or YYYYMMDDHHMMSS format.' xsi:type='string'/></mirorel:info>";

			return w05o51 as string;
		}


		public override string Wq (string[] args)
		{
			long seconds;
			object format;
			bool issecond;
			object datetime;
			object result;

			bool cgr = args.Length >= 1;
			
			if (!cgr)
				throw SqlFunctionMessages.f("FROM_UNIXTIME", "You must set at least one parameter.");
			// -1L is the default value handed to StringTools.Fa for the first argument.
			seconds = StringTools.Fa (args [0], -1L);
			format = "";

			cgr = args.Length > 1;

			if (cgr)
				format = args [1];

			// issecond defaults to true, and true multiplies the input by 1000. For example, 1
			// becomes 1000 ms, which is 1970-01-01 00:00:01 UTC. Passing false keeps the value as
			// milliseconds.
			issecond = true;
			cgr = args.Length > 2;

			if (cgr)
				issecond = StringTools.FV (args [2], true);

			cgr = issecond == false;
			
			if (cgr == false)			
				seconds *= 1000;

			datetime = m (seconds);			
			// The caller's format is used only when jd returns false for it; otherwise the fixed
			// default pattern applies.
			cgr = StringTools.jd (format as string) == false;
			
			if (cgr)			
				result = (datetime as EHa).lv (format as string);
			else			
				result = (datetime as EHa).lv ("yyyy-MM-dd HH:mm:ss");
				
			return  result as string;
		}

		/// <summary>
		/// Adds the milliseconds to a UTC epoch of 1970-01-01. A value that leaves the DateTime
		/// range makes AddMilliseconds throw ArgumentOutOfRangeException, which is rethrown wrapped
		/// in a LocalizedException.
		/// </summary>
		public EHa m(long milliseconds)
		{
			System.DateTime Epoch;
			object result;

			try
			{
				Epoch = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				result = new EHa (Epoch.AddMilliseconds (milliseconds));
			}
			catch (Exception ex)
			{
				throw new Asn1Codec.LocalizedException(ex);
			}

			return ((result as EHa));
		}
	}
}
