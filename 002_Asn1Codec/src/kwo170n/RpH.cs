/*
 * Implements an LDAP client over the inherited connection component. Public operations set fields
 * such as the DN, filter, attribute list or controls, then call m(action), which passes to
 * Execute. Execute allows one action at a time under the ComponentCore lock, binds first when mI()
 * reports false, and hands off to SendRequest and BuildAndSend. BuildAndSend BER-encodes one
 * LDAPMessage with the next message ID and any controls, then waits on the pending RdO until its n
 * flag is set. Incoming bytes reach Yk, which decodes each message, stores the result code,
 * description, matched DN, attributes, references and paging cookie, raises callbacks on the RQE
 * in ldapState.j and completes the pending request.
 */
#pragma warning disable 1591
namespace kwo170n
{
    using System;
    using System.Collections;

    internal sealed class RpH : RdH
    {
        public const int R = 7000;
        public const int hdx = 331;
        public const int n = 332;
        public const int p = 333;
        public const int Y = 334;
        public const int d = 335;
        public const int hdy = 336;
        public const int F = 7301;
        public const int vj = 0;
        public const int vI = 1;
        public const int vM = 2;
        public const int vb = 3;
        public const int vc = 4;
        public const int vl = 6;
        public const int nM = 0;
        public const int nb = 1;
        public const int nc = 2;

        /// <summary>
        /// BER identifier octets for the LDAP protocol operations, in the application class. 96 =
        /// 0x60 is [APPLICATION 0] constructed, used for bindRequest. 66 = 0x42, 74 = 0x4A and 80 =
        /// 0x50 are primitive forms, used for unbind, delete and abandon, whose bodies are a single
        /// value and not a sequence.
        /// </summary>
        private const int BindRequestTag = 96;
        private const int UnbindRequestTag = 66;
        private const int SearchRequestTag = 99;
        private const int ModifyRequestTag = 102;
        private const int AddRequestTag = 104;
        private const int DelRequestTag = 74;
        private const int ModifyDnRequestTag = 108;
        private const int CompareRequestTag = 110;
        private const int AbandonRequestTag = 80;
        private const int ExtendedRequestTag = 119;
        /// <summary>
        /// 160 = 0xA0 is context [0] constructed, the wrapper placed around all controls of an
        /// outgoing message.
        /// </summary>
        private const int ControlsTag = 160;
        private const int BindResponseTag = 97;
        private const int SearchResultEntryTag = 100;
        private const int SearchResultDoneTag = 101;
        private const int ModifyResponseTag = 103;
        private const int AddResponseTag = 105;
        private const int DelResponseTag = 107;
        private const int ModifyDnResponseTag = 109;
        private const int CompareResponseTag = 111;
        private const int SearchResultReferenceTag = 115;
        private const int ExtendedResponseTag = 120;
        /// <summary>
        /// Result code 14 means the server wants another SASL round; the bind loop in Execute
        /// repeats while pv equals it.
        /// </summary>
        private const int SaslBindInProgress = 14;
        /// <summary>
        /// 128 = 0x80 and 129 = 0x81 are context [0] and [1] primitive. They tag the simple
        /// password, the new superior, the extended request name and value, and the sort key's
        /// ordering rule and reverse flag.
        /// </summary>
        private const int ContextTag0 = 128;
        private const int ContextTag1 = 129;
        /// <summary>
        /// 163 = 0xA3 is context [3] constructed, the SaslCredentials choice of a bind request.
        /// </summary>
        private const int SaslCredentialsTag = 163;
        /// <summary>
        /// Local action codes above the protocol ones. Execute sends them as searchRequest (3), and
        /// Yk reads currentAction to pick which list callback each search entry feeds.
        /// </summary>
        private const int ListGroupsAction = 11;
        private const int ListGroupMembersAction = 12;
        private const int ListComputersAction = 13;
        private const int DefaultPort = 389;

        /// <summary>
        /// DIGEST-MD5 state kept across SASL rounds; PrepareSaslToken creates it on the first round
        /// and feeds it each later server challenge.
        /// </summary>
        private Rwv digestAuth;
        /// <summary>
        /// 0 means idle. Execute sets it under the lock and resets it in its finally block, and a
        /// second caller sees a nonzero value and gets error 334.
        /// </summary>
        private int currentAction;
        private int abandonMessageId;
        /// <summary>
        /// -1 means no cap; otherwise ParseAttributes stops adding entries to ldapState.g once the
        /// list holds this many.
        /// </summary>
        private int maxAttributes;
        /// <summary>
        /// Referral or reference URLs from the last response, as Rpj objects, refilled by
        /// ParseReferences.
        /// </summary>
        private ObjectVector references;
        private string newRdn;
        private string password;
        private string matchedDn;
        /// <summary>
        /// Filter text for the next searchRequest, parsed by Rpp when the request is encoded.
        /// </summary>
        private string searchFilter;
        private bool includeValues;
        private int sizeLimit;
        /// <summary>
        /// Encoded server-side sort control built by DD; an empty buffer means no sort control is
        /// sent.
        /// </summary>
        private BerEncodingBuffer sortControl;
        /// <summary>
        /// Cookie from the last paged-results response control; empty on the first page and after
        /// the final page.
        /// </summary>
        private byte[] pageCookie;
        /// <summary>
        /// Holds the request name before an extended request is sent, and the response name after
        /// an extended response arrives.
        /// </summary>
        private byte[] extendedOid;
        /// <summary>
        /// When true, Yk stops decoding when it meets a message that is not the open pending
        /// request.
        /// </summary>
        private bool ignoreUnidentifiedPackets;
        /// <summary>
        /// Parallel lists filled by Dc from each response: entry i of the OIDs belongs with entry i
        /// of the values.
        /// </summary>
        private ObjectVector responseControlOids;
        private ObjectVector responseControlValues;
        /// <summary>
        /// Values of the request controls, parallel by index to the OIDs in ldapState.B.
        /// </summary>
        private ObjectVector requestControlValues;
        private bool friendlyGuid;
        private bool friendlySid;
        private string groupMembersFilter;
        private string computersFilter;
        /// <summary>
        /// Shared per-connection state used by most members, including the DN (P), version (U),
        /// attributes (g), listener (j) and SASL token (V).
        /// </summary>
        private SR.W ldapState;

        /// <summary>
        /// Assigns the same defaults ResetState uses, then calls it as well. ResetState leaves
        /// ldapState.j, ldapState.o, ldapState.E and the two list filters alone, so the
        /// constructor's values for those survive every later reset.
        /// </summary>
        public RpH(object listener, object context) : base(listener, context)
        {
            ldapState = new SR.W();
            nw = 0;
            ldapState.V = null;
            digestAuth = null;
            ldapState.U = 2;
            currentAction = 0;
            abandonMessageId = 0;
            nz = 1;
            maxAttributes = -1;
            ldapState.g = new ObjectVector();
            ldapState.m = new ObjectVector();
            references = new ObjectVector();
            ldapState.T = false;
            ldapState.H = false;
            ldapState.P = "";
            newRdn = "";
            ldapState.l = true;
            ldapState.K = "";
            password = "";
            pv = 0;
            gjv = "";
            matchedDn = "";
            pn = 0;
            searchFilter = "";
            includeValues = true;
            pp = 2;
            sizeLimit = 0;
            ldapState.i = 0;
            ldapState.x = new BerEncodingBuffer(ComponentCore.gfr);
            ldapState.A = "";
            sortControl = new BerEncodingBuffer();
            pO = 0;
            pageCookie = ComponentCore.gfr;
            ldapState.C = new BerEncodingBuffer();
            extendedOid = ComponentCore.gfr;
            ldapState.w = ComponentCore.gfr;
            ignoreUnidentifiedPackets = false;
            responseControlOids = new ObjectVector();
            responseControlValues = new ObjectVector();
            ldapState.B = new ObjectVector();
            requestControlValues = new ObjectVector();
            friendlyGuid = false;
            friendlySid = false;
            ldapState.E = false;
            ldapState.o = "objectclass=group";
            groupMembersFilter = "objectclass=user";
            computersFilter = "objectclass=computer";
            ldapState.j = null;
            ldapState.r = false;
            // The listener is kept for callbacks only if it is an RQE; any other type leaves
            // ldapState.j null and all callback forwarding silent.
            if (listener is RQE)
            {
                ldapState.j = (RQE)listener;
            }
            ResetState();
        }

        public override void bp()
        {
            ResetState();
        }

        /// <summary>
        /// Returns the operation state to defaults: protocol version 2, message ID 1, subtree scope
        /// (pp = 2), no page size, no controls, no StartTLS in progress (nw = 0), then the default
        /// port.
        /// </summary>
        private void ResetState()
        {
            nw = 0;
            ldapState.V = null;
            digestAuth = null;
            ldapState.U = 2;
            currentAction = 0;
            abandonMessageId = 0;
            nz = 1;
            maxAttributes = -1;
            ldapState.g = new ObjectVector();
            ldapState.m = new ObjectVector();
            references = new ObjectVector();
            ldapState.T = false;
            ldapState.H = false;
            ldapState.P = "";
            newRdn = "";
            ldapState.l = true;
            ldapState.K = "";
            password = "";
            pv = 0;
            gjv = "";
            matchedDn = "";
            pn = 0;
            searchFilter = "";
            includeValues = true;
            pp = 2;
            sizeLimit = 0;
            ldapState.i = 0;
            ldapState.x = new BerEncodingBuffer(ComponentCore.gfr);
            ldapState.A = "";
            sortControl = new BerEncodingBuffer();
            pO = 0;
            pageCookie = ComponentCore.gfr;
            ldapState.C = new BerEncodingBuffer();
            extendedOid = ComponentCore.gfr;
            ldapState.w = ComponentCore.gfr;
            ignoreUnidentifiedPackets = false;
            responseControlOids = new ObjectVector();
            responseControlValues = new ObjectVector();
            ldapState.B = new ObjectVector();
            requestControlValues = new ObjectVector();
            friendlyGuid = false;
            friendlySid = false;
            ldapState.r = false;
            // A CodedException from FP is swallowed so the reset still reaches de(60) and the port
            // assignment.
            try
            {
                FP(DefaultPort);
            }
            catch (CodedException)
            {
            }
            de(60);
            base.k = DefaultPort;
        }

