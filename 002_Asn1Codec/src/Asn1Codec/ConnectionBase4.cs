/*
 * Declares a public one-member logging contract; ILogSource.Log takes the same message-then-level
 * parameters.
 */
namespace Asn1Codec
{
  public interface ConnectionBase4
  {
    void LogMessage (string message, int level);
  }
}
