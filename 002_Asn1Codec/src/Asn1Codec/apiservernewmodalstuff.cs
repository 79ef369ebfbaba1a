/*
 * Exposes the current HTTP request's cookies, session state and a small log as attribute-bearing
 * items derived from ItemBase, each answering Derive, GetAttr, SetAttr and GetAttrNames. Cookie
 * attributes are addressed either by a bare cookie name or as "cookie:key" to reach one value
 * inside a multi-valued cookie. Reads look at the request's cookies, and writes create or update
 * cookies on the response. Session attributes map straight onto session keys and throw when no
 * session is attached. The log item remembers the last info, error and warning text and passes
 * each write to a logger taken from its owning RequestContext.
 */
using System;
using System.IO;
using System.Data;
using System.Web;
using EvdeFen;
using EvdeFen.Functions;
using MelmeTro;
using System.Collections;
using System.Collections.Specialized;
using System.Web.Security;


namespace Asn1Codec
{
    ////////////////////// BEGIN MODAL DEFINITIONS //////////////////////////
    
    internal sealed partial class CookiesObject : ItemBase
    {
        public const string CookiesName = @"_cookies";
        /// <summary>
        /// Wildcard pattern that GetAttrNames applies on top of the caller's pattern; "*" admits
        /// every name, and Derive replaces it.
        /// </summary>
        public string Filter = "*";
        /// <summary>
        /// Kept so that copies made by Derive refer to the same request context.
        /// </summary>
        private RequestContext owner = null;
        public CookiesObject(RequestContext d)
        {
            this.ItemName = CookiesName;
            this.Context = ContextHolder.GetCurrent();
            this.owner = d;
        }
        
        /// <summary>
        /// Builds a fresh CookiesObject for the same owner whose Filter is d, so a later
        /// GetAttrNames on the copy lists only names matching d.
        /// </summary>
        public override FeedElement Derive(string d, bool f)
        {
            object j = new CookiesObject(this.owner);
            ((CookiesObject)j).Filter = d;
            return (FeedElement)(CookiesObject)j;
        }
        
        public override string GetAttr(string d, bool f)
        {
            string j = "";
            string k = d;
            object n = "";
            // Finds the separator between a cookie name and a key inside it; p is -1 when there is
            // none.
            int p = ResponseState.FindCharIndex<string>(d, ':', '\u001D', '!');
            if (p != -1)
            {
                // With a separator, the text before it gives the cookie name and the text after it
                // the key, so "prefs:theme" reads key "theme" of cookie "prefs", while "theme"
                // alone leaves j empty and k as "theme".
                j = MelmeTro.includes.infoModal_rst.GetPathPart<string>(ByteConverter.Substring(d, 0, p), 225, 214);
                k = ByteConverter.SubstringFrom(d, p + 1);
            }
            // An empty cookie name means the whole attribute names a single-valued cookie, read
            // directly by k.
            if (ValueHelper.MeasureStringLength<string>(j, 414, 395) <= 0)
            {
                if (this.Context.GetRequest().GetCookieValue(k) != null)
                    n = this.Context.GetRequest().GetCookieValue(k);
            }
            else
            {
                System.Web.HttpContext t = (System.Web.HttpContext)CertificateSequence.GetHttpContext('ͮ', 839);
                // Both the cookie and its Values collection are checked before indexing, and a
                // missing key falls back to an empty string.
                if (NodeCursor.GetByName<string, System.Web.HttpCookieCollection>(MelmeTro.help.odata.pg_apisrvexcustomschemas_rst.GetCookies<System.Web.HttpRequest>(RangeChecker.GetRequest<System.Web.HttpContext>(t, 353, 352), 408, 421), j, 343, 'Ľ') != null && MelmeTro.help.odata.pg_apisrvexcustomschemas_rst.GetCookies<System.Web.HttpRequest>(RangeChecker.GetRequest<System.Web.HttpContext>(t, 885, 884), 750, 723)[j].Values != null)
                    n = t.Request.Cookies[j].Values[k] ?? "";
            }
            // The result is never null: n starts as an empty string, the first branch assigns only
            // a non-null value, and the second branch coalesces to "".
            return (string)n;
        }
        
