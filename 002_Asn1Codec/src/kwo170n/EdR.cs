/*
 * EdR declares five members with consecutive values from 0 to 4.
 */
namespace kwo170n
{
  public enum EdR
  {
    f = 0,
    l = 1,
    K = 2,
    E = 3,
    t = 4,
  }
}
