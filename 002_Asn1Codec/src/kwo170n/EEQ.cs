namespace kwo170n
{
  public interface EEQ
  {
    void WG(EvdeFen.Sql.ISqlQueryVisitor value);
  }
}
