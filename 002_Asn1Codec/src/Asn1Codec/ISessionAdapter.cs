/*
 * Declares an internal string-keyed session contract to list keys, get a value and set a value;
 * WebContext.GetSession returns it.
 */
namespace Asn1Codec
{
  internal interface ISessionAdapter
  {
    string[] GetSessionKeys ();

    string GetSessionValue (string key);

    void SetSessionValue(string key, string value);
  }
}
