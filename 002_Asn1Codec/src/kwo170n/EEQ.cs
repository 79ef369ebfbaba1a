namespace kwo170n
{
  public interface EEQ
  {
    void WG(nSg value);
  }
}
