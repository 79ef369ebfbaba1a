/*
 * Implements a restrict statement that lets a script run only when the current caller passes
 * identity checks. Each constructor either reads attributes from a parsed node (user, role,
 * authtoken, visibility, authscheme) or takes them as strings, wrapping each in a FormatParser
 * that is rendered again for every request. At run time Apply calls IsDenied, which tries the
 * allowed-user list, role membership and token match, then an authorize feed, a credential
 * authenticate feed and a second authorize feed. If all of these fail and a web context exists, it
 * sets a WWW-Authenticate challenge and a 401 or 403 status. A nested statement runs its child
 * elements on success or an attached else element otherwise, while Compile and CompileInit emit
 * matching code for nested and top-level statements.
 */
using System;
using MelmeTro;
using System.Data;
using System.Net;
using System.Web;

namespace Asn1Codec {
/// <summary>
/// Serves both as an executable element and as a conditional that can take an else branch; the two
/// explicit interface members forward to AttachElse and Apply.
/// </summary>
internal sealed class RestrictKeyword : ElementBase, IConditional { 
        void IConditional.Apply(PathNode2 c) { this.AttachElse(c); }
        void ElementBase.Execute(RequestContext c) { this.Apply(c); }
        
        // Mode for this restrict statement.
        public const int TopLevel = 0;
        /// <summary>
        /// Mode is Nested when the source node has child nodes; only then does Apply act, and only
        /// then is Compile allowed, while CompileInit needs TopLevel.
        /// </summary>
        public const int Nested = 1;
        
        // Whether to look up visibility.
        public bool Visible = true; 
        
        // Mode for which class of code to run.
        public int Mode = TopLevel;
        
        // Else statement in if clause.
        private ElementBase elseElement = null;
        
        // Users allowed to continue.
        private FormatParser allowedUsers = null;
        
        // Authentication scheme sent in the challenge.
        private FormatParser authScheme = null;
        
        // Error code returned by the authorization feed.
        private string feedMessage = "";
        
        // Parsed attribute state.
        private DsaComponentKey.KeyContext state = null;
        
        //********************************************************************************************************
        // Constructors
        //********************************************************************************************************
        
