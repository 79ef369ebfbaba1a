/*
 * Implements JSON_SUM and provides ExtractValues, the path-based value selector that JSON_MAX and
 * JSON_MIN also call. ExtractValues splits a JSONPath with an optional bracket range into a parent
 * selector, a child range and a suffix. It then reads each chosen child's text from a streaming
 * JsonReader. Evaluate adds those texts as doubles.
 */
using System;

namespace SqlFunctions {


///<summary>This will return the sum of items.</summary>
internal class JsonSumFunction2 : FunctionBase, RssFormatterBase {

 public string Info() {
  string metadata = "<mirorel:info title='JSON_SUM(json, jsonpath)' desc='Compute the summary value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Compute the summary value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
  return metadata;
 }

 public override string Evaluate( string[] array) {
  string result;
  if (array.Length < 1) {
   throw ErrorMessages2.CreateException( "JSON_SUM", "You must set at least one parameter.", new object[0]);
  }
  if (array[0] == null) {
   result = null;
  } else {
   ObjectList values = ExtractValues( array);
   // An empty selection sums to 0.0.
   double num = 0.0;
   foreach (object current in values) {
    string text = (string)current;
    try {
     // Unlike max and min, null or empty entries are not skipped here; they go to ParseDouble with
     // a 0.0 fallback.
     num += Utilities.ParseDouble( text, 0.0);
    } catch (Exception) {
     throw new LocalizedFailure( "The value " + current + " is not a numeric.");
    }
   }
   result = Utilities.DoubleToString( num);
  }
  return result;
 }

 /// <summary>
 /// Returns the selected values in child order, with null for a child that lacks the suffix node.
 /// Example: 'items[1..3].price' gives prefix '/json/items/', range 1 to 3 and suffix '/price',
 /// then selects '/json/items/[n]/price' for each n in that range.
 /// </summary>
 public static ObjectList ExtractValues( string[] array) {
  try {
   string value = array[0];
   string text = "";
   if (array.Length >= 2) {
    text = array[1];
   }
   bool flag = false;
   // A path without a leading slash sets flag. flag is passed to SetOneBased and makes the loop
   // number children from 0 instead of 1.
   if (!text.StartsWith( "/")) {
    flag = true;
   }
   if (text.StartsWith( "$")) {
    text = StringUtil.Substring( text, 1);
   }
   TextBuilder prefix = new TextBuilder();
   TextBuilder suffix = new TextBuilder();
   string text2 = "";
   prefix.Append( "/json/");
   int num = text.IndexOf( "[");
   int num2 = text.IndexOf( "]");
   // The part before the bracket, with dots turned into slashes, names the parent whose children
   // are enumerated. Without a bracket pair, the whole path is used.
   string text3 = (num != -1 && num2 != -1 ? StringUtil.Substring( text, 0, num) : text).Replace( '.', '/');
   prefix.Append( text3);
   if (!text3.EndsWith( "/") && text3.Length > 0) {
    prefix.Append( "/");
   }
   if (num != -1 && num2 != -1) {
    string text4 = StringUtil.Substring( text, num2 + 1).Replace( '.', '/');
    if (!text4.StartsWith( "/") && text4.Length > 0) {
     suffix.Append( "/");
    }
    suffix.Append( text4);
    text2 = StringUtil.Substring( text, num + 1, num2);
   }
   bool flag2 = false;
   bool flag3 = false;
   int num3 = -1;
   int num4 = -1;
   try {
    // Bracket text 'a..b' is a range, 'x' or no bracket selects every child, and a single number
    // selects one child. In the loop, a num4 of -1 leaves the range open above, and a num3 of -1
    // admits every index from the bottom.
    if (text2.Length > 0) {
     int num5 = text2.IndexOf( "..");
     if (num5 > -1) {
      flag3 = true;
      string text5 = StringUtil.Substring( text2, 0, num5);
      num3 = Utilities.ParseInt( text5, -1);
      string text6 = StringUtil.Substring( text2, num5 + 2);
      num4 = Utilities.ParseInt( text6, -1);
     } else if (StringUtil.EqualsIgnoreCase( text2, "x")) {
      flag2 = true;
     } else {
      num3 = Utilities.ParseInt( text2, -1);
     }
    } else {
     flag2 = true;
    }
   } catch (NamedException e) {
    throw new LocalizedFailure( "Invalid path : " + text + ", " + ErrorFormatter.GetMessage( e));
   }
   JsonReader reader = new JsonReader( null, new object());
   reader.SetStreaming( true);
   reader.AppendInput( value);
   reader.SetOneBased( flag);
   ObjectList values = new ObjectList();
   JsonNode2 root = reader.SelectNode( prefix.ToString());
   if (root != null) {
    int count = root.GetChildCount();
    for (int i = 0; i < count; i++) {
     // num6 is the index written into the selector and compared with the range.
     int num6 = flag ? i : i + 1;
     bool flag4 = false;
     if (flag3) {
      if (num6 >= num3 && (num6 <= num4 || num4 == -1)) {
       flag4 = true;
      }
     } else if (flag2) {
      flag4 = true;
     } else if (num6 == num3) {
      flag4 = true;
     }
     if (flag4) {
      string value2 = null;
      JsonNode2 node = reader.SelectNode( string.Concat( prefix.ToString(), "[", num6, "]", suffix.ToString()));
      if (node != null) {
       value2 = node.GetText();
      }
      values.Add( value2);
     }
    }
   }
   return values;
  } catch (Exception e) {
   throw new LocalizedFailure( ErrorFormatter.GetMessage( e));
  }
 }

}
}
