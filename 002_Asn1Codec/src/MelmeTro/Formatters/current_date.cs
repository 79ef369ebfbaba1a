/*
 * Returns the value `FlexDate.Empty()` yields, formatted with the one optional format argument,
 * and also provides an XML info string giving the function's title, its input and its output.
 */
using EvdeFen.Sql;
using MelmeTro;
using Asn1Codec;
using System;
namespace MelmeTro.Formatters
{
    public partial class current_date : function, MIRORELFormatter
    { public string Info()
    {
      // Returns a fixed metadata string. The `outputformat` input listed there is the optional
      // `param[0]` that `Format` reads.
      return "<mirorel:info title='CURRENT_DATE()' desc='Returns the current datetime value.'> " +
     "<ns prefix=SqlDate         name=http://www.scriptfuncs.example/formatters/string />" +
     "<input name='outputformat' desc='The format specifier. Valid specifiers: d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' />" +
     "<output desc='Returns the current system time stamp.' xs:type='datetime'/>" +
     "</mirorel:info>";

    }

    public override string Format(String[] param)
    {
      // Accepts zero or one argument. Two or more arguments are rejected before any date is built.
      if (param.Length > 1) {
        throw MessageFactory.CreateException("current_date" , "You must set one parameter.", new object[0]);
      }

      // With no argument the format falls back to "G". For example, `[]` formats with "G" and
      // `["d"]` formats with "d".
      return FlexDate.Empty().FormatWith(param != null && param.Length > 0 ? param[0] : "G");
    }
  }
}
