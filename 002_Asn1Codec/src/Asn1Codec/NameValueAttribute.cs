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
        string str = Endpoint;    
        return (str);
      }
      public string GetProductLabel()
      {
        string str = Host;    
        return (str);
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
        int hash = base.GetHashCode();
        return (hash);
      }

      public override string ToString()
      {
        TextBuilder strAttribute = new TextBuilder();
        strAttribute.Append("");
        if (Host != "")
        {
          strAttribute.Append(":" + Host);
        }

        strAttribute.Append("=\"" + Endpoint + "\"");
        string result = strAttribute.ToString();
        return (result);
      }

      public override object Clone()
      {
        object clone = MemberwiseClone();
        return (clone);
      }
      public bool IsMatch(string name)
      {
        bool bMatch = PemEncodingHelper.EqualsIgnoreCase(Endpoint, name);
        return (bMatch);
      }
    }
}
