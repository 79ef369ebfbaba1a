namespace kwo170n
{
  public interface EQZ
  {
    void e(nna[] items);
  }
}
