/*
 * Formatter that checks whether the attribute value ends with the first parameter, and returns a
 * default or caller-supplied string for each outcome.
 */
using System;

namespace MelmeTro.Formatters
{
  public partial class endswith : SingleValueNotNullFormatter, MIRORELFormatter
  {
    public string Info()
    {
      return "<mirorel:info title='[rss:attr | endswith(substring[, iftrue][, iffalse])]' desc='Determines whether the attribute value ends with the specified parameter. Returns true (or iftrue) if the attribute ends with the value and false (or iffalse) if not.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string expected at the end.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value ends with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not end with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></mirorel:info>";
    }

    public override string Format(string aval, string[] param)
    {
      string iftrue, iffalse;

      // The suffix is required. The second and third parameters replace the results "true" and
      // "false".
      if (param.Length < 1)
        throw new MIRORELException(this.GetType().Name,"You must set at least one parameter.");
        
      iftrue = (param != null && param.Length > 1) ? param[1] : "true";
      iffalse = (param != null && param.Length > 2) ? param[2] : "false";
      // For "report.pdf", (".pdf") gives "true", while (".doc", "Y", "N") gives "N".
      // String.EndsWith compares using the current culture here.
      return (aval.EndsWith(param[0])) ? iftrue : iffalse;
    }
  }

}
