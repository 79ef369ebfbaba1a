/*
 * Formatter that removes leading and trailing white space from the attribute value and ignores any
 * parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace MelmeTro.Formatters
{

  /// <summary>
  /// Trims leading and trailing white space from an attribute. 
  /// </summary>
  public class trim : SingleValueNotNullFormatter, MIRORELFormatter
  {
    public string Info()
    {
      return "<mirorel:info title='[rss:attr | "+this.GetType().Name + @"()]' desc='Trims leading and trailing white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></mirorel:info>";
    }

    public override string Format(string aval, string[] param)
    {
      // String.Trim strips each character for which char.IsWhiteSpace is true, including tabs and
      // newlines, from both ends.
      return aval.Trim();
    }
  }
}
