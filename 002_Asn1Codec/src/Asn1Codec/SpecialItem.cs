/*
 * Declares a public named-property contract: get, set (which returns a string), list names, and
 * read a connection key.
 */
namespace Asn1Codec
{
  public interface SpecialItem
  {
    string GetProperty (string name);

    string SetProperty (string name, string value);

    string[] GetPropertyNames ();

    string GetConnectionKey ();
  }
}