        /// <summary>
        /// Keeps ldapState.j in step when the listener is replaced; a non-RQE listener leaves the
        /// previous RQE in place, and the base class still receives the new listener.
        /// </summary>
        public override void dp(object listener)
        {
            if (listener is RQE)
            {
                ldapState.j = (RQE)listener;
            }
            base.dp(listener);
        }

        /// <summary>
        /// Returns the decoded value of the first attribute entry whose name matches by
        /// StringEqualsProxy.Q, or "" when none does. ParseAttributes stores extra values under an
        /// empty name, so a multi-valued attribute yields only its first value here.
        /// </summary>
        public string S(string name)
        {
            for (int index = 0; index < ldapState.g.v(); index++)
            {
                if (StringEqualsProxy.Q<string, string>(((RpT)ldapState.g.i(index)).J(), name, 275, 297))
                {
                    return Dj(L((RpT)ldapState.g.i(index), false));
                }
            }
            return "";
        }

        /// <summary>
        /// Stores the message ID to abandon, which BuildAndSend encodes as the abandonRequest body,
        /// then runs action 9.
        /// </summary>
        public void D(int messageId)
        {
            abandonMessageId = messageId;
            m(9);
        }

        /// <summary>
        /// Runs action 6, an addRequest built from ldapState.P and the current attribute list.
        /// </summary>
        public void u()
        {
            m(6);
        }

        /// <summary>
        /// Runs action 1, the bind, including any SASL rounds.
        /// </summary>
        public void B()
        {
            m(1);
        }

        /// <summary>
        /// Runs action 8, a compareRequest that uses the first attribute's name and value as the
        /// assertion.
        /// </summary>
        public void E()
        {
            m(8);
        }

        /// <summary>
        /// Runs action 7, a delRequest for ldapState.P.
        /// </summary>
        public void P()
        {
            m(7);
        }

        /// <summary>
        /// Runs action 4, a modifyRequest whose changes come from the attribute list and each
        /// entry's operation code.
        /// </summary>
        public void g()
        {
            m(4);
        }

        /// <summary>
        /// Renames in place: the new superior is cleared so BuildAndSend leaves out the [0]
        /// element, and deleteOldRdn is forced to true.
        /// </summary>
        public void v(string rdn)
        {
            newRdn = rdn;
            ldapState.K = "";
            ldapState.l = true;
            m(5);
        }

        /// <summary>
        /// Moves the entry under newSuperior and keeps its current RDN, taken from the DN by
        /// ExtractRdn; for "CN=a,OU=x" the new RDN is "CN=a". The superior is cleared in finally,
        /// so it never leaks into a later modifyDN even when the request fails.
        /// </summary>
        public void T(string newSuperior)
        {
            ldapState.K = newSuperior;
            newRdn = ExtractRdn(ldapState.P);
            ldapState.l = true;
            try
            {
                m(5);
            }
            finally
            {
                ldapState.K = "";
            }
        }

        /// <summary>
        /// A null filter becomes "". Otherwise the text gets '(' and ')' around it through RvB.J
        /// unless the Fwa.K test on '(' and the FRC.F test on ')' both pass. This allows "cn=a" and
        /// "(cn=a)" to reach the server the same way.
        /// </summary>
        public void X(string filter)
        {
            if (filter == null)
            {
                searchFilter = "";
            }
            else
            {
                if (!(Fwa.K<string, string>(filter, "(", 'Ȫ', 617) && FRC.F<string, string>(filter, ")", 859, 865)))
                {
                    searchFilter = RvB.J<string, string, string>("(", filter, ")", 'Ɋ', 636);
                }
                else
                {
                    searchFilter = filter;
                }
            }
            m(3);
        }

        public void i()
        {
            m(2);
        }

        /// <summary>
        /// TextByteUtil.a turns the request OID into bytes for the [0] element, and the value bytes
        /// go to [1], which BuildAndSend leaves out when they are null or empty.
        /// </summary>
        public void r(string oid, byte[] value)
        {
            extendedOid = TextByteUtil.a(oid);
            ldapState.w = value;
            m(10);
        }

        /// <summary>
        /// Lists groups with ldapState.o as the filter, using the same parenthesis wrapping as X.
        /// During action 11, Yk passes each entry's name, description and DN to K.
        /// </summary>
        public void m()
        {
            if (!(Fwa.K<string, string>(ldapState.o, "(", 'ϣ', 928) && FRC.F<string, string>(ldapState.o, ")", 682, 656)))
            {
                searchFilter = RvB.J<string, string, string>("(", ldapState.o, ")", 'Ɛ', 422);
            }
            else
            {
                searchFilter = ldapState.o;
            }
            m(ListGroupsAction);
        }

        /// <summary>
        /// Builds the member filter in one of four shapes, depending on whether groupMembersFilter
        /// is already parenthesized and whether the group is "Domain Users". With
        /// "objectclass=user", group "Admins" and DN "DC=x", it gives
        /// "(&amp;(objectclass=user)(memberOf=CN=Admins,DC=x))". Both the group and the DN go
        /// through EscapeFilterValue.
        /// </summary>
        public void y(string group)
        {
            if (!(Fwa.K<string, string>(groupMembersFilter, "(", 'Ƕ', 437) && FRC.F<string, string>(groupMembersFilter, ")", 15, 53)))
            {
                // "Domain Users" is matched on primaryGroupID=513 instead of memberOf.
                if (StringEqualsProxy.Q<string, string>(group, "Domain Users", 840, 882))
                {
                    searchFilter = RvB.J<string, string, string>("(&(", groupMembersFilter, ")(primaryGroupID=513))", 'ŗ', 353);
                }
                else
                {
                    searchFilter = EkR.f(new string[] { "(&(", groupMembersFilter, ")(memberOf=CN=", EscapeFilterValue(group), ",", EscapeFilterValue(ldapState.P), "))" }, '\u0015', 51);
                }
            }
            else
            {
                if (StringEqualsProxy.Q<string, string>(group, "Domain Users", 450, 504))
                {
                    searchFilter = RvB.J<string, string, string>("(&", groupMembersFilter, "(primaryGroupID=513))", 'ʕ', 675);
                }
                else
                {
                    searchFilter = "(&" + groupMembersFilter + "(memberOf=CN=" + EscapeFilterValue(group) + "," + EscapeFilterValue(ldapState.P) + "))";
                }
            }
            m(ListGroupMembersAction);
        }

        /// <summary>
        /// Finds the groups of one user. It searches the user's entry under ldapState.P, collects
        /// its memberOf values, looks up each group by distinguishedName, and passes name,
        /// description and DN to K for each. The base DN and the entry-event suppression flag are
        /// restored in finally, even on error.
        /// </summary>
        public void N(string user)
        {
            // While E is set, Yk does not raise its generic entry callback J for the internal
            // searches below.
            ldapState.E = true;
            string savedDn = ldapState.P;
            try
            {
                X(EkR.f(new string[] { "(&(objectClass=user)(distinguishedName=CN=", EscapeFilterValue(user), ",", EscapeFilterValue(ldapState.P), "))" }, 'Ɩ', 432));
                m(3);
                var groups = new ObjectVector();
                // Read before the group lookups, because each later search makes ParseAttributes
                // replace ldapState.g.
                string primaryGroup = S("primaryGroupID");
                // ParseAttributes stores the first memberOf value under "memberOf" and each
                // further value as an entry with an empty name, so the inner loop collects entries
                // until a named one appears.
                for (int index = 0; index < ldapState.g.v(); index++)
                {
                    if (StringEqualsProxy.Q<string, string>(((RpT)ldapState.g.i(index)).J(), "memberOf", 911, 949))
                    {
                        ListAddProxy.R<object, ArrayList>(groups, Dj(L((RpT)ldapState.g.i(index), false)), ComponentCore.s, 337);
                        for (index++; index < ldapState.g.v() && StringEqualsProxy.Q<string, string>(((RpT)ldapState.g.i(index)).J(), "", 264, ComponentCore.s); index++)
                        {
                            ListAddProxy.R<object, ArrayList>(groups, Dj(L((RpT)ldapState.g.i(index), false)), 59, 88);
                        }
                        break;
                    }
                }
                for (int index = 0; index < groups.v(); index++)
                {
                    RXH.a<ArrayList>(ldapState.g, 83, 47);
                    // The search base for each group becomes the part of the group's DN that RjB.m
                    // takes from one past the position DeleteTable.t reports for ",".
                    ldapState.P = RjB.m<string>((string)groups.r(index), MelmeTro.OdataOps.DeleteTable.t<string, string>((string)groups.r(index), ",", 167, 237) + 1, 638, 589);
                    searchFilter = StringConcatProxy.K<object, object, object>("(&(objectclass=group)(distinguishedName=", EscapeFilterValue((string)groups.r(index)), "))", 'Ώ', 991);
                    m(3);
                    K(S("name"), S("description"), S("distinguishedName"));
                }
                // A primaryGroupID of "513" adds one more lookup, for CN=Domain Users directly
                // under the saved base DN.
                if (StringEqualsProxy.Q<string, string>(primaryGroup, "513", 381, 327))
                {
                    RXH.a<ArrayList>(ldapState.g, 384, 508);
                    ldapState.P = savedDn;
                    searchFilter = RvB.J<string, string, string>("(&(objectclass=group)(distinguishedName=CN=Domain Users,", EscapeFilterValue(ldapState.P), "))", 'ˠ', 726);
                    m(3);
                    K(S("name"), S("description"), S("distinguishedName"));
                }
            }
            finally
            {
                ldapState.E = false;
                ldapState.P = savedDn;
            }
        }

        /// <summary>
        /// Lists computers with computersFilter, wrapped in the same way as X. During action 13, Yk
        /// passes name, operating system, last logon, logon count and DN to g for each entry.
        /// </summary>
        public void T()
        {
            if (!(Fwa.K<string, string>(computersFilter, "(", 'ε', 1014) && FRC.F<string, string>(computersFilter, ")", 923, 929)))
            {
                searchFilter = RvB.J<string, string, string>("(", computersFilter, ")", 'b', 84);
            }
            else
            {
                searchFilter = computersFilter;
            }
            m(ListComputersAction);
        }