        public override ObjectStack2 GetAttrNames(string d, bool f)
        {
            // A null pattern lists every name.
            if (d == null) d = "*";
            ObjectStack2 j = new ObjectStack2();
            // Without a context the result is an empty list.
            if (this.Context != null)
            {
                System.Web.HttpContext n = (System.Web.HttpContext)CertificateSequence.GetHttpContext('<', 21);
                string[] names = (string[])MathHelper.GetAllKeys<System.Web.HttpCookieCollection>(MelmeTro.help.odata.pg_apisrvexcustomschemas_rst.GetCookies<System.Web.HttpRequest>(RangeChecker.GetRequest<System.Web.HttpContext>(n, 1004, 1005), 426, 407), 'Ĕ', 'ų');
                for (int p = 0; p < names.Length; p++)
                {
                    string t = names[p];
                    System.Web.HttpCookie z = NodeCursor.GetByName<string, System.Web.HttpCookieCollection>(MelmeTro.help.odata.pg_apisrvexcustomschemas_rst.GetCookies<System.Web.HttpRequest>(RangeChecker.GetRequest<System.Web.HttpContext>(n, 116, 117), 211, 238), names[p], 781, 'ͧ') as System.Web.HttpCookie;
                    // A cookie with sub-keys is expanded into one "name:key" entry per key, and
                    // only those entries are tested against d and Filter; a cookie without keys is
                    // added under its bare name with no pattern test.
                    if (CookieInspector.HasKeys<System.Web.HttpCookie>(z, 15, 3))
                    {
                        string[] ac = (string[])PrimaryUserIdPacket.GetAllKeys<System.Collections.Specialized.NameValueCollection>(MelmeTro.help.odata.pg_publishlogs_rst.GetCookieValues<System.Web.HttpCookie>(z, 675, 676), 0, '3');
                        for (int ad = 0; ad < ac.Length; ad++)
                        {
                            // For cookie "prefs" holding keys "theme" and "lang" this yields
                            // "prefs:theme" and "prefs:lang", the same form GetAttr and SetAttr
                            // accept.
                            t = MessageFormatter.ConcatThree<string, string, string>(names[p], ":", ac[ad], '˟', 755);
                            if (WildcardMatcher.MatchPattern(t, d) && WildcardMatcher.MatchPattern(t, Filter))
                            {
                                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(j, t, 926, 'Έ');
                            }
                        }
                    }
                    else
                    {
                        j.Add(t);
                    }
                }
            }
            return (ObjectStack2)j;
        }
        
        public override void SetAttr(string d, string f)
        {
            string j = "";
            string k = d;
            System.Web.HttpContext n = (System.Web.HttpContext)CertificateSequence.GetHttpContext('Ϡ', 969);
            // Splits d the same way as GetAttr, so a bare name addresses a whole cookie and
            // "cookie:key" addresses one value within it.
            int p = ResponseState.FindCharIndex<string>(d, ':', '\\', '`');
            if (p != -1)
            {
                j = MelmeTro.includes.infoModal_rst.GetPathPart<string>(ByteConverter.Substring(d, 0, p), 666, 685);
                k = ByteConverter.SubstringFrom(d, p + 1);
            }
            // When no context is present the call does nothing.
            if (this.Context != null)
            {
                if (ValueHelper.MeasureStringLength<string>(j, 446, 427) <= 0)
                {
                    System.Web.HttpCookie t = NodeCursor.GetByName<string, System.Web.HttpCookieCollection>(ContentCipher.GetResponseCookies<System.Web.HttpResponse>(DecimalPrecisionFormula.GetResponse<System.Web.HttpContext>(n, 'Ⱥ', 627), '̇', 821), k, 97, '\u000B') as System.Web.HttpCookie;
                    // A response cookie that does not exist yet is created, given the value and
                    // added; an existing one has its value replaced.
                    if (t == null)
                    {
                        t = new System.Web.HttpCookie(k);
                        MelmeTro.src.logs_rsd.SetCookieValue<string, System.Web.HttpCookie>(t, f, 223, 227);
                        EncodedBuffer.AddCookie<System.Web.HttpCookie, System.Web.HttpCookieCollection>(ContentCipher.GetResponseCookies<System.Web.HttpResponse>(DecimalPrecisionFormula.GetResponse<System.Web.HttpContext>(n, '\u03A2', 1003), 'Ɩ', 420), t, 788, 866);
                    }
                    else
                        MelmeTro.src.logs_rsd.SetCookieValue<string, System.Web.HttpCookie>(t, f, 542, 546);
                }
                else
                {
                    System.Web.HttpCookie t = ContentCipher.GetResponseCookies<System.Web.HttpResponse>(DecimalPrecisionFormula.GetResponse<System.Web.HttpContext>(n, 'ľ', 375), 'ϣ', 977)[j];
                    // For a keyed write the outer cookie is created on the response if needed,
                    // then Values[k] is set, so other keys of the same cookie are left unchanged.
                    if (t == null)
                    {
                        t = new System.Web.HttpCookie(j);
                        t.Values[k] = f;
                        n.Response.Cookies.Add(t);
                    }
                    else
                        t.Values[k] = f;
                }
            }
        }
    }
    
    
    
    internal sealed class SessionObject : ItemBase
    {
        public const string SessionName = @"_session";
        public string Filter = "*";
        public SessionObject()
        {
            this.Handle = null;
            // Captures the current context once at construction; every later call reads the
            // session through it.
            this.Handle = ContextHolder.GetCurrent();
            this.ItemName = SessionName;
        }
        
