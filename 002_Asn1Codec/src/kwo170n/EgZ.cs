/*
 * SqlLiteralKind has seven members 0 to 6 and EgZ twenty-six members 0 to 25, its first seven
 * matching SqlLiteralKind by name and value, though the two types still need casts; INodeResolver
 * maps and tests StatementTable nodes.
 */
namespace kwo170n
{
  public enum SqlLiteralKind
  {
    x = 0,
    y = 1,
    k = 2,
    F = 3,
    s = 4,
    P = 5,
    n = 6,
  }

  public enum EgZ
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
    L = 15,
    I = 16,
    G = 17,
    h = 18,
    C = 19,
    d = 20,
    e = 21,
    V = 22,
    m = 23,
    B = 24,
    z = 25,
  }

  internal interface INodeResolver
  {
    StatementTable Resolve(StatementTable node);
    bool Matches(StatementTable node, MatchKind kind);
  }
}
