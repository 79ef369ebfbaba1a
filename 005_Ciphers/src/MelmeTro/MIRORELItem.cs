using System.Collections;

namespace MelmeTro
{
  /// <summary>An item of a feed: named attributes, each with one or more values. Asn1Codec.AttributeItem implements it.</summary>
  public interface MIRORELItem
  {
    void SetRawValues(bool value);
    void AppendAttr(string name, string value);
    void SetAttrValues(string name, ArrayList values);
    void ClearAllAttrs();
    void ClearAttrs(string prefix);
    void CopyFrom(MIRORELItem item);
    int GetAttrIndex(string name);
    string GetAttr(string name);
    string GetAttr(string name, int index);
    string GetAttr(int index);
    string GetAttr(int index, int valueIndex);
    int GetAttrCount(string name);
    int GetAttrCount(int index);
    string GetNamespace(string alias);
    bool IsWritable();
    string[] ListAttrs();
    string[] ListAttrs(string prefix);
    void SetAttr(string name, string value);
    void SetAttr(string name, string value, int index);
    void SetAttr(int index, string value);
    void SetAttr(int index, string value, int valueIndex);
    void SetPrefix(string prefix);
    void SetNamespace(string ns, string alias);
    void SetWritable(bool writable);
    void UseVectorItem(bool value);
    bool IsVectorItem();
    Hashtable GetKeyIndex();
    void SetKeyIndex(Hashtable index);
    ArrayList GetValues();
    void SetValues(ArrayList values);
  }
}
