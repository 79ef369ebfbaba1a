/*
 * Receives a batch of IScriptItem values; EBk.f takes an implementation as its callback argument.
 */
namespace kwo170n
{
  public interface EQZ
  {
    void e(IScriptItem[] items);
  }
}
