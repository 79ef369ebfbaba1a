/*
 * Raises e to the power of one float argument. ValueConverter parses the text into a float,
 * Math.Pow(Math.E, x) computes the result in double precision, and it is returned in its default
 * string form.
 */
using System;
using System.Data.Common;
using System.Web;

using MelmeTro;
using Asn1Codec;

namespace MelmeTro.Formatters {
  public class exp : function, MIRORELFormatter {
    public string Info() {
        string info = "<mirorel:info title='EXP ( float_expression )' desc='Returns the exponential value of the specified float expression. For example, EXP(LOG(20)) is 20.'>"+
          "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
          "<input name='float_expression' desc='The float expression.' req=true />" +
          "<output desc='The exponent of the float expression.' xs:type='float''/>" +
          "</mirorel:info>";
      return info;
    }

    public override string Format(string[] param) {
      if (param.Length != 1)
        throw MessageFactory.CreateException("EXP", "You must set one parameter.");

      // The input passes through float, so digits beyond about seven significant places are lost
      // before Math.Pow. An input of 0 gives "1".
      float[] num = new float[1];
      if (!ValueConverter.TryParseFloat(param[0], num))
        ValueConverter.ThrowFloatCastError("EXP", param[0]);
      return ""+Math.Pow(Math.E, num[0]);
    }
  }
}
