/*
 * Eight consecutive states numbered from 0 to 7.
 */
namespace kwo170n
{
  internal enum ProcessState
  {
    State0 = 0,
    State1 = 1,
    State2 = 2,
    State3 = 3,
    State4 = 4,
    State5 = 5,
    State6 = 6,
    State7 = 7,
  }
}
