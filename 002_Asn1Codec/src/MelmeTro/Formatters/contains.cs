/*
 * Formatter that tests whether the attribute value contains the first parameter, and returns a
 * caller-chosen string for each outcome. Info describes the parameters as markup, and Format does
 * the test.
 */
using System;

namespace MelmeTro.Formatters
{

  public partial class contains : SingleValueNotNullFormatter, MIRORELFormatter
  {
    public string Info()
    {
      return "<mirorel:info title='[rss:attr | "+this.GetType().Name + @"(value[, ifcontains][, ifnotcontains])]' desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to find from the attribute value.' required='true' /><input name='ifcontains'    desc='The optional value returned if the attribute value contains the parameter value.' default='true'  /><input name='ifnotcontains' desc='The optional value returned if the attribute value does not contain the parameter value.' default='false' /><output desc='The string true/false or ifcontains/ifnotcontains as described.'/></mirorel:info>";
    }

    public override string Format(string aval, string[] param)
    {
      string ifcontains = "true", ifnotcontains = "false";
      // The search string is required. The second and third parameters replace the default results
      // "true" and "false".
      if (param.Length < 1)
        throw new MIRORELException(this.GetType().Name,"You must set at least one parameter.");
      if (param.Length > 1)
        ifcontains = param[1];
      if (param.Length > 2)
        ifnotcontains = param[2];

      // For "invoice-42" with ("42", "yes", "no"), IndexOf finds 8, so "yes" is returned. An empty
      // search string always matches at 0.
      return (aval.IndexOf(param[0]) >= 0) ? ifcontains : ifnotcontains;
    }
  }

}
