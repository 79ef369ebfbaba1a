/*
 * Turns a Unix timestamp string into formatted date text. Format reads the time, an optional
 * output pattern and an optional seconds flag. It scales seconds to milliseconds and hands the
 * result to TimeStampToDateTime, which offsets the UTC epoch and wraps it in a FlexDate. The date
 * is then rendered with the caller's pattern or a default one.
 */
using System;
using MelmeTro;
using Asn1Codec;
namespace MelmeTro.Formatters{
/* -------------------------------------------------------------------
 *
 * Object: from_unixtime
 * 
 * Description: Converts a unix time stamp to a MySQL compatible format.
 *
 * -------------------------------------------------------------------
 */

public class from_unixtime : function, MIRORELFormatter
{
    public String Info()
    {
        string returnString = "<mirorel:info title='FROM_UNIXTIME(time, format, issecond)' desc='Returns a representation of the unix_timestamp argument as a value in 'YYYY-MM-DD HH:MM:SS' or YYYYMMDDHHMMSS format.  The default format value is expressed in the current time zone'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='time' desc='The time stamp value from epoch time, milliseconds is accepted.' required='true'/><input name='format' desc='The format of output.'/><input name='issecond' desc='Indicate the time stamp value is milliseconds to epoch time.'/><output desc='Returns a representation of the unix_timestamp argument as a value in 'YYYY-MM-DD HH:MM:SS' or YYYYMMDDHHMMSS format.' xsi:type='string'/></mirorel:info>";
        return returnString;
    }

    public override String Format(String[] param)
    {
        if (param.Length < 1)
        {
            throw MessageFactory.CreateException("FROM_UNIXTIME", "You must set at least one parameter.", new object[0]);
        }

        // -1 is passed as the fallback value. If ToLong returns it, the result with the default
        // seconds flag is -1000 ms, one second before the epoch.
        long milliseconds = StringUtil.ToLong(param[0], (long)(-1));
        String format = "";

        if (param.Length > 1)
            format = param[1];

        // Seconds are assumed unless a third parameter is given; true is also the fallback when
        // parsing that parameter.
        bool issecond = true;

        if (param.Length > 2)
            issecond = StringUtil.ToBool(param[2], true);

        // Converts seconds to the milliseconds that TimeStampToDateTime expects. For example,
        // 86400 becomes 86400000.
        if (issecond)
            milliseconds *= 1000;

        FlexDate dateTime;
        dateTime = TimeStampToDateTime(milliseconds);
        String returnValue;

        // A missing or empty pattern falls back to "yyyy-MM-dd HH:mm:ss", so 86400 seconds renders
        // as "1970-01-02 00:00:00".
        if (StringUtil.IsEmpty(format))
        {
            returnValue =
                dateTime.FormatWith("yyyy-MM-dd HH:mm:ss");
        }
        else
        {
            returnValue =
                dateTime.FormatWith(format);
        }

        return returnValue;
    }

    public FlexDate TimeStampToDateTime(long milliseconds)
    {
        try
        {
            // The epoch is built with DateTimeKind.Utc and the offset is added with no time zone
            // shift.
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return new FlexDate(dtDateTime.AddMilliseconds(milliseconds/* UTC + 0 */ ));
        }
        catch (Exception exc)
        {
            // Offsets outside DateTime's range make AddMilliseconds throw, and that exception is
            // rethrown wrapped in a LocalizedException.
            throw new LocalizedException(exc);
        }
    }
}
}
