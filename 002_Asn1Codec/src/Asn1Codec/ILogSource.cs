/*
 * Declares a public one-member log contract; ConnectionBase4.LogMessage takes the same message and
 * level.
 */
namespace Asn1Codec
{
  public interface ILogSource
  {
    void Log(string message, int level);
  }
}