        /// <summary>
        /// Changes a password by modifying "unicodePwd" on "CN=&lt;user&gt;," plus the current base
        /// DN. The base DN is restored in finally. The attribute list is filled only with the one
        /// or two password entries built here.
        /// </summary>
        public void f(string user, string oldPassword, string newPassword)
        {
            string savedDn = ldapState.P;
            try
            {
                ldapState.P = FL.t<string, string, string, string>("CN=", user, ",", savedDn, 728, 'ʌ');
                RXH.a<ArrayList>(ldapState.g, 871, 795);
                // With an old password, the old value is sent under operation 1 (delete). The new
                // value below then uses operation 0 (add). Without an old password, only the new
                // value is sent, under operation 2 (replace).
                if (!TextByteUtil.ca(oldPassword))
                {
                    var oldValue = new RpT("unicodePwd");
                    // The password is put inside double quotes before EFY.L encodes it with the
                    // encoding from nHC.T.
                    string quotedOld = RvB.J<string, string, string>("\"", oldPassword, "\"", 'ɗ', 609);
                    oldValue.g(EFY.L<System.Text.Encoding, string>(nHC.T(210, '÷'), quotedOld, 43, 73));
                    oldValue.K(1);
                    ListAddProxy.R<object, ArrayList>(ldapState.g, oldValue, 297, 330);
                }
                var newValue = new RpT("unicodePwd");
                string quotedNew = RvB.J<string, string, string>("\"", newPassword, "\"", 'Ζ', 928);
                newValue.g(EFY.L<System.Text.Encoding, string>(nHC.T(696, 'ʝ'), quotedNew, 987, 953));
                newValue.K(TextByteUtil.ca(oldPassword) ? 2 : 0);
                ldapState.g.Add(newValue);
                // Action 14 is sent as a modifyRequest (4) whose changes come from
                // BuildModifications.
                m(14);
            }
            finally
            {
                ldapState.P = savedDn;
            }
        }

        /// <summary>
        /// LDAP protocol version, 2 by default. At 3 or above, Dj and DW use the other conversion
        /// pair, and bl reports "UTF-8".
        /// </summary>
        public int Q()
        {
            return ldapState.U;
        }

        public void L(int version)
        {
            ldapState.U = version;
        }

        /// <summary>
        /// Handles named settings. ab.y picks the branch by name. When ab.a() is true, the current
        /// value comes back as text; otherwise the new value is read from ab and "" is returned.
        /// Names not listed here go to the base class.
        /// </summary>
        protected internal override string dx(RTZ ab)
        {
            if (ab.y("IgnoreUnidentifiedPackets"))
            {
                if (!ab.a())
                {
                    ignoreUnidentifiedPackets = ab.B();
                }
                else
                {
                    return ConcatProxy.K<object, object>("", ignoreUnidentifiedPackets, 'ȭ', 'ɒ');
                }
            }
            else if (ab.y("RequestControls"))
            {
                if (!ab.a())
                {
                    // The text is parsed by E into OID and value pairs. BuildAndSend attaches
                    // these to every later request.
                    E(ab.m(), ldapState.B, requestControlValues);
                }
                else
                {
                    return a(ldapState.B, requestControlValues);
                }
            }
            else if (ab.y("ResponseControls"))
            {
                if (!ab.a())
                {
                    E(ab.m(), responseControlOids, responseControlValues);
                }
                else
                {
                    return a(responseControlOids, responseControlValues);
                }
            }
            else if (ab.y("MaxAttributes"))
            {
                if (!ab.a())
                {
                    maxAttributes = ab.yx();
                }
                else
                {
                    return ConcatProxy.K<object, object>("", maxAttributes, 'ɒ', 'ȭ');
                }
            }
            else if (ab.y("AuthMechanism") || ab.y("AuthScheme"))
            {
                // "AuthMechanism" and "AuthScheme" are two names for the same setting, and db
                // changes out-of-range values to 0.
                if (!ab.a())
                {
                    db(ab.yx());
                }
                else
                {
                    return ConcatProxy.K<object, object>("", base.r(), 'Á', '¾');
                }
            }
            else if (ab.y("FriendlyGUID"))
            {
                if (ab.a())
                {
                    return ConcatProxy.K<object, object>("", uA(), 'ə', 'Ȧ');
                }
                Dv(ab.B());
            }
            else if (ab.y("FriendlySID"))
            {
                if (ab.a())
                {
                    return ConcatProxy.K<object, object>("", uD(), 'Ň', 'ĸ');
                }
                Dq(ab.B());
            }
            else if (ab.y("ListGroupsFilter"))
            {
                if (ab.a())
                {
                    return ldapState.o;
                }
                ldapState.o = ab.C();
            }
            else if (ab.y("ListGroupMembersFilter"))
            {
                if (ab.a())
                {
                    return groupMembersFilter;
                }
                groupMembersFilter = ab.C();
            }
            else if (ab.y("ListComputersFilter"))
            {
                if (ab.a())
                {
                    return computersFilter;
                }
                computersFilter = ab.C();
            }
            else if (ab.y("DomainController") && ab.a())
            {
                return EMH.w(null);
            }
            else if (ab.y("UseDefaultDC"))
            {
                if (ab.a())
                {
                    return ConcatProxy.K<object, object>("", ldapState.r, 'Ǟ', 'ơ');
                }
                ldapState.r = ab.B();
            }
            else
            {
                return base.dx(ab);
            }
            return "";
        }

        /// <summary>
        /// Calls Fh, then, if mr() is true, runs Yk with an empty array so it decodes whatever
        /// ldapState.x already holds.
        /// </summary>
        public void u(bool value)
        {
            Fh(value);
            if (mr())
            {
                Yk(ComponentCore.gfr, false);
            }
        }

        /// <summary>
        /// True when no action is running, since Execute resets currentAction to 0 when it
        /// finishes.
        /// </summary>
        public bool H()
        {
            return currentAction == 0;
        }

        /// <summary>
        /// Prepares the connection before a bind. If UseDefaultDC is set and MemoryStreamWrapper.R
        /// holds for the current host, the host becomes EMH.w(null). After v(), StartTLS runs when
        /// hi equals 2.
        /// </summary>
        private void Connect()
        {
            if (MemoryStreamWrapper.R<string>(uH(), 570, 614) && ldapState.r)
            {
                DR(EMH.w(null));
            }
            v();
            if (hi == 2)
            {
                // nw = 1 marks StartTLS as in progress. Yk's ExtendedResponse branch then checks
                // the response OID and result code, and either calls mg() and sets nw = 2 or
                // raises an error through dl.
                extendedOid = StartTlsOid;
                ldapState.w = ComponentCore.gfr;
                nw = 1;
                u(true);
                try
                {
                    // Sent through SendRequest and not through Execute, because Connect already
                    // runs inside an Execute that holds currentAction.
                    SendRequest(10);
                }
                catch (CodedException ex)
                {
                    // Error 336 from the send is reported as an explicit SSL failure; any other
                    // code is rethrown unchanged.
                    if (ex.T() == 336)
                    {
                        throw new CodedException(336, "Explicit SSL Failed. Protocol Error.");
                    }
                    throw;
                }
                // Calls tK() until Yk moves nw away from 1. If mI() turns false first, the wait
                // ends with error 336.
                while (nw == 1)
                {
                    if (!mI())
                    {
                        throw new CodedException(336, "Explicit SSL Failed. Protocol Error.");
                    }
                    tK();
                }
            }
        }

        /// <summary>
        /// Runs at the start of every non-zero action, before the busy and bind checks finish, and
        /// resets hn to 0.
        /// </summary>
        internal void O()
        {
            base.u();
            hn = 0;
        }

        public int r()
        {
            return currentAction;
        }

        public void m(int action)
        {
            Execute(action);
        }

