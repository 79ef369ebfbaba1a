/*
 * Phase has five consecutive members 0 to 4; EBk's f registers an EQZ for a name and context item,
 * while K returns items for them.
 */
using System.ComponentModel;

namespace kwo170n
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum Phase
  {
    Phase0 = 0,
    Phase1 = 1,
    Phase2 = 2,
    Phase3 = 3,
    Phase4 = 4,
  }

  public interface EBk
  {
    void f(string name, IScriptItem context, EQZ callback);
    IScriptItem[] K(string name, IScriptItem context);
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum ItemKind
  {
    Kind0 = 0,
    Kind1 = 1,
    Kind2 = 2,
    Kind3 = 3,
    Kind4 = 4,
    /// <summary>
    /// Kind16 follows Kind4, so values 5 through 15 have no name.
    /// </summary>
    Kind16 = 16,
  }
}
