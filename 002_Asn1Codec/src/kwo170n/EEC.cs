/*
 * EEC has twenty-two members numbered 0 to 21 and JoinKind eight numbered 0 to 7; an int cast
 * outside those ranges yields an unnamed value.
 */
namespace kwo170n
{
  public enum EEC
  {
    J = 0,
    i = 1,
    P = 2,
    C = 3,
    H = 4,
    t = 5,
    E = 6,
    g = 7,
    l = 8,
    k = 9,
    F = 10,
    X = 11,
    n = 12,
    D = 13,
    a = 14,
    R = 15,
    Y = 16,
    u = 17,
    o = 18,
    v = 19,
    q = 20,
    W = 21,
  }

  public enum JoinKind
  {
    m = 0,
    W = 1,
    r = 2,
    a = 3,
    o = 4,
    i = 5,
    t = 6,
    X = 7,
  }
}
