/*
 * Accepts exactly one argument and passes it to a shared day formatter through its Format(string,
 * string[]) overload with no extra arguments, returning that result unchanged.
 */
using System.Data.Common;

using MelmeTro;

using Asn1Codec;

namespace MelmeTro.Formatters {
  public class day2 : function, MIRORELFormatter {
    public string Info() {
        string info = "<mirorel:info title='DAY(date)' desc='Returns the integer that specifies the day component of the specified date.'>" +
          "<ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string />" +
          "<input name='date' desc='The datetime string that specifies the date.' req=true/>"+
          "<output desc='The integer that specifies the day of the specified date.' xs:type='int'/>" +
          "</mirorel:info>";
      return info;
    }

    public override string Format(string[] param) {
      if (param.Length != 1)
        throw MessageFactory.CreateException("DAY", "You must set one parameter.");

      return DAY.Format(param[0], new string[0]);
    }

    /// <summary>
    /// One static instance, created when the class is initialised, serves every day2 object.
    /// </summary>
    private static day DAY = new day();
  }
}
