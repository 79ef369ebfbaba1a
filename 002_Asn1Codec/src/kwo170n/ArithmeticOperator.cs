/*
 * ArithmeticOperator has six consecutive members from zero; BooleanOperator has three.
 */
namespace kwo170n
{
  public enum ArithmeticOperator
  {
    o = 0,
    W = 1,
    r = 2,
    h = 3,
    D = 4,
    e = 5,
  }

  public enum BooleanOperator
  {
    j = 0,
    t = 1,
    M = 2,
  }
}
