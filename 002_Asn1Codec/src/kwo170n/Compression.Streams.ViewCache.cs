/*
 * Two comparer interfaces, each testing two values of one type for equality.
 */
namespace kwo170n
{
  internal interface IItemComparer
  {
    bool AreEqual(ERj left, ERj right);
  }

  internal interface INodeComparer
  {
    bool AreEqual(StatementTable left, StatementTable right);
  }
}