        // Default constructor parameters
        public RestrictKeyword(PathNode2 hb) {
 
            // Every constructor first resets all fields and the shared KeyContext, so settings not
            // given later keep a known null or empty value. KeyContext holds the role parser
            // (Primary), the token parser (Secondary), the latest feed message (Name) and the
            // script text (Tag).
            state = new DsaComponentKey.KeyContext();
            this.Visible = true;
            
            this.Mode = TopLevel;
            state.Primary = null;
            allowedUsers = null;
            state.Secondary = null;
            authScheme = null;
            state.Name = "";
            feedMessage = "";
            state.Tag = null;

            // The node is kept because Apply and CompilePass walk its descendants and AttachElse
            // detaches an else node from it.
            state.Context = (hb);
            String parm = state.Context.owner.xmlDeclaration;

            // The script text starts as the owner's xmlDeclaration string; SetScriptName or
            // SetText can replace it later.
            state.Tag = parm;
            
            elseElement = null;
            var children = state.Context.GetDescendants();
            // A statement with at least one child node is Nested and an empty one is TopLevel; a
            // descendants collection that is not an ObjectStack2 also gives TopLevel.
            this.Mode = (children is ObjectStack2 && children.GetCount() > 0) ? Nested : TopLevel;
            
            if (this.Mode == TopLevel)
            {
                // test for correct location of this restrict.
                SessionHelper.CreateKeyword(hb.GetParent());
                
                // A top-level restrict must sit directly under a node whose tag is a KeywordBase;
                // otherwise parsing stops with a SourceSyntaxException that points at this node.
                if (!(hb.GetParent().tag is KeywordBase))
                {
                    throw new SourceSyntaxException("mirorel:restrict", "mirorel:restrict can only appear at the top of the script.", hb);
                }
            }
       
            // Each attribute sets one field. A repeated attribute overwrites the earlier value
            // because every branch assigns instead of appending, and any key that matches no
            // branch aborts parsing.
            var e = hb.conditions.CreateCursor();
            while (e.HasNext()) {
                var item = (SettingEntry)e.Next();
                
                IComparable name = item.GetKey();
                var value = item.GetValue();
                // The user key is tested against "user" through helper calls, not through the
                // case-insensitive equality that the other keys use.
                if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>((string)name, 399, 440), "user", 754, 730))
                {
                    // Values are stored as FormatParser templates bound to this node, so IsDenied
                    // renders them again against each RequestContext.
                    allowedUsers = new FormatParser(value, state.Context);
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase((string)name, "role"))
                {
                    state.Primary = new FormatParser(value, state.Context);
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase((string)name, "authtoken"))
                {
                    state.Secondary = new FormatParser(value, state.Context);
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(name as string, "visibility"))
                {
                    // Visibility is true for any value except "local", compared
                    // case-insensitively; for example "LOCAL" gives false and "global" gives true.
                    this.Visible = !ByteConverter.EqualsOrdinalIgnoreCase(value, "local");
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase((string)name, "authscheme"))
                {
                    authScheme = new FormatParser(value, state.Context);
                }
                else
                {
                    // The error names the unknown key so the script author can find the bad
                    // attribute.
                    throw new SourceSyntaxException("mirorel:restrict", MessageFormatter.y<string, string, string>("Unknown attribute ", (string)name, ".", 'Ŕ', 376), hb);
                }
            }
        }

        // Default constructor parameters
        public RestrictKeyword(string p_user, string p_role, string p_text) {
 
            // Used without a source node. Only the user list, role list and script text are set,
            // token and scheme stay null, and Mode stays TopLevel, so Apply does nothing for an
            // instance built this way.
            state = new DsaComponentKey.KeyContext();
            this.Visible = true;
            
            this.Mode = TopLevel;
            state.Primary = null;
            allowedUsers = null;
            state.Secondary = null;
            authScheme = null;
            state.Name = "";
            feedMessage = "";
            state.Tag = null;
 
            // A null or empty user or role string leaves its parser null, which IsDenied treats as
            // having no list at all.
            if (!Utilities2.IsEmpty(p_user))
            {
                allowedUsers = new FormatParser(p_user, (PathNode2)null);
            }
            if (!Utilities2.IsEmpty(p_role))
            {
                state.Primary = new FormatParser(p_role, (PathNode2)null);
            }
            state.Tag = p_text;
        }

        // Run the nested statements when authorized, otherwise the else statement.
        public void Apply(RequestContext c) {
            // A TopLevel instance returns here without running anything.
            if (this.Mode == Nested)
            {
                // IsDenied returns true when access is granted, so this branch runs the children.
                // When access is refused, the call has already set the challenge and status on the
                // response.
                if (this.IsDenied(c))
                {
                    var e = state.Context.GetDescendants().CreateCursor();
                    while (e.HasNext()) {
                        // Each descendant's tag is cast to ElementBase; nodes with a null tag are
                        // skipped, and the rest run in cursor order with the same context.
                        var item = (ElementBase)((PathNode2)e.Next()).tag;
                        if (item != null)
                        {
                            item.Execute(c);
                        }
                    }
                }
                else if (elseElement != null)
                {
                    // On refusal only the else element runs, if AttachElse set one; otherwise
                    // nothing runs.
                    elseElement.Execute(c);
                }
            }
        }

        // Check whether we are authorized.
        public bool IsDenied(RequestContext c) {
            
            // ret starts false and each later check runs only while it is still false, so the
            // first check that succeeds decides the result.
            bool ret = false;
        
            string users = (allowedUsers != null) ? allowedUsers.Render(c) : null;
            string roles = (state.Primary != null) ? state.Primary.Render(c) : null;
            // Copy role into an array.
            string[] ActRoles = Utilities2.IsEmpty(roles) ? null : StringUtil.o(roles, true, new char[]{',', ';', ' ', '\t', '\n'}, true, true);
            // authtoken is the list of accepted tokens and stays null without an authtoken
            // attribute; auth_token below is the token the caller presented.
            Array authtoken = state.Secondary != null ? StringUtil.o(state.Secondary.Render(c), true, new char[]{',', ';', ' ', '\t', '\n'}, true, true) : null;
            
            // Without a web context (ctx null), the user name stays null, the presented token
            // comes only from c.output, and no challenge is sent at the end.
            WebContext ctx = ContextHolder.J();
            string user_name = null;
            string auth_token = null;
            bool IsBinaryAuth = false;
            if(ctx != null)
            {
                user_name = ctx.GetUserName();
                // The presented token is looked up in this order: the first header, the second
                // header, a request parameter whose name is built from "@" and AuthToken, a path
                // segment starting with '@', and last c.output.AuthToken. Each later source is
                // used only if the earlier ones gave null.
                auth_token = ctx.GetRequest().GetHeader(AuthFieldNames.EvdeFenAuthToken);
                if(auth_token == null)
                {
                    auth_token = ctx.GetRequest().GetHeader(AuthFieldNames.MelmeTroAuthToken);
                }
                if(auth_token == null)
                {
                    auth_token = ctx.GetRequest().GetParameterValue(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("@", AuthFieldNames.AuthToken, 638, 'ɇ'));
                    // IsBinaryAuth becomes true when StringIndexer.N reports a position greater
                    // than zero for that parameter name in the request URI. It is computed even
                    // when the parameter lookup returned null.
                    IsBinaryAuth = StringIndexer.N<string, string>(ctx.GetRequest().GetRequestUri(), MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("@", AuthFieldNames.AuthToken, 414, 'Ƨ'), 289, 337) > 0;
                }
                if(auth_token == null)
                {
                    auth_token = ExtractUserFromPath(ctx);
                    if(auth_token != null)
                    {
                        // A token taken from the path also counts as coming from the URL.
                        IsBinaryAuth = true;
                    }
                }
            }
            if(auth_token == null)
            {
                auth_token = c.output.AuthToken;
            }
                
            //check existing user, this skips authentication.
            if((users != null) && (Utilities2.IsEmpty(user_name) == false)) {
                // With a user list, the logged-in name is matched against the split list through
                // StringUtil.rM. An anonymous caller with an empty name skips this check and the
                // role check.
                ret = StringUtil.rM(user_name, StringUtil.o(users, true, new char[]{',', ';', ' ', '\t', '\n'}, true, true));
            }
            if((ActRoles != null) && (!ret) && (Utilities2.IsEmpty(user_name) == false)) {
                for (int i = 0; i < ActRoles.Length; i++)
                {
                    // ctx is not null here: user_name is only ever set from ctx, and this loop
                    // needs a non-empty name.
                    if (ctx.IsUserInRole(ActRoles[i]))
                    {
                        ret = true;
                        break;
                    }
                }
            }
            // The string[] test also fails for null, so without a token list this check is
            // skipped.
            if((authtoken is string[]) && (ret == false) && (Utilities2.IsEmpty(auth_token) == false)) {
                for (int i = 0; i < ((string[])authtoken).Length; i++)
                {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(auth_token, ((string[])authtoken)[i], 28, 97))
                    {
                        ret = true;
                        break;
                    }
                }
            }
            if(ret == false)
            {
                // Every feed call uses a cloned context whose output options are a copy with
                // Format cleared; building the clone also calls PopOperation on c.
                RequestContext ctx2 = c.CloneContext((DateBound)c.PopOperation(), c.source, c.inputBuffer);
                ctx2.output = SessionOptions.Clone(c.output);
                ctx2.output.Format = null;
                MIRORELContext opctx = new OperationContext(ctx2);
                // The script path is made relative to the Audience root when the root occurs in it
                // and is shorter. For example, root "/app" and script "/app/admin/page" give
                // "/admin/page".
                string script = Utilities2.NormalizeSlashes(state.Tag);
                string root = Utilities2.NormalizeSlashes(c.output.Audience);
                if (StringIndexer.N<string, string>(script, root, 579, 563) != -1 && ValueHelper.MeasureStringLength<string>(root, 155, 142) < ValueHelper.MeasureStringLength<string>(script, 996, 1009))
                {
                    script = ByteConverter.SubstringFrom(script, ValueHelper.MeasureStringLength<string>(root, 957, 936));
                }

                // First feed: an authorize request carrying the current identity, the presented
                // token and the allowed lists, so an external handler can grant access that the
                // local checks refused.
                MIRORELItem businfo = opctx.CreateItem();
                businfo.SetAttr(AuthFieldNames.UserName, user_name);
                businfo.SetAttr(AuthFieldNames.Roles, "");
                if(ctx != null)
                {
                    businfo.SetAttr(AuthFieldNames.Method, ctx.GetRequest().Xn());
                    businfo.SetAttr(AuthFieldNames.IpAddress, ctx.GetRequest().GetServerVariable("REMOTE_ADDR"));
                }else
                {
                    // Without a web context, the Method value comes from the current item instead
                    // of the request.
                    businfo.SetAttr(AuthFieldNames.Method, c.GetCurrentItem().Y(""));
                }
                businfo.SetAttr(AuthFieldNames.Script, script);
                businfo.SetAttr(AuthFieldNames.AuthToken, auth_token);
                businfo.SetAttr(AuthFieldNames.AllowedUsers, users);
                businfo.SetAttr(AuthFieldNames.AllowedRoles, roles);

                var res = opctx.GetFeed(MirorelRequestHandler.AuthorizeOperation, businfo, opctx.GetMetaItem());

                // Only the first returned item is read. Allow must equal "true", ignoring case, to
                // grant access, and ErrorMessage and ErrorCode are stored from every reply, so
                // GetUserName and GetFeedMessage report the latest feed answer.
                if((res is MIRORELItem[]) && (res.Length > 0))
                {
                    MIRORELItem userinfo = res[0];
                    var userenabled = userinfo.GetAttr(AuthFieldNames.Allow);
                    state.Name = userinfo.GetAttr(AuthFieldNames.ErrorMessage);
                    feedMessage = userinfo.GetAttr(AuthFieldNames.ErrorCode);
                    if ((userenabled != null) && ByteConverter.EqualsOrdinalIgnoreCase(userenabled, "true"))
                    {
                        ret = true;
                    }
                }
                if(ret == false)
                {
                    // Second step gathers credentials for an authenticate feed. userpassword
                    // starts as the logged-in name and is replaced only by decoded Basic
                    // credentials.
                    string passwords = "";
                    string userpassword = user_name;
                    string schema = "";
                    
                    if(ctx != null)
                    {
                        var headers = c.FindItem(HttpHeaderItem.HttpHeadersName);
                        string authorization = headers.Y("Authorization");
                        if(authorization != null && ValueHelper.MeasureStringLength<string>(authorization, 1015, 994) > 0) // Authorization: Basic <credentials>
                        {
                            // The header is split on spaces and needs at least two parts: the
                            // first is the scheme and the second the encoded credentials.
                            string[] arr = ByteConverter.SplitOnSeparator(authorization, " ");
                            if(arr.Length > 1)
                            {
                                schema = arr[0];
                                string t_part_str = arr[1];

                                // Only a scheme matching basic through the helper calls is
                                // decoded; any other scheme is still sent as AuthMethod, with an
                                // empty password.
                                if(MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(schema, 467, 484), "basic", 300, 337))
                                {// only basic is processed.
                                    userpassword = Utilities2.DecodeLabel(t_part_str); // user:password

                                    // The text is split at the position FindCharIndex returns; for
                                    // example "ann:secret" gives user "ann" and password "secret".
                                    // Without a colon, the whole decoded text is the user name and
                                    // the password stays empty.
                                    int pos = ResponseState.FindCharIndex<string>(userpassword, ':', 'ĉ', 'ĵ');
                                    if (pos >= 0)
                                    {
                                        passwords = ByteConverter.SubstringFrom(userpassword, pos + 1);
                                        userpassword = ByteConverter.Substring(userpassword, 0, pos);
                                    }
                                }
                            }
                        }
                    }
                    
                    // Authentication is tried when either a user name or a presented token exists;
                    // AuthTokenFromUrl carries IsBinaryAuth converted to text.
                    if(Utilities2.IsEmpty(userpassword) == false || Utilities2.IsEmpty(auth_token) == false)
                    {
                        businfo = opctx.CreateItem();
                        businfo.SetAttr(AuthFieldNames.UserName, userpassword);
                        businfo.SetAttr(AuthFieldNames.Password, passwords);
                        businfo.SetAttr(AuthFieldNames.AuthMethod, schema);
                        businfo.SetAttr(AuthFieldNames.AuthToken, auth_token);
                        businfo.SetAttr(AuthFieldNames.AuthTokenFromUrl, ColumnVisitor.ConcatToString<object, object>("", (object)IsBinaryAuth, 256, 332));
                        
                        res = opctx.GetFeed(MirorelRequestHandler.AuthenticateOperation, businfo, opctx.GetMetaItem());
                        if((res is MIRORELItem[]) && (res.Length > 0))
                        {
                            MIRORELItem userinfo = res[0];
                            var userenabled = userinfo.GetAttr(AuthFieldNames.Allow);
                            state.Name = userinfo.GetAttr(AuthFieldNames.ErrorMessage);
                            feedMessage = userinfo.GetAttr(AuthFieldNames.ErrorCode);
                            // A successful authentication does not set ret by itself. It only
                            // refreshes user_name, first from the web context and, if that is
                            // still empty, from the reply, so the next authorize request runs
                            // under the authenticated identity.
                            if ((userenabled is string) && ByteConverter.EqualsOrdinalIgnoreCase(userenabled, "true"))
                            {
                                if(ctx != null)
                                {
                                    user_name = ctx.GetUserName();
                                }
                                if(Utilities2.IsEmpty(user_name))
                                {
                                    user_name = userinfo.GetAttr(AuthFieldNames.UserName);
                                }
                            }
                        }
                    }
                    
                    // Third step is a repeat authorize request with the possibly updated user
                    // name; unlike the first request it carries no token.
                    if(Utilities2.IsEmpty(user_name) == false || Utilities2.IsEmpty(auth_token) == false)
                    {
                        businfo = opctx.CreateItem();
                        businfo.SetAttr(AuthFieldNames.UserName, user_name);
                        businfo.SetAttr(AuthFieldNames.Roles, "");
                        if(ctx != null)
                        {
                            businfo.SetAttr(AuthFieldNames.Method, ctx.GetRequest().Xn());
                            businfo.SetAttr(AuthFieldNames.IpAddress, ctx.GetRequest().GetServerVariable("REMOTE_ADDR"));
                        }else
                        {
                            businfo.SetAttr(AuthFieldNames.Method, c.GetCurrentItem().Y(""));
                        }
                        businfo.SetAttr(AuthFieldNames.Script, script);
                        businfo.SetAttr(AuthFieldNames.AllowedUsers, users);
                        businfo.SetAttr(AuthFieldNames.AllowedRoles, roles);
                        
                        res = opctx.GetFeed(MirorelRequestHandler.AuthorizeOperation, businfo, opctx.GetMetaItem());
                        // This reply is tested only for null and length, then read the same way as
                        // the first authorize reply.
                        if((res != null) && (res.Length > 0))
                        {
                            MIRORELItem userinfo = res[0];
                            var userenabled = userinfo.GetAttr(AuthFieldNames.Allow);
                            state.Name = userinfo.GetAttr(AuthFieldNames.ErrorMessage);
                            feedMessage = userinfo.GetAttr(AuthFieldNames.ErrorCode);
                            if ((userenabled is string) && ByteConverter.EqualsOrdinalIgnoreCase(userenabled, "true"))
                            {
                                ret = true;
                            }                           
                        }
                    }
                }
            }
            // Store the authenticated user name.
            if(ret && (Utilities2.IsEmpty(user_name) == false))
            {
                // The granted name is written as FallbackValue of the "_mirorel" entry in the item
                // table; the cast expects that entry to be a MirorelContext.
                var prop = (MirorelContext)c.itemTable.J("_mirorel");
                prop.FallbackValue = user_name;
            }
            
            // If we aren't authorized now, send the challenge and the status.
            if (!ret && ctx != null)
            {
                var response = c.FindItem("_response");
                
                // A null authScheme defaults to Basic. Each scheme test runs separately, so when
                // several succeed, the later SetAttribute call runs last.
                string authSchema = authScheme == null ? "Basic" : authScheme.Render(c);
                if (StringUtil.rP(authSchema, "Basic"))
                {
                    response.SetAttribute("WWW-Authenticate", "Basic realm=\"EvdeFen Web Server\"");
                }
                if (StringUtil.rP(authSchema, "NTLM"))
                {
                    response.SetAttribute("WWW-Authenticate", "NTLM");
                }
                if (StringUtil.rP(authSchema, "Negotiate"))
                {
                    response.SetAttribute("WWW-Authenticate", "Negotiate");
                }
                if (StringUtil.rP(authSchema, "Digest"))
                {
                    response.SetAttribute("WWW-Authenticate", "Digest");
                }
                var hiddenoutput = c.FindItem("_response");
                // An anonymous caller gets 401 so the client can offer credentials, while a known
                // user who still fails gets 403. The status is set both on the "_response" item
                // and on the web response.
                if(Utilities2.IsEmpty(user_name))
                {
                    hiddenoutput.SetAttribute("statuscode", "401");
                    hiddenoutput.SetAttribute("statusdescription", "Unauthorized."); // Unauthorized.
                    ctx.GetResponse().AX(401, "Unauthorized.");
                }else
                {
                    hiddenoutput.SetAttribute("statuscode", "403");
                    hiddenoutput.SetAttribute("statusdescription", "Forbidden."); // Forbidden.
                    ctx.GetResponse().AX(403, "Forbidden.");
                }
            }
            // True means access was granted, even though the method is named IsDenied.
            return ret;
        }

        // The script the statement guards: a compiled page's name is known only once its location is set.
        public void SetScriptName(string p_text) {
            // IsDenied sends this value as the Script attribute after cutting the Audience prefix.
            state.Tag = p_text;
        }

        // Get the message returned by the authorization feed.
        public string GetUserName() {
            return state.Name;
        }
        
        // Get the error code returned by the authorization feed.
        public string GetFeedMessage() {
            return feedMessage;
        }
        
        // Add statements for when this statement doesn't execute.
        // This means we set the else statement to the statement passed in.
        public void AttachElse(PathNode2 c) {
        
            // Only an ElseHandler node is taken. It is removed from this statement's children, so
            // Apply and CompilePass do not also run it as an ordinary child, and is stored as the
            // else branch; any other node is ignored.
            if (c.tag is ElseHandler)
            {
                state.Context.RemoveChild(c);
                elseElement = (ElseHandler)c.tag;
            }
        }
        
        // Extracts a path segment that starts with '@'.
        public static string ExtractUserFromPath(WebContext h)
        {
            string uriStr = null;
            if (h != null)
            {
                // The path is what remains of the first request value after skipping as many
                // characters as the second value has.
                string url = h.GetRequest().XA();
                string hostAndPath = h.GetRequest().Xj();
                string path = ByteConverter.SubstringFrom(url, ValueHelper.MeasureStringLength<string>(hostAndPath, 300, 313));
                // A path of one character or less cannot hold an '@' segment, so the method
                // returns null, as it does when h is null or no segment matches.
                if (ValueHelper.MeasureStringLength<string>(path, 524, 537) > 1)
                {
                    string[] parts = ByteConverter.SplitOnSeparator(path, "/");
                    for (int i = 0; i < parts.Length; i++)
                    {
                        if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(parts[i], "@", 772, 812) && ValueHelper.MeasureStringLength<string>(parts[i], 1011, 998) > 1)
                        {
                            // Only the first qualifying segment is used, without its '@'; for
                            // example a remaining path "/site/@abc/page" gives "abc", and a bare
                            // "@" segment is skipped.
                            uriStr = ByteConverter.SubstringFrom(parts[i], 1);
                            break;
                        }
                    }
                }
            }
            return uriStr;
        }

        /// <summary>
        /// The argument order matches the values CompilePass and CompileInitPass write into the
        /// emitted constructor call. Any int is stored as Mode, and only null skips a parser, so an
        /// empty string still creates one.
        /// </summary>
        public RestrictKeyword(int p_mode, string p_user, string p_role, string p_token, bool p_visible, string p_authscheme, string p_text) {
            state = new DsaComponentKey.KeyContext(); 
            this.Visible = true; 
            this.Mode = TopLevel;
            state.Primary = null;
            allowedUsers = null;
            state.Secondary = null;
            authScheme = null;
            state.Name = "";
            feedMessage = "";
            state.Tag = null;
        
            this.Mode = p_mode;
            if (p_user != null)
            {
                allowedUsers = new FormatParser(p_user, (PathNode2)null);
            }
            if (p_role != null)
            {
                state.Primary = new FormatParser(p_role, (PathNode2)null);
            }
            if (p_token != null)
            {
                state.Secondary = new FormatParser(p_token, (PathNode2)null);
            }
            this.Visible = p_visible;
            if (p_authscheme != null)
            {
                authScheme = new FormatParser(p_authscheme, (PathNode2)null);
            }
            state.Tag = p_text;
        }

        // Compile the checks; if they pass, run all sub-statements.
        public void Compile(CodeBuilder ass) {
            // Compile handles only nested statements; a top-level one throws, because its code
            // comes from CompileInit.
            if (this.Mode == TopLevel)
            {
                throw new MelmeTro.MIRORELException("mirorel:compile", "The file MIRORELRestrictKeyWord only should be compiled via MIRORELRootKeyWord.");
            }

            // Any builder other than DefaultCodeBuilder is passed to ThrowUnsupported, and nothing
            // is written.
            if (!(ass is DefaultCodeBuilder))
            {
                ass.ThrowUnsupported("mirorel:restrict");
                return;
            }
            
            CompilePass((DefaultCodeBuilder)ass);
        }
        
        // Compile type.
        private void CompilePass(DefaultCodeBuilder h) {
            if (state.Context != null)
            {
                h.WriteCommentFor(state.Context).NewLine();
            }
            
            // Emits an if whose condition builds a restrict object from the current settings and
            // calls isAuthorized on the context variable. The string "getFileBeingParsed()" fills
            // the script position of that call.
            h.Write("if (");
            h
                .WriteConstructorCall("MIRORELRestrictKeyWord", new object[] { this.Mode, allowedUsers, state.Primary, state.Secondary, this.Visible, authScheme, "getFileBeingParsed()" })
                .Write(".isAuthorized(");
            h
                .WriteContextVariable()
                .Write(")) {")
                .NewLine()
                .Indent();
            
            // Children are compiled into the if body in the same order Apply runs them, and nodes
            // with a null tag are skipped.
            var e = state.Context.GetDescendants().CreateCursor();
            while (e.HasNext()) {
                var item = (ElementBase)((PathNode2)e.Next()).tag;
                if (item != null)
                {
                    item.Compile(h);
                }
            }
            
            // The else branch is written only when AttachElse stored one, and it sits between the
            // body and the closing brace.
            if(elseElement != null)
            {
                h
                    .Outdent()
                    .Write("} else {")
                    .NewLine()
                    .Indent();
                elseElement.Compile(h);
            }
            
            h
                .Outdent()
                .Write("}")
                .NewLine();
        }

        // Compile and return the declared variable.
        public string CompileInit(CodeBuilder cx) {
            // CompileInit serves only top-level statements and refuses nested ones, the reverse of
            // Compile.
            if (this.Mode == Nested)
            {
                throw new MelmeTro.MIRORELException("mirorel:compile", "The block MIRORELRestrictKeyWord only should not be compiled via compileInit.");
            }
        
            if (!(cx is DefaultCodeBuilder))
            {
                cx.ThrowUnsupported("mirorel:restrict");
                return null;
            }
            
            return CompileInitPass((DefaultCodeBuilder)cx);
        }
        
        // Compile type.
        private string CompileInitPass(DefaultCodeBuilder h) {
            if (state.Context != null)
            {
                h.WriteCommentFor(state.Context).NewLine();
            }
            
            // Declares a variable holding a restrict object built from the same seven values as
            // CompilePass, and returns the string that NewVariableDeclaration gives back.
            var ret = h
                    .NewVariableDeclaration("MIRORELRestrictKeyWord", new object[] { this.Mode, allowedUsers, state.Primary, state.Secondary, this.Visible, authScheme, "getFileBeingParsed()" });
            
            h.EndStatement();
            
            return ret;
        }
        
        // Get the script text.
        public string GetText() {
            // This is the value SetScriptName and SetText set, and the one IsDenied sends as
            // Script after cutting the Audience prefix.
            return state.Tag;
        }
        
        // Set the script text.
        public void SetText(string p_text) {
            state.Tag = p_text;
        }
        
    } 
}
