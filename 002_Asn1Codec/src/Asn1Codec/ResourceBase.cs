/*
 * Declares a public single lookup that returns a string for a key and a language.
 */
namespace Asn1Codec
{
  public interface ResourceBase
  {
    string GetLocalizedString (string key, string language);
  }
}
