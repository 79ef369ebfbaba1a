/*
 * EdF has two members, 0 and 1; Edk has fifteen, numbered 0 through 14.
 */
namespace kwo170n
{
  public enum EdF
  {
    b = 0,
    a = 1,
  }

  public enum Edk
  {
    x = 0,
    y = 1,
    k = 2,
    F = 3,
    s = 4,
    P = 5,
    n = 6,
    U = 7,
    q = 8,
    t = 9,
    W = 10,
    a = 11,
    j = 12,
    o = 13,
    R = 14,
  }
}
