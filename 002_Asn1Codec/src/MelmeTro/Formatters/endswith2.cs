/*
 * Adapts ENDSWITH to two arguments. After the count check it calls a shared endswith formatter
 * with the expression as the value, followed by the suffix, "1" and "0" as its arguments.
 */
using System.Data.Common;

using MelmeTro;

using Asn1Codec;

namespace MelmeTro.Formatters {
  public class endswith2 : function, MIRORELFormatter {
    public string Info() {
        string info = "<mirorel:info title='ENDSWITH(character_expression, character_suffix)' desc='Returns 1 if character_expression ends with character_suffix; otherwise, 0.'>" +
          "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
          "<input name='character_expression' desc='The character expression.' req='true'/>" +
          "<input name='character_suffix' desc='The character suffix to search for.' req='true'/>" +
          "<output desc='Returns 1 if character_expression ends with character_suffix; otherwise, 0.' xs:type='int'/>" +
          "</mirorel:info>";
      return info;
    }

    public override string Format(string[] param) {
      if (param.Length != 2)
        throw MessageFactory.CreateException(StringUtil.ID(this), "Two parameters are required.");

			// The trailing "1" and "0" are the results the Info text promises for a match and a
			// non-match, passed on for endswith to choose between.
			return ENDSWITH.Format(param[0], new string[] { param[1], "1", "0" });
    }

    /// <summary>
    /// Static, so every endswith2 object shares one endswith formatter.
    /// </summary>
    private static endswith ENDSWITH = new endswith();
  }
}
