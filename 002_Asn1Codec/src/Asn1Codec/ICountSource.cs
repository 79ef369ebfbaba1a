/*
 * Declares a public contract with one parameterless getter that returns an int.
 */
namespace Asn1Codec
{
  public interface ICountSource
  {
    int GetCount ();
  }
}
