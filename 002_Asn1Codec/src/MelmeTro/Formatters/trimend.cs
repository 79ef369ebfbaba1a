/*
 * Formatter that removes trailing white space from the attribute value and ignores any parameters.
 */
using System;

namespace MelmeTro.Formatters
{

  /// <summary>
  /// Trims trailing white space from an attribute. 
  /// </summary>
  public class trimend: SingleValueNotNullFormatter, MIRORELFormatter
  {
    public string Info()
    {
      return "<mirorel:info title='[rss:attr | "+this.GetType().Name + @"()]' desc='Trims trailing white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></mirorel:info>";
    }

    public override string Format(string aval, string[] param)
    {
      // Leading white space is kept, so "  ab  " becomes "  ab".
      return aval.TrimEnd();
    }
  }
}
