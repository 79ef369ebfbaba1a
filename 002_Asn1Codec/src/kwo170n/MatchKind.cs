/*
 * Four consecutive members from 0 to 3; INodeResolver.Matches takes one as its kind argument.
 */
namespace kwo170n
{
  internal enum MatchKind
  {
    Kind0 = 0,
    Kind1 = 1,
    Kind2 = 2,
    Kind3 = 3,
  }
}
