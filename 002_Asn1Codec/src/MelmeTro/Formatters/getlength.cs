/*
 * Formatter that returns the character count of the attribute value as a decimal string and
 * ignores parameters.
 */
using System;

namespace MelmeTro.Formatters
{

  /// <summary>
  /// Returns the number of characters in the attribute value.
  /// </summary>
  public class getlength : SingleValueNotNullFormatter, MIRORELFormatter
  {
    public string Info()
    {
      return "<mirorel:info title='[rss:attr | getlength()]' desc='Returns the number of characters in the attribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The number of characters.'/></mirorel:info>";
    }

    public override string Format(string aval, string[] param)
    {
        // An empty value yields "0", the same text the other branch would produce.
        if(aval.Length == 0) {
            return 0.ToString();
        }
        else {
        	// Length counts UTF-16 code units, so a character outside the Basic Multilingual Plane
        	// adds 2.
        	return (aval.Length).ToString();
        }
    }
  }
}