        /// <summary>
        /// Runs one operation from start to end. It claims currentAction under the lock, clears the
        /// previous results, sends the request, and in finally resets currentAction to 0 whatever
        /// the outcome.
        /// </summary>
        private void Execute(int action)
        {
            // Action 0 calls be() and returns without taking the lock or touching currentAction.
            if (action == 0)
            {
                be();
                return;
            }
            lock (((ComponentCore)this).A)
            {
                // Only one action may run at a time; a second call while one is running fails with
                // error 334.
                if (currentAction != 0)
                {
                    throw new CodedException(334, "Busy performing current action.");
                }
                O();
                if (((RdS)this).j == 0L)
                {
                    bN();
                }
                // When mI() is false, any action other than bind (1) or unbind (2) first runs a
                // full bind. The call is recursive and still holds the lock, which C# monitors
                // allow. Its finally resets currentAction to 0 before this action claims it.
                if (!mI() && action != 1 && action != 2)
                {
                    Execute(1);
                }
                currentAction = action;
            }
            // Results of the previous operation are cleared. uO rebuilds the paged control with
            // the empty cookie, so every new search starts at the first page.
            matchedDn = "";
            gjv = "";
            pv = 0;
            pageCookie = ComponentCore.gfr;
            uO();
            try
            {
                switch (action)
                {
                    case 1:
                        // The mode from mr() is saved and restored in finally, because the bind
                        // forces u(true) while it runs.
                        bool previousMode = mr();
                        try
                        {
                            if (!mI())
                            {
                                Connect();
                            }
                            u(true);
                            ldapState.V = null;
                            // Each round turns the server's last SASL data in ldapState.V into the
                            // next token and sends it. The loop stops when the result code is no
                            // longer 14 or when mI() turns false. For simple bind, pv is never 14,
                            // so one round is sent.
                            do
                            {
                                PrepareSaslToken();
                                SendRequest(action);
                                if (!mI())
                                {
                                    break;
                                }
                            } while (pv == SaslBindInProgress);
                        }
                        finally
                        {
                            u(previousMode);
                        }
                        break;
                    // An unbind is sent only when mI() is true, and Ft(false) follows it.
                    case 2:
                        if (mI())
                        {
                            SendRequest(action);
                            Ft(false);
                        }
                        break;
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        SendRequest(action);
                        break;
                    // The three list actions go on the wire as ordinary searches. currentAction
                    // keeps 11, 12 or 13, so Yk can route each entry to K, O or g.
                    case ListGroupsAction:
                    case ListGroupMembersAction:
                    case ListComputersAction:
                        SendRequest(3);
                        break;
                    case 14:
                        SendRequest(4);
                        break;
                }
            }
            finally
            {
                lock (((ComponentCore)this).A)
                {
                    try
                    {
                        // When gga is set and its code is 201, v(false, true) is tried with its
                        // CodedException ignored, then ComponentCore.B() runs. currentAction is
                        // still reset afterward by the inner finally.
                        if (gga != null)
                        {
                            if (gga.T() == 201)
                            {
                                try
                                {
                                    v(false, true);
                                }
                                catch (CodedException)
                                {
                                }
                            }
                            ((ComponentCore)this).B();
                        }
                    }
                    finally
                    {
                        currentAction = 0;
                        if (((RdS)this).j != 0L)
                        {
                            bN();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces the SASL token for the next bind round from the server data in ldapState.V,
        /// using the mechanism in base.r(). The encoded response goes back into ldapState.V for
        /// BuildAndSend. A null result, as for simple bind, leaves ldapState.V null so no
        /// credentials element is added.
        /// </summary>
        private void PrepareSaslToken()
        {
            // On the first round ldapState.V is null, so the token is built from the empty array.
            object token = TextByteUtil.L(ldapState.V == null ? ComponentCore.gfr : ldapState.V);
            string realmUser = TwoPartConcatProxy.B<string, string>("u:", uu(), 'Ο', 911);
            string response = null;
            switch (base.r())
            {
                case 1:
                    // The first DIGEST-MD5 round creates the Rwv and answers with cj using the DN,
                    // the password and "u:"+DN. Later rounds give the new challenge to the same
                    // Rwv and answer with r().
                    if (ldapState.V == null)
                    {
                        digestAuth = new Rwv();
                        digestAuth.a(1);
                        digestAuth.a(token as string);
                        response = digestAuth.cj(uu(), uP(), realmUser);
                    }
                    else
                    {
                        digestAuth.a((string)token);
                        response = digestAuth.r();
                    }
                    break;
                // Mechanisms 2, 3 and 6 use GSS-SPNEGO: 2 passes "NTLM" to B, and the others pass
                // "Kerberos". When bO() is not a non-empty string, the service principal defaults
                // to "LDAP/" plus mV().
                case 2:
                case 3:
                case 6:
                    object servicePrincipal = bO();
                    if (!(servicePrincipal is string && aR.h<string>((string)servicePrincipal, 'Ɇ', 'ȣ') != 0))
                    {
                        servicePrincipal = TwoPartConcatProxy.B<string, string>("LDAP/", mV(), 'Ͽ', 1007);
                    }
                    response = B(base.r() == 2 ? "NTLM" : "Kerberos", uu(), uP(), (string)servicePrincipal, token as string);
                    break;
            }
            if (response != null)
            {
                ldapState.V = TextByteUtil.u(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(response));
            }
            else
            {
                ldapState.V = null;
            }
        }

        /// <summary>
        /// A pending RdO is created only when the inherited j is nonzero, and it is given nz, the
        /// ID that BuildAndSend is about to use. With nz = 5, the RdO gets 5, the message carries
        /// ID 5, and nz becomes 6.
        /// </summary>
        private void SendRequest(int action)
        {
            ((RdS)this).G = ((RdS)this).j != 0L ? new RdO(nz) : null;
            BuildAndSend(action, ((RdS)this).G);
        }

        /// <summary>
        /// Encodes and sends one LDAPMessage: the message ID, the operation chosen by action, then
        /// optional controls under [0]. It writes a readable log line for the outgoing side. Unless
        /// this is an unbind or no pending object exists, it waits until Yk marks the request done.
        /// </summary>
        private void BuildAndSend(int action, RdO pending)
        {
            var log = new GrowableByteBuffer();
            // Response controls are cleared on every send, so they always describe only the reply
            // to the latest request.
            responseControlOids.P(0);
            responseControlValues.P(0);
            var message = new BerEncodingBuffer();
            var operation = new BerEncodingBuffer();
            var list = new BerEncodingBuffer();
            // nz is post-incremented, which is why the log calls below use nz - 1 to show the ID
            // just written.
            message.HV(nz++);
            switch (action)
            {
                case 1:
                    LogOperation("bindRequest", nz - 1, log);
                    AppendLog(null, ldapState.P, log);
                    // BindRequest body: version, then the DN as name, then the authentication
                    // choice.
                    operation.HV(ldapState.U);
                    operation.Hb(DW(ldapState.P));
                    // Mechanism 0 is a simple bind: the password goes out under context [0].
                    if (base.r() == 0)
                    {
                        AppendLog("simple", null, log);
                        operation.O(DW(password), ContextTag0);
                    }
                    else
                    {
                        var credentials = new BerEncodingBuffer();
                        string mechanism = null;
                        switch (base.r())
                        {
                            case 1:
                                mechanism = "DIGEST-MD5";
                                AppendLog("sasl DIGEST-MD5", null, log);
                                break;
                            case 2:
                            case 3:
                            case 6:
                                mechanism = "GSS-SPNEGO";
                                AppendLog("sasl GSS-SPNEGO", null, log);
                                break;
                        }
                        // SaslCredentials holds the mechanism name, followed by the token only
                        // when a previous round left one in ldapState.V.
                        credentials.Hb(DW(mechanism));
                        if (ldapState.V != null)
                        {
                            credentials.Hb(ldapState.V);
                            AppendLog("saslToken", FormatBerDump(ldapState.V), log);
                        }
                        operation.N(credentials.JW(), SaslCredentialsTag);
                    }
                    operation.Hc(BindRequestTag);
                    break;
                case 2:
                    LogOperation("unbindRequest", nz - 1, log);
                    operation.Hi(UnbindRequestTag);
                    break;
                case 3:
                    LogOperation("searchRequest", nz - 1, log);
                    AppendLog(null, ldapState.P, log);
                    operation.Hb(DW(ldapState.P));
                    // The values follow the standard SearchRequest order: scope (pp), alias
                    // dereferencing (pn), size limit, time limit (ldapState.i), types-only (the
                    // negation of includeValues), then the filter and the attribute list.
                    operation.Ha(pp);
                    operation.Ha(pn);
                    operation.HV(sizeLimit);
                    operation.HV(ldapState.i);
                    operation.HJ(!includeValues);
                    Rpp filter = new Rpp(DW(searchFilter), 0);
                    operation.HD(filter.u());
                    AppendLog("filter", searchFilter, log);
                    // Follow-up pages sent from Yk set H. By then ldapState.g holds result
                    // attributes, so the requested names come from the copy saved in ldapState.m.
                    if (ldapState.H)
                    {
                        AppendLog("size", ConcatProxy.K<object, object>(pO, "", 'Ώ', 'ϰ'), log);
                        AppendLog("pageCookie", FormatBerDump(pageCookie), log);
                        for (int index = 0; index < ldapState.m.v(); index++)
                        {
                            list.Hb(DW((string)ldapState.m.r(index)));
                        }
                    }
                    else
                    {
                        for (int index = 0; index < w(); index++)
                        {
                            list.Hb(DW(Sq(index).J()));
                        }
                        // When paging is on, the requested names are saved for the follow-up
                        // pages. Asking for cn and mail with pO = 100 stores [cn, mail] in
                        // ldapState.m.
                        if (pO > 0)
                        {
                            AppendLog("size", ConcatProxy.K<object, object>(pO, "", 'Ϟ', 'Ρ'), log);
                            RXH.a<ArrayList>(ldapState.m, 584, 564);
                            for (int index = 0; index < w(); index++)
                            {
                                ListAddProxy.R<object, ArrayList>(ldapState.m, Sq(index).J(), 759, 660);
                            }
                        }
                    }
                    list.ta();
                    operation.HD(list);
                    operation.Hc(SearchRequestTag);
                    break;
                case 4:
                    LogOperation("modifyRequest", nz - 1, log);
                    AppendLog(null, ldapState.P, log);
                    operation.Hb(DW(ldapState.P));
                    operation.HD(BuildModifications(true));
                    operation.Hc(ModifyRequestTag);
                    break;
                case 5:
                    LogOperation("modifyRDNRequest", nz - 1, log);
                    AppendLog(null, ldapState.P, log);
                    AppendLog("newRDN", newRdn, log);
                    operation.Hb(DW(ldapState.P));
                    operation.Hb(DW(newRdn));
                    // deleteOldRdn comes from ldapState.l. The new superior is added under [0]
                    // only when aR.h on ldapState.K is nonzero, which T sets and v clears.
                    operation.HJ(ldapState.l);
                    if (aR.h<string>(ldapState.K, 'ʿ', '˚') != 0)
                    {
                        operation.O(DW(ldapState.K), ContextTag0);
                    }
                    operation.Hc(ModifyDnRequestTag);
                    break;
                case 6:
                    LogOperation("addRequest", nz - 1, log);
                    AppendLog(null, ldapState.P, log);
                    operation.Hb(DW(ldapState.P));
                    operation.HD(BuildModifications(false));
                    operation.Hc(AddRequestTag);
                    break;
                case 7:
                    LogOperation("delRequest", nz - 1, log);
                    AppendLog(null, ldapState.P, log);
                    // delRequest is primitive, so the DN bytes are written directly under tag 74
                    // with no inner sequence.
                    operation.O(DW(ldapState.P), DelRequestTag);
                    break;
                case 8:
                    LogOperation("compareDNRequest", nz - 1, log);
                    AppendLog(null, ldapState.P, log);
                    // The compare assertion is the first attribute's name and value; Sq(0) throws
                    // error 202 when the attribute list is empty.
                    list.Hb(DW(Sq(0).J()));
                    list.Hb(L(Sq(0), true));
                    list.ta();
                    operation.Hb(DW(ldapState.P));
                    operation.HD(list);
                    operation.Hc(CompareRequestTag);
                    break;
                case 9:
                    LogOperation("abandonRequest", nz - 1, log);
                    AppendLog("abandonMessageId", ConcatProxy.K<object, object>(abandonMessageId, "", 'ǣ', 'Ɯ'), log);
                    // The abandon body is just the target message ID under tag 80.
                    operation.f(abandonMessageId, AbandonRequestTag);
                    break;
                case 10:
                    LogOperation("extendedReq", nz - 1, log);
                    operation.Hc(ExtendedRequestTag);
                    operation.O(extendedOid, ContextTag0);
                    // The request value [1] is left out when it is null or empty, as StartTLS from
                    // Connect does.
                    if (ldapState.w != null && ldapState.w.Length > 0)
                    {
                        operation.O(ldapState.w, ContextTag1);
                    }
                    break;
            }
            message.HD(operation);
            BerEncodingBuffer controls = null;
            // Paging and sort controls are attached only to searches, and only when at least one
            // of them holds encoded content.
            if (action == 3 && (ldapState.C.J() != 0 || sortControl.J() != 0))
            {
                controls = new BerEncodingBuffer();
                controls.HD(ldapState.C);
                controls.HD(sortControl);
            }
            if (ldapState.B.v() > 0)
            {
                if (controls == null)
                {
                    controls = new BerEncodingBuffer();
                }
                // Each control from "RequestControls" is encoded as OID, criticality false, and
                // its value only when the value is non-empty; requestControlValues is read at the
                // same index as ldapState.B.
                for (int index = 0; index < ldapState.B.v(); index++)
                {
                    BerEncodingBuffer control = new BerEncodingBuffer();
                    control.Hb((byte[])ldapState.B.i(index));
                    control.HJ(false);
                    byte[] controlValue = (byte[])requestControlValues.i(index);
                    if (controlValue.Length > 0)
                    {
                        control.Hb(controlValue);
                    }
                    control.ta();
                    controls.HD(control);
                }
            }
            if (controls != null)
            {
                controls.Hc(ControlsTag);
                message.HD(controls);
            }
            message.ta();
            // The finished packet is handed to N, and the log line plus a hex dump go to the
            // listener with direction 0 (outgoing).
            byte[] packet = message.JW();
            N(packet);
            a(0, log.i(), FormatHexDump(packet));
            // Unbind never waits. For other actions the loop calls tK() until Yk sets pending.n,
            // and fails with 336 if mI() turns false first.
            if (action != 2 && pending != null)
            {
                while (!pending.n)
                {
                    if (!mI())
                    {
                        throw new CodedException(336, "Protocol error.");
                    }
                    tK();
                }
            }
        }

        /// <summary>
        /// Formats bytes as rows of 16: a 4-digit offset, 16 hex columns, then the printable text.
        /// The length is rounded up to a whole row, and missing cells are blank.
        /// </summary>
        private string FormatHexDump(byte[] data)
        {
            Riw hex = new Riw();
            Riw text = new Riw();
            int length = data.Length;
            // Rounds up to a multiple of 16. For 20 bytes: 20 % 16 = 4, so 20 + 12 = 32, giving
            // two rows where the second shows 4 bytes and 12 blank cells.
            int padded = length % 16 == 0 ? length : length + (16 - length % 16);
            for (int position = 0; position < padded;)
            {
                if (position > 0)
                {
                    hex.Fz("\r\n");
                }
                hex.Fz(TextByteUtil.SD(position, 4, true));
                hex.Fz("  ");
                text.O(0);
                for (int column = 0; column < 16; column++)
                {
                    char shown;
                    if (position < length)
                    {
                        hex.Fz(TextByteUtil.SD(data[position], 1, true));
                        // Bytes 32 to 126 appear as themselves; any other byte appears as '.'
                        // (46).
                        shown = (char)((data[position] >= 32 && data[position] <= 126) ? data[position] : 46);
                    }
                    else
                    {
                        hex.Fz("  ");
                        shown = ' ';
                    }
                    hex.Fz(' ');
                    text.Fz(shown);
                    position++;
                }
                hex.Fz("  ").Fz(text.B());
            }
            return hex.B();
        }

        /// <summary>
        /// Names LDAP result codes for the traffic log as "name(code)"; codes not listed, such as
        /// 9, give "unknown(9)".
        /// </summary>
        private string ResultCodeName(int code)
        {
            switch (code)
            {
                case 0: return StringConcatProxy.K<object, object, object>("success(", code, ")", 'û', 171);
                case 1: return StringConcatProxy.K<object, object, object>("operationsError(", code, ")", 'Ê', 154);
                case 2: return StringConcatProxy.K<object, object, object>("protocolError(", code, ")", 'ʙ', 713);
                case 3: return StringConcatProxy.K<object, object, object>("timeLimitExceeded(", code, ")", 'ȅ', 597);
                case 4: return StringConcatProxy.K<object, object, object>("sizeLimitExceeded(", code, ")", 'š', 305);
                case 5: return StringConcatProxy.K<object, object, object>("compareFalse(", code, ")", 'ŝ', 269);
                case 6: return StringConcatProxy.K<object, object, object>("compareTrue(", code, ")", 'ϡ', 945);
                case 7: return StringConcatProxy.K<object, object, object>("authMethodNotSupported(", code, ")", '˿', 687);
                case 8: return StringConcatProxy.K<object, object, object>("strongerAuthRequired(", code, ")", 'ɹ', 553);
                case 10: return StringConcatProxy.K<object, object, object>("referral(", code, ")", 'ï', 191);
                case 11: return StringConcatProxy.K<object, object, object>("adminLimitExceeded(", code, ")", 'ɸ', 552);
                case 12: return StringConcatProxy.K<object, object, object>("unavailableCriticalExtension(", code, ")", 'e', 53);
                case 13: return StringConcatProxy.K<object, object, object>("confidentialityRequired(", code, ")", 'Ϯ', 958);
                case 14: return StringConcatProxy.K<object, object, object>("saslBindInProgress(", code, ")", 'ʙ', 713);
                case 16: return StringConcatProxy.K<object, object, object>("noSuchAttribute(", code, ")", '}', 45);
                case 17: return StringConcatProxy.K<object, object, object>("undefinedAttributeType(", code, ")", '˚', 650);
                case 18: return StringConcatProxy.K<object, object, object>("inappropriateMatching(", code, ")", 'ȁ', 593);
                case 19: return StringConcatProxy.K<object, object, object>("constraintViolation(", code, ")", ',', 124);
                case 20: return StringConcatProxy.K<object, object, object>("attributeOrValueExists(", code, ")", '%', 117);
                case 21: return StringConcatProxy.K<object, object, object>("invalidAttributeSyntax(", code, ")", 'ɇ', 535);
                case 32: return StringConcatProxy.K<object, object, object>("noSuchObject(", code, ")", 'Ξ', 974);
                case 33: return StringConcatProxy.K<object, object, object>("aliasProblem(", code, ")", '\u0345', 789);
                case 34: return StringConcatProxy.K<object, object, object>("invalidDNSyntax(", code, ")", 'ǫ', 443);
                case 36: return StringConcatProxy.K<object, object, object>("aliasDereferencingProblem(", code, ")", 'Ø', 136);
                case 48: return StringConcatProxy.K<object, object, object>("inappropriateAuthentication(", code, ")", 'ė', 327);
                case 49: return StringConcatProxy.K<object, object, object>("invalidCredentials(", code, ")", 'Ä', 148);
                case 50: return StringConcatProxy.K<object, object, object>("insufficientAccessRights(", code, ")", '´', 228);
                case 51: return StringConcatProxy.K<object, object, object>("busy(", code, ")", 'ͷ', 807);
                case 52: return "unavailable(" + code + ")";
                case 53: return "unwillingToPerform(" + code + ")";
                case 54: return "loopDetect(" + code + ")";
                case 64: return "namingViolation(" + code + ")";
                case 65: return "objectClassViolation(" + code + ")";
                case 66: return "notAllowedOnNonLeaf(" + code + ")";
                case 67: return "notAllowedOnRDN(" + code + ")";
                case 68: return "entryAlreadyExists(" + code + ")";
                case 69: return "objectClassModsProhibited(" + code + ")";
                case 71: return "affectsMultipleDSAs(" + code + ")";
                case 80: return "other(" + code + ")";
                default: return "unknown(" + code + ")";
            }
        }

        /// <summary>
        /// Turns encoded bytes into text for the log by passing them through an Rpi set with vp(8)
        /// and J().
        /// </summary>
        private string FormatBerDump(byte[] data)
        {
            var dumper = new Rpi(null, new object());
            dumper.u(data);
            dumper.vp(8);
            dumper.J();
            return Asn1Codec.PemEncodingHelper.DecodeAsciiText(dumper.P());
        }

        /// <summary>
        /// Starts a log line with the operation name and message ID in parentheses, such as
        /// searchRequest(3).
        /// </summary>
        private void LogOperation(string name, int messageId, GrowableByteBuffer log)
        {
            log.S(SystemCertificateStore.B(new object[] { name, "(", messageId, ")" }, '˶', 722));
        }

        /// <summary>
        /// Appends one field to the log line. When TextByteUtil.ca is true for both parts, nothing
        /// is added. A value alone is written in quotes, a name alone is written bare, and both
        /// give name="value".
        /// </summary>
        private void AppendLog(string name, string value, GrowableByteBuffer log)
        {
            if (TextByteUtil.ca(name) && TextByteUtil.ca(value))
            {
                return;
            }
            if (TextByteUtil.ca(name) && !TextByteUtil.ca(value))
            {
                log.S(RvB.J<string, string, string>(" \"", value, "\"", 'ǭ', 475));
            }
            else if (!TextByteUtil.ca(name) && TextByteUtil.ca(value))
            {
                log.S(TwoPartConcatProxy.B<string, string>(" ", name, 'ʚ', 650));
            }
            else
            {
                log.S(" " + name + "=\"" + value + "\"");
            }
        }

        /// <summary>
        /// Groups the flat attribute list into protocol attributes. An entry whose name passes the
        /// aR.h test starts a group, and the entries after it that fail the test add values to it.
        /// For [cn=a, ""=b, mail=x], the result is cn{a,b} and mail{x}. In modify mode, each group
        /// is wrapped with its operation code.
        /// </summary>
        private BerEncodingBuffer BuildModifications(bool forModify)
        {
            var result = new BerEncodingBuffer();
            BerEncodingBuffer entry = null;
            BerEncodingBuffer values = null;
            // -1 means no wrapping, as used for addRequest; in modify mode it takes the first
            // entry's Q() for each group.
            int modification = -1;
            // The loop runs one step past the last entry, so index == w() closes and emits the
            // final group.
            for (int index = 0; index <= w(); index++)
            {
                if (index == w() || aR.h<string>(Sq(index).J(), 'ǳ', 'Ɩ') > 0)
                {
                    if (values != null)
                    {
                        values.tB();
                        entry.HD(values);
                        entry.ta();
                        if (modification != -1)
                        {
                            BerEncodingBuffer change = new BerEncodingBuffer();
                            // The operation code is written with universal tag 10, ENUMERATED,
                            // ahead of the attribute it applies to.
                            change.f(modification, 10);
                            change.HD(entry);
                            change.ta();
                            result.HD(change);
                        }
                        else
                        {
                            result.HD(entry);
                        }
                    }
                    entry = new BerEncodingBuffer();
                    values = new BerEncodingBuffer();
                    if (index < w())
                    {
                        entry.Hb(DW(Sq(index).J()));
                        modification = forModify ? Sq(index).Q() : -1;
                    }
                }
                if (index < w())
                {
                    byte[] value = L(Sq(index), true);
                    // During a plain modify (action 4), an empty value under operation 1 (delete)
                    // is left out, so the attribute goes out with an empty value set.
                    if (!(currentAction == 4 && modification == 1 && (value == null || value.Length == 0)))
                    {
                        values.Hb(value);
                    }
                }
            }
            result.ta();
            return result;
        }

        /// <summary>
        /// Escapes the five characters that are special in LDAP filter values into backslash-hex
        /// form: "a*b" becomes "a\2ab" and "(x)" becomes "\28x\29". Null gives "".
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (value == null)
            {
                return "";
            }
            var builder = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': builder.Append("\\5c"); break;
                    case '*': builder.Append("\\2a"); break;
                    case '(': builder.Append("\\28"); break;
                    case ')': builder.Append("\\29"); break;
                    case '\0': builder.Append("\\00"); break;
                    default: builder.Append(c); break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the leading RDN of a DN. It copies through the first '=', then up to the first
        /// ',' outside double quotes. For "CN=\"a,b\",DC=x" it returns "CN=\"a,b\"", and a DN with
        /// no comma is returned whole.
        /// </summary>
        private string ExtractRdn(string dn)
        {
            string result = "";
            bool inName = true;
            bool inQuotes = false;
            for (int index = 0; index < dn.Length; index++)
            {
                char current = RBg.m<string>(dn, index, 'ɰ', 'ɼ');
                if (inName)
                {
                    if (current == '=')
                    {
                        inName = false;
                    }
                    result = ConcatProxy.K<object, object>(result, current, 'ƽ', 'ǂ');
                }
                else if (inQuotes)
                {
                    if (current == '"')
                    {
                        inQuotes = false;
                    }
                    result = ConcatProxy.K<object, object>(result, current, 'Ƽ', 'ǃ');
                }
                else
                {
                    if (current == '"')
                    {
                        inQuotes = true;
                        result = ConcatProxy.K<object, object>(result, current, '̑', 'ͮ');
                    }
                    else
                    {
                        if (current == ',')
                        {
                            break;
                        }
                        result = ConcatProxy.K<object, object>(result, current, 'Γ', 'Ϭ');
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces ldapState.g with the attributes of one search entry. Each attribute adds an
        /// entry with its name and first value, then one entry with an empty name for each further
        /// value. When maxAttributes is not -1, the cap counts every value entry, so maxAttributes
        /// = 2 and an attribute with three values keeps only the named entry and the second value.
        /// </summary>
        private void ParseAttributes(BerEncodingBuffer attributes)
        {
            ldapState.g = new ObjectVector();
            for (int index = 0; ; index++)
            {
                // The loop has no bound of its own; it ends when v(index, 447) returns null.
                BerEncodingBuffer attribute = (BerEncodingBuffer)attributes.v(index, 447);
                if (attribute == null)
                {
                    break;
                }
                BerEncodingBuffer values = (BerEncodingBuffer)attribute.O(1);
                byte[] firstValue = ComponentCore.gfr;
                try
                {
                    // An attribute with no values is still listed, with the empty array as its
                    // first value.
                    firstValue = values.u(0);
                }
                catch (CodedException)
                {
                }
                if (maxAttributes == -1 || ldapState.g.v() < maxAttributes)
                {
                    ListAddProxy.R<object, ArrayList>(ldapState.g, new RpT(this, Dj(attribute.u(0)), firstValue, 0), 46, 77);
                }
                for (int valueIndex = 1; ;)
                {
                    byte[] value = values.P(valueIndex++, 447) as byte[];
                    if (value == null)
                    {
                        break;
                    }
                    if (maxAttributes == -1 || ldapState.g.v() < maxAttributes)
                    {
                        ListAddProxy.R<object, ArrayList>(ldapState.g, new RpT(this, "", value, 0), 828, 863);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the index with So, which throws error 202 when it is out of range, then returns
        /// the entry.
        /// </summary>
        public RpT Sq(int index)
        {
            So(index);
            return (RpT)ldapState.g.i(index);
        }

        internal void So(int index)
        {
            if (index < 0 || index >= ldapState.g.v())
            {
                throw new CodedException(202, "Invalid LDAPAttributeIndex.");
            }
        }

        public ObjectVector C()
        {
            return ldapState.g;
        }

        public int w()
        {
            return ldapState.g.v();
        }

        /// <summary>
        /// J(this) runs on the attribute before it joins the list.
        /// </summary>
        public void Se(RpT attribute)
        {
            attribute.J(this);
            ListAddProxy.R<object, ArrayList>(ldapState.g, attribute, 159, 252);
        }

        public void ST(int index)
        {
            ldapState.g.je(index);
        }

        public Rpj SX(int index)
        {
            Sy(index);
            return (Rpj)references.i(index);
        }

        /// <summary>
        /// Throws 202 outside the list, and fills a null slot with a new Rpj so SX never returns
        /// null.
        /// </summary>
        internal void Sy(int index)
        {
            if (index < 0 || index >= references.v())
            {
                throw new CodedException(202, "Invalid LDAPReferenceIndex.");
            }
            if (references.i(index) == null)
            {
                references.f(new Rpj(), index);
            }
        }

        public ObjectVector K()
        {
            return references;
        }

        public int uy()
        {
            return references.v();
        }

        public string uu()
        {
            return ldapState.P;
        }

        public void SN(string dn)
        {
            ldapState.P = dn != null ? dn : "";
        }

        public bool uB()
        {
            return ldapState.l;
        }

        public void SL(bool value)
        {
            ldapState.l = value;
        }

        public int uE()
        {
            return nz;
        }

        /// <summary>
        /// Sets the ID that the next request will carry, since BuildAndSend uses nz and then
        /// increments it.
        /// </summary>
        public void Su(int value)
        {
            nz = value;
        }

        public string ul()
        {
            return newRdn;
        }

        public void Sh(string value)
        {
            newRdn = value != null ? value : "";
        }

        public string uP()
        {
            return password;
        }

        public void SF(string value)
        {
            password = value != null ? value : "";
        }

        /// <summary>
        /// Keeps only the values 0 to 3 and 6 (vl); any other, such as 4 or 5, becomes 0, simple
        /// bind, before reaching the base.
        /// </summary>
        public override void db(int ab)
        {
            if (!(ab == vl || (ab >= 0 && ab < vc)))
            {
                ab = 0;
            }
            base.db(ab);
        }

        /// <summary>
        /// Version 3 and above reports "UTF-8". Older versions report gfz.D(), matching the
        /// conversion pair Dj and DW choose.
        /// </summary>
        public override string bl()
        {
            if (ldapState.U >= 3)
            {
                return "UTF-8";
            }
            else
            {
                return gfz.D();
            }
        }

        public int ug()
        {
            return pv;
        }

        public string ui()
        {
            return gjv;
        }

        public string un()
        {
            return matchedDn;
        }

        public int um()
        {
            return pn;
        }

        public void Sb(int value)
        {
            pn = value;
        }

        public bool uF()
        {
            return includeValues;
        }

        public void Sm(bool value)
        {
            includeValues = value;
        }

        public int us()
        {
            return pp;
        }

        public void Sp(int value)
        {
            pp = value;
        }

        public int uT()
        {
            return sizeLimit;
        }

        public void SI(int value)
        {
            sizeLimit = value;
        }

        public int uQ()
        {
            return ldapState.i;
        }

        public void Sz(int value)
        {
            ldapState.i = value;
        }

        public string uH()
        {
            return mV();
        }

        public void DR(string value)
        {
            Fk(value);
        }

        public int uV()
        {
            return mK();
        }

        public void DS(int value)
        {
            FP(value);
        }

        /// <summary>
        /// Parses "RequestControls" or "ResponseControls" text into the two parallel lists, which
        /// are emptied first. Tokens are read in pairs: the OID, then a value decoded by an Rpi
        /// with vp(8) and vu(1). A final OID with no following token gets the empty value.
        /// </summary>
        public void E(string text, ObjectVector oids, ObjectVector values)
        {
            var tokens = new Asn1Codec.StringTokenizer(text);
            var decoder = new Rpi(null, ((ComponentCore)this).A);
            decoder.vp(8);
            oids.P(0);
            values.P(0);
            while (tokens.HasMoreTokens())
            {
                string oid = tokens.NextToken();
                byte[] value = ComponentCore.gfr;
                if (tokens.HasMoreTokens())
                {
                    decoder.X(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(tokens.NextToken()));
                    decoder.vu(1);
                    value = decoder.u();
                }
                oids.u(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(oid));
                values.u(value);
            }
        }

        /// <summary>
        /// Does the reverse of E: writes "oid value" pairs separated by spaces, with each value
        /// encoded by an Rpi with vp(8) and vu(2), and "-" in place of an empty value.
        /// </summary>
        public string a(ObjectVector oids, ObjectVector values)
        {
            var text = new Riw();
            var encoder = new Rpi(null, ((ComponentCore)this).A);
            encoder.vp(8);
            for (int index = 0; index < oids.v(); index++)
            {
                encoder.u((byte[])values.i(index));
                encoder.vu(2);
                if (index > 0)
                {
                    text.Fz(' ');
                }
                text.Fz(Asn1Codec.PemEncodingHelper.DecodeAsciiText((byte[])oids.i(index)));
                text.Fz(' ');
                byte[] encoded = encoder.P();
                text.Fz(encoded.Length > 0 ? Asn1Codec.PemEncodingHelper.DecodeAsciiText(encoded) : "-");
            }
            return text.B();
        }

        public string uX()
        {
            return ldapState.A;
        }

        /// <summary>
        /// Builds the sort control from text such as "-cn/rule sn", which gives two keys: cn with
        /// ordering rule "rule" and reverse order, then sn in forward order. An empty or blank-only
        /// string leaves the control empty, so no sort is requested.
        /// </summary>
        public void DD(string sortAttributes)
        {
            sortControl = new BerEncodingBuffer();
            ldapState.A = TextByteUtil.H(sortAttributes);
            if (aR.h<string>(ldapState.A, 'ă', 'Ŧ') == 0)
            {
                return;
            }
            var tokens = new Asn1Codec.StringTokenizer(TextByteUtil.H(ldapState.A));
            var keys = new BerEncodingBuffer();
            while (tokens.HasMoreTokens())
            {
                string orderingRule = null;
                string name = tokens.NextToken();
                // A leading '-' marks the key as reversed and is dropped from the name; a '/'
                // splits off an ordering rule, which is sent under [0].
                bool reverse = Fwa.K<string, string>(name, "-", 'ʜ', 735);
                if (reverse)
                {
                    name = TextByteUtil.BI(name, 1);
                }
                int slash = MelmeTro.OdataOps.DeleteTable.t<string, string>(name, "/", 906, 960);
                if (slash != -1)
                {
                    orderingRule = TextByteUtil.BI(name, slash + 1);
                    name = TextByteUtil.Sk(name, 0, slash);
                }
                var key = new BerEncodingBuffer();
                key.Hb(gfz.S(name));
                if (orderingRule != null)
                {
                    key.O(gfz.S(orderingRule), ContextTag0);
                }
                key.w(reverse, ContextTag1);
                key.ta();
                keys.HD(key);
            }
            keys.ta();
            // Control layout: OID, criticality false, then the encoded key list as the value.
            sortControl.Hb(SortRequestOid);
            sortControl.HJ(false);
            sortControl.Hb(keys.JW());
            sortControl.ta();
        }

        /// <summary>
        /// Rebuilds the paged-results control in ldapState.C from pO and the current cookie, or
        /// leaves it empty when pO is 0. Execute runs it before every action, and Yk runs it before
        /// each follow-up page.
        /// </summary>
        internal void uO()
        {
            ldapState.C = new BerEncodingBuffer();
            if (pO == 0)
            {
                return;
            }
            var value = new BerEncodingBuffer();
            value.HV(pO);
            value.Hb(pageCookie);
            value.ta();
            ldapState.C.Hb(PagedResultsOid);
            ldapState.C.HJ(false);
            ldapState.C.Hb(value.JW());
            ldapState.C.ta();
        }

        public int ur()
        {
            return pO;
        }

        /// <summary>
        /// Setting a page size always starts over from the first page by clearing the cookie.
        /// </summary>
        public void DA(int pageSize)
        {
            pO = pageSize;
            pageCookie = ComponentCore.gfr;
            uO();
        }

        /// <summary>
        /// Short bracketed texts used when the server sends an empty description. Codes not listed,
        /// including 14 (SASL in progress), give "".
        /// </summary>
        internal static string Dk(int code)
        {
            switch (code)
            {
                case 0: return "[ok]";
                case 1: return "[operations error]";
                case 2: return "[protocol error]";
                case 3: return "[time limit exceeded]";
                case 4: return "[size limit exceeded]";
                case 5: return "[false]";
                case 6: return "[true]";
                case 7: return "[auth method not supported]";
                case 8: return "[strong auth required]";
                case 16: return "[no such attribute]";
                case 17: return "[undefined attribute type]";
                case 18: return "[inappropriate matching]";
                case 19: return "[constraint violation]";
                case 20: return "[attribute or value exists]";
                case 21: return "[invalid attribute syntax]";
                case 32: return "[no such object]";
                case 33: return "[alias problem]";
                case 34: return "[invalid dn syntax]";
                case 35: return "[is leaf]";
                case 36: return "[alias dereferencing problem]";
                case 48: return "[inappropriate authentication]";
                case 49: return "[invalid credentials]";
                case 50: return "[insufficient access rights]";
                case 51: return "[busy]";
                case 52: return "[unavailable]";
                case 53: return "[unwilling to perform]";
                case 54: return "[loop detect]";
                case 64: return "[naming violation]";
                case 65: return "[object class violation]";
                case 66: return "[not allowed on non leaf]";
                case 67: return "[not allowed on rdn]";
                case 68: return "[entry already exists]";
                case 69: return "[object class mods prohibited]";
                case 80: return "[other]";
                default: return "";
            }
        }

        /// <summary>
        /// Walks the response controls. A second element whose J() is 1, a BOOLEAN criticality, is
        /// skipped to reach the value. The loop ends when controls.O throws at the end of the list.
        /// A paged-results control updates pageCookie from element 1 of its value and is not listed
        /// as a response control when paging was requested.
        /// </summary>
        internal void Dc(BerEncodingBuffer controls)
        {
            BerEncodingBuffer value = null;
            for (int index = 0; ; index++)
            {
                byte[] oid;
                byte[] valueBytes;
                try
                {
                    BerEncodingBuffer control = (BerEncodingBuffer)controls.O(index);
                    oid = control.u(0);
                    int position = 1;
                    try
                    {
                        value = (BerEncodingBuffer)control.O(position);
                    }
                    catch (CodedException)
                    {
                    }
                    if (value != null && value.J() == 1)
                    {
                        try
                        {
                            value = (BerEncodingBuffer)control.O(++position);
                        }
                        catch (CodedException)
                        {
                        }
                    }
                    valueBytes = value != null ? control.u(position) : ComponentCore.gfr;
                }
                catch (CodedException)
                {
                    return;
                }
                try
                {
                    if (ByteArrayBuilder.r(oid, PagedResultsOid))
                    {
                        value.S();
                        pageCookie = value.u(1);
                        if (ldapState.C.J() != 0)
                        {
                            continue;
                        }
                    }
                    responseControlOids.u(oid);
                    responseControlValues.u(valueBytes);
                }
                catch (CodedException)
                {
                }
            }
        }

        /// <summary>
        /// Refills references from a sequence of URLs until reading the next index throws. For a
        /// SearchResultReference, each URL is also passed to H, and to J as well when ldapState.T
        /// is set.
        /// </summary>
        private void ParseReferences(int tag, BerEncodingBuffer urls, int messageId)
        {
            try
            {
                RXH.a<ArrayList>(references, 1018, 902);
                for (int index = 0; ; index++)
                {
                    string url = Dj(urls.u(index));
                    ListAddProxy.R<object, ArrayList>(references, new Rpj(url), 199, 164);
                    if (tag == SearchResultReferenceTag)
                    {
                        H(messageId, url);
                        if (ldapState.T)
                        {
                            J(messageId, url);
                        }
                    }
                }
            }
            catch (CodedException)
            {
            }
        }

        /// <summary>
        /// When L() holds text, it is converted with DW, stored back through O, and the owner is
        /// set again before use. The result is attribute.i() when encoded is true, else
        /// attribute.v().
        /// </summary>
        public byte[] L(RpT attribute, bool encoded)
        {
            if (attribute.L() != null)
            {
                byte[] value = DW(attribute.L());
                attribute.O(value);
                attribute.J(this);
            }
            return encoded ? attribute.i() : attribute.v();
        }

        /// <summary>
        /// Version 3 and above decodes with Hu; older versions use Hi. DW mirrors this choice for
        /// encoding.
        /// </summary>
        public string Dj(byte[] data)
        {
            if (ldapState.U >= 3)
            {
                return TextByteUtil.Hu(data);
            }
            else
            {
                return TextByteUtil.Hi(data);
            }
        }

        public byte[] DW(string text)
        {
            if (ldapState.U >= 3)
            {
                return TextByteUtil.HW(text);
            }
            return TextByteUtil.HP(text);
        }

        public bool uA()
        {
            return friendlyGuid;
        }

        public void Dv(bool value)
        {
            friendlyGuid = value;
        }

        public bool uD()
        {
            return friendlySid;
        }

        public void Dq(bool value)
        {
            friendlySid = value;
        }

        /// <summary>
        /// Appends the new bytes to ldapState.x and decodes each complete message it holds. Each
        /// message's result is stored, a callback is raised, and the pending request is marked done
        /// where the reply ends it. The message's controls are read, and paging may send the next
        /// page from here.
        /// </summary>
        public override void Yk(byte[] ab, bool ac)
        {
            ldapState.x.K(ab);
            try
            {
                while (ldapState.x.L())
                {
                    if (!mr())
                    {
                        return;
                    }
                    BerEncodingBuffer message = (BerEncodingBuffer)ldapState.x.B();
                    int messageId = message.J(0);
                    // With ignoreUnidentifiedPackets set and a pending request present, decoding
                    // returns at the first message that is not the still-open pending one, matched
                    // by comparing its ID with G.F.
                    if (ignoreUnidentifiedPackets && ((RdS)this).G != null && !(((RdS)this).G.F == messageId && !((RdS)this).G.n))
                    {
                        return;
                    }
                    // Element 0 is the message ID and element 1 the protocol operation, whose tag
                    // picks the branches below.
                    BerEncodingBuffer response = (BerEncodingBuffer)message.O(1);
                    int tag = response.J();
                    GrowableByteBuffer log = new GrowableByteBuffer();
                    switch (tag)
                    {
                        case BindResponseTag: LogOperation("bindResponse", messageId, log); break;
                        case ModifyResponseTag: LogOperation("modifyResponse", messageId, log); break;
                        case AddResponseTag: LogOperation("addResponse", messageId, log); break;
                        case DelResponseTag: LogOperation("delResponse", messageId, log); break;
                        case ModifyDnResponseTag: LogOperation("modifyRDNResponse", messageId, log); break;
                        case CompareResponseTag: LogOperation("compareDNResponse", messageId, log); break;
                        case SearchResultDoneTag: LogOperation("searchResDone", messageId, log); break;
                        case SearchResultReferenceTag: LogOperation("searchResRef", messageId, log); break;
                        case SearchResultEntryTag: LogOperation("searchResEntry", messageId, log); break;
                        case ExtendedResponseTag: LogOperation("extendedResp", messageId, log); break;
                    }
                    switch (tag)
                    {
                        case BindResponseTag:
                        case SearchResultDoneTag:
                        case ModifyResponseTag:
                        case AddResponseTag:
                        case DelResponseTag:
                        case ModifyDnResponseTag:
                        case CompareResponseTag:
                            // LDAPResult: result code, matched DN, and description. An empty
                            // description is replaced by the Dk text for the code.
                            pv = response.J(0);
                            AppendLog(ResultCodeName(pv), null, log);
                            matchedDn = Dj(response.u(1));
                            AppendLog(null, matchedDn, log);
                            gjv = Dj(response.u(2));
                            if (aR.h<string>(gjv, 'Ɇ', 'ȣ') == 0)
                            {
                                gjv = Dk(pv);
                            }
                            else
                            {
                                AppendLog("desc", gjv, log);
                            }
                            // For code 14, element 3 is kept as the server's SASL data for the
                            // next round, and the pending request is completed so Execute's bind
                            // loop can go on.
                            if (pv == SaslBindInProgress)
                            {
                                ldapState.V = response.u(3);
                                AppendLog("saslToken", FormatBerDump(ldapState.V), log);
                                if (((RdS)this).G != null)
                                {
                                    ((RdS)this).G.n = true;
                                }
                            }
                            else
                            {
                                try
                                {
                                    ParseReferences(SearchResultDoneTag, (BerEncodingBuffer)response.O(3), messageId);
                                }
                                catch (Exception)
                                {
                                }
                                // A searchResultDone is not completed here, because it still needs
                                // its controls read for paging in the third switch.
                                if (tag != SearchResultDoneTag)
                                {
                                    ln(messageId, matchedDn, pv, gjv);
                                    references = new ObjectVector();
                                    if (((RdS)this).G != null)
                                    {
                                        ((RdS)this).G.n = true;
                                    }
                                }
                            }
                            break;
                        case SearchResultReferenceTag:
                            ParseReferences(SearchResultReferenceTag, response, messageId);
                            break;
                        case SearchResultEntryTag:
                            matchedDn = Dj(response.u(0));
                            AppendLog(null, matchedDn, log);
                            ParseAttributes((BerEncodingBuffer)response.O(1));
                            // Entries from the list actions go to K, O or g with selected
                            // attributes. Other searches call J unless N has set ldapState.E.
                            if (currentAction == ListGroupsAction)
                            {
                                K(S("name"), S("description"), S("distinguishedName"));
                            }
                            else if (currentAction == ListGroupMembersAction)
                            {
                                O(S("name"), S("description"), S("lastLogon"), S("memberOf"), S("distinguishedName"));
                            }
                            else if (currentAction == ListComputersAction)
                            {
                                g(S("name"), S("operatingSystem"), S("lastLogon"), aR.h<string>(S("logonCount"), 'χ', 'Ρ'), S("distinguishedName"));
                            }
                            else if (!ldapState.E)
                            {
                                J(messageId, matchedDn);
                            }
                            break;
                        case ExtendedResponseTag:
                            pv = response.J(0);
                            AppendLog(ResultCodeName(pv), null, log);
                            matchedDn = Dj(response.u(1));
                            AppendLog(null, matchedDn, log);
                            gjv = Dj(response.u(2));
                            if (aR.h<string>(gjv, 'ϯ', 'Ί') == 0)
                            {
                                gjv = Dk(pv);
                            }
                            else
                            {
                                AppendLog("desc", gjv, log);
                            }
                            try
                            {
                                // Response name and value are optional elements 3 and 4; each is
                                // the empty array when absent.
                                extendedOid = response.u(3);
                            }
                            catch (CodedException)
                            {
                                extendedOid = ComponentCore.gfr;
                            }
                            try
                            {
                                ldapState.w = response.u(4);
                            }
                            catch (CodedException)
                            {
                                ldapState.w = ComponentCore.gfr;
                            }
                            // During StartTLS, any response name other than empty or the StartTLS
                            // OID is a protocol error, and a non-zero code reports the server code
                            // through dl. Success calls mg() and sets nw = 2, which ends Connect's
                            // wait.
                            if (nw == 1)
                            {
                                if (!(extendedOid.Length == 0 || ByteArrayBuilder.r(extendedOid, StartTlsOid)))
                                {
                                    dl(new CodedException(336, "Protocol error."));
                                }
                                else if (pv != 0)
                                {
                                    dl(new CodedException(336, StringConcatProxy.K<object, object, object>("Cannot establish secure connection. Server error code [", pv, "]", 'Ͳ', 802)));
                                }
                                else
                                {
                                    mg();
                                    nw = 2;
                                }
                                ldapState.w = ComponentCore.gfr;
                                extendedOid = ComponentCore.gfr;
                            }
                            else
                            {
                                t(messageId, matchedDn, pv, gjv, gfz.K(extendedOid), ldapState.w);
                            }
                            if (((RdS)this).G != null)
                            {
                                ((RdS)this).G.n = true;
                            }
                            break;
                        // Any other operation tag sets pv to 336, raises a protocol error through
                        // dl and calls B(gga).
                        default:
                            pv = 336;
                            gjv = StringConcatProxy.K<object, object, object>("unknown response type: ", response.J(), ".", 'µ', 229);
                            AppendLog(gjv, null, log);
                            dl(new CodedException(336, TwoPartConcatProxy.B<string, string>("LDAP protocol error. ", gjv, 'Ǎ', 477)));
                            B(gga);
                            break;
                    }
                    switch (tag)
                    {
                        case BindResponseTag:
                        case ModifyResponseTag:
                        case AddResponseTag:
                        case DelResponseTag:
                        case ModifyDnResponseTag:
                        case CompareResponseTag:
                            try
                            {
                                // Message element 2 holds the optional controls; a missing element
                                // throws and is ignored.
                                Dc((BerEncodingBuffer)message.O(2));
                            }
                            catch (CodedException)
                            {
                            }
                            break;
                        case SearchResultDoneTag:
                            // The cookie is cleared before Dc, so a reply without a paged-results
                            // control counts as the last page.
                            pageCookie = ComponentCore.gfr;
                            try
                            {
                                Dc((BerEncodingBuffer)message.O(2));
                            }
                            catch (CodedException)
                            {
                            }
                            if (pageCookie.Length > 0)
                            {
                                AppendLog("pageCookie", FormatBerDump(pageCookie), log);
                                // The listener can set cancel[0] to stop paging. Paging also stops
                                // when ldapState.C is empty, and then the request is simply
                                // completed.
                                bool[] cancel = new bool[1];
                                v(messageId, matchedDn, pv, gjv, cancel);
                                if (ldapState.C.J() != 0 && !cancel[0])
                                {
                                    uO();
                                    try
                                    {
                                        ldapState.H = true;
                                        // The next page reuses the attribute names saved in
                                        // ldapState.m because H is set. It is sent with no pending
                                        // object, so Yk does not block, and the original request
                                        // stays open until the final page arrives.
                                        BuildAndSend(3, null);
                                    }
                                    finally
                                    {
                                        ldapState.H = false;
                                    }
                                }
                                else if (((RdS)this).G != null)
                                {
                                    ((RdS)this).G.n = true;
                                }
                            }
                            else
                            {
                                // Final page or a plain search: the done callback fires, the paged
                                // control is rebuilt, references are cleared and the request is
                                // completed.
                                lo(messageId, matchedDn, pv, gjv);
                                uO();
                                references = new ObjectVector();
                                if (((RdS)this).G != null)
                                {
                                    ((RdS)this).G.n = true;
                                }
                            }
                            break;
                    }
                    // The readable log line and a hex dump of the whole message go to the listener
                    // with direction 1 (incoming).
                    a(1, log.i(), FormatHexDump(message.o));
                }
            }
            catch (CodedException ex)
            {
                // A decode error goes to B and ends this pass; ldapState.x.O() still runs
                // afterward.
                B(ex);
            }
            ldapState.x.O();
        }

        /// <summary>
        /// These hooks forward to the RQE in ldapState.j and do nothing when no RQE listener was
        /// given.
        /// </summary>
        public override void YY(int ab, string ac)
        {
            if (ldapState.j != null)
            {
                ldapState.j.tx(ab, ac);
            }
        }

        public override void lY(string ab, int ac, string ae, string af)
        {
            if (ldapState.j != null)
            {
                ldapState.j.It(ab, ac, ae);
            }
        }

        public override void YU(int ab, string ac)
        {
            if (ldapState.j != null)
            {
                ldapState.j.te(ab, ac);
            }
        }

        public override void YI(int ab, string ac)
        {
            if (ldapState.j != null)
            {
                ldapState.j.tc(ab, ac);
            }
        }

        public void ln(int messageId, string dn, int resultCode, string description)
        {
            if (ldapState.j != null)
            {
                ldapState.j.lV(messageId, dn, resultCode, description);
            }
        }

        public void J(int messageId, string dn)
        {
            if (ldapState.j != null)
            {
                ldapState.j.tI(messageId, dn);
            }
        }

        public void H(int messageId, string url)
        {
            if (ldapState.j != null)
            {
                ldapState.j.tR(messageId, url);
            }
        }

        public void lo(int messageId, string dn, int resultCode, string description)
        {
            if (ldapState.j != null)
            {
                ldapState.j.lz(messageId, dn, resultCode, description);
            }
        }

        /// <summary>
        /// cancel is a one-element array so the listener can ask Yk to stop requesting further
        /// pages.
        /// </summary>
        public void v(int messageId, string dn, int resultCode, string description, bool[] cancel)
        {
            if (ldapState.j != null)
            {
                ldapState.j.ld(messageId, dn, resultCode, description, cancel);
            }
        }

        public void t(int messageId, string dn, int resultCode, string description, string responseName, byte[] responseValue)
        {
            if (ldapState.j != null)
            {
                ldapState.j.W(messageId, dn, resultCode, description, responseName, responseValue);
            }
        }

        public void a(int direction, string description, string dump)
        {
            if (ldapState.j != null)
            {
                ldapState.j.IU(direction, description, dump);
            }
        }

        public void K(string name, string description, string dn)
        {
        }

        public void O(string name, string description, string lastLogon, string memberOf, string dn)
        {
        }

        public void g(string name, string operatingSystem, string lastLogon, int logonCount, string dn)
        {
        }

        /// <summary>
        /// Control and extended-operation OIDs as ASCII bytes, used both when encoding and when
        /// comparing with ByteArrayBuilder.r: paged results, server-side sort, and StartTLS.
        /// </summary>
        private static byte[] PagedResultsOid = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("1.2.840.113556.1.4.319");
        private static byte[] SortRequestOid = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("1.2.840.113556.1.4.473");
        private static byte[] StartTlsOid = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("1.3.6.1.4.1.1466.20037");
    }
}
#pragma warning restore 1591
