/*
 * Declares a public contract with a single parameterless Release member that returns nothing.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface IReleasable
  {
    void Release ();
  }
}
