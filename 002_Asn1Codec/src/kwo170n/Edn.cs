/*
 * Edn has four consecutive members numbered from 0 to 3.
 */
namespace kwo170n
{
  public enum Edn
  {
    K = 0,
    H = 1,
    c = 2,
    Y = 3,
  }
}
