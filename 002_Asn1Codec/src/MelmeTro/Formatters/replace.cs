/*
 * Formatter that replaces every occurrence of the first parameter in the attribute value with the
 * second. It can optionally read the first parameter as a hexadecimal character code. Format
 * checks the arguments, converts through Hextostr when asked, then calls String.Replace.
 */
using System;

namespace MelmeTro.Formatters
{
  /// <summary>
  /// Replaces all occurrences of the first parameter (a string) in the attribute value with the second parameter's value.
  /// </summary>
  public partial class replace : SingleValueNotNullFormatter, MIRORELFormatter
  {
    public string Info()
    {
      return "<mirorel:info title='[rss:attr | replace(oldvalue, newvalue[, ishex])]' desc='Replaces all occurrences of the first parameter in the string represented by the attribute value with the value of the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='oldvalue' desc='The string to be replaced.' required='true' /><input name='newvalue' desc='The string to replace all occurrences of the first parameter.' required='true' /><input name='ishex' desc='The optional boolean value specifying whether the first parameter is a hex representation of a character to replace. Default is false.' default='false' /><output desc='The attribute value with all occurrences of the first parameter replaced with the value of the second parameter.'/></mirorel:info>";
    }

    public override string Format(string aval, string[] param)
    {
      string result;

      // Both the old value and the new value are required, so fewer than two parameters throws.
      if (param.Length < 2)
        throw new MIRORELException(this.GetType().Name,"You must set at least one parameter.");

      // A null or empty value is returned as is, before any parameter is converted.
      if (aval == null || aval.Length == 0)
      {
        result = aval;
      }
      else
      {
        // Only the exact text "true", after trimming, turns on hex mode. The conversion overwrites
        // param[0] in the caller's array.
        if (param.Length > 2 && "true".Equals(param[2].Trim()))
          param[0] = Hextostr(param[0]);

        // String.Replace rejects an empty search string, so in that case the new value becomes the
        // whole result.
        if (param[0].Length == 0)
        {
          result = param[1];
        }
        else
        {
          aval = aval.Replace(param[0], param[1]);
          result = aval;
        }
      }
      return result;
    }

    private string Hextostr(string hex)
    {
      // For "2C" this gives 44 and the result ",". A negative code or one above FFFF makes
      // Convert.ToChar throw an OverflowException.
      int intCharVal = Convert.ToInt32(hex, 16);
      return Convert.ToChar(intCharVal).ToString();
    }
  }
}
