/*
 * Returns the largest number among the values json_sum.GetValues selects for the given path,
 * formatted by StringUtil.FormatDouble. Null and empty entries are skipped, and a found flag tells
 * an empty selection, which returns null, apart from a real maximum.
 */
using MelmeTro;
using System;
using Asn1Codec;

namespace MelmeTro.Formatters
{
  public partial class json_max : function, MIRORELFormatter
  {
    public String Info()
    {
      return "<mirorel:info title='JSON_MAX(json, jsonpath)' " +
        "desc='Get the maximum value in json according to the JSONPath expression. Return value is numeric or null.'>" +
        "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
        "<input name='json' desc='The JSON document to compute.' required='true'/>" +
        "<input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/>" +
        "<output desc='Get the maximum value in json according to the JSONPath expression. Return value is numeric or null.' " +
        "xsi:type='string'/>" +
        "</mirorel:info>";
    }

    public override string Format(string[] param)
    {
      if (param.Length < 1)
      {
        throw MessageFactory.CreateException("JSON_MAX", "You must set at least one parameter.", new object[0]);
      }
      if (param[0] == null)
      {
        return null;
      }
      // With no values selected, null is returned.
      ObjectStack2 values = json_sum.GetValues(param);

      // Starting at Double.MinValue lets any larger value win the first comparison; for "3", ""
      // and "7" the result is the formatted 7.
      double max = Double.MinValue;
      bool found = false;
      foreach (object numbor in values)
      {
        string s = (string)numbor;
        if (!StringUtil.IsNullOrEmpty(s))
        {
          try
          {
            // Any exception from the conversion is rethrown as a LocalizedException that names the
            // value.
            double v = StringUtil.ToDouble(s, 0d);
            found = true;
            if (v > max)
            {
              max = v;
            }
          }
          catch (Exception e)
          {
            throw new LocalizedException("The value " + numbor + " is not a numeric.");
          }
        }
      }
      return found ? StringUtil.FormatDouble(max) : null;
    }
  }
}
