/*
 * Implements a restrict element for scripts: it collects user, role, auth-token, visibility and
 * auth-scheme settings from element attributes or constructor arguments, and keeps most of them as
 * nkH values that are evaluated against a context later. At run time E decides whether the current
 * request may go on. It first tries direct matches against the connection's user, role membership
 * and token, then falls back to service check and login calls, and if the request is refused it
 * writes authenticate headers and a 401 or 403 status. Is uses that decision to run either the
 * child blocks or an alternative block. Ih and r instead emit source text that rebuilds the
 * element through its seven-argument constructor, one for wrapping blocks (q == x) and one for
 * script-level checks (q == K).
 */
using System.Security;

namespace kwo170n {
    /// <summary>
    /// q is the mode: K when the element has no children and acts as a script-level check, x when
    /// it wraps children. j carries visibility, and writeRestriction and writeInitialization pass
    /// it into generated code.
    /// </summary>
    internal sealed class nEM : uH, Zk {
        public const int K = 0;
        public const int x = 1;
        public bool j;
        public int q;
        private uH restrictBlock;
        private nkH roles;
        private string validRoles;
        private string authType;
        /// <summary>
        /// state holds the user expression (h), auth token expression (V), auth scheme expression
        /// (t), the directory string (f) and the source node (M); f is what T and m(string) expose.
        /// </summary>
        private aQ.m state;

        /// <summary>
        /// Reads the directory from the node, picks the mode by whether the child list is
        /// non-empty, checks placement in K mode, then maps each attribute; the node must be
        /// non-null because it is dereferenced at once.
        /// </summary>
        public nEM(vj node) {
            j = true;
            q = K;
            roles = null;
            state.h = null;
            state.V = null;
            state.t = null;
            validRoles = "";
            authType = "";
            state.f = null;
            state.M = node;
            // The cast requires the stored value to be a string or null; any other type throws
            // InvalidCastException here.
            state.f = (string)state.M.bfd.bgf;
            restrictBlock = null;

            p children = (p)state.M.ab();
            if (children != null && children.R() > 0)
                q = x;

            // A childless element must sit directly under an nEC-owned node, otherwise
            // construction fails with the placement error.
            if (q == K) {
                nnC.v(node.O());
                if (!(node.O().t is nEC))
                    throw new uQ("mirorel:restrict", "mirorel:restrict can only appear at the top of the script.", node);
            }

            a attributes = (a)node.B.GetItemIterator();
            while (attributes.l()) {
                vH attribute = (vH)attributes.A();

                string sName = attribute.K() as string;
                string sValue = attribute.C() as string;
                // Each recognised attribute wraps its raw value together with the node in nkH, so
                // evaluation is deferred to E; visibility alone is resolved now to a bool. A
                // repeated attribute overwrites the earlier value.
                if (Fwa.K<string, string>(Http2ConnectionState.T<string>(sName, 326, 'š'), "user", 'į', 364)) {
                    state.h = new nkH(sValue, state.M);
                } else if (Ek.p(sName, "role")) {
                    roles = new nkH(sValue, state.M);
                } else if (Ek.p(sName, "authtoken")) {
                    state.V = new nkH(sValue, state.M);
                } else if (Ek.p(sName, "visibility")) {
                    j = !Ek.p(sValue, "local");
                } else if (Ek.p(sName, "authscheme")) {
                    state.t = new nkH(sValue, state.M);
                } else {
                    // Any unrecognised attribute name aborts construction, so an element with a
                    // misspelled attribute never reaches run time.
                    throw new uQ("mirorel:restrict", RvB.J<string, string, string>("Unknown attribute ", sName, ".", 'İ', 262), node);
                }
            }
        }

        /// <summary>
        /// Builds an element without a node. User and role are wrapped only when CO.m rejects the
        /// argument, and q stays K, so only r can be used for code generation and Is does nothing.
        /// </summary>
        public nEM(string tmpUser, string tmpRole, string returndirectory) {
            j = true;
            q = K;
            roles = null;
            state.h = null;
            state.V = null;
            state.t = null;
            validRoles = "";
            authType = "";
            state.f = null;

            if (!CO.m(tmpUser))
                state.h = new nkH(tmpUser, (vj)null);
            if (!CO.m(tmpRole))
                roles = new nkH(tmpRole, (vj)null);
            state.f = returndirectory;
        }

