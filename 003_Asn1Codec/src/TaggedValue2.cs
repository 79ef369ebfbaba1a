/*
 * Holds two texts, a label and a count, formats them as a quoted display value, and defines
 * equality by the second text and the count only.
 */
using System;
using System.Net;
using nsoftware.core;

namespace Asn1Codec
{
  /// <summary>
  /// A pair of texts with a label and a count.
  /// </summary>
  internal sealed class TaggedValue2 : ConnectionBase {
    public const int ModeNone = 0;
    public const int ModeSimple = 1;
    public const int ModeFull = 2;
    string labelText;
    PgpVerifier.ArmorHeader header;

    public TaggedValue2() : this("", "", "", 0) { }

    public TaggedValue2(string s) : this("", s, "", 0) { }

    public TaggedValue2(string s, int n) : this("", s, "", n) { }

    /// <summary>
    /// All shorter constructors chain here, passing empty texts and a zero count for the missing
    /// arguments; the first assignments are then overwritten by the arguments.
    /// </summary>
    public TaggedValue2(string text, string secondText, string label, int count)
    {
      header = new PgpVerifier.ArmorHeader();
      
      header.X = "";
      header.F = "";
      labelText = "";
      int zero = 0;
      header.j = zero;

      header.X = text;
      header.F = secondText;
      labelText = label;
      header.j = count;
    }

    public string GetText() {
      string s = header.X;
      return s;
    }

    public string GetSecondText() {
      string s = header.F;
      return s;
    }

    public string GetLabelText() {
      string s = labelText;
      return s;
    }

    public int GetCount()
    {
      int count = header.j;
      return count;
    }

    public void SetText(string s) {
      TaggedValue2 self = this;
      string value = s;
      self.header.X = value;
    }

    public void SetSecondText(string s)
    {
      TaggedValue2 self = this;
      string value = s;
      self.header.F = value;
    }

    public void SetLabelText(string s)
    {
      labelText = s;
    }

    public void SetCount(int n)
    {
      TaggedValue2 self = this;
      int value = n;
      self.header.j = value;
    }

    /// <summary>
    /// Builds "text" &lt;second text&gt;, or only the second text when there is no text.
    /// </summary>
    /// <returns></returns>
    public string BuildDisplayValue()
    {
      // With text 'Team' and second text 't1' this returns "Team" <t1>; when the check on the text
      // fails, only 't1' is returned, without quotes or brackets.
      Object obj;

      if (StringLengthHelper.J(header.X, 297, 266) > 0)
      {
        String[] parts = new String[5];
        parts[0] = "\"";
        parts[1] = header.X;
        parts[2] = "\" <";
        parts[3] = header.F;
        parts[4] = ">";
        obj = NamespaceXmlWriter.JoinStrings(parts, 587, 'ș');
      }
      else
      {
        obj = header.F;
      }
      return (String)obj;
    }

    /// <summary>
    /// Text and label play no part, so two values that differ only there are equal; the second text
    /// is compared through XmlName.AreEqual and the count exactly.
    /// </summary>
    public override bool Equals(Object obj)
    {
      bool flag;
      if (obj is TaggedValue2)
      {
        TaggedValue2 other = (TaggedValue2)obj;
        flag = XmlName.AreEqual(header.F, other.GetSecondText(), 30, 105) && header.j == other.GetCount();
      }
      else
      {
        flag = false;
      }
      return flag;
    }

    public override int GetHashCode()
    {
      // The hash uses only the count, which Equals compares exactly, so equal instances hash alike.
      return header.j;
    }

    public override object Clone() {
			object o = MemberwiseClone();
			return o;
		}

    /// <summary>
    /// Sets WebRequest.Timeout, which is in milliseconds; the type parameter lets any WebRequest
    /// subclass be passed without a cast.
    /// </summary>
    internal static void ApplyTimeout<T0>(T0 request, int timeout, int key1, short key2) where T0 : WebRequest
    {
      request.Timeout = timeout;
    }
  }
}
