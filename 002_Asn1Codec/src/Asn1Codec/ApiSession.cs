/*
 * Declares a public contract whose reads return string-to-string tables by name, with LoadFiltered
 * adding a bool flag, and whose Update, Add and Remove each address one entry by section and key.
 */
namespace Asn1Codec
{
  public interface ApiSession
  {
    long GetLength();

    void Open();

    void Close();

    TypedHashtable<string, string> Load(string name);

    TypedHashtable<string, string> LoadFiltered(string name, bool filter);

    void Update(string section, string key, string value);

    void Add(string section, string key, string value);

    void Remove(string section, string key);
  }
}
