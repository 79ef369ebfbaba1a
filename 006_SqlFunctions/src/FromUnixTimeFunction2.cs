/*
 * Implements FROM_UNIXTIME. It reads an epoch timestamp and scales it to milliseconds unless told
 * it already is. It then converts it to a DateValue counted from the UTC epoch and formats it with
 * the given pattern, or with yyyy-MM-dd HH:mm:ss when none is given.
 */
using System;
namespace SqlFunctions
{
	internal class FromUnixTimeFunction2 : FunctionBase, RssFormatterBase
	{
		public string Info()
		{
			string text = "<mirorel:info title='FROM_UNIXTIME(time, format, issecond)' desc='Returns a representation of the unix_timestamp argument as a value in 'YYYY-MM-DD HH:MM:SS' or YYYYMMDDHHMMSS format.  The default format value is expressed in the current time zone'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='time' desc='The time stamp value from epoch time, milliseconds is accepted.' required='true'/><input name='format' desc='The format of output.'/><input name='issecond' desc='Indicate the time stamp value is milliseconds to epoch time.'/><output desc='Returns a representation of the unix_timestamp argument as a value in 'YYYY-MM-DD HH:MM:SS' or YYYYMMDDHHMMSS format.' xsi:type='string'/></mirorel:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length >= 1;
			if (!flag)
			{
				throw ErrorMessages2.CreateException("FROM_UNIXTIME", "You must set at least one parameter.", new object[0]);
			}
			// A first argument that cannot be parsed becomes -1 rather than raising an error.
			long num = Utilities.ParseLong(args[0], -1L);
			string text = "";
			flag = (args.Length > 1);
			if (flag)
			{
				text = args[1];
			}
			// True by default, meaning the timestamp is in seconds; a false third argument keeps
			// it as milliseconds. For 86400 with the default, the value becomes 86,400,000 ms, one
			// day after the epoch.
			bool flag2 = true;
			flag = (args.Length > 2);
			if (flag)
			{
				flag2 = Utilities.ParseBool(args[2], true);
			}
			flag = flag2;
			if (flag)
			{
				num *= 1000L;
			}
			DateValue date = this.FromMilliseconds(num);
			flag = Utilities.IsNullOrEmpty(text);
			string result;
			if (flag)
			{
				result = date.Format("yyyy-MM-dd HH:mm:ss");
			}
			else
			{
				result = date.Format(text);
			}
			return result;
		}
		public DateValue FromMilliseconds(long milliseconds)
		{
			DateValue result;
			try
			{
				DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				result = new DateValue(dateTime.AddMilliseconds((double)milliseconds));
			}
			catch (Exception ex)
			{
				// An out-of-range result from AddMilliseconds, or any other failure, is wrapped in
				// LocalizedFailure.
				throw new LocalizedFailure(ex);
			}
			return result;
		}
	}
}
