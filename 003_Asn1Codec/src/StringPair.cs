/*
 * Holds a mutable pair of key and value strings, and Clone returns a shallow memberwise copy.
 */
namespace Asn1Codec {
  /// <summary>
  ///  This type defines the StringPair Structure.
  /// </summary>
  internal sealed class StringPair : ConnectionBase {
    internal string Key;
    internal string Value;
    /// <summary>
    /// The parameterless form starts both strings empty rather than null.
    /// </summary>
    public StringPair() : this("", "") {}

    public StringPair(string pKey, string pValue) {
      Key = pKey;
      Value = pValue;
    }

    public string GetKey() {
      return Key;
    }

    public string GetValue() {
      return Value;
    }

    public void SetKey(string pKey) {
      Key = pKey;
    }

    public void SetValue(string pValue) {
      Value = pValue;
    }

    public override object Clone() {
      return MemberwiseClone();
    }
  }
}
