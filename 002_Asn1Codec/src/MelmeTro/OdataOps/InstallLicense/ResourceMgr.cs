/*
 * Translates service error messages by looking up the English default text in a fixed Japanese
 * table. A translation is used only when the requested code equals ResourceMgrExtensions.Language;
 * any other code or unknown message returns the default unchanged. The static helpers route
 * formatting and exception building through the shared Instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using MelmeTro;
using MelmeTro.OdataOps.InstallLicenseResources;

namespace MelmeTro.OdataOps.InstallLicenseResources {
  /// <summary>
  /// Does best-effort attempt to localize service messages.
  /// Returns the supplied defaultMessage if unable to localize.  
  /// </summary>
  internal sealed class ResourceMgr: IResourceMgr {
    public static  ResourceMgr Instance = new ResourceMgr();

    private class Localization {
      public  Localization() {
        Map = new Dictionary<string, string>();
          // Keys are the exact English templates, including placeholders, so any change to a
          // caller's message text stops its translation from matching.
          Map[@"The inputs could not be processed. An invalid attribute name '{0}' was used."] = @"入力値は処理できませんでした。無効な属性名'{0}'が使用されました。";
          Map[@"The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}."] = @"操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}";
          Map[@"The operation {0} expects a single value for the attribute {1}. More than one value was provided."] = @"操作{0}は、属性{1}のために1つのみの値を必要とします。1つ以上の値が指定されました。";
          Map[@"The attribute {0} is required by {1}."] = @"{1}は、属性{0}を必要とします。";
          // This key differs from the earlier one only by the apostrophe after {1}; both spellings
          // map to the same translation.
          Map[@"The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}."] = @"操作{0}は、属性{1}のために以下のいずれかを必要とします。有効値:{2}";
          Map[@"At least one attribute matching {0} is required to call the operation {1}."] = @"操作{1}を呼び出すには、{0}に一致する最低1つの属性が必要です。";
          Map[@"Trying to access an array as a value. Please use name# to get the count, or name#1 to reference a value."] = @"値として配列にアクセスしようとしています。カウントを取得するにはname#を使用し、または値を参照するにはname#1を使用してください。";
          Map[@"Trying to access the value of an attribute that does not exist."] = @"存在していない属性の値にアクセスしようとしています。";
      }
      public Dictionary<string, string> Map;
    }
    private Localization localization = new Localization();
      
    public string GetLocalizedString(string code, string defaultMessage) {
      string os = defaultMessage;
      // Both conditions must hold; for example a matching message with a different code keeps the
      // English text.
      if (String.Equals(code, ResourceMgrExtensions.Language))
      if (localization.Map.ContainsKey(defaultMessage))
          os = localization.Map[defaultMessage];
        
      return os;
    }

    public static string GetString(string defaultMessage, params object[] args) {
      return ResourceMgrExtensions.GetString(ResourceMgr.Instance, defaultMessage, args);
    }

    public static Exception BuildException(string defaultMessage, string code, params object[] args) {
      return ResourceMgrExtensions.BuildException(ResourceMgr.Instance, defaultMessage, code, args);
    }  
  }  
}
