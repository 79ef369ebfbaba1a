/*
 * Declares a public single check that takes a MIRORELContext and an object array of arguments.
 */
namespace Asn1Codec
{
  public interface LicenseHandler
  {
    void LicenseCheck(MelmeTro.MIRORELContext context, object[] args);
  }
}
