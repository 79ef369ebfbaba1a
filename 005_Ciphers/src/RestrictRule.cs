/*
 * Guards part of a script behind a user, role or token check, and on refusal sets challenge
 * headers and a 401 or 403 status. Built from markup, a rule either wraps child directives (Mode
 * 1) or stands alone at the top of the script (Mode 0). In Mode 1, ApplyRestrictions runs the
 * children only when IsAuthorized passes, and otherwise runs an else branch attached by
 * LoadElseBlock. IsAuthorized tries the configured lists first, then asks the host's authorize and
 * authenticate operations. Emit and CompileExpression write code that rebuilds the rule through
 * the seven-argument constructor and calls isAuthorized at run time.
 */
using System;
using System.Collections;
using MelmeTro;

namespace Ciphers {

internal sealed class RestrictRule : Directive, ICallNode {
    /// <summary>
    /// Mode 0 is a childless rule placed at the top of the script; Mode 1 is a block whose children
    /// ApplyRestrictions runs.
    /// </summary>
    public const int ModeOpen = 0;
    public const int ModeRestricted = 1;
    /// <summary>
    /// Set to false when the visibility attribute is "local" in any letter case, and true for any
    /// other value.
    /// </summary>
    public bool LocalOnly;
    public int Mode;
    /// <summary>
    /// Markup node the rule came from; the string-based constructors leave it null.
    /// </summary>
    private FeedNode _parent;
    /// <summary>
    /// Template for the allowed user list, from the "user" attribute or a constructor argument.
    /// </summary>
    private FormatTemplate _feed;
    /// <summary>
    /// Template for accepted tokens, from "authtoken"; the three-string constructor never sets it.
    /// </summary>
    private FormatTemplate _authToken;
    private EnumContext _va;
    /// <summary>
    /// Reads settings from markup. Mode becomes 1 when the node has children. A childless rule must
    /// sit directly under a node tagged ODataSessionInfo, or construction throws. _va.Value takes
    /// the context's bfn as the feed name.
    /// </summary>
    public RestrictRule(FeedNode parent) {
        this.LocalOnly = true;
        this.Mode = 0;
        this._va.Item = null;
        this._feed = null;
        this._authToken = null;
        this._va.Separator = null;
        this._va.Kind = "";
        this._va.Label = "";
        this._va.Value = null;
        this._parent = parent;
        this._va.Value = this._parent.context.bfn as string;
        this._va.Node = null;
        ArrayList arrayList = this._parent.GetChildren();
        if (arrayList is ObjectList && ((ObjectList)arrayList).GetCount() > 0) {
            this.Mode = 1;
        }
        if (this.Mode == 0) {
            StatementParser.CreateStatement(parent.GetParent());
            if (!(parent.GetParent().tag is ODataSessionInfo)) {
                throw new LocatedMirorelException("mirorel:restrict", "mirorel:restrict can only appear at the top of the script.", parent);
            }
        }
        // Each attribute maps to one setting and an unknown name throws. Values become
        // FormatTemplates that are rendered against the context at check time.
        ListEnumerator attributes = (ListEnumerator)parent.entries.CreateEnumerator();
        while (attributes.HasNext()) {
            NamedValue attribute = (NamedValue)attributes.Next();
            string text = attribute.GetLocalName();
            string text2 = attribute.GetContent();
            // The "user" test goes through TransformValue and EvaluateStringCondition, while the
            // other names use EqualsIgnoreCase.
            if (ZipEntryMetadata.EvaluateStringCondition<string, string>(CsvWriter.TransformValue<string>(text, 708, 734), "user", 74, 59)) {
                this._feed = new FormatTemplate(text2, this._parent);
            } else {
                if (ByteConverter.EqualsIgnoreCase(text, "role")) {
                    this._va.Item = new FormatTemplate(text2, this._parent);
                } else {
                    if (ByteConverter.EqualsIgnoreCase(text, "authtoken")) {
                        this._authToken = new FormatTemplate(text2, this._parent);
                    } else {
                        if (ByteConverter.EqualsIgnoreCase(text, "visibility")) {
                            // LocalOnly ends up false exactly when the value is "local".
                            this.LocalOnly = !ByteConverter.EqualsIgnoreCase(text2, "local");
                        } else {
                            if (ByteConverter.EqualsIgnoreCase(text, "authscheme")) {
                                this._va.Separator = new FormatTemplate(text2, this._parent);
                            } else {
                                throw new LocatedMirorelException("mirorel:restrict", "Unknown attribute " + text + ".", parent);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Builds a Mode 0 rule from plain strings. A null or empty feed or role leaves its template
    /// unset. The third argument is stored as the script text that GetScriptText returns, not as a
    /// token template.
    /// </summary>
    public RestrictRule(string feed, string role, string token) {
        this.LocalOnly = true;
        this.Mode = 0;
        this._va.Item = null;
        this._feed = null;
        this._authToken = null;
        this._va.Separator = null;
        this._va.Kind = "";
        this._va.Label = "";
        this._va.Value = null;
        if (!StringUtil.IsNullOrEmpty(feed)) {
            this._feed = new FormatTemplate(feed, (FeedNode)null);
        }
        if (!StringUtil.IsNullOrEmpty(role)) {
            this._va.Item = new FormatTemplate(role, (FeedNode)null);
        }
        this._va.Value = token;
    }
    /// <summary>
    /// Only Mode 1 acts here. Authorized requests run each child's Directive, and refused ones run
    /// the else branch if one was attached. Mode 0 does nothing at execute time.
    /// </summary>
    public void ApplyRestrictions(FeedContext context) {
        if (this.Mode == 1) {
            if (this.IsAuthorized(context)) {
                ArrayList arrayList = this._parent.GetChildren();
                ListEnumerator enumerator = (ListEnumerator)((ObjectList)arrayList).CreateEnumerator();
                while (enumerator.HasNext()) {
                    FeedNode qM = (FeedNode)enumerator.Next();
                    Directive sY = (Directive)qM.tag;
                    if (sY != null) {
                        sY.Execute(context);
                    }
                }
                return;
            }
            if (this._va.Node != null) {
                this._va.Node.vr(context);
            }
        }
    }
    /// <summary>
    /// Checks run in order, and each is skipped once an earlier one passed: user in the user list,
    /// user in a listed role, request token in the token list, host authorize, then authenticate
    /// followed by a second authorize. A refusal with a host also writes challenge headers and the
    /// status. ErrorMessage and ErrorCode from the last host result land in _va.Kind and _va.Label.
    /// </summary>
    public bool IsAuthorized(FeedContext context) {
        {
            bool flag = false;
            string text = (this._feed == null) ? null : this._feed.Render(context);
            string roles = (this._va.Item == null) ? null : this._va.Item.Render(context);
            // Role and token lists are split on comma, semicolon, space, tab and newline.
            Array array = StringUtil.IsNullOrEmpty(roles) ? null : ExpressionEvaluator.M(roles, true, new char[]{
                ',',
                ';',
                ' ',
                '\t',
                '\n'
            }, true, true);
            Array array2 = (this._authToken == null) ? null : ExpressionEvaluator.M(this._authToken.Render(context), true, new char[]{
                ',',
                ';',
                ' ',
                '\t',
                '\n'
            }, true, true);
            // Host-dependent steps run only when ConfigurationStore.E returns an IServiceHost.
            // Without one, user stays null and only the token checks and host operations remain.
            object obj = ConfigurationStore.E();
            string user = null;
            object token = null;
            bool tokenFromUrl = false;
            if (obj as IServiceHost != null) {
                user = ((IServiceHost)obj).GetUserName();
                // Token sources are tried in order: two auth-token headers, a request item named
                // "@" plus the AuthToken field name, then an "@" path segment. tokenFromUrl
                // follows a URI comparison in the item case and is set to true for a path segment.
                token = ((IServiceHost)obj).GetRequest().GetHeader(Asn1Codec.AuthFieldNames.EvdeFenAuthToken);
                if ((string)token == null) {
                    token = ((IServiceHost)obj).GetRequest().GetHeader(Asn1Codec.AuthFieldNames.MelmeTroAuthToken);
                }
                if ((string)token == null) {
                    token = ((IServiceHost)obj).GetRequest().GetItem(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("@", Asn1Codec.AuthFieldNames.AuthToken, 811, 848));
                    tokenFromUrl = (CatchKeyword.CompareText<string, string>(((IServiceHost)obj).GetRequest().GetRequestUri(), MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("@", Asn1Codec.AuthFieldNames.AuthToken, 964, 959), 114, 70) > 0);
                }
                if ((string)token == null) {
                    token = RestrictRule.ExtractUserInfo(obj as IServiceHost);
                    if (token as string != null) {
                        tokenFromUrl = true;
                    }
                }
            }
            // With no token from the host, or with no host at all, the output options' Query is
            // used as the token.
            if (token as string == null) {
                token = context.OutputOptions.Query;
            }
            // The user list is checked only when a user name is known.
            if (text != null && !StringUtil.IsNullOrEmpty(user)) {
                flag = ExpressionEvaluator.nn(user, ExpressionEvaluator.M(text, true, new char[]{
                    ',',
                    ';',
                    ' ',
                    '\t',
                    '\n'
                }, true, true));
            }
            if ((string[])array != null && !flag && !StringUtil.IsNullOrEmpty(user)) {
                for (int i = 0; i < ((string[])array).Length; i++) {
                    // obj is an IServiceHost here, because user can only be non-empty when a host
                    // was found.
                    if (((IServiceHost)obj).IsUserInRole(((string[])array)[i])) {
                        flag = true;
                        break;
                    }
                }
            }
            if (array2 is string[] && !flag && !StringUtil.IsNullOrEmpty(token as string)) {
                for (int i = 0; i < ((string[])array2).Length; i++) {
                    // Matching stops at the first equal entry.
                    if (ObjectStack.AreStringsEqual<string, string>((string)token, ((string[])array2)[i], 762, 644)) {
                        flag = true;
                        break;
                    }
                }
            }
            // Remaining checks call host operations through a cloned context whose options come
            // from RequestSettings.Duplicate, with Domain set to null.
            if (!flag) {
                FeedContext tT = (FeedContext)context.CloneContext(context.GetCurrentFunction(), context.Content, context.BaseStream);
                tT.OutputOptions = RequestSettings.Duplicate(context.OutputOptions);
                tT.OutputOptions.Domain = null;
                MIRORELContext miroRelContext = new MirorelCallContext(tT);
                string feedName = StringUtil.NormalizeSeparators(this._va.Value);
                string fileName = StringUtil.NormalizeSeparators(context.OutputOptions.Filename);
                // When the comparison isn't -1 and the file name is shorter, the feed name drops
                // as many leading characters as GetStringLength reports for the file name.
                if (CatchKeyword.CompareText<string, string>(feedName, fileName, 787, 807) != -1 && AtomFeedWriter3.GetStringLength<string>(fileName, '̤', 856) < AtomFeedWriter3.GetStringLength<string>(feedName, '±', 205)) {
                    feedName = ByteConverter.SubstringFromIndex(feedName, AtomFeedWriter3.GetStringLength<string>(fileName, 'ɑ', 557));
                }
                MIRORELItem miroRelItem = miroRelContext.CreateItem();
                // The first authorize request carries the user, an empty Roles value, the method
                // and client address, the script name, the token and both allowed lists. Without a
                // host, the method comes from the current item's "" value instead.
                miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.UserName, user);
                miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.Roles, "");
                if (obj as IServiceHost != null) {
                    miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.Method, ((IServiceHost)obj).GetRequest().GetHttpMethod());
                    miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.IpAddress, ((IServiceHost)obj).GetRequest().GetUserHostAddress());
                } else {
                    miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.Method, context.PeekItem().H(""));
                }
                miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.Script, feedName);
                miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.AuthToken, (string)token);
                miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.AllowedUsers, text);
                miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.AllowedRoles, roles);
                object feed = miroRelContext.GetFeed(FeedSession.authorizeOperation, miroRelItem, miroRelContext.GetMetaItem());
                // Only the first returned item counts, and its Allow must be "true" in any letter
                // case. Its ErrorMessage and ErrorCode are kept whether or not access is allowed.
                if (feed is MIRORELItem[] && ((MIRORELItem[])feed).Length > 0) {
                    MIRORELItem result = ((MIRORELItem[])feed)[0];
                    string attr = result.GetAttr(Asn1Codec.AuthFieldNames.Allow);
                    this._va.Kind = result.GetAttr(Asn1Codec.AuthFieldNames.ErrorMessage);
                    this._va.Label = result.GetAttr(Asn1Codec.AuthFieldNames.ErrorCode);
                    if (attr is string && ByteConverter.EqualsIgnoreCase(attr, "true")) {
                        flag = true;
                    }
                }
                // After a refused authorize, credentials are gathered again, from a Basic
                // Authorization header when present, for an authenticate call.
                if (!flag) {
                    string password = "";
                    string userName = user;
                    string scheme = "";
                    if (obj as IServiceHost != null) {
                        AnnotationSource headers = context.GetItemByName("");
                        object authorization = headers.H("Authorization");
                        if (authorization is string && AtomFeedWriter3.GetStringLength<string>((string)authorization, '\u0018', 100) > 0) {
                            // Splitting on spaces turns "Basic abc" into scheme "Basic" and
                            // encoded "abc". The scheme passes through TransformValue before it is
                            // compared to "basic".
                            Array array3 = ByteConverter.SplitByString((string)authorization, " ");
                            if (((string[])array3).Length > 1) {
                                scheme = ((string[])array3)[0];
                                string encoded = ((string[])array3)[1];
                                if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(scheme, 420, 446), "basic", 762, 644)) {
                                    // The text is decoded with DecodeUrl and split at the index
                                    // DotIndexFinder.f returns for ':'. When that index is 5 for
                                    // "alice:pw", the user is "alice" and the password is "pw".
                                    // With a negative index, the whole text stays the user name
                                    // and the password stays empty.
                                    userName = StringUtil.DecodeUrl(encoded);
                                    int num = DotIndexFinder.f<string>(userName, ':', 60, 90);
                                    if (num >= 0) {
                                        password = ByteConverter.SubstringFromIndex(userName, num + 1);
                                        userName = ByteConverter.Substring(userName, 0, num);
                                    }
                                }
                            }
                        }
                    }
                    // Authenticate runs only with a user name or token. Its success alone doesn't
                    // grant access; it only updates user, preferring the host's current name over
                    // the name in the result.
                    if (!StringUtil.IsNullOrEmpty(userName) || !StringUtil.IsNullOrEmpty(token as string)) {
                        miroRelItem = miroRelContext.CreateItem();
                        miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.UserName, userName);
                        miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.Password, password);
                        miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.AuthMethod, scheme);
                        miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.AuthToken, token as string);
                        miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.AuthTokenFromUrl, Sha256Hash.ConcatPair<object, object>("", tokenFromUrl, 'ɍ', 'Ⱥ'));
                        feed = miroRelContext.GetFeed(FeedSession.authenticateOperation, miroRelItem, miroRelContext.GetMetaItem());
                        if (feed is MIRORELItem[] && ((MIRORELItem[])feed).Length > 0) {
                            MIRORELItem result = ((MIRORELItem[])feed)[0];
                            string attr = result.GetAttr(Asn1Codec.AuthFieldNames.Allow);
                            this._va.Kind = result.GetAttr(Asn1Codec.AuthFieldNames.ErrorMessage);
                            this._va.Label = result.GetAttr(Asn1Codec.AuthFieldNames.ErrorCode);
                            if (attr != null && ByteConverter.EqualsIgnoreCase(attr, "true")) {
                                if (obj as IServiceHost != null) {
                                    user = ((IServiceHost)obj).GetUserName();
                                }
                                if (StringUtil.IsNullOrEmpty(user)) {
                                    user = result.GetAttr(Asn1Codec.AuthFieldNames.UserName);
                                }
                            }
                        }
                    }
                    // The second authorize uses the possibly updated user and, unlike the first,
                    // sends no token.
                    if (!StringUtil.IsNullOrEmpty(user) || !StringUtil.IsNullOrEmpty((string)token)) {
                        miroRelItem = miroRelContext.CreateItem();
                        miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.UserName, user);
                        miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.Roles, "");
                        if (obj as IServiceHost != null) {
                            miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.Method, ((IServiceHost)obj).GetRequest().GetHttpMethod());
                            miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.IpAddress, ((IServiceHost)obj).GetRequest().GetUserHostAddress());
                        } else {
                            miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.Method, context.PeekItem().H(""));
                        }
                        miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.Script, feedName);
                        miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.AllowedUsers, text);
                        miroRelItem.SetAttr(Asn1Codec.AuthFieldNames.AllowedRoles, roles);
                        feed = miroRelContext.GetFeed(FeedSession.authorizeOperation, miroRelItem, miroRelContext.GetMetaItem());
                        if (feed is MIRORELItem[] && ((MIRORELItem[])feed).Length > 0) {
                            MIRORELItem result = ((MIRORELItem[])feed)[0];
                            string attr = result.GetAttr(Asn1Codec.AuthFieldNames.Allow);
                            this._va.Kind = result.GetAttr(Asn1Codec.AuthFieldNames.ErrorMessage);
                            this._va.Label = result.GetAttr(Asn1Codec.AuthFieldNames.ErrorCode);
                            if (attr is string && ByteConverter.EqualsIgnoreCase(attr, "true")) {
                                flag = true;
                            }
                        }
                    }
                }
            }
            // A granted, named user is stored as DefaultUser in the context's _mirorel cache
            // entry.
            if (flag && !StringUtil.IsNullOrEmpty(user)) {
                CacheProvider cache = (CacheProvider)context.Items.x("_mirorel");
                cache.DefaultUser = user;
            }
            // A refused request with a host gets a challenge header for each scheme that
            // ExpressionEvaluator.ol matches against the authscheme value, which defaults to
            // Basic. Every match writes the same header, so the last match wins.
            if (!flag && obj as IServiceHost != null) {
                AnnotationSource headers = context.GetItemByName("");
                string authScheme = this._va.Separator == null ? "Basic" : this._va.Separator.Render(context);
                if (ExpressionEvaluator.ol(authScheme, "Basic")) {
                    headers.SetAttrValue("WWW-Authenticate", "Basic realm=\"EvdeFen Web Server\"");
                }
                if (ExpressionEvaluator.ol(authScheme, "NTLM")) {
                    headers.SetAttrValue("WWW-Authenticate", "NTLM");
                }
                if (ExpressionEvaluator.ol(authScheme, "Negotiate")) {
                    headers.SetAttrValue("WWW-Authenticate", "Negotiate");
                }
                if (ExpressionEvaluator.ol(authScheme, "Digest")) {
                    headers.SetAttrValue("WWW-Authenticate", "Digest");
                }
                AnnotationSource response = context.GetItemByName("_response");
                // Status is 401 when no user name is known and 403 when a user was identified but
                // refused. It is set both on the _response item and on the host response.
                if (StringUtil.IsNullOrEmpty(user)) {
                    response.SetAttrValue("statuscode", "401");
                    response.SetAttrValue("statusdescription", "Unauthorized.");
                    ((IServiceHost)obj).GetResponse().SetStatus(401, "Unauthorized.");
                } else {
                    response.SetAttrValue("statuscode", "403");
                    response.SetAttrValue("statusdescription", "Forbidden.");
                    ((IServiceHost)obj).GetResponse().SetStatus(403, "Forbidden.");
                }
            }
            return flag;
        }
    }
    /// <summary>
    /// Returns the ErrorMessage attribute of the last host result, or "" before any host call.
    /// </summary>
    public string GetUserName() {
        return (string)this._va.Kind;
    }
    /// <summary>
    /// Returns the ErrorCode attribute of the last host result, or "" before any host call.
    /// </summary>
    public string GetPassword() {
        return (string)this._va.Label;
    }
    /// <summary>
    /// A child carrying an ElseHandler is removed from the parent's child list and becomes the else
    /// branch, so ApplyRestrictions and EmitAuthorizedBlock don't treat it as part of the body.
    /// Other children stay.
    /// </summary>
    public void LoadElseBlock(FeedNode elem) {
        if (elem.tag is ElseHandler) {
            this._parent.RemoveNode(elem);
            this._va.Node = (Directive)(ElseHandler)elem.tag;
        }
    }
    public static string ExtractUserInfo(IServiceHost httpRequest) {
        if (httpRequest == null) {
            return null;
        }
        string text = null;
        string url = httpRequest.GetRequest().GetUrlPath();
        string basePath = httpRequest.GetRequest().GetApplicationPath();
        string path = ByteConverter.SubstringFromIndex(url, AtomFeedWriter3.GetStringLength<string>(basePath, 'ɢ', 542));
        if (AtomFeedWriter3.GetStringLength<string>(path, 'N', 50) > 1) {
            Array array = ByteConverter.SplitByString(path, "/");
            foreach (string segment in (string[])array) {
                if (ZipEntryMetadata.EvaluateStringCondition<string, string>(segment, "@", 633, 520) && AtomFeedWriter3.GetStringLength<string>(segment, 'η', 971) > 1) {
                    text = ByteConverter.SubstringFromIndex(segment, 1);
                    break;
                }
            }
        }
        return text;
    }
    /// <summary>
    /// Constructor used by generated code. Its parameter order matches the argument arrays written
    /// by EmitAuthorizedBlock and CompileRestriction, and null arguments leave their templates
    /// unset.
    /// </summary>
    public RestrictRule(int state, string feed, string role, string token, bool local, string scheme, string query) {
        this.LocalOnly = true;
        this.Mode = 0;
        this._va.Item = null;
        this._feed = null;
        this._authToken = null;
        this._va.Separator = null;
        this._va.Kind = "";
        this._va.Label = "";
        this._va.Value = null;
        this.Mode = state;
        if (feed != null) {
            this._feed = new FormatTemplate(feed, (FeedNode)null);
        }
        if (role != null) {
            this._va.Item = new FormatTemplate(role, (FeedNode)null);
        }
        if (token != null) {
            this._authToken = new FormatTemplate(token, (FeedNode)null);
        }
        this.LocalOnly = local;
        if (scheme != null) {
            this._va.Separator = new FormatTemplate(scheme, (FeedNode)null);
        }
        this._va.Value = query;
    }
    /// <summary>
    /// Accepts only Mode 0 rules and a DefaultCodeBuilder; other builders get ThrowUnsupported.
    /// </summary>
    public void Emit(CodeBuilder compiler) {
        if (this.Mode != 0) {
            throw new MIRORELException("mirorel:compile", "The file MIRORELRestrictKeyWord only should be compiled via MIRORELRootKeyWord.");
        }
        if (compiler is DefaultCodeBuilder) {
            EmitAuthorizedBlock((DefaultCodeBuilder)compiler);
        } else {
            compiler.ThrowUnsupported("mirorel:restrict");
        }
    }
    /// <summary>
    /// Writes the parent's expression, then an if that builds a new rule from this one's settings,
    /// with getFileBeingParsed() as script text, and calls isAuthorized on the context. Children
    /// compile inside the if and the else branch inside an else.
    /// </summary>
    private void EmitAuthorizedBlock(DefaultCodeBuilder context) {
        if (this._parent != null) {
            context.WriteExpression(this._parent).NewLine();
        }
        context.Write("if (");
        context.WriteConstructorCall("MIRORELRestrictKeyWord", new object[]{
            this.Mode,
            this._feed,
            this._va.Item,
            this._authToken,
            this.LocalOnly,
            this._va.Separator,
            "getFileBeingParsed()"
        }).Write(".isAuthorized(");
        context.WriteContext().Write(")) {").NewLine().Indent();
        ArrayList arrayList = this._parent.GetChildren();
        ListEnumerator enumerator = (ListEnumerator)((ObjectList)arrayList).CreateEnumerator();
        while (enumerator.HasNext()) {
            FeedNode qM = (FeedNode)enumerator.Next();
            object obj = qM.tag;
            if (obj as Directive != null) {
                ((Directive)obj).Compile(context);
            }
        }
        if (this._va.Node != null) {
            context.Outdent().Write("} else {").NewLine().Indent();
            this._va.Node.vu(context);
        }
        context.Outdent().Write("}").NewLine();
    }
    /// <summary>
    /// Expression form for non-block rules. It refuses Mode 1 and returns the variable name from
    /// CompileRestriction, or null after ThrowUnsupported for other builders.
    /// </summary>
    public string CompileExpression(CodeBuilder context) {
        if (this.Mode == 1) {
            throw new MIRORELException("mirorel:compile", "The block MIRORELRestrictKeyWord only should not be compiled via compileInit.");
        }
        if (context is DefaultCodeBuilder) {
            return this.CompileRestriction((DefaultCodeBuilder)context);
        }
        context.ThrowUnsupported("mirorel:restrict");
        return null;
    }
    /// <summary>
    /// Declares a variable holding a new rule built from the same seven values, ends the statement,
    /// and returns DeclareVariable's result as a string, or null if it isn't one.
    /// </summary>
    private string CompileRestriction(DefaultCodeBuilder compiler) {
        if (this._parent != null) {
            compiler.WriteExpression(this._parent).NewLine();
        }
        object text = compiler.DeclareVariable("MIRORELRestrictKeyWord", new object[]{
            this.Mode,
            this._feed,
            this._va.Item,
            this._authToken,
            this.LocalOnly,
            this._va.Separator,
            "getFileBeingParsed()"
        });
        compiler.EndStatement();
        return text as string;
    }
    /// <summary>
    /// Returns the feed name or query text kept in _va.Value.
    /// </summary>
    public string GetScriptText() {
        return (string)this._va.Value;
    }
    public void SetScriptText(string query) {
        this._va.Value = query;
    }
    internal sealed class RestrictScope
    {
        internal OperationInfo Formatter;
        internal TextBuilder Primary;
        internal TextBuilder Secondary;
    }
    /// <summary>
    /// Running the directive applies the guard.
    /// </summary>
    void Directive.Execute(FeedContext context)
    {
        ApplyRestrictions(context);
    }

    /// <summary>
    /// Compiling the directive goes through Emit, so it carries Emit's Mode and builder checks.
    /// </summary>
    void Directive.Compile(CodeBuilder builder)
    {
        Emit(builder);
    }
    /// <summary>
    /// Adding a child only matters for else handlers, which become the refusal branch.
    /// </summary>
    void ICallNode.AddChild(FeedNode child)
    {
        LoadElseBlock(child);
    }

    /// <summary>The role and separator templates, the feed name, the error kind and label, and the else branch.</summary>
    private struct EnumContext {
        /// <summary>
        /// Role list template, from the "role" attribute.
        /// </summary>
        internal FormatTemplate Item;
        /// <summary>
        /// Auth scheme template from "authscheme"; when null, IsAuthorized challenges with Basic.
        /// </summary>
        internal FormatTemplate Separator;
        /// <summary>
        /// ErrorMessage from the last host result, returned by GetUserName.
        /// </summary>
        internal string Kind;
        /// <summary>
        /// ErrorCode from the last host result, returned by GetPassword.
        /// </summary>
        internal string Label;
        /// <summary>
        /// Script or feed name; IsAuthorized trims it and sends it as Script to the host
        /// operations.
        /// </summary>
        internal string Value;
        /// <summary>
        /// Set by LoadElseBlock. It runs through vr when access is refused and compiles through vu
        /// inside the else.
        /// </summary>
        internal Directive Node;
    }
}
}
