/*
 * Holds protocol version strings as constants; the private constructor blocks instances.
 */
namespace Asn1Codec
{
  internal sealed class ProtocolVersions
  {
    public const string Version11 = "1.1";
    public const string Version10 = "1.0";
    private ProtocolVersions() { }
  }
}
