/*
 * Sends an error notification by email and to the Windows event log, depending on stored settings.
 * Exec reads the settings item from GetSettingsItem and filters the error code against a comma
 * list through IsSkipNotify. It then calls appSendEmail synchronously and sysWriteEventLog
 * asynchronously, and errors are logged rather than rethrown.
 */
using System;
using MelmeTro;
using MelmeTro.ApiOps;
using Asn1Codec;

namespace MelmeTro.AppOps
{
  public partial class Notify
  : MIRORELOperation
  {
    public string Info() {
      return @"<mirorel:info desc='Sends notifications.'>  <input name='Subject' description='The subject to send.'/>  <input name='Code' description='The error code.'/>  <input name='Message' description='The message to send.' required='true'/></mirorel:info>";
    }

    public void Exec(MIRORELContext context) {
      // With connect mode on and a license below standard, the call only logs at debug level and
      // returns before reading any settings.
      if (ServerBootstrap.IsConnectEnabled() && !LicenseManager.IsStandardOrAbove()) {
        ((MIRORELLogService)context.GetService("log.service")).Log("debug", "This license does not support email notifications. Please contact sales@vendor.example to attain a license that enables automated email notifications.");
        return;
      }
      try {
        MIRORELItem item = Notify.GetSettingsItem(context);
        // IsSkipNotify returns true when the code is not listed, so this body runs for codes that
        // should be notified.
        if (IsSkipNotify(context.GetInput("code"), item.GetAttr("NotifySkipErrorCodes"))) {
          if (StringUtil.rg(item.GetAttr("NotifyEmail"), false)) {
            context.Call("appSendEmail", context.GetInputItem());
          }

          if (StringUtil.rg(item.GetAttr("NotifyWindowsEvent"), false)) {
            MIRORELItem log = context.CreateItem();
            log.SetAttr("log", "APPLICATION");
            log.SetAttr("src", "WelviVel");
            log.SetAttr("sev", "e");
            log.SetAttr("msg", context.GetInput("message"));
            // The event log write is started without waiting. Log name, source and severity are
            // fixed values; only the message comes from the input.
            context.CallAsync("sysWriteEventLog", log);
          }
        }
      } catch (System.Exception ex) {
        MIRORELLogService logger = (MIRORELLogService)context.GetService("log.service");
        logger.LogError(ex);
      }
    }

    /// <summary>
    /// Reads the portGetProfile feed for the type input in connect mode, and the appSettings feed
    /// otherwise, then returns the first item. An empty result array throws, and Exec catches and
    /// logs that exception.
    /// </summary>
    public static MIRORELItem GetSettingsItem(MIRORELContext context){
      object results = null;
      if(ServerBootstrap.IsConnectEnabled()){
        MIRORELItem request = context.CreateItem();
        request.SetAttr("type", StringUtil.rj(context.GetInput("type"), "Application"));
        results = context.GetFeed("portGetProfile", request);
      }
      else{
        results = context.GetFeed("appSettings", context.CreateItem());
      }
      return ((MIRORELItem[])results)[0];
    }
    
    /// <summary>
    /// Returns false when code equals an entry of the comma list. A null list means 401,403, so
    /// code 403 with no setting gives false and sends nothing, while code 500 gives true.
    /// </summary>
    private static bool IsSkipNotify(string code, string value) {
      if (value == null)
      {
        value = "401,403";
      }
      if (!StringUtil.aR(code) && !StringUtil.aR(value)) {
        string[] skips = StringUtil.Fx(value, ',');
        if (skips != null)
          for (int i = 0; i < skips.Length; i++) {
            if (StringUtil.rP(code, skips[i])) {
              return false;
            }
          }
      }
      return true;
    }

  }
}
