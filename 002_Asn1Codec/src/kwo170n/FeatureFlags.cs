/*
 * FeatureFlags holds seventeen single-bit values from 1 to 65536; beside it sit interfaces EEB and
 * ICopyable and PredicateOperator, numbered 0 to 14.
 */
using System.ComponentModel;

namespace kwo170n
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum FeatureFlags
  {
    Flag1 = 1,
    Flag2 = 2,
    Flag4 = 4,
    Flag8 = 8,
    Flag16 = 16,
    Flag32 = 32,
    Flag64 = 64,
    Flag128 = 128,
    Flag256 = 256,
    Flag512 = 512,
    Flag1024 = 1024,
    Flag2048 = 2048,
    Flag4096 = 4096,
    Flag8192 = 8192,
    Flag16384 = 16384,
    Flag32768 = 32768,
    Flag65536 = 65536,
  }

  public interface EEB
  {
    SqlLiteral x(SqlExpressionNode request);
  }

  public interface ICopyable
  {
    /// <summary>
    /// Returns object, so callers must cast the result to the type they expect.
    /// </summary>
    object nY();
  }

  public enum PredicateOperator
  {
    S = 0,
    W = 1,
    Y = 2,
    F = 3,
    j = 4,
    e = 5,
    M = 6,
    k = 7,
    P = 8,
    t = 9,
    B = 10,
    X = 11,
    D = 12,
    h = 13,
    r = 14,
  }
}
