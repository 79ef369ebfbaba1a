/*
 * Saves the notification and SMTP settings posted to the saveNotifySettings script. After the
 * shared referer check and frame header, it runs the ../includes/config.rst script and maps every
 * _input value into input. When the posted SMTP password matches the site's password mask, it
 * swaps in the stored _settings.smtppassword. Last, it points the context at a fresh ContextState
 * buffer, builds _settings from that state's text and from input, and restores the earlier buffer
 * in a finally block. All eleven declared inputs are optional.
 */
namespace MelmeTro.src {
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Web.UI;
    using System.Security.Cryptography;
    using System.Net.Mail;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using MelmeTro;
    using MelmeTro.Formatters;
    using Asn1Codec;
    internal sealed class saveNotifySettings_mirorel : KeywordBase, IMirorelPage {
        public saveNotifySettings_mirorel() : 
                base(null, null, null, "*") {
            OperationInfo info = new OperationInfo("saveNotifySettings.mirorel");
            info.SetDefaultRequired(true);
            info.LoadFromString(@"<mirorel:info title=""SaveNotifySettings"" description=""Save notify settings"" treatas=""list"" >
<input name=""NotifyEmail"" description="""" required=""False"" />
<input name=""NotifyEmailFrom"" description="""" required=""False"" />
<input name=""NotifyEmailTo"" description="""" required=""False"" />
<input name=""NotifyEmailSubject"" description="""" required=""False"" />
<input name=""SMTPServer"" description="""" required=""False"" />
<input name=""SMTPUser"" description="""" required=""False"" />
<input name=""SMTPPassword"" description="""" required=""False"" />
<input name=""SMTPPort"" description="""" required=""False"" />
<input name=""NotifyWindowsEvent"" description="""" required=""False"" />
<input name=""password"" description="""" required=""False"" />
<input name=""SMTPSSLMode"" description="""" required=""False"" />
</mirorel:info>");
            info.SetMethods("");
            SetInfo(info);
        }
        protected internal override void Exec(RequestContext ctx) {
        WebContext webContext = ContextHolder.GetCurrent();
        // The referer check only applies with a web context and ctx.output.V.E() at 1 or less.
        if (((webContext != null) 
                    && (ctx.output.V.E() <= 1))) {
            HttpRequestWrapper request = webContext.GetRequest();
            if ((request != null)) {
                string referer = request.GetHeader("referer");
                string host = request.GetHeader("host");
                // The request is refused with 403 when the referer is empty or its authority is
                // not the host header.
                if (((Utilities2.IsEmpty(referer) == true) 
                            || (Asn1Codec.Utilities2.RefererMatchesHost(referer, ((host == null) 
                                    ? "" : host)) != true))) {
                    ResponseWriter response = webContext.GetResponse();
                    if ((response != null)) {
                        response.SetStatusCode(403);
                    }
                    // A refused request returns before the config include, so none of the settings
                    // steps run.
                    return;
                }
            }
        }
        WebContext frameContext = ContextHolder.GetCurrent();
        if (((frameContext != null) 
                    && (ctx.output.V.E() <= 1))) {
            ResponseWriter frameResponse = frameContext.GetResponse();
            frameResponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
        }
        // Runs the included script relative to this script's path before any input is read. The
        // later steps refer to site.passwordMask and _settings.smtppassword.
        IncludeTag.ExecuteScript(
                    new IncludeTag("../includes/config.rst", null, GetScriptPath()), ctx);
            // The "*=*" mapping copies every _input name into input under the same name, which is
            // why the later steps read input.smtppassword.
            MapDirective.ApplyMapping(
                        new MapDirective("_input", "input", "*=*"), ctx);
            // The expression compares input.smtppassword with [site.passwordMask]; def('') turns
            // an absent password into an empty string first. When the hasvalue check on that
            // result is true, the stored password replaces the posted one.
            if ((CheckStatement.EvaluateCheck(new CheckStatement(null, null, "hasvalue", null, null, null, "[input.smtppassword | def('') | equals('[site.passwordMask]')]"), ctx) == true)) {
                SetElement.ApplyTo(
                            new SetElement(null, "input.smtppassword", "[_settings.smtppassword]", null, null), ctx);
            }
            {
                // previousBuffer starts as null so the finally block can always restore it, even
                // if GetBuffer throws.
                OutputStream previousBuffer = null;
                try {
                    ContextState state = new ContextState();
                    previousBuffer = ctx.GetBuffer();
                    // From here until the finally block, output written to ctx goes into the new
                    // state instead of the earlier buffer.
                    ctx.SetBuffer(state);
                    string settingsText = StringUtil.cH(state.O());
                    // The settings element is named _settings. It is built from settingsText, with
                    // input passed as its last argument.
                    SetElement.ApplyTo(
                                new SetCopyElement("_settings", null, settingsText, null, "input"), ctx);
                }
                finally {
                    // Restores the earlier buffer whether or not the steps above throw.
                    ctx.SetBuffer(previousBuffer);
                }
            }
        }
        public KeywordBase GetRootKeyWord() {
            return this;
        }
        public void ExecMIROREL(RequestContext ctx) {
            KeywordBase.B(this, ctx);
        }
        /// <summary>
        /// LayoutKind.Auto lets the runtime choose the field order, so this struct's memory layout
        /// is not fixed for interop.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct NotifySettingsState {
            internal string configText;
            internal HybridLock settingsSource;
            internal bool isDirty;
        }
    }
}