        /// <summary>
        /// Target of the generated code: the argument order here (type, user, role, token,
        /// visibility, scheme, directory) must match the arrays built in writeRestriction and
        /// writeInitialization. Unlike the previous constructor it tests only for null, so an empty
        /// string still becomes an expression.
        /// </summary>
        public nEM(int type,
                   string tmpUser,
                   string tmpRole,
                   string tmpValue,
                   bool localVisibility,
                   string tmpAuthScheme,
                   string returndirectory) {
            j = true;
            q = K;
            roles = null;
            state.h = null;
            state.V = null;
            state.t = null;
            validRoles = "";
            authType = "";
            state.f = null;

            q = type;
            if (tmpUser != null)
                state.h = new nkH(tmpUser, (vj)null);

            if (tmpRole != null)
                roles = new nkH(tmpRole, (vj)null);

            if (tmpValue != null)
                state.V = new nkH(tmpValue, (vj)null);

            j = localVisibility;

            if (tmpAuthScheme != null)
                state.t = new nkH(tmpAuthScheme, (vj)null);

            state.f = returndirectory;
        }

        /// <summary>
        /// In x mode this runs every child block when E succeeds, or the alternative block from IV
        /// when it fails; children without a block are skipped. In K mode nothing happens here.
        /// </summary>
        public void Is(nnH rx) {
            if (q == x) {
                if (E(rx)) {
                    a children = (a)((p)state.M.ab()).GetItemIterator();
                    while (children.l()) {
                        vj child = (vj)children.A();
                        uH block = (uH)child.t;
                        if (block != null)
                            block.Is(rx);
                    }
                } else {
                    if (restrictBlock != null)
                        restrictBlock.Is(rx);
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and each runs only if the earlier ones failed: the user
        /// list, then roles, then tokens, then a service check, a login attempt and a second check.
        /// Every service reply overwrites validRoles and authType, even a refusing one.
        /// </summary>
        public bool E(nnH rx) {
            bool bool0 = false;

            string sUser = state.h == null ? null : state.h.v(rx);

            // determine valid roles
            string sRoles = roles == null ? null : roles.v(rx);
            // The role expression is passed the separator set comma, semicolon, space, tab and
            // newline; the user and token lists below use the same set.
            string[] asRoles = CO.m(sRoles) ? null : (string[])StringTools.f(sRoles, true, new char[]{',', ';', ' ', '\t', '\n'}, true, true);

            // determine valid auth tokens
            string[] asAuthTokens = state.V == null ? null : (string[])StringTools.f(state.V.v(rx), true, new char[]{',', ';', ' ', '\t', '\n'}, true, true);

            // The token is looked up in this order: two CQ keys through Rb, then the "@"-prefixed
            // CQ.s parameter through Rh, then a path segment through g, and finally rx.cty.cnx.
            // tokenInUrl is set only by the last two lookups that read from the connection.
            object operation = nFg.y();
            nkC connection = operation as nkC;
            string sCurrentUser = null;
            string sAuthToken = null;
            bool tokenInUrl = false;

            if (connection != null) {
                sCurrentUser = connection.RR();
                sAuthToken = connection.Re().Rb(CQ.P);
                if (sAuthToken == null)
                    sAuthToken = connection.Re().Rb(CQ.n);
                if (sAuthToken == null) {
                    sAuthToken = connection.Re().Rh(TwoPartConcatProxy.B<string, string>("@", CQ.s, 'ʇ', 663));
                    tokenInUrl = MelmeTro.OdataOps.DeleteTable.t<string, string>(connection.Re().Rj(), TwoPartConcatProxy.B<string, string>("@", CQ.s, '\u0010', 0), 439, 509) > 0;
                }
                if (sAuthToken == null) {
                    sAuthToken = g(connection);
                    if (sAuthToken != null)
                        tokenInUrl = true;
                }
            }

            // This fallback also applies when there is no connection, so a token can still come
            // from the context alone.
            if (sAuthToken == null)
                sAuthToken = rx.cty.cnx;

            // The user list is compared only when a current user is known, so an anonymous request
            // never passes this step.
            if (sUser != null && !CO.m(sCurrentUser))
                bool0 = StringTools.FO(sCurrentUser, StringTools.f(sUser, true, new char[]{',', ';', ' ', '\t', '\n'}, true, true));

            // sCurrentUser is assigned only inside the connection branch, so requiring it to be
            // non-empty also guarantees that connection is non-null before Rq is called.
            if (asRoles != null && !bool0 && !CO.m(sCurrentUser)) {
                for (int i = 0; i < asRoles.Length; i++) {
                    if (connection.Rq(asRoles[i])) {
                        bool0 = true;
                        break;
                    }
                }
            }

            if (asAuthTokens != null && !bool0 && !CO.m(sAuthToken)) {
                for (int i = 0; i < asAuthTokens.Length; i++) {
                    if (StringEqualsProxy.Q<string, string>(sAuthToken, asAuthTokens[i], 912, 938)) {
                        bool0 = true;
                        break;
                    }
                }
            }

            // For the service calls, a child scope is built with a copy of rx.cty whose E is
            // cleared, and Zv wraps it as the operation context.
            if (!bool0) {
                nnH scope = (nnH)rx.P(rx.Z(), rx.cub, rx.cuf);
                scope.cty = ik.L(rx.cty);
                scope.cty.E = null;
                IOperationContext service = new Zv(scope);

                // The directory is cut by the root directory only when the root is found in it and
                // aR.h gives the root the smaller value; otherwise the full directory is passed
                // on.
                string sDirectory = CO.bd(state.f);
                string sRootDirectory = CO.bd(rx.cty.m);
                if (MelmeTro.OdataOps.DeleteTable.t<string, string>(sDirectory, sRootDirectory, 807, 877) != -1 && aR.h<string>(sRootDirectory, 'ç', '\u0082') < aR.h<string>(sDirectory, 'ų', 'Ė'))
                    sDirectory = Ek.n(sDirectory, aR.h<string>(sRootDirectory, 'ǽ', 'Ƙ'));

                // The first check request carries the current user, an empty CQ.F, request details
                // from the connection or from rx, the directory, the token and the configured user
                // and role expressions. Only the first item of the reply is read.
                IScriptItem nnatemp = (IScriptItem)service.IM();
                nnatemp.xz(CQ.x, sCurrentUser);
                nnatemp.xz(CQ.F, "");
                if (connection != null) {
                    nnatemp.xz(CQ.q, connection.Re().Rn());
                    nnatemp.xz(CQ.t, connection.Re().Rb());
                } else {
                    nnatemp.xz(CQ.q, rx.X().S(""));
                }
                nnatemp.xz(CQ.U, sDirectory);
                nnatemp.xz(CQ.s, sAuthToken);
                nnatemp.xz(CQ.a, sUser);
                nnatemp.xz(CQ.j, sRoles);

                IScriptItem[] unnamedarray = service.lR(nnp.x, nnatemp, service.Ih()) as IScriptItem[];
                if (unnamedarray != null && unnamedarray.Length > 0) {
                    IScriptItem nnaresult = unnamedarray[0];
                    string valid = nnaresult.YY(CQ.o);
                    validRoles = nnaresult.YY(CQ.R);
                    authType = nnaresult.YY(CQ.L);
                    // A request passes only when the reply's CQ.o value matches "true"; a missing
                    // value counts as refused.
                    if (valid != null && Ek.p(valid, "true"))
                        bool0 = true;
                }

                // Second stage: login credentials come from the Authorization header. Without a
                // header or a basic scheme, the login user stays the connection user and the
                // password stays empty.
                if (!bool0) {
                    string sPass = "";
                    string sLoginUser = sCurrentUser;
                    string sScheme = "";

                    if (connection != null) {
                        IFeedElement request = (IFeedElement)rx.yx("");
                        string sAuthorization = request.S("Authorization");
                        // For a basic scheme, the credentials are run through CO.bQ and split
                        // around the colon; for example "alice:pw" gives user "alice" and password
                        // "pw". Without a colon, the whole string is the user.
                        if (sAuthorization != null && aR.h<string>(sAuthorization, 'â', '\u0087') > 0) {
                            string[] asParts = (string[])Ek.C(sAuthorization, " ");
                            if (asParts.Length > 1) {
                                sScheme = asParts[0];
                                string sCredentials = asParts[1];
                                if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(sScheme, 870, '́'), "basic", 543, 549)) {
                                    sLoginUser = CO.bQ(sCredentials);
                                    int colon = StringIndexOfProxy.V<string>(sLoginUser, ':', 'ω', 900);
                                    if (colon >= 0) {
                                        sPass = Ek.n(sLoginUser, colon + 1);
                                        sLoginUser = Ek.M(sLoginUser, 0, colon);
                                    }
                                }
                            }
                        }
                    }

                    // Login is attempted only if there is a user or a token. tokenInUrl is sent as
                    // a string so the service can tell a token taken from the URL.
                    if (!(CO.m(sLoginUser) && CO.m(sAuthToken))) {
                        IScriptItem nnalogin = (IScriptItem)service.IM();
                        nnalogin.xz(CQ.x, sLoginUser);
                        nnalogin.xz(CQ.y, sPass);
                        nnalogin.xz(CQ.k, sScheme);
                        nnalogin.xz(CQ.s, sAuthToken);
                        nnalogin.xz(CQ.W, ConcatProxy.K<object, object>("", tokenInUrl, 'ͩ', '̖'));

                        unnamedarray = service.lR(nnp.E, nnalogin, service.Ih()) as IScriptItem[];
                        if (unnamedarray != null && unnamedarray.Length > 0) {
                            IScriptItem nnaresult = unnamedarray[0];
                            string valid = nnaresult.YY(CQ.o);
                            validRoles = nnaresult.YY(CQ.R);
                            authType = nnaresult.YY(CQ.L);
                            // After a successful login the connection is asked again for its user,
                            // and the reply's user is used if the connection still has none.
                            if (valid != null && Ek.p(valid, "true")) {
                                if (connection != null)
                                    sCurrentUser = connection.RR();
                                if (CO.m(sCurrentUser))
                                    sCurrentUser = nnaresult.YY(CQ.x);
                            }
                        }
                    }

                    // The second check repeats the first request without the token field, so it
                    // depends on the identity that login may have established.
                    if (!(CO.m(sCurrentUser) && CO.m(sAuthToken))) {
                        nnatemp = (IScriptItem)service.IM();
                        nnatemp.xz(CQ.x, sCurrentUser);
                        nnatemp.xz(CQ.F, "");
                        if (connection != null) {
                            nnatemp.xz(CQ.q, connection.Re().Rn());
                            nnatemp.xz(CQ.t, connection.Re().Rb());
                        } else {
                            nnatemp.xz(CQ.q, rx.X().S(""));
                        }
                        nnatemp.xz(CQ.U, sDirectory);
                        nnatemp.xz(CQ.a, sUser);
                        nnatemp.xz(CQ.j, sRoles);

                        unnamedarray = service.lR(nnp.x, nnatemp, service.Ih()) as IScriptItem[];
                        if (unnamedarray != null && unnamedarray.Length > 0) {
                            IScriptItem nnaresult = unnamedarray[0];
                            string valid = nnaresult.YY(CQ.o);
                            validRoles = nnaresult.YY(CQ.R);
                            authType = nnaresult.YY(CQ.L);
                            if (valid != null && Ek.p(valid, "true"))
                                bool0 = true;
                        }
                    }
                }
            }

            // The user is stored in the "_mirorel" session item only when access was granted and a
            // user name is known.
            if (bool0 && !CO.m(sCurrentUser)) {
                nkS session = (nkS)rx.ctz.K("_mirorel");
                session.Q = sCurrentUser;
            }

            if (!bool0 && connection != null) {
                IFeedElement module2 = (IFeedElement)rx.yx("");
                // The challenge scheme defaults to "Basic". Each of the four names is tested on
                // its own, so one scheme expression can add several WWW-Authenticate headers.
                string bind = state.t == null ? "Basic" : state.t.v(rx);

                if (StringTools.Fg(bind, "Basic"))
                    module2.xo("WWW-Authenticate", "Basic realm=\"EvdeFen Web Server\"");
                if (StringTools.Fg(bind, "NTLM"))
                    module2.xo("WWW-Authenticate", "NTLM");
                if (StringTools.Fg(bind, "Negotiate"))
                    module2.xo("WWW-Authenticate", "Negotiate");
                if (StringTools.Fg(bind, "Digest"))
                    module2.xo("WWW-Authenticate", "Digest");

                IFeedElement response = (IFeedElement)rx.yx("_response");
                // No identified user gives 401, asking for credentials; an identified but refused
                // user gives 403.
                if (CO.m(sCurrentUser)) {
                    response.xo("statuscode", "401");
                    response.xo("statusdescription", "Unauthorized.");
                    connection.Rc().xs(401, "Unauthorized.");
                } else {
                    response.xo("statuscode", "403");
                    response.xo("statusdescription", "Forbidden.");
                    connection.Rc().xs(403, "Forbidden.");
                }
            }

            return bool0;
        }

        /// <summary>
        /// Returns the roles from the last service reply; this stays empty until E reaches the
        /// service stage, and can be null if the reply lacked the field.
        /// </summary>
        public string g() {
            return validRoles;
        }

        /// <summary>
        /// Returns the auth type from the last service reply, with the same rules as g().
        /// </summary>
        public string m() {
            return authType;
        }

        /// <summary>
        /// Only a node whose block is nkv is taken as the alternative block; a later call replaces
        /// the earlier one, and other nodes are ignored.
        /// </summary>
        public void IV(vj node) {
            if (node.t is nkv) {
                state.M.FR(node);
                restrictBlock = (nkv)node.t;
            }
        }

        /// <summary>
        /// Returns the rest of the first path segment that passes the "@" test and is longer than
        /// one character; it returns null with no connection, no qualifying segment, or a path too
        /// short to split.
        /// </summary>
        public static string g(nkC connection) {
            if (connection == null)
                return null;

            string sToken = null;
            string sPath = Ek.n(connection.Re().Ro(), aR.h<string>(connection.Re().Rq(), 'ɂ', 'ȧ'));
            if (aR.h<string>(sPath, 'Ǿ', 'ƛ') > 1) {
                string[] asplit = (string[])Ek.C(sPath, "/");
                for (int i = 0; i < asplit.Length; i++) {
                    string sSegment = asplit[i];
                    if (Fwa.K<string, string>(sSegment, "@", 'Ć', 325) && aR.h<string>(sSegment, 'ʑ', '˴') > 1) {
                        sToken = Ek.n(sSegment, 1);
                        break;
                    }
                }
            }
            return sToken;
        }

        /// <summary>
        /// Code generation for the wrapping form only; a script-level element must go through r
        /// instead.
        /// </summary>
        public void Ih(Cp info) {
            if (q == K)
                throw new ua("mirorel:compile", "The file MIRORELRestrictKeyWord only should be compiled via MIRORELRootKeyWord.");

            if (info is CT) {
                writeRestriction((CT)info);
            } else {
                info.SR("mirorel:restrict");
            }
        }

        /// <summary>
        /// Emits an if statement that constructs the element with the seven recorded values and
        /// calls isAuthorized, then the children, an optional else branch for the alternative
        /// block, and the closing brace.
        /// </summary>
        private void writeRestriction(CT info) {
            if (state.M != null)
                info.v(state.M).w();

            info.S("if (");
            object[] arguments = new object[7];
            arguments[0] = q;
            arguments[1] = state.h;
            arguments[2] = roles;
            arguments[3] = state.V;
            arguments[4] = j;
            arguments[5] = state.t;
            // In generated code the directory argument is the expression getFileBeingParsed(), not
            // the stored state.f.
            arguments[6] = "getFileBeingParsed()";
            info.L("MIRORELRestrictKeyWord", arguments).S(".isAuthorized(");
            info.N().S(")) {").w().a();

            a children = (a)((p)state.M.ab()).GetItemIterator();
            while (children.l()) {
                vj child = (vj)children.A();
                uH block = (uH)child.t;
                if (block != null)
                    block.Ih(info);
            }

            if (restrictBlock != null) {
                info.B().S("} else {").w().a();
                restrictBlock.Ih(info);
            }
            info.B().S("}").w();
        }

        /// <summary>
        /// Code generation for the script-level form; it returns the name or text that _cpc.a
        /// produced for the check, or null for targets that are not CT.
        /// </summary>
        public string r(Cp _cpc) {
            if (q == x)
                throw new ua("mirorel:compile", "The block MIRORELRestrictKeyWord only should not be compiled via compileInit.");

            if (_cpc is CT) {
                return writeInitialization((CT)_cpc);
            } else {
                _cpc.SR("mirorel:restrict");
                return null;
            }
        }

        private string writeInitialization(CT _cpc) {
            if (state.M != null)
                _cpc.v(state.M).w();

            object[] arguments = new object[7];
            arguments[0] = q;
            arguments[1] = state.h;
            arguments[2] = roles;
            arguments[3] = state.V;
            arguments[4] = j;
            arguments[5] = state.t;
            arguments[6] = "getFileBeingParsed()";
            string check = (string)_cpc.a("MIRORELRestrictKeyWord", arguments);
            _cpc.O();
            return check;
        }

        /// <summary>
        /// The directory that E trims against the root directory and sends with each check request.
        /// </summary>
        public string T() {
            return state.f;
        }

        public void m(string returndirectory) {
            state.f = returndirectory;
        }
    }
}
