/*
 * Declares one member, WG, whose only parameter is an ISqlQueryVisitor.
 */
namespace kwo170n
{
  public interface ISqlVisitable
  {
    void WG(EvdeFen.Sql.ISqlQueryVisitor value);
  }
}
