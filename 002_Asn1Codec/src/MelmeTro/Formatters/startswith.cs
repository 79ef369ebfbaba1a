/*
 * Formatter that checks whether the attribute value begins with the first parameter, and returns
 * "true"/"false" or caller-supplied strings for the two outcomes.
 */
using System;

namespace MelmeTro.Formatters
{
  public class startswith : SingleValueNotNullFormatter, MIRORELFormatter
  {
    public string Info()
    {
      return "<mirorel:info title='[rss:attr | startswith(substring[, iftrue][, iffalse])]' desc='Returns true (or iftrue) if the attribute value starts with the specified parameter, false (or iffalse) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string expected at the begining.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value starts with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not start with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></mirorel:info>";
    }

    public override string Format(string aval, string[] param)
    {
      string iftrue, iffalse;

      // The prefix is required; without it the formatter throws instead of returning the false
      // result.
      if (param.Length < 1)
        throw new MIRORELException(this.GetType().Name,"You must set one parameter.");
        
      iftrue = (param != null && param.Length > 1) ? param[1] : "true";
      iffalse = (param != null && param.Length > 2) ? param[2] : "false";
      // For "abc-123", ("abc") gives "true", while ("123", "1", "0") gives "0". An empty prefix
      // always matches.
      return (aval.StartsWith(param[0])) ? iftrue : iffalse;
    }
  }

}
