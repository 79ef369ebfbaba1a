/*
 * Converts one numeric argument from radians to degrees. ValueConverter parses the text to a
 * double, ValueConverter.RadiansToDegrees converts it, and the result is returned in its default
 * string form.
 */
using System.Data.Common;
using System.Web;

using MelmeTro;
using Asn1Codec;

namespace MelmeTro.Formatters {
  public partial class degrees : function, MIRORELFormatter {
    public string Info() {
        string info = "<mirorel:info title='DEGREES ( numeric_expression )' desc='Returns the angle in degrees for the angle specified in radians.'>"+
          "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
          "<input name='numeric_expression' desc='The angle in radians, an expression of an indeterminate numeric data type except for the bit data type.' required='true' />" +
          "<output desc='The angle in degrees for the angle specified in radians.' xs:type='double'/>" +
          "</mirorel:info>";
      return info;
    }

    public override string Format(string[] param) {
      if (param.Length != 1)
        throw MessageFactory.CreateException("DEGREES", "You must set one parameter.");

      // The one-element array is the slot that receives the parsed value from TryParseDouble.
      double[] num = new double[1];
      if (!ValueConverter.TryParseDouble(param[0], num))
        ValueConverter.ThrowNumberCastError("DEGREES", param[0]);

      return ""+ValueConverter.RadiansToDegrees(num[0]);
    }
  }
}
