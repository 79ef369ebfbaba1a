/*
 * Two small enums whose members run consecutively from zero.
 */
namespace kwo170n
{
  public enum OrderDirection
  {
    r = 0,
    C = 1,
  }

  public enum AlterTableActionKind
  {
    y = 0,
    u = 1,
    B = 2,
    E = 3,
    l = 4,
  }
}
