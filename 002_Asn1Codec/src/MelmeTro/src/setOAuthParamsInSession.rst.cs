/*
 * Enumerates the _input values and stores each one in the session under a key prefixed with
 * oauthparam:. No metadata is registered and no referer check is made. Exec only adds the frame
 * header and then runs the enumeration.
 */
namespace MelmeTro.src {
    using System;
    using System.Data.Common;
    using System.Web.UI;
    using System.Security.Cryptography;
    using System.Net.Mail;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using MelmeTro;
    using MelmeTro.Formatters;
    using Asn1Codec;
    internal sealed class setOAuthParamsInSession_rst : KeywordBase, IMirorelPage {
        /// <summary>
        /// Static and created lazily on the first Exec. All instances use the same delegate.
        /// </summary>
        private static ContextAction paramAction;
        public setOAuthParamsInSession_rst() : 
                base(null, null, null, "*") {
        }
        protected internal override void Exec(RequestContext ctx) {
        WebContext webContext = ContextHolder.GetCurrent();
        // Adds the header only when a web context exists and ctx.output.V.E() is 1 or less.
        if (((webContext != null) 
                    && (ctx.output.V.E() <= 1))) {
            ResponseWriter response = webContext.GetResponse();
            response.AddHeader("X-Frame-Options", "SAMEORIGIN");
        }
        string inputName = "_input";
        bool flag = false;
        if ((paramAction == null)) {
            paramAction = new ContextAction(StoreParam);
        }
        // flag is false, and paramAction runs through the EnumKeyword callback slot.
        EnumKeyword.Enumerate(
                    new EnumKeyword(inputName, null, null, null, null, null, null, null, flag, null, paramAction, null), ctx);
        }
        public KeywordBase GetRootKeyWord() {
            return this;
        }
        public void ExecMIROREL(RequestContext ctx) {
            KeywordBase.B(this, ctx);
        }
        /// <summary>
        /// For an input named state with value abc, the session gets oauthparam:state set to abc.
        /// </summary>
        private static void StoreParam(RequestContext ctx1) {
            SetElement.ApplyTo(
                        new SetElement(null, "_session.oauthparam:[_attr]", "[_value]", null, null), ctx1);
        }
    }
}
