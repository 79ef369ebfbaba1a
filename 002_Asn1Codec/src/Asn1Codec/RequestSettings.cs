/*
 * A plain holder of string fields with no behaviour. Search and Get keep the result of
 * SwapProxySettings in one and pass it back to RestoreProxySettings.
 */
using System; using System.Collections;
using MelmeTro; using MelmeTro.includes;
using System.Security;

namespace Asn1Codec {
   public class RequestSettings {
      public String Domain;
      public String Folder;
      public String Name;

      public String Title;
      public String Uri;
      public String Format;
      public String Template;
      public String Locale;

      public RequestSettings() {}
   }
}
