/*
 * Provides a shared table of message translations and static helpers that format messages or build
 * exceptions through LocalizationContext, always using the single Instance.
 */
using MelmeTro;

namespace Asn1Codec {
  public class LocalizedMessages : ResourceBase {

    public static string FormatMessage(string key, params object[] args) {
      return LocalizationContext.GetLocalizedMessage(LocalizedMessages.Instance, key, args);
    }

    public static MIRORELException CreateException(string code, string key, params object[] args) {
      return LocalizationContext.CreateException(LocalizedMessages.Instance, code, key, args);
    }

    public string GetLocalizedString(string language, string text) {
      var result = text;
      // Translation applies only when language equals LocalizationContext.FallbackLanguage and the
      // text is a table key; otherwise the text comes back unchanged.
      if (MelmeTro.unauth_rst.StringsEqual<string, string>(language, LocalizationContext.FallbackLanguage, 145, 236)) {
        var translated = this.table.Values.Get2(text);
        if (translated != null) {
          result = translated;
        }
      }
      return result;
    }

    protected internal LocalizedMessages() {
      table = new DefaultCodeBuilder.ValueHolder();
      table.Values = new TypedHashtable<string, string>();
      // Keys must match the message text exactly.
      table.Values.Put("The url must begin with http:// or https://", "URLは http:// または https:// から始まる必要があります。");
    }

    public static LocalizedMessages Instance = new LocalizedMessages();
    private DefaultCodeBuilder.ValueHolder table;
  }
}
