/*
 * Holds a value string and a prefix string in inherited fields, plus a selected flag kept in the
 * inherited IsReadOnly field, and serves as an entry in a node's attribute list. Equality against
 * a string and case-insensitive matching both test the value, and ToString renders the prefix and
 * the quoted value.
 */
namespace Asn1Codec
{
  internal sealed partial class NameValueAttribute : ProtocolBase
  {
      public NameValueAttribute() : this("", "")
      {
      }

      public NameValueAttribute(string value, string prefix)
      {
        Endpoint = value;
        Host = prefix;
      }

      public string GetValue()
      {
        return Endpoint;
      }
      public string GetProductLabel()
      {
        return Host;
      }
      public bool IsSelected()
      {
        return IsReadOnly;
      }
      public void SetValue(string newVal)
      {
        Endpoint = newVal;
      }
      public void SetPrefixValue(string newVal)
      {
        Host = newVal;
      }
      public void SetSelected(bool newVal)
      {
        IsReadOnly = newVal;
      }


      public override bool Equals(object obj)
      {
        // For a string argument both branches compare it with the value, because adding the same
        // Host prefix to both sides of the first test cancels out. Other objects fall back to the
        // base comparison.
        if (obj is string)
        {
          string strMatch = (string)obj;
          if (strMatch.IndexOf(':') > 0)
            return ((Host + ":" + strMatch) == (Host + ":" + Endpoint));
          else
            return (strMatch.Equals(Endpoint));
        }
        return (base.Equals(obj));
      }

      public override int GetHashCode()
      {
        return base.GetHashCode();
      }

      public override string ToString()
      {
        // With Host "p" and value "v" the result is :p="v", and with an empty Host it is ="v".
        TextBuilder strAttribute = new TextBuilder();
        strAttribute.Append("");
        if (Host != "")
        {
          strAttribute.Append(":" + Host);
        }

        strAttribute.Append("=\"" + Endpoint + "\"");
        return strAttribute.ToString();
      }

      public override object Clone()
      {
        // A shallow copy is enough here because every field the class sets is a string or a bool.
        return MemberwiseClone();
      }
      public bool IsMatch(string name)
      {
        return PemEncodingHelper.EqualsIgnoreCase(Endpoint, name);
      }
    }
}
