/*
 * Parses an attribute value into a FlexDate through DT2, using an optional input format from the
 * first parameter, and returns the string form of the date's GetDayOfYearValue result; Info
 * supplies the descriptor markup.
 */
using System;
using Asn1Codec;

namespace MelmeTro.Formatters
{
    public class YearFormatter : SingleValueNotNullFormatter, MIRORELFormatter
    {

        /// <summary>
        /// Builds the descriptor markup, embedding FormatID so the title shows how this formatter
        /// is invoked.
        /// </summary>
        public string Info()
        {
			return "<mirorel:info title='[rss:attr | " + this.FormatID() + "([inputformat])]' desc='Returns the year component of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.dateformats.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The year.'/></mirorel:info>";
        }

        /// <summary>
        /// Any failure, including a bad format or date, surfaces as an MIRORELException tagged with
        /// this formatter's ID.
        /// </summary>
        public override string Format(string aval, string[] param)
        {
            try 
            {
                // Stays null when param is null or empty, so DT2 gets no format; only param[0] is
                // read and any further entries are ignored.
                string informat = null;
                if( param != null
                    && param.Length > 0
                )
                { 
                    informat = param[0]; 
                }

                FlexDate d = this.DT2(aval, informat);
                return this.str(d.GetDayOfYearValue());
            }
            catch (Exception e) { throw new MIRORELException(this.FormatID(), e.Message); }
		}
    }
}
