/*
 * Rejects any argument, then returns whatever one shared `date` instance produces when asked to
 * format with an empty first value and no parameters. It also exposes an XML info string for the
 * function.
 */
using EvdeFen.Sql;
using MelmeTro;
using Asn1Codec;
using System;
namespace MelmeTro.Formatters {
    public class current_timestamp : function, MIRORELFormatter {
        /// <summary>
        /// One static instance is created once and reused by every call on every
        /// `current_timestamp` object.
        /// </summary>
        static date DATE = new date();
        public virtual string Info()
        {
            return "<mirorel:info title='CURRENT_TIMESTAMP()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to GETDATE and SYSDATETIME.'> " +
            "<ns prefix=SqlDate         name=http://www.scriptfuncs.example/formatters/string />" +
            "<output desc='Returns the current system time stamp as a datetime value.' xs:type='datetime'/>" +
            "</mirorel:info>";
        }

    /// <summary>
    /// Any argument at all throws. Zero arguments delegates to `DATE.Format` with an empty string
    /// and an empty array.
    /// </summary>
    public override string Format(String[] param)
    {
      if (param.Length > 0) {
        throw MessageFactory.CreateException(this.GetType().FullName , "No parameters are accepted.", new object[0]);
      }

      return DATE.Format("", new string[0]);
    }
  }
}
