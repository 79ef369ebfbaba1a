/*
 * Decides whether the current request may proceed by matching the user, roles and auth token
 * against lists from the element's attributes. If none matches, it falls back to script operations
 * that may allow the request. IsAuthorized returns the decision; on refusal it sets a
 * WWW-Authenticate challenge and a 401 or 403 status, and on success it stores the user name on
 * the "_mirorel" provider. Placement picks the mode: with children the keyword renders them, or an
 * else tag, from Render, and without children it must sit directly under a script element and is
 * emitted as an init declaration. The last operation result is kept for GetResultMessage and
 * GetResultRedirect.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Security.Principal;

namespace SqlFunctions
{
    /// <summary>
    /// Checks authentication against subject which 
    /// processes requests. Tests users, roles and auth tokens and sets the
    /// authentication scheme of the challenge.
    /// </summary>
    internal sealed class RestrictKeyword : KeywordBase, CallHandler
    {
        /// <summary>
        /// Set false by visibility="local"; IsAuthorized does not read it, it is only passed into
        /// generated code.
        /// </summary>
        public bool LocalOnly = true;
        /// <summary>
        /// Stays 0 for a top-level check and becomes 1 when the element has any children.
        /// </summary>
        public int Placement = 0; // 1 - wraps nested keywords
        private FormatTemplate role = null;
        private FormatTemplate user = null;
        private FormatTemplate authToken = null;
        private FormatTemplate authScheme = null;
        /// <summary>
        /// Overwritten by each operation query that returns a row, so they reflect the last such
        /// query.
        /// </summary>
        private string errorMessage = "";
        private string errorCode = "";
        private XmlElementNode element;
        /// <summary>
        /// Set by AddChild from an ElseTag child; rendered when the wrapped check fails.
        /// </summary>
        private KeywordBase elseKeyword = null;
        /// <summary>
        /// The script path sent to the operations, after being trimmed against the response's root
        /// path.
        /// </summary>
        private string basePath = null;

        public RestrictKeyword(XmlElementNode node)
        {
            this.element = node;
            this.basePath = this.element.Document.x;

            ObjectList children = this.element.GetChildren();
            // Having children switches to wrapping mode.
            if (children != null && children.GetCount() > 0)
            {
                Placement = 1;
            }
            if (Placement == 0)
            {
                // The parent is passed to KeywordFactory.Create before its UserData is tested; a
                // non-wrapping restrict under anything but a ScriptElement is rejected.
                KeywordFactory.Create(node.GetParent());
                if (!(node.GetParent().UserData is ScriptElement))
                {
                    throw new LocatedMirorelException("mirorel:restrict", "mirorel:restrict can only appear at the top of the script.", node);
                }
            }

            ListEnumerator attributes = node.Attributes.CreateReader();
            while (attributes.HasMore())
            {
                XmlAttributeNode attr = (XmlAttributeNode)attributes.NextItem();
                string keyWord1 = attr.GetLocalName();
                string value = attr.GetValue();

                // "user" is a prefix test after lowering, so "users" is accepted too; the other
                // names go through StringUtil.n.
                if (keyWord1.ToLower().StartsWith("user"))
                {
                    this.user = new FormatTemplate(value, this.element);
                }
                else if (StringUtil.n(keyWord1, "role"))
                {
                    this.role = new FormatTemplate(value, this.element);
                }
                else if (StringUtil.n(keyWord1, "authtoken"))
                {
                    this.authToken = new FormatTemplate(value, this.element);
                }
                else if (StringUtil.n(keyWord1, "visibility"))
                {
                    this.LocalOnly = !StringUtil.n(value, "local");
                }
                else if (StringUtil.n(keyWord1, "authscheme"))
                {
                    this.authScheme = new FormatTemplate(value, this.element);
                }
                else
                {
                    throw new LocatedMirorelException("mirorel:restrict", "Unknown attribute " + keyWord1 + ".", node);
                }
            }
        }

/// <summary>
/// Shortcut constructor. Restricts to the given user and role.
/// </summary>
    ///   <param name="userName"></param>
    ///   <param name="roleName"></param>
    ///   <param name="scriptBasePath"></param>
        public RestrictKeyword(string userName, string roleName, string scriptBasePath)
        {
            // Empty or null names leave the template null, so that check is skipped; element stays
            // null and Placement stays 0.
            if (!StringHelpers2.IsNullOrEmpty(userName))
            {
                this.user = (new FormatTemplate(userName, (XmlElementNode)null));
            }
            if (!StringHelpers2.IsNullOrEmpty(roleName))
            {
                this.role = (new FormatTemplate(roleName, (XmlElementNode)null));
            }
            this.basePath = scriptBasePath;
        }

        public void Render(RequestContext context)
        {
            // Does nothing when Placement is 0. Otherwise each child's keyword renders in order,
            // children without UserData are skipped, and the else keyword runs only when refused.
            if (Placement == 1)
            {
                if (this.IsAuthorized(context))
                {
                    ObjectList nestedKeywords = this.element.GetChildren();
                    ListEnumerator it = nestedKeywords.CreateReader();
                    while (it.HasMore())
                    {
                        XmlElementNode tmp = (XmlElementNode)it.NextItem();
                        KeywordBase keyword = (KeywordBase)tmp.UserData;
                        if (keyword != null)
                        {
                            keyword.Render(context);
                        }
                    }
                }
                else if (elseKeyword != null)
                {
                    elseKeyword.Render(context);
                }
            }
        }



        /// <summary>
        /// The checks run in order, each only if the earlier ones failed: user list, role list,
        /// token list, an operation with proxyUser, a login operation with proxyPort, then a retry
        /// with proxyUser. After these, the provider is updated or a challenge and status are set.
        /// </summary>
        public bool IsAuthorized(RequestContext context)
        {
            bool authorized = false;
            string users = this.user == null ? null : this.user.Evaluate(context);
            string roles = role == null ? null : role.Evaluate(context);
            // Lists are split on comma, semicolon, space, tab and newline.
            string[] roleList = StringHelpers2.IsNullOrEmpty(roles) ? null : Utilities.SplitChars(roles, true, new char[] { ',', ';', ' ', '\t', '\n' }, true, true);

            string[] tokenList = authToken == null ? null : Utilities.SplitChars(authToken.Evaluate(context), true, new char[] { ',', ';', ' ', '\t', '\n' }, true, true);

            // When host is null, no user name is known, the token can come only from
            // response.Note, and no challenge or status is set.
            CacheManager host = NullContextFactory.CreateEmptyContext();
            string userName = null;
            string token = null;
            bool tokenFromUrl = false;

            if (host != null)
            {
                userName = host.R();
                // Token sources are tried in order: two named connection properties, the
                // "@"-prefixed property, a path segment, and finally response.Note. tokenFromUrl
                // is set for the path-segment source and by an index test in the third.
                token = host.E().n(ConnectionPropertyNames.EvdefenAuthToken);
                if (token == null)
                {
                    token = host.E().n(ConnectionPropertyNames.MelmetroAuthToken);
                }
                if (token == null)
                {
                    token = host.E().S("@" + ConnectionPropertyNames.AuthToken);
                    tokenFromUrl = host.E().B().IndexOf("@" + ConnectionPropertyNames.AuthToken) > 0;
                }
                if (token == null)
                {
                    token = ExtractPathKey(host);
                    if (token != null)
                    {
                        tokenFromUrl = true;
                    }
                }
            }

            if (token == null)
            {
                token = context.response.Note;
            }

            // check whether the user is allowed:
            if (users != null && !StringHelpers2.IsNullOrEmpty(userName))
            {
                authorized = Utilities.HasSwitch(userName, Utilities.SplitChars(users, true, new char[] { ',', ';', ' ', '\t', '\n' }, true, true));
            }

            // check whether the user is in a role:
            if (roleList != null && !authorized && !StringHelpers2.IsNullOrEmpty(userName))
            {
                for (int i = 0; i < roleList.Length; i++)
                {
                    if (host.E(roleList[i]))
                    {
                        authorized = true;
                        break;
                    }
                }
            }

            // check whether the auth token is allowed
            if (tokenList != null && !authorized && !StringHelpers2.IsNullOrEmpty(token))
            {
                for (int i = 0; i < tokenList.Length; i++)
                {
                    // string.Equals is ordinal and case-sensitive, so tokens must match exactly.
                    if (token.Equals(tokenList[i]))
                    {
                        authorized = true;
                        break;
                    }
                }
            }

            if (!authorized)
            {
                // perform web authentication
                RequestContext authContext = context.CreateCleanContext((context.PeekHandler()), context.outputStream, context.inputStream);
                authContext.response = FeedItem.Clone(context.response);
                authContext.response.Description = null;
                ScriptOperation operation = new ScriptOperation(authContext);

                string scriptPath = StringHelpers2.NormalizeSlashes(basePath);
                string rootPath = StringHelpers2.NormalizeSlashes(context.response.Expires);
                // The script path is trimmed only when the root occurs in it and is shorter than
                // it; the cut uses the root's length.
                if (scriptPath.IndexOf(rootPath) != -1 && rootPath.Length < scriptPath.Length)
                {
                    scriptPath = StringUtil.u(scriptPath, rootPath.Length);
                }

                Binding request = operation.CreateEmptyItem();

                request.SetStringField(ConnectionPropertyNames.User, userName);
                request.SetStringField(ConnectionPropertyNames.Roles,  "");
                if(host != null)
                {
                    request.SetStringField(ConnectionPropertyNames.Method, host.E().U());
                    request.SetStringField(ConnectionPropertyNames.IpAddress, host.E().Y());
                }
                else
                {
                    request.SetStringField(ConnectionPropertyNames.Method, context.GetInputAt().y(""));
                }
                request.SetStringField(ConnectionPropertyNames.Script, scriptPath);
                request.SetStringField(ConnectionPropertyNames.AuthToken, token);
                request.SetStringField(ConnectionPropertyNames.AllowedUsers, users);
                request.SetStringField(ConnectionPropertyNames.AllowedRoles, roles);

                // Only the first returned row counts, and its Allow value is tested against "true"
                // with StringUtil.n.
                Binding[] results = operation.QueryRowsWithInput(EngineHost.proxyUser, request, operation.GetOutputItem());
                if (results != null && results.Length > 0)
                {
                    Binding result = results[0];
                    string allow = result.GetString(ConnectionPropertyNames.Allow);
                    this.errorMessage = result.GetString(ConnectionPropertyNames.ErrorMessage);
                    errorCode = result.GetString(ConnectionPropertyNames.ErrorCode);
                    if (allow != null && StringUtil.n(allow, "true"))
                    {
                        authorized = true;
                    }
                }

                if (!authorized)
                {
                    // test basic authentication
                    string password = "";
                    // basicUser falls back to the known user name and scheme to empty when there
                    // is no host or no usable Authorization header.
                    string basicUser = userName;
                    string scheme = "";     // authentication schema
                    if (host != null)
                    {
                        AttributeItem headers = context.GetItem("");
                        string header = headers.GetAttrValue("Authorization");
                        if (header != null && header.Length > 0)
                        {
                            string[] parts = StringUtil.t(header, " ");
                            if (parts.Length > 1)
                            {
                                scheme = parts[0];
                                string encoded = parts[1];
                                if (scheme.ToLower().Equals("basic"))
                                {
                                    basicUser = StringHelpers2.EncodeKey(encoded);
                                    // The split is at the first colon, so any later colon belongs
                                    // to the part taken from colon + 1, the password.
                                    int colon = basicUser.IndexOf(':');
                                    if (colon >= 0)
                                    {
                                        password = StringUtil.u(basicUser, colon + 1);
                                        basicUser = StringUtil.h(basicUser, 0, colon);
                                    }
                                }
                            }
                        }
                    }

                    // The login query is skipped only when both the user and the token are empty.
                    if (!(StringHelpers2.IsNullOrEmpty(basicUser) && StringHelpers2.IsNullOrEmpty(token)))
                    {
                        Binding[] loginResults = null;
                        Binding login = operation.CreateEmptyItem();
                        login.SetStringField(ConnectionPropertyNames.User, basicUser);
                        login.SetStringField(ConnectionPropertyNames.Password, password);
                        login.SetStringField(ConnectionPropertyNames.AuthMethod, scheme);
                        login.SetStringField(ConnectionPropertyNames.AuthToken, token);
                        // Concatenating a bool gives "True" or "False".
                        login.SetStringField(ConnectionPropertyNames.AuthTokenFromUrl, string.Concat((object)(tokenFromUrl)));
                        loginResults = operation.QueryRowsWithInput(EngineHost.proxyPort, login, operation.GetOutputItem());
                        if (loginResults != null && loginResults.Length > 0)
                        {
                            Binding loginResult = loginResults[0];
                            string loginAllowed = loginResult.GetString(ConnectionPropertyNames.Allow);
                            this.errorMessage = loginResult.GetString(ConnectionPropertyNames.ErrorMessage);
                            errorCode = loginResult.GetString(ConnectionPropertyNames.ErrorCode);
                            // A successful login does not set authorized; it only refreshes
                            // userName from the host or from the result row, for the retry query
                            // below.
                            if (loginAllowed != null && StringUtil.n(loginAllowed, "true"))
                            {
                                if (host != null)
                                {
                                    userName = host.R();
                                }
                                if (StringHelpers2.IsNullOrEmpty(userName))
                                {
                                    userName = loginResult.GetString(ConnectionPropertyNames.User);
                                }
                            }
                        }
                    }

                    // The retry repeats the first query's fields without the AuthToken field, and
                    // only its Allow decides the outcome.
                    if (!(StringHelpers2.IsNullOrEmpty(userName) && StringHelpers2.IsNullOrEmpty(token)))
                    {
                        Binding[] retryResults = null;
                        Binding retry = operation.CreateEmptyItem();
                        retry.SetStringField(ConnectionPropertyNames.User, userName);
                        retry.SetStringField(ConnectionPropertyNames.Roles, "");
                        if (host != null)
                        {
                            retry.SetStringField(ConnectionPropertyNames.Method, host.E().U());
                            retry.SetStringField(ConnectionPropertyNames.IpAddress, host.E().Y());
                        }
                        else
                        {
                            retry.SetStringField(ConnectionPropertyNames.Method, context.GetInputAt().y(""));
                        }
                        retry.SetStringField(ConnectionPropertyNames.Script, scriptPath);
                        retry.SetStringField(ConnectionPropertyNames.AllowedUsers, users);

                        retry.SetStringField(ConnectionPropertyNames.AllowedRoles, roles);

                        retryResults = operation.QueryRowsWithInput(EngineHost.proxyUser, retry, operation.GetOutputItem());
                        if (retryResults != null && retryResults.Length > 0)
                        {
                            Binding retryResult = retryResults[0];
                            string retryAllowed = retryResult.GetString(ConnectionPropertyNames.Allow);
                            this.errorMessage = retryResult.GetString(ConnectionPropertyNames.ErrorMessage);
                            errorCode = retryResult.GetString(ConnectionPropertyNames.ErrorCode);
                            if (retryAllowed != null && StringUtil.n(retryAllowed, "true"))
                            {
                                authorized = true;
                            }
                        }
                    }
                }
            } // end if(authenticated == false)

            if (authorized && !StringHelpers2.IsNullOrEmpty(userName))
            {
                // The "_mirorel" item is cast to MirorelProvider, so its fallbackUser receives the
                // authorized user name.
                MirorelProvider provider = (MirorelProvider)context.items.l("_mirorel");
                provider.fallbackUser = userName;
            }
            if (!authorized && host != null)
            {
                AttributeItem responseHeaders = context.GetItem("");
                // The scheme defaults to Basic and is compared case-insensitively; an unrecognised
                // value sets no header, but the status below is still set.
                string challenge = authScheme == null ? "Basic" : authScheme.Evaluate(context); // basic by default
                if (Utilities.EqualsIgnoreCase2(challenge, "Basic"))
                {
                    responseHeaders.SetAttr("WWW-Authenticate", "Basic realm=\"EvdeFen Web Server\"");
                }
                if (Utilities.EqualsIgnoreCase2(challenge, "NTLM"))
                {
                    responseHeaders.SetAttr("WWW-Authenticate", "NTLM");
                }
                if (Utilities.EqualsIgnoreCase2(challenge, "Negotiate"))
                {
                    responseHeaders.SetAttr("WWW-Authenticate", "Negotiate");
                }
                if (Utilities.EqualsIgnoreCase2(challenge, "Digest"))
                {
                    responseHeaders.SetAttr("WWW-Authenticate", "Digest");
                }

                AttributeItem status = context.GetItem("_response");
                // No known user gives 401, while a known user who was refused gives 403; both are
                // written to the "_response" item and passed to host.H().U.
                if (StringHelpers2.IsNullOrEmpty(userName))
                {
                    status.SetAttr("statuscode", "401");
                    status.SetAttr("statusdescription", "Unauthorized.");
                    host.H().U(401, "Unauthorized.");
                }
                else
                {
                    status.SetAttr("statuscode", "403");
                    status.SetAttr("statusdescription", "Forbidden.");
                    host.H().U(403, "Forbidden.");
                }
            }
            return authorized;
        }
        public string GetResultMessage()
        {
            return this.errorMessage;
        }
        /// <summary>
        /// Returns the error code from the last operation row, not a redirect target computed here.
        /// </summary>
        public string GetResultRedirect()
        {
            return this.errorCode;
        }
        public void AddChild(XmlElementNode child)
        {
            // Only ElseTag children are taken and removed; a later ElseTag replaces an earlier
            // one, and other children stay in place.
            if (child.UserData is ElseTag)
            {
                this.element.RemoveChild(child);
                this.elseKeyword = (ElseTag)child.UserData;
            }
        }
        public static string ExtractPathKey(CacheManager host)
        {
            if (host != null)
            {
                string key = null;
                string path = host.E().s();
                string root = host.E().G();

                path = StringUtil.u(path, root.Length);
                if (path.Length > 1)
                {
                    string[] segments = StringUtil.t(path, "/");
                    foreach (string segment in segments)
                    {
                        if (segment.StartsWith("@") && segment.Length > 1)
                        {
                            key = StringUtil.u(segment, 1);
                            break;
                        }
                    }
                }
                return key;
            }
            return null;
        }

        //##  compiling
        public void GenerateCode(CodeBuilderBase builder)
        {
            // Both GenerateCode and GenerateInitCode accept only Placement 0; this one throws for
            // any other value.
            if (Placement != 0)
            {
                throw new NamedException("mirorel:compile", "The file MIRORELRestrictKeyWord only should be compiled via MIRORELRootKeyWord.");
            }
            if (builder is DefaultCodeBuilder)
            {
                GenerateAuthorizeBlock((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.ThrowNotSupported("mirorel:restrict");
            }
        }
        private void GenerateAuthorizeBlock(DefaultCodeBuilder builder)
        {
            if (this.element != null)
            {
                builder.WriteDescription(this.element).NewLine();
            }
            // Emits an if statement that constructs the restrict keyword and calls isAuthorized
            // with the context. The children's code goes in the true branch and the else keyword's
            // code in an else branch.
            builder.Write("if (");
            builder.WriteConstructorCall("MIRORELRestrictKeyWord", this.Placement, this.user, role, authToken, LocalOnly, authScheme, "getFileBeingParsed()").Write(".isAuthorized(");
            builder.WriteContext().Write(")) {").NewLine().Indent();

            ObjectList nestedKeywords = this.element.GetChildren();
            ListEnumerator it = nestedKeywords.CreateReader();
            while (it.HasMore())
            {
                XmlElementNode tmp = (XmlElementNode)it.NextItem();
                KeywordBase keyword = (KeywordBase)tmp.UserData;
                if (keyword != null)
                {
                    keyword.GenerateCode(builder);
                }
            }

            if (elseKeyword != null)
            {
                builder.Outdent().Write("} else {").NewLine().Indent();
                elseKeyword.GenerateCode(builder);
            }
            builder.Outdent().Write("}").NewLine();
        }

        public string GenerateInitCode(CodeBuilderBase builder)
        {
            if (this.Placement == 1)
            {
                throw new NamedException("mirorel:compile", "The block MIRORELRestrictKeyWord only should not be compiled via compileInit.");
            }
            else
            {
                if (builder is DefaultCodeBuilder)
                {
                    return this.GenerateInitDeclaration((DefaultCodeBuilder)builder);
                }
                else
                {
                    builder.ThrowNotSupported("mirorel:restrict");
                    return null;
                }
            }
        }

        private string GenerateInitDeclaration(DefaultCodeBuilder builder)
        {
            if (this.element != null)
            {
                builder.WriteDescription(this.element).NewLine();
            }
            // Declares a variable built with the same constructor arguments as
            // GenerateAuthorizeBlock uses, and returns its name to the caller.
            string variable = builder.DeclareVariable("MIRORELRestrictKeyWord", Placement, user, role, authToken, LocalOnly, authScheme, "getFileBeingParsed()");
            builder.EndStatement();
            return variable;
        }


        /// <summary>
        /// Replaces the path used to build the script path sent to the operations in IsAuthorized.
        /// </summary>
        public void SetBasePath(string path)
        {
            this.basePath = path;
        }
    }
}
