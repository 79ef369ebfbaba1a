/*
 * Chooses how the result cursor is produced: the path f() when d is not 1 and y() holds,
 * otherwise, or when f() fails, the direct path Wh().
 */
using System;
using System.Collections;
using System.Web.Compilation;

namespace kwo170n
{
  internal sealed class nQT : nQk
  {
    protected internal override IResultCursor td()
    {
      if (this.d != 1L && this.y())
      {
        try
        {
          return (IResultCursor)this.f();
        }
        catch (Exception ex)
        {
          // The failure is logged at level 1 and swallowed, so the query still runs through Wh().
          this.A.et(ProviderLogMessages.E("Cache failed: {0}", new object[] { StringTools.FK(ex) }), 1);
        }
      }
      return (IResultCursor)this.Wh();
    }

    protected internal override IResultCursor tl(IResultCursor y)
    {
      object obj;
      obj = (IResultCursor)y;

      return obj as IResultCursor;
    }

    internal static IList M(int seed, short salt)
    {
      return (IList)BuildManager.CodeAssemblies;
    }
  }
}
