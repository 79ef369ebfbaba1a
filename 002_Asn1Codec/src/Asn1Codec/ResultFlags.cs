/*
 * Declares a public flags enum whose members are powers of two, so they combine bitwise; for
 * example, 3 means HasRows together with HasSchema.
 */
using System;

namespace Asn1Codec
{
  [Flags]
  public enum ResultFlags
  {
    None = 0,
    HasRows = 1,
    HasSchema = 2,
    HasOutput = 4,
    HasErrors = 8
  }
}
