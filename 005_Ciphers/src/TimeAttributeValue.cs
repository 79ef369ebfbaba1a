/*
 * A PairEncoder subtype with no added coding behavior, carrying wrappers that read a DateTime's
 * ticks, render a web control to an HTML writer, and read a web response's LastModified time.
 */
using System;
using System.Net;
using System.Web.UI;

namespace Ciphers {
  sealed class TimeAttributeValue : PairEncoder
  {
    public TimeAttributeValue() { }
    internal static long GetTicks(ref DateTime value, short seedA, short seedB) {
      return value.Ticks;
    }
    internal static void RenderControlTo<T0, T1>(T0 control, T1 writer, short seedA, char seedB) where T0 : Control where T1 : HtmlTextWriter {
      control.RenderControl(writer);
    }
    internal static DateTime GetLastModified<T0>(T0 response, char seedA, int seedB) where T0 : HttpWebResponse {
      return response.LastModified;
    }
  }
}
