/*
 * Adds up numeric values picked from a JSON array and returns the total formatted by
 * StringUtil.FormatDouble. GetValues, which json_max and json_min also call, splits the path into
 * an array path, a bracket selector and a rest path. It reads the JSON with a JsonTextReader and
 * finds the array node. For each child the selector accepts, it looks up the child path plus the
 * rest path and collects its text, or null where nothing is found. Format then sums those strings
 * in order.
 */
using System;
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.Formatters
{
  public class json_sum : function, MIRORELFormatter
  {
    public String Info()
    {
      return "<mirorel:info title='JSON_SUM(json, jsonpath)' " +
        "desc='Compute the summary value in json according to the JSONPath expression. Return value is numeric or null.'>" +
        "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
        "<input name='json' desc='The JSON document to compute.' required='true'/>" +
        "<input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/>" +
        "<output desc='Compute the summary value in json according to the JSONPath expression. Return value is numeric or null.' " +
        "xsi:type='string'/>" +
        "</mirorel:info>";
    }

    public override String Format(String[] param)
    {
      if (param.Length < 1)
      {
        throw MessageFactory.CreateException("JSON_SUM", "You must set at least one parameter.", new object[0]);
      }
      if (param[0] == null)
      {
        return null;
      }

      ObjectStack2 values = GetValues(param);
      double sum = 0;
      foreach (object value in values)
      {
        string s = (string)value;
        try
        {
          sum += StringUtil.ToDouble(s, 0d);
        }
        catch (Exception e)
        {
          throw new LocalizedException("The value " + value + " is not a numeric.");
        }
      }
      return StringUtil.FormatDouble(sum);
    }

    /// <summary>
    /// For "items[1..3].price", the array path is "/json/items/", the selector is "1..3" and the
    /// rest is "/price", so element paths look like "/json/items/[1]/price".
    /// </summary>
    public static ObjectStack2 GetValues(String[] param)
    {
      try
      {
        String json = param[0];
        String path = "";
        if (param.Length > 1)
        {
          path = param[1];
        }

        // A path starting with "/" switches to 1-based child numbers (index is i + 1) and turns
        // escaping off on the reader; other paths count from 0.
        bool isJson = false;
        if (path.StartsWith("/"))
        {
          isJson = true;
        }

        if (path.StartsWith("$"))
        {
          path = ByteConverter.SubstringFrom(path, 1);
        }

        TextBuilder sb = new TextBuilder();
        TextBuilder predicate = new TextBuilder();
        String pred = "";
        sb.Append("/json/");
        int pos1 = path.IndexOf("[");
        int pos2 = path.IndexOf("]");
        // Without brackets the whole path is the array path.
        String childPath = (pos1 >= 0 && pos2 >= 0 ? ByteConverter.Substring(path, 0, pos1) : path).Replace('.', '/');
        sb.Append(childPath);
        if (!childPath.EndsWith("/") && childPath.Length > 0)
        {
          sb.Append("/");
        }
        // The text after "]" becomes the rest path, with dots turned into slashes and a leading
        // slash ensured. The text between the brackets becomes the selector.
        if (pos1 >= 0 && pos2 >= 0)
        {
          String restPath = ByteConverter.SubstringFrom(path, pos2 + 1).Replace('.', '/');
          if (!restPath.StartsWith("/") && restPath.Length > 0)
          {
            predicate.Append("/");
          }
          predicate.Append(restPath);
          pred = ByteConverter.Substring(path, pos1 + 1, pos2);
        }

        // Selector forms: "a..b" is an inclusive range in which a missing bound parses to -1, so
        // "..8" starts at the lowest index and "2.." has no end. "x" or no brackets selects every
        // child (edge), and a single number selects one child.
        bool edge = false;
        bool doubleDot = false;
        int arrayBegin = -1;
        int arrayEnd = -1;
        try
        {
          if (pred.Length > 0)
          {
            int dot = pred.IndexOf("..");
            if (dot > -1)
            {
              doubleDot = true;

              String beginStr = ByteConverter.Substring(pred, 0, dot);
              arrayBegin = StringUtil.ParseInt(beginStr, -1);
              String endStr = ByteConverter.SubstringFrom(pred, dot + 2);
              arrayEnd = StringUtil.ParseInt(endStr, -1);
            }
            else
            {
              if (ByteConverter.EqualsOrdinalIgnoreCase(pred, "x"))
              {
                edge = true;
              }
              else
              {
                arrayBegin = StringUtil.ParseInt(pred, -1);
              }
            }
          }
          else
          {
            edge = true;
          }
        }
        catch (MIRORELException e)
        {
          // A selector parse failure is reported with the offending path in the message.
          throw new LocalizedException(String.Concat("Invalid path : ", path, ", ", MimeCodecException.GetExceptionText(e)));
        }

        JsonTextReader jp = new JsonTextReader(null, new object());
        jp.SetUseCustomAwtEventQueue(true);
        jp.AppendText(json);
        jp.SetEscaped(!isJson);
        ObjectStack2 values = new ObjectStack2();
        PathNode3 tnode = jp.FindNode(sb.ToString());
        // If the array path finds no node, the list stays empty.
        if (tnode != null)
        {
          int size = tnode.ChildCount();
          for (int i = 0; i < size; ++i)
          {
            // For "[2..]" on a path without a leading slash and five children, indices 2, 3 and 4
            // match.
            int index = isJson ? i + 1 : i;

            bool matched = false;
            if (doubleDot)
            {
              if (index >= arrayBegin)
              {
                if (index <= arrayEnd || arrayEnd == -1)
                {
                  matched = true;
                }
              }
            }
            else
            {
              if (edge)
              {
                matched = true;
              }
              else
              {
                if (index == arrayBegin)
                {
                  matched = true;
                }
              }
            }

            if (matched)
            {
              String returns = null;

              String newPath = String.Concat(sb.ToString(), "[", index, "]", predicate.ToString());

              PathNode3 node = jp.FindNode(newPath);
              if (node != null)
              {
                returns = node.GetText();
              }
              // Null is added when the element path finds nothing, so each matched child still
              // gets one entry.
              values.Add(returns);
            }
          }
        }
        return values;
      }
      catch (Exception e)
      {
        // Every failure, including the LocalizedException raised above for a bad selector, is
        // wrapped again with only its exception text.
        throw new LocalizedException(MimeCodecException.GetExceptionText(e));
      }
    }
  }
}