        public override FeedElement Derive(string d, bool f)
        {
            // Like the cookie item, the copy is a fresh object whose Filter narrows later
            // GetAttrNames results to names matching d.
            ItemBase j = new SessionObject();
            ((SessionObject)j).Filter = d;
            return (FeedElement)(SessionObject)j;
        }
        
        public override string GetAttr(string d, bool f)
        {
            object j = null;
            if (this.Handle != null && this.Handle.GetSession() != null)
            {
                // The session key comes from the path part of d, and a stored value that is not a
                // string comes back as null.
                j = this.Handle.GetSession().GetValue(MelmeTro.includes.infoModal_rst.GetPathPart<string>(d, 829, 778));
            }
            else
                throw new MelmeTro.MIRORELException("mirorel:session", "An http session is not associated with the current request.");
            return (string)(j as string);
        }
        
        public override ObjectStack2 GetAttrNames(string d, bool f)
        {
            ObjectStack2 j = null;
            if (d == null) d = "*";
            j = new ObjectStack2();
            // Unlike GetAttr and SetAttr, listing names without a session returns an empty list
            // instead of throwing.
            if (this.Handle != null && this.Handle.GetSession() != null)
            {
                string[] k = (string[])this.Handle.GetSession().GetKeys();
                for (int n = 0; n < k.Length; n++)
                {
                    // A key is listed only when it matches both the caller's pattern and this
                    // item's Filter.
                    if (WildcardMatcher.MatchPattern(k[n], d) && WildcardMatcher.MatchPattern(k[n], Filter))
                    {
                        EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(j, k[n], 1001, 'Ͽ');
                    }
                }
            }
            return j as ObjectStack2;
        }
        
        public override void SetAttr(string d, string f)
        {
            if (this.Handle != null && this.Handle.GetSession() != null)
            {
                // Stores f under the key taken from d; with no session this throws the same
                // exception as GetAttr.
                this.Handle.GetSession().SetValue(MelmeTro.includes.infoModal_rst.GetPathPart<string>(d, 295, 272), f);
            }
            else
                throw new MelmeTro.MIRORELException("mirorel:session", "An http session is not associated with the current request.");
        }
    }
    
    
    
    internal sealed class LogObject : ItemBase
    {
        /// <summary>
        /// Filled lazily from Owner.config on the first SetAttr.
        /// </summary>
        internal DiagnosticLogger Logger = null;
        internal RequestContext Owner = null;
        /// <summary>
        /// These hold the most recent text written at each level and are what GetAttr returns.
        /// </summary>
        internal string InfoMessage = "";
        internal string ErrorMessage = "";
        internal string WarningMessage = "";
        public LogObject(RequestContext d)
        {
            this.ItemName = LogName;
            this.Owner = d;
        }
        
        public override FeedElement Derive(string d, bool f)
        {
            // Returns this same instance, so every derived view shares the stored messages and
            // logger.
            object j = this;
            return (FeedElement)j;
        }
        
        public override string GetAttr(string d, bool f)
        {
            string j = null;
            // Only "info", "error" and "warning" are recognised; any other name returns null.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(d, 577, 630), "info", 596, 553))
            {
                j = InfoMessage;
            }
            else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(d, 922, 941), "error", 880, 781))
            {
                j = ErrorMessage;
            }
            else if (MelmeTro.includes.infoModal_rst.GetPathPart<string>(d, 670, 681).Equals("warning"))
            {
                j = this.WarningMessage;
            }
            return (string)j;
        }
        
        public override void SetAttr(string d, string f)
        {
            // The logger is fetched only once; after that the cached one is reused.
            if (this.Logger==null) this.Logger = Owner.config;
            // Without a logger the write is dropped and the stored messages stay as they were.
            if (this.Logger != null)
            {
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(d, 353, 342), "info", 454, 443))
                {
                    InfoMessage = f;
                    // Each entry is tagged with the owner's output LogSource and the level name.
                    this.Logger.WriteEntry(Owner.output.LogSource, "info", f);
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(d, 304, 263), "error", 873, 788))
                {
                    ErrorMessage = f;
                    this.Logger.WriteEntry(Owner.output.LogSource, "error", f);
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(d, 663, 672), "warning", 941, 976))
                {
                    this.WarningMessage = f;
                    this.Logger.WriteEntry(Owner.output.LogSource, "warning", f);
                }
            }
        }
        
        public override ObjectStack2 GetAttrNames(string d, bool f)
        {
            // The same three names are always returned, whatever pattern d is given.
            ObjectStack2 j = new ObjectStack2();
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(j, "error", 931, 'ε');
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(j, "info", 254, 'è');
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(j, "warning", 988, 'ϊ');
            return (ObjectStack2)j;
        }
        
        /// <summary>
        /// Used by the constructor as this item's ItemName.
        /// </summary>
        public static string LogName = @"_log";
    }
}
