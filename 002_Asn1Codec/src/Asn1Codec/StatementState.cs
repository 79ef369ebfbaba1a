/*
 * Declares a public five-value enum numbered implicitly from 0 (Unprepared) to 4 (Closed) in
 * declaration order.
 */
namespace Asn1Codec
{
  public enum StatementState
  {
    Unprepared,
    Prepared,
    Executing,
    Executed,
    Closed
  }
}
