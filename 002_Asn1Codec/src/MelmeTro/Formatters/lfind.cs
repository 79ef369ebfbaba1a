/*
 * Formatter that returns, as text, the first index of the substring parameter in the attribute
 * value, searching from an optional start index. The result is "-1" when the substring is not
 * found.
 */
using System;

namespace MelmeTro.Formatters
{
  /// <summary>
  /// Returns the lowest zero-based index at which the substring is found in the attribute value.
  /// </summary>
  public class lfind : SingleValueNotNullFormatter, MIRORELFormatter
  {
    public string Info()
    {
      return "<mirorel:info title='[rss:attr | "+this.GetType().Name+@"(substring[, integer_startindex]) ]' desc='Returns the lowest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string to search for in the attribute value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' default='0' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></mirorel:info>";
    }

    public override string Format(string aval, string[] param)
    {
        int startindex;

      if (param.Length < 1)
          throw new MIRORELException(this.GetType().Name,"You must set at least one parameter.");

      // The start index comes from the second parameter, which must be numeric; otherwise
      // Convert.ToInt32 throws.
      startindex = (param.Length > 1) ? Convert.ToInt32(param[1]) : 0;

      // The start index is clamped to 0..Length-1. For "hello" with ("l", "10") it becomes 4, so
      // IndexOf returns -1. A negative start becomes 0. An empty value also clamps to 0, which
      // IndexOf accepts.
      startindex = Math.Min ( startindex, aval.Length - 1 );
      startindex = Math.Max ( startindex, 0 );

      return aval.IndexOf(param[0], startindex).ToString();
    }
  }
}
