/*
 * Returns the floor of one numeric argument as whole-number text. ValueConverter parses the text
 * to a double, Math.Floor rounds it down, and ValueConverter.ToInt64 converts it before
 * concatenation.
 */
using System;
using System.Data.Common;
using System.Web;

using MelmeTro;
using Asn1Codec;

namespace MelmeTro.Formatters {
  public class floor2 : function, MIRORELFormatter {
    public string Info() {
        string info = "<mirorel:info title='FLOOR ( numeric_expression )' desc='Returns the largest integer less than or equal to the numeric expression.'>"+
          "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
          "<input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' />" +
          "<output desc='The largest integer less than or equal to the specified number.' xs:type='int'/>" +
          "</mirorel:info>";
      return info;
    }

    public override string Format(string[] param) {
      if (param.Length != 1)
        throw MessageFactory.CreateException("FLOOR", "You must set one parameter.");

      double[] num = new double[1];
      if (!ValueConverter.TryParseDouble(param[0], num))
        ValueConverter.ThrowNumberCastError("FLOOR", param[0]);
      // Math.Floor rounds toward negative infinity, so "2.7" yields 2.0 and "-2.5" yields -3.0,
      // not -2.0, before ToInt64.
      return ""+ValueConverter.ToInt64(Math.Floor(num[0]));
    }
  }
}
