/*
 * Implements an LDAP client on top of FileTransferClient. Each public operation stores its
 * parameters in fields and calls Send, and PerformAction then takes the SyncRoot lock, binds first
 * if needed, and marks the action as running in LastIndex. WriteRequest encodes the LDAP message
 * with BerCodec, adds paging, sort and caller-supplied request controls, and sends it. When a
 * deadline is set, it waits until the SortedEntry in ChildProcess is flagged. Incoming bytes go
 * through RaiseDataReceived, which decodes each message, records result code, matched DN,
 * diagnostic text, attributes, referrals and controls, flags that marker, and also drives SASL
 * bind rounds, StartTLS and paged searches. Results and traffic logs reach the caller through the
 * IIndexSink held in state.cryptoState.
 */
namespace Asn1Codec
{
    using System;
    using System.Threading;

    internal sealed class LdapConnection : FileTransferClient
    {
        /// <summary>
        /// Error codes carried by the OpmlException instances this class throws or records.
        /// ErrorBusy rejects a second action while one is running. ErrorProtocol covers unexpected
        /// responses, a lost connection while waiting, and StartTLS failures.
        /// </summary>
        public const int CustomErrorBase = 7000;
        public const int ErrorConnectionLost = 331;
        public const int ErrorTimeout = 332;
        public const int ErrorInvalidState = 333;
        public const int ErrorBusy = 334;
        public const int ErrorUnsupported = 335;
        public const int ErrorProtocol = 336;
        public const int ErrorInternal = 7301;
        /// <summary>
        /// LDAP protocol-operation tags. WriteRequest and RaiseDataReceived mostly use the same
        /// values as literals (0x60 bind, 0x65 search done, 0x78 extended response and so on), so a
        /// change here has to be mirrored there.
        /// </summary>
        private const int BindRequestTag = 0x60;
        private const int UnbindRequestTag = 0x42;
        private const int SearchRequestTag = 0x63;
        private const int ModifyRequestTag = 0x66;
        private const int AddRequestTag = 0x68;
        private const int DeleteRequestTag = 0x4a;
        private const int ModifyRdnRequestTag = 0x6c;
        private const int CompareRequestTag = 110;
        private const int AbandonRequestTag = 80;
        private const int ExtendedRequestTag = 0x77;
        private const int BindResponseTag = 0x61;
        private const int SearchEntryTag = 100;
        private const int SearchDoneTag = 0x65;
        private const int ModifyResponseTag = 0x67;
        private const int AddResponseTag = 0x69;
        private const int DeleteResponseTag = 0x6b;
        private const int ModifyRdnResponseTag = 0x6d;
        private const int CompareResponseTag = 0x6f;
        private const int SearchReferenceTag = 0x73;
        private const int ExtendedResponseTag = 120;
        /// <summary>
        /// Result code 14 (saslBindInProgress) is the value that keeps the SASL bind loop in
        /// PerformAction sending further rounds.
        /// </summary>
        private const int AuthMethodNotSupportedCode = 7;
        private const int SaslBindInProgressCode = 14;
        private const int EmptyValue = 0;
        private const int ZeroTag = 0;
        /// <summary>
        /// Context-specific tags. 128 is [0] (simple password, new superior, extended request name,
        /// sort ordering rule), 129 is [1] (extended request value, sort reverse flag) and 163 is
        /// constructed [3] (SASL credentials in a bind).
        /// </summary>
        private const int ContextTag0 = 128;
        private const int ByteMask = 255;
        private const int ContextTag1 = 129;
        private const int ContextTag2 = 130;
        private const int ContextConstructedTag3 = 163;

        /// <summary>
        /// Scope and alias values go straight into search requests through Completed and Pending.
        /// ResetFields sets the scope to 2 (subtree) and the deref value to 0.
        /// </summary>
        public const int ScopeBase = 0;
        public const int ScopeOneLevel = 1;
        public const int ScopeSubtree = 2;
        public const int DerefNever = 0;
        public const int DerefSearching = 1;
        public const int DerefAlways = 3;

        /// <summary>
        /// Action codes passed to Send and held in LastIndex while running; 0 means idle. Codes 11
        /// to 13 are sent as searches and 14 as a modify, but LastIndex keeps the original code so
        /// the response handler can pick the matching event.
        /// </summary>
        private const int ActionNone = 0;
        private const int ActionBind = 1;
        private const int ActionUnbind = 2;
        private const int ActionSearch = 3;
        private const int ActionModify = 4;
        private const int ActionModifyRdn = 5;
        private const int ActionAdd = 6;
        private const int ActionDelete = 7;
        private const int ActionCompare = 8;
        private const int ActionAbandon = 9;
        private const int ActionExtended = 10;
        private const int ActionListGroups = 11;
        private const int ActionListGroupMembers = 12;
        private const int ActionListComputers = 13;
        private const int ActionChangePassword = 14;

        /// <summary>
        /// Mode uses 1 while a StartTLS request awaits its answer and 2 once StartSsl has run;
        /// these constants name those values.
        /// </summary>
        private const int TlsStateNone = 0;
        private const int TlsStateNegotiating = 1;
        private const int TlsStateEstablished = 2;

        /// <summary>
        /// Mechanism numbers as returned by base.GetTls13KeyShareGroups. 0 is simple bind and 1 is
        /// DIGEST-MD5. 2 is NTLM and 3 is Kerberos, both over GSS-SPNEGO. SetStage also admits 6,
        /// which is encoded like 3 and uses "Kerberos" for the token.
        /// </summary>
        private const int AuthSimple = 0;
        private const int AuthDigest = 1;
        private const int AuthNtlm = 2;
        private const int AuthKerberos = 3;

        public const int SslDisabled = 0;
        public const int SslExplicit = 1;
        public const int SslImplicit = 2;

        /// <summary>
        /// 0x185 is port 389 and 0x27c is port 636; ResetFields applies DefaultPort.
        /// </summary>
        private const int DefaultPort = 0x185;
        private const int SslPort = 0x27c;

        /// <summary>
        /// Modification operations stored on each SecurityIdentity through SetModOp and written as
        /// the operation of each change in modify requests. CreateUserAccount uses 1 to remove the
        /// old password, 0 to add the new one, and 2 to replace it.
        /// </summary>
        private const int ModifyAdd = 0;
        private const int ModifyDelete = 1;
        private const int ModifyReplace = 2;

        /// <summary>
        /// SASL data for the current bind round. After ComputeSaslToken it holds the outgoing
        /// credentials; after a saslBindInProgress response it holds the server's challenge for the
        /// next round. Null means the bind carries only the mechanism name.
        /// </summary>
        private byte[] saslToken;
        /// <summary>
        /// Serves both directions. It holds outgoing attributes for add, modify and compare and the
        /// names requested by a search, and ReadAttributes replaces it with each received search
        /// entry. Values set before a search are therefore gone once entries arrive.
        /// </summary>
        private EntryList attributes;
        /// <summary>
        /// Copy of the requested attribute names taken when a paged search starts. Follow-up page
        /// requests are rebuilt from it because by then the attribute list holds result entries.
        /// </summary>
        private EntryList pagedAttributeNames;
        /// <summary>
        /// Referral URLs from the last result or search reference. Responses other than search
        /// references reset it after they are reported.
        /// </summary>
        private EntryList referrals;
        /// <summary>
        /// When true, each search-reference URL is also reported through NotifyAttribute.
        /// </summary>
        private bool reportReferrals;

        /// <summary>
        /// Written as the deleteoldrdn flag of modify-RDN requests. The rename helpers set it
        /// themselves before sending.
        /// </summary>
        private bool deleteOldRdn;

        /// <summary>
        /// Password used for simple bind and passed to DIGEST-MD5, NTLM and Kerberos credential
        /// computation; SetSimplePassword stores null as "".
        /// </summary>
        private string password;
        /// <summary>
        /// Filter text handed to FilterParser when a search request is encoded. The search, list
        /// and group methods set it just before sending.
        /// </summary>
        private string searchFilter;
        private bool returnValues;
        /// <summary>
        /// Sort specification last given to SetControlSpec, after BufferHelper.U; GetControlSpec
        /// returns it as stored.
        /// </summary>
        private string controlSpec;
        /// <summary>
        /// Encoded server-side sort control. An empty BerCodec (identifier 0) means WriteRequest
        /// adds no sort control.
        /// </summary>
        private BerCodec serverSortControl;
        /// <summary>
        /// Paging cookie from the last paged-results response control, sent back in the next page
        /// request. It is reset at the start of every action and before each search-done response
        /// is examined.
        /// </summary>
        private byte[] pageCookie;
        /// <summary>
        /// Extended request value to send or, after an extended response, the response value
        /// received.
        /// </summary>
        private byte[] extendedValue;
        /// <summary>
        /// Stored and exposed through the FriendlyGUID and FriendlySID settings; this class reads
        /// them nowhere else.
        /// </summary>
        private bool friendlyGuid;
        private bool friendlySid;
        /// <summary>
        /// Filters used by the three list operations. Each may be given with or without enclosing
        /// parentheses, and the list methods add them when missing.
        /// </summary>
        private string listGroupsFilter;
        private string listGroupMembersFilter;
        private string listComputersFilter;
        /// <summary>
        /// When set and the host check in EnsureConnected passes, the host is replaced by the
        /// looked-up default domain controller before the bind.
        /// </summary>
        private bool useDefaultDc;
        /// <summary>
        /// Shared request and result state, used by field as follows. fileName is the DN, comment
        /// the new RDN, extraText the new superior, and version the message id to abandon. flags is
        /// the result code, linkName the matched DN and passwordText the diagnostic text. method
        /// and time are the size and time limits, size the page size and hasCrc the follow-up-page
        /// flag. crcInfo is the receive buffer, sizeInfo the paged control, rawData the extended
        /// name, isZip64Header the IgnoreUnidentifiedPackets flag, isValid the group-membership
        /// mode and cryptoState the event sink.
        /// </summary>
        private ZipEntry2.EntryHeader state;

        /// <summary>
        /// Sets the same defaults as ResetFields and then calls it, which also sets port, timeout
        /// and ExpectedCode. An owner that implements IIndexSink becomes the event sink.
        /// </summary>
        public LdapConnection(object owner, object context) : base(owner, context)
        {
            this.Mode = 0;
            this.saslToken = null;
            this.Header = null;
            this.FirstIndex = 2;
            this.LastIndex = 0;
            this.state.version = 0;
            this.MaxSize = 1;
            this.MinSize = -1;
            this.attributes = new EntryList();
            this.pagedAttributeNames = new EntryList();
            this.referrals = new EntryList();
            this.reportReferrals = false;
            this.state.hasCrc = false;
            this.state.fileName = "";
            this.state.comment = "";
            this.deleteOldRdn = true;
            this.state.extraText = "";
            this.password = "";
            this.state.flags = 0;
            this.state.passwordText = "";
            this.state.linkName = "";
            this.Pending = 0;
            this.searchFilter = "";
            this.returnValues = true;
            this.Completed = 2;
            this.state.method = 0;
            this.state.time = 0;
            this.state.crcInfo = new BerCodec(SessionBase.EmptyBytes);
            this.controlSpec = "";
            this.serverSortControl = new BerCodec();
            this.state.size = 0;
            this.pageCookie = SessionBase.EmptyBytes;
            this.state.sizeInfo = new BerCodec();
            this.state.rawData = SessionBase.EmptyBytes;
            this.extendedValue = SessionBase.EmptyBytes;
            this.state.isZip64Header = false;
            this.state.primaryHeader = new EntryList();
            this.state.localHeader = new EntryList();
            this.state.centralHeader = new EntryList();
            this.state.dataDescriptor = new EntryList();
            this.friendlyGuid = false;
            this.friendlySid = false;
            this.state.isValid = false;
            this.listGroupsFilter = "objectclass=group";
            this.listGroupMembersFilter = "objectclass=user";
            this.listComputersFilter = "objectclass=computer";
            this.state.cryptoState = null;
            this.useDefaultDc = false;
            if (owner is IIndexSink)
            {
                this.state.cryptoState = (IIndexSink)owner;
            }
            this.ResetFields();
        }

        /// <summary>
        /// Clears operation settings and results. The event sink, the three list filters and the
        /// group-membership flag survive, since ResetFields does not touch them.
        /// </summary>
        public override void ResetState()
        {
            this.ResetFields();
        }

        private void ResetFields()
        {
            this.Mode = 0;
            this.saslToken = null;
            this.Header = null;
            this.FirstIndex = 2;
            this.LastIndex = 0;
            this.state.version = 0;
            this.MaxSize = 1;
            this.MinSize = -1;
            this.attributes = new EntryList();
            this.pagedAttributeNames = new EntryList();
            this.referrals = new EntryList();
            this.reportReferrals = false;
            this.state.hasCrc = false;
            this.state.fileName = "";
            this.state.comment = "";
            this.deleteOldRdn = true;
            this.state.extraText = "";
            this.password = "";
            this.state.flags = 0;
            this.state.passwordText = "";
            this.state.linkName = "";
            this.Pending = 0;
            this.searchFilter = "";
            this.returnValues = true;
            this.Completed = 2;
            this.state.method = 0;
            this.state.time = 0;
            this.state.crcInfo = new BerCodec(SessionBase.EmptyBytes);
            this.controlSpec = "";
            this.serverSortControl = new BerCodec();
            this.state.size = 0;
            this.pageCookie = SessionBase.EmptyBytes;
            this.state.sizeInfo = new BerCodec();
            this.state.rawData = SessionBase.EmptyBytes;
            this.extendedValue = SessionBase.EmptyBytes;
            this.state.isZip64Header = false;
            this.state.primaryHeader = new EntryList();
            this.state.localHeader = new EntryList();
            this.state.centralHeader = new EntryList();
            this.state.dataDescriptor = new EntryList();
            this.friendlyGuid = false;
            this.friendlySid = false;
            this.useDefaultDc = false;
            // A failure to set the port is swallowed so a reset cannot fail part-way; the timeout
            // and ExpectedCode are set regardless.
            try
            {
                this.SetRemotePort(DefaultPort);
            }
            catch (OpmlException)
            {
            }
            this.SetTimeoutValue(60);
            this.ExpectedCode = DefaultPort;
        }

        /// <summary>
        /// A callbacks object that implements IIndexSink replaces the event sink before the base
        /// class receives the callbacks.
        /// </summary>
        public override void AssignCallbacks(object callbacks)
        {
            if (callbacks is IIndexSink)
            {
                this.state.cryptoState = (IIndexSink)callbacks;
            }
            base.AssignCallbacks(callbacks);
        }

        /// <summary>
        /// Linear scan of the current attribute list that returns the first value of the first item
        /// with this name, decoded with the connection's text helpers, or "" when none matches.
        /// Continuation values are stored with empty names, so they are skipped unless the name
        /// asked for is empty.
        /// </summary>
        public string FindAttributeValue(string name)
        {
            int index = 0;
            while (index < this.attributes.GetCount())
            {
                if (((SecurityIdentity)this.attributes.GetItem(index)).GetSid() == name)
                {
                    return this.DecodeText(this.GetAttributeBytes((SecurityIdentity)this.attributes.GetItem(index), false));
                }
                index++;
            }
            return "";
        }

        /// <summary>
        /// The id is kept in state.version, which WriteRequest encodes as the abandon operation; no
        /// response is expected for it.
        /// </summary>
        public void Abandon(int messageId)
        {
            this.state.version = messageId;
            this.Send(9);
        }

        /// <summary>
        /// Adds the entry at state.fileName with the attribute list grouped by BuildAttributeList,
        /// without modification operations.
        /// </summary>
        public void Add()
        {
            this.Send(6);
        }

        /// <summary>
        /// Runs a bind (action 1), including any SASL rounds and the StartTLS step in
        /// EnsureConnected.
        /// </summary>
        public void IsSecurityBypassed()
        {
            this.Send(1);
        }

        /// <summary>
        /// Sends a compare request built from the first attribute's name and value, so at least one
        /// attribute must be present or GetAttribute throws error 0xca.
        /// </summary>
        public void GetTls13KeyShareGroups()
        {
            this.Send(8);
        }

        /// <summary>
        /// Deletes the entry whose DN is in state.fileName.
        /// </summary>
        public void DeleteEntry()
        {
            this.Send(7);
        }

        /// <summary>
        /// Sends a modify request in which each attribute carries its own modification operation.
        /// </summary>
        public void GetError()
        {
            this.Send(4);
        }

        /// <summary>
        /// Modify-RDN in place: the new superior is cleared and the old RDN value is removed.
        /// </summary>
        public void ParseInteger(string newRdn)
        {
            this.state.comment = newRdn;
            this.state.extraText = "";
            this.deleteOldRdn = true;
            this.Send(5);
        }

        /// <summary>
        /// Moves the entry under newSuperior while keeping its current first RDN. extraText is
        /// cleared in finally so a later in-place rename does not carry the superior over.
        /// </summary>
        public void RenameEntryWithParent(string newSuperior)
        {
            this.state.extraText = newSuperior;
            this.state.comment = this.GetFirstRdn(this.state.fileName);
            this.deleteOldRdn = true;
            try
            {
                this.Send(5);
            }
            finally
            {
                this.state.extraText = "";
            }
        }

        /// <summary>
        /// Example: "cn=a" becomes "(cn=a)", "(cn=a)" is kept as is, and null gives an empty
        /// filter.
        /// </summary>
        public void GetLength(string filter)
        {
            if (filter == null)
            {
                this.searchFilter = "";
            }
            else if (filter.StartsWith("(") && filter.EndsWith(")"))
            {
                this.searchFilter = filter;
            }
            else
            {
                this.searchFilter = "(" + filter + ")";
            }
            this.Send(3);
        }

        /// <summary>
        /// Unbinds; nothing is sent when not connected, and PerformAction follows the request with
        /// StartConnection(false).
        /// </summary>
        public void IsRunningOnMono()
        {
            this.Send(2);
        }

        /// <summary>
        /// The request name is converted with BufferHelper.w and sent as [0]; a null or empty value
        /// omits the [1] field.
        /// </summary>
        public void StartExtendedRequest(string requestName, byte[] requestValue)
        {
            this.state.rawData = BufferHelper.w(requestName);
            this.extendedValue = requestValue;
            this.Send(10);
        }

        /// <summary>
        /// Searches with the group filter under action 11, so RaiseDataReceived reports each
        /// returned entry through OnSearchEntry with name, description and DN.
        /// </summary>
        public void ReceiveLoop()
        {
            if (!(this.listGroupsFilter.StartsWith("(") && this.listGroupsFilter.EndsWith(")")))
            {
                this.searchFilter = "(" + this.listGroupsFilter + ")";
            }
            else
            {
                this.searchFilter = this.listGroupsFilter;
            }
            this.Send(ActionListGroups);
        }

        /// <summary>
        /// Example: filter "objectclass=user", group "Sales" and base "DC=ex" give
        /// "(&amp;(objectclass=user)(memberOf=CN=Sales,DC=ex))". The group name "Domain Users"
        /// instead matches primaryGroupID=513. Only the group name goes through EscapeFilterValue.
        /// </summary>
        public void SetAuthHeader(string groupName)
        {
            if (!(this.listGroupMembersFilter.StartsWith("(") && this.listGroupMembersFilter.EndsWith(")")))
            {
                if (groupName == "Domain Users")
                {
                    this.searchFilter = "(&(" + this.listGroupMembersFilter + ")(primaryGroupID=513))";
                }
                else
                {
                    this.searchFilter = string.Concat(new string[] { "(&(", this.listGroupMembersFilter, ")(memberOf=CN=", EscapeFilterValue(groupName), ",", this.state.fileName, "))" });
                }
            }
            else if (groupName == "Domain Users")
            {
                this.searchFilter = "(&" + this.listGroupMembersFilter + "(primaryGroupID=513))";
            }
            else
            {
                this.searchFilter = "(&" + this.listGroupMembersFilter + "(memberOf=CN=" + EscapeFilterValue(groupName) + "," + this.state.fileName + "))";
            }
            // Action 12 makes each entry go through OnGroupEntry with name, description,
            // lastLogon, memberOf and DN.
            this.Send(12);
        }

        /// <summary>
        /// Reports every group of userName through OnSearchEntry. isValid suppresses the generic
        /// per-entry NotifyAttribute during the nested searches, and state.fileName is switched per
        /// group. Both are restored in finally even when a search fails.
        /// </summary>
        public void LoadGroupMembership(string userName)
        {
            this.state.isValid = true;
            string baseDn = this.state.fileName;
            try
            {
                // Searches for the user entry below the base DN; ReadAttributes leaves that
                // entry's values in the attribute list, from which primaryGroupID and memberOf are
                // read.
                this.GetLength(string.Concat(new string[] { "(&(objectClass=user)(distinguishedName=CN=", EscapeFilterValue(userName), ",", this.state.fileName, "))" }));
                this.Send(3);
                EntryList groups = new EntryList();
                string primaryGroupId = this.FindAttributeValue("primaryGroupID");
                // ReadAttributes stores the memberOf values as one named item followed by items
                // with empty names. The scan takes the named item and its continuations, then
                // stops at the first other name.
                for (int i = 0; i < this.attributes.GetCount(); i++)
                {
                    if (((SecurityIdentity)this.attributes.GetItem(i)).GetSid() == "memberOf")
                    {
                        groups.Add(this.DecodeText(this.GetAttributeBytes((SecurityIdentity)this.attributes.GetItem(i), false)));
                        i++;
                        while (i < this.attributes.GetCount() && ((SecurityIdentity)this.attributes.GetItem(i)).GetSid() == "")
                        {
                            groups.Add(this.DecodeText(this.GetAttributeBytes((SecurityIdentity)this.attributes.GetItem(i), false)));
                            i++;
                        }
                        break;
                    }
                }
                for (int j = 0; j < groups.GetCount(); j++)
                {
                    // Clearing first means a group search that returns no entry yields empty
                    // strings rather than the previous group's values.
                    this.attributes.Clear();
                    string groupDn = (string)groups.PeekItem(j);
                    // The search base becomes the group's parent: "CN=Admins,OU=Groups,DC=ex"
                    // gives "OU=Groups,DC=ex". A DN without a comma gives IndexOf -1 and thus the
                    // whole DN.
                    this.state.fileName = groupDn.Substring(groupDn.IndexOf(",") + 1);
                    this.searchFilter = "(&(objectclass=group)(distinguishedName=" + EscapeFilterValue(groupDn) + "))";
                    this.Send(3);
                    this.OnSearchEntry(this.FindAttributeValue("name"), this.FindAttributeValue("description"), this.FindAttributeValue("distinguishedName"));
                }
                // A primaryGroupID of 513 additionally reports the Domain Users group, looked up
                // directly under the original base DN.
                if (primaryGroupId == "513")
                {
                    this.attributes.Clear();
                    this.state.fileName = baseDn;
                    this.searchFilter = "(&(objectclass=group)(distinguishedName=CN=Domain Users," + this.state.fileName + "))";
                    this.Send(3);
                    this.OnSearchEntry(this.FindAttributeValue("name"), this.FindAttributeValue("description"), this.FindAttributeValue("distinguishedName"));
                }
            }
            finally
            {
                this.state.isValid = false;
                this.state.fileName = baseDn;
            }
        }

        /// <summary>
        /// Escapes filter metacharacters as a backslash plus two hex digits. Example: "a*(b)"
        /// becomes "a\2a\28b\29"; backslash and NUL are escaped the same way, other characters pass
        /// through, and null gives "".
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (value == null)
            {
                return "";
            }
            System.Text.StringBuilder escaped = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\':
                        escaped.Append("\\5c");
                        break;
                    case '*':
                        escaped.Append("\\2a");
                        break;
                    case '(':
                        escaped.Append("\\28");
                        break;
                    case ')':
                        escaped.Append("\\29");
                        break;
                    case '\0':
                        escaped.Append("\\00");
                        break;
                    default:
                        escaped.Append(c);
                        break;
                }
            }
            return escaped.ToString();
        }

        /// <summary>
        /// Wraps the filter the same way as ReceiveLoop, but action 13 reports each entry through
        /// OnComputerEntry with logonCount parsed by IntParser.
        /// </summary>
        public void GetAuthHeader()
        {
            if (!(this.listComputersFilter.StartsWith("(") && this.listComputersFilter.EndsWith(")")))
            {
                this.searchFilter = "(" + this.listComputersFilter + ")";
            }
            else
            {
                this.searchFilter = this.listComputersFilter;
            }
            this.Send(ActionListComputers);
        }

        /// <summary>
        /// Writes unicodePwd on the entry CN=commonName under the current base DN as a modify
        /// (action 14). Each value is the password in double quotes encoded through PickEncoding.
        /// The base DN is restored in finally.
        /// </summary>
        public void CreateUserAccount(string commonName, string oldPassword, string newPassword)
        {
            string baseDn = this.state.fileName;
            try
            {
                this.state.fileName = "CN=" + commonName + "," + baseDn;
                this.attributes.Clear();
                // With an old password the request carries a delete of the old value (operation 1)
                // followed by an add of the new one (operation 0).
                if (!BufferHelper.IsNullOrEmpty(oldPassword))
                {
                    SecurityIdentity oldValue = new SecurityIdentity("unicodePwd");
                    oldValue.SetBytes(MelmeTro.help.odata.CalviLia_p_PseudoColumns_rst.PickEncoding(800, 794).GetBytes("\"" + oldPassword + "\""));
                    oldValue.SetModOp(1);
                    this.attributes.Add(oldValue);
                }
                SecurityIdentity newValue = new SecurityIdentity("unicodePwd");
                newValue.SetBytes(MelmeTro.help.odata.CalviLia_p_PseudoColumns_rst.PickEncoding(0xb7, 0x8d).GetBytes("\"" + newPassword + "\""));
                // Without an old password there is a single replace (operation 2).
                newValue.SetModOp(BufferHelper.IsNullOrEmpty(oldPassword) ? 2 : 0);
                this.attributes.Add(newValue);
                this.Send(14);
            }
            finally
            {
                this.state.fileName = baseDn;
            }
        }

        /// <summary>
        /// Returns FirstIndex, the protocol version set by SetProtocolVersion; it defaults to 2.
        /// </summary>
        public int UpdateDeadline()
        {
            return this.FirstIndex;
        }

        /// <summary>
        /// A version of 3 or higher switches EncodeText, DecodeText and GetCharset to their other
        /// branch. The value is also written into every bind request.
        /// </summary>
        public void SetProtocolVersion(int version)
        {
            this.FirstIndex = version;
        }

        /// <summary>
        /// Each setting is matched by name with r(). When i() is true the current value is returned
        /// as text; otherwise the new value is parsed and stored and "" is returned. Unmatched
        /// names go to the base class, and that includes setting DomainController, because that
        /// branch only reads.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader property)
        {
            if (property.r("IgnoreUnidentifiedPackets"))
            {
                if (property.i())
                {
                    return "" + this.state.isZip64Header;
                }
                this.state.isZip64Header = property.a();
            }
            else if (property.r("RequestControls"))
            {
                if (property.i())
                {
                    // RequestControls is a space-separated list of OIDs and values kept in
                    // centralHeader and dataDescriptor and sent with every request.
                    return this.FormatAttributes(this.state.centralHeader, this.state.dataDescriptor);
                }
                this.ReadAttributeLists(property.B(), this.state.centralHeader, this.state.dataDescriptor);
            }
            else if (property.r("ResponseControls"))
            {
                if (property.i())
                {
                    // ResponseControls exposes primaryHeader and localHeader, which
                    // ParseResponseControls fills and WriteRequest empties before each request.
                    return this.FormatAttributes(this.state.primaryHeader, this.state.localHeader);
                }
                this.ReadAttributeLists(property.B(), this.state.primaryHeader, this.state.localHeader);
            }
            else if (property.r("MaxAttributes"))
            {
                if (property.i())
                {
                    // MaxAttributes is stored in MinSize, the item cap ReadAttributes applies; -1
                    // means no cap.
                    return "" + this.MinSize;
                }
                this.MinSize = property.c();
            }
            else if (property.r("AuthMechanism") || property.r("AuthScheme"))
            {
                if (property.i())
                {
                    return "" + base.GetTls13KeyShareGroups();
                }
                // SetStage turns mechanism numbers it does not accept into 0.
                this.SetStage(property.c());
            }
            else if (property.r("FriendlyGUID"))
            {
                if (property.i())
                {
                    return "" + this.GetFriendlyGuid();
                }
                this.SetFriendlyGuid(property.a());
            }
            else if (property.r("FriendlySID"))
            {
                if (property.i())
                {
                    return "" + this.GetFriendlySid();
                }
                this.SetFriendlySid(property.a());
            }
            else if (property.r("ListGroupsFilter"))
            {
                if (property.i())
                {
                    return this.listGroupsFilter;
                }
                this.listGroupsFilter = property.K();
            }
            else if (property.r("ListGroupMembersFilter"))
            {
                if (property.i())
                {
                    return this.listGroupMembersFilter;
                }
                this.listGroupMembersFilter = property.K();
            }
            else if (property.r("ListComputersFilter"))
            {
                if (property.i())
                {
                    return this.listComputersFilter;
                }
                this.listComputersFilter = property.K();
            }
            else if (property.r("DomainController") && property.i())
            {
                // Reading DomainController returns the default domain controller found by
                // LookupDefaultDc, not a stored value.
                return MelmeTro.help.odata.CalviLia_p_CacheLocation_rst.LookupDefaultDc(null, 0x7a, 0x10);
            }
            else if (property.r("UseDefaultDC"))
            {
                if (property.i())
                {
                    return "" + this.useDefaultDc;
                }
                this.useDefaultDc = property.a();
            }
            else
            {
                return base.ApplyConfigProperty(property);
            }
            return "";
        }

        /// <summary>
        /// Enabling reading immediately feeds an empty chunk to RaiseDataReceived, so messages
        /// buffered while reading was off are processed now.
        /// </summary>
        public void SetSynchronizeEvents(bool enabled)
        {
            this.SetReadEnabled(enabled);
            if (this.IsReadEnabled())
            {
                this.RaiseDataReceived(SessionBase.EmptyBytes, false);
            }
        }

        /// <summary>
        /// True when no action is running, since LastIndex returns to 0 at the end of every action.
        /// </summary>
        public bool IsAbsoluteTimeout()
        {
            return (this.LastIndex == 0);
        }

        /// <summary>
        /// Runs from the bind path when not connected. It optionally swaps in the default domain
        /// controller as host. When effectiveMode is 2 it then sends a StartTLS extended request
        /// with Mode 1 and blocks until RaiseDataReceived has called StartSsl and set Mode 2.
        /// </summary>
        private void EnsureConnected()
        {
            if (NameValidator.N<string>(this.GetLdapHost(), 505, '\u01C3') && this.useDefaultDc)
            {
                this.Connect(MelmeTro.help.odata.CalviLia_p_CacheLocation_rst.LookupDefaultDc(null, 126, 20));
            }
            this.GetThreadUICulture();
            if (this.effectiveMode == 2)
            {
                this.state.rawData = StartTlsOid;
                this.extendedValue = SessionBase.EmptyBytes;
                this.Mode = 1;
                this.SetSynchronizeEvents(true);
                try
                {
                    this.SendRequest(10);
                }
                catch (OpmlException ex)
                {
                    // A protocol error during the StartTLS request is rethrown with a
                    // StartTLS-specific message; any other error passes through unchanged.
                    if (ex.GetCode() == ErrorProtocol)
                    {
                        throw new OpmlException(ErrorProtocol, "Explicit SSL Failed. Protocol Error.");
                    }
                    throw ex;
                }
                // Mode changes only in the response handler, so this loop also ends with
                // ErrorProtocol as soon as the connection is gone.
                while (this.Mode == 1)
                {
                    if (!this.IsConnected())
                    {
                        throw new OpmlException(ErrorProtocol, "Explicit SSL Failed. Protocol Error.");
                    }
                    this.WaitUntilDeadline();
                }
            }
        }

        /// <summary>
        /// Called under the lock at the start of every non-interrupt action, so an error recorded
        /// by earlier work is raised before anything is sent.
        /// </summary>
        internal void ClearPending()
        {
            this.ThrowPendingErrors();
            this.handshakeStep = 0;
        }

        /// <summary>
        /// Returns the code of the running action, or 0 when idle.
        /// </summary>
        public int GetState()
        {
            return this.LastIndex;
        }

        /// <summary>
        /// Every public operation goes through here. The call returns once PerformAction has sent
        /// the request and, when a deadline is set, has seen its response.
        /// </summary>
        public void Send(int action)
        {
            this.PerformAction(action);
        }

        /// <summary>
        /// Same as RenameEntryWithParent except that the old RDN value is kept.
        /// </summary>
        private void MoveEntryKeepOld(string newSuperior)
        {
            this.state.extraText = newSuperior;
            this.state.comment = this.GetFirstRdn(this.state.fileName);
            this.deleteOldRdn = false;
            try
            {
                this.Send(5);
            }
            finally
            {
                this.state.extraText = "";
            }
        }

        /// <summary>
        /// Action 0 interrupts instead of sending. Otherwise the busy check, the error check and
        /// the implicit bind run under SyncRoot, and LastIndex then marks the action so a
        /// concurrent caller gets ErrorBusy. The request is written outside the lock. The finally
        /// block reports recorded errors and returns LastIndex to 0.
        /// </summary>
        private void PerformAction(int action)
        {
            if (action == 0)
            {
                this.RaiseInterrupted();
            }
            else
            {
                object lockObject = this.SyncRoot;
                Monitor.Enter(lockObject);
                try
                {
                    if (this.LastIndex != 0)
                    {
                        throw new OpmlException(ErrorBusy, "Busy performing current action.");
                    }
                    this.ClearPending();
                    if (this.DeadlineTicks == 0L)
                    {
                        this.FinishConnectCleanup();
                    }
                    // Any action other than bind or unbind on a disconnected client binds first.
                    // This runs while LastIndex is still 0 and the lock is held, which Monitor
                    // allows re-entrantly.
                    if (!this.IsConnected() && (action != 1) && (action != 2))
                    {
                        this.PerformAction(1);
                    }
                    // Set only after the implicit bind has finished, because that bind would
                    // otherwise fail the busy check in its own call.
                    this.LastIndex = action;
                }
                finally
                {
                    Monitor.Exit(lockObject);
                }
                // Result fields are cleared so values from the previous action cannot be mistaken
                // for this one's.
                this.state.linkName = "";
                this.state.passwordText = "";
                this.state.flags = 0;
                this.pageCookie = SessionBase.EmptyBytes;
                // Rebuilds the paged control with the emptied cookie, so every new search starts
                // at the first page.
                this.BuildPageControl();
                try
                {
                    switch (action)
                    {
                        case 1:
                        {
                            // The current read state is remembered so that enabling reading for
                            // the bind exchange does not change it permanently.
                            bool wasReadEnabled = this.IsReadEnabled();
                            try
                            {
                                if (!this.IsConnected())
                                {
                                    this.EnsureConnected();
                                }
                                this.SetSynchronizeEvents(true);
                                this.saslToken = null;
                                // Each round computes credentials from the last server challenge.
                                // A saslBindInProgress result, stored by RaiseDataReceived
                                // together with the new challenge, asks for another round; any
                                // other result or a lost connection ends the loop.
                                do
                                {
                                    this.ComputeSaslToken();
                                    this.SendRequest(action);
                                }
                                while (this.IsConnected() && (this.state.flags == SaslBindInProgressCode));
                            }
                            finally
                            {
                                this.SetSynchronizeEvents(wasReadEnabled);
                            }
                            break;
                        }
                        case 2:
                            if (this.IsConnected())
                            {
                                this.SendRequest(action);
                                this.StartConnection(false);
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
                            this.SendRequest(action);
                            break;

                        // The list actions go out as searches and the password change as a modify,
                        // while LastIndex keeps the original code for RaiseDataReceived.
                        case ActionListGroups:
                        case ActionListGroupMembers:
                        case ActionListComputers:
                            this.SendRequest(3);
                            break;

                        case ActionChangePassword:
                            this.SendRequest(4);
                            break;
                    }
                }
                finally
                {
                    lockObject = this.SyncRoot;
                    Monitor.Enter(lockObject);
                    try
                    {
                        try
                        {
                            // An error with code 201 triggers ProcessConnection(false, true),
                            // whose own errors are ignored, before the recorded error is raised to
                            // the caller.
                            if (this.PendingError != null)
                            {
                                if (this.PendingError.GetCode() == 201)
                                {
                                    try
                                    {
                                        this.ProcessConnection(false, true);
                                    }
                                    catch (OpmlException)
                                    {
                                    }
                                }
                                this.ThrowPendingErrors();
                            }
                        }
                        finally
                        {
                            // This runs even while an error propagates, so the client is not left
                            // busy after a failure; a pending deadline also gets
                            // FinishConnectCleanup.
                            this.LastIndex = 0;
                            if (this.DeadlineTicks != 0L)
                            {
                                this.FinishConnectCleanup();
                            }
                        }
                    }
                    finally
                    {
                        Monitor.Exit(lockObject);
                    }
                }
            }
        }

        /// <summary>
        /// Builds credentials for the next bind round from saslToken, which holds the server
        /// challenge, and from the user DN and password. A null response leaves saslToken null, and
        /// the bind then carries only the mechanism name.
        /// </summary>
        private void ComputeSaslToken()
        {
            string challenge = BufferHelper.J((this.saslToken == null) ? SessionBase.EmptyBytes : this.saslToken);
            string authzId = "u:" + this.GetUserDn();
            string response = null;
            switch (base.GetTls13KeyShareGroups())
            {
                // DIGEST-MD5 creates a DigestAuthenticator and computes the response in the first
                // round. In later rounds the existing authenticator parses the server's follow-up
                // and answers it.
                case 1:
                    if (this.saslToken == null)
                    {
                        this.Header = new DigestAuthenticator();
                        this.Header.SetHandle(1);
                        this.Header.ParseChallenge(challenge);
                        response = this.Header.ComputeResponse(this.GetUserDn(), this.GetSimplePassword(), authzId);
                    }
                    else
                    {
                        this.Header.ParseChallenge(challenge);
                        response = this.Header.GetResponseAuth();
                    }
                    break;

                case 2:
                case 3:
                case 6:
                {
                    string spn = this.GetKerberosSpn();
                    // Without a configured SPN the name defaults to "LDAP/" plus the remote host,
                    // for example "LDAP/dc1.ex"; mechanism 2 passes "NTLM", and 3 and 6 pass
                    // "Kerberos".
                    if ((spn == null) || (spn.Length == 0))
                    {
                        spn = "LDAP/" + this.GetRemoteHost();
                    }
                    response = this.GenerateNtlmToken((base.GetTls13KeyShareGroups() == 2) ? "NTLM" : "Kerberos", this.GetUserDn(), this.GetSimplePassword(), spn, challenge);
                    break;
                }
            }
            if (response != null)
            {
                this.saslToken = BufferHelper.Y(BufferHelper.ToAsciiBytes(response));
            }
            else
            {
                this.saslToken = null;
            }
        }

        /// <summary>
        /// When a deadline is set, a new SortedEntry created with the message id WriteRequest is
        /// about to use becomes ChildProcess; RaiseDataReceived flags it when the response
        /// completes. Without a deadline there is no marker, and WriteRequest returns right after
        /// sending.
        /// </summary>
        private void SendRequest(int action)
        {
            this.ChildProcess = (this.DeadlineTicks != 0L) ? new SortedEntry(this.MaxSize) : null;
            this.WriteRequest(action, this.ChildProcess);
        }

        /// <summary>
        /// Builds an LDAPMessage as message id, protocol operation and optional controls, then
        /// sends it and logs it. Response controls from the previous exchange are discarded first.
        /// </summary>
        private void WriteRequest(int action, SortedEntry pending)
        {
            ByteBuffer3 log = new ByteBuffer3();
            this.state.primaryHeader.TruncateTo(0);
            this.state.localHeader.TruncateTo(0);
            BerCodec message = new BerCodec();
            BerCodec request = new BerCodec();
            BerCodec attributeList = new BerCodec();
            // The id is MaxSize post-incremented, which is why the log headers below use MaxSize -
            // 1.
            message.WriteInt(this.MaxSize++);
            switch (action)
            {
                case 1:
                    this.WriteLogHeader("bindRequest", this.MaxSize - 1, log);
                    this.WriteLogField(null, this.state.fileName, log);
                    // Bind body: protocol version, DN from state.fileName, then either [3] SASL
                    // credentials (mechanism plus optional token) or the [0] simple password.
                    request.WriteInt(this.FirstIndex);
                    request.WriteTaggedOctetsDefault(this.EncodeText(this.state.fileName));
                    if (base.GetTls13KeyShareGroups() != 0)
                    {
                        string mechanism = null;
                        BerCodec credentials = new BerCodec();
                        switch (base.GetTls13KeyShareGroups())
                        {
                            case 1:
                                mechanism = "DIGEST-MD5";
                                this.WriteLogField("sasl DIGEST-MD5", null, log);
                                break;

                            case 2:
                            case 3:
                            case 6:
                                mechanism = "GSS-SPNEGO";
                                this.WriteLogField("sasl GSS-SPNEGO", null, log);
                                break;
                        }
                        credentials.WriteTaggedOctetsDefault(this.EncodeText(mechanism));
                        if (this.saslToken != null)
                        {
                            credentials.WriteTaggedOctetsDefault(this.saslToken);
                            this.WriteLogField("saslToken", this.FormatBytes(this.saslToken), log);
                        }
                        request.WriteTaggedOctets(credentials.ToBytes(), ContextConstructedTag3);
                    }
                    else
                    {
                        this.WriteLogField("simple", null, log);
                        request.WriteTaggedRaw(this.EncodeText(this.password), ContextTag0);
                    }
                    request.SetIdentifier(0x60);
                    break;

                case 2:
                    this.WriteLogHeader("unbindRequest", this.MaxSize - 1, log);
                    request.WriteTagOnly(UnbindRequestTag);
                    break;

                case 3:
                {
                    this.WriteLogHeader("searchRequest", this.MaxSize - 1, log);
                    this.WriteLogField(null, this.state.fileName, log);
                    request.WriteTaggedOctetsDefault(this.EncodeText(this.state.fileName));
                    // Search body in LDAP order: base DN, scope (Completed), deref (Pending), size
                    // limit, time limit, typesOnly as the inverse of returnValues, filter, and
                    // attribute names.
                    request.WriteEnumerated(this.Completed);
                    request.WriteEnumerated(this.Pending);
                    request.WriteInt(this.state.method);
                    request.WriteInt(this.state.time);
                    request.WriteBool(!this.returnValues);
                    FilterParser filterParser = new FilterParser(this.EncodeText(this.searchFilter), 0);
                    request.AppendReader(filterParser.Build());
                    this.WriteLogField("filter", this.searchFilter, log);
                    // hasCrc is true only while RaiseDataReceived sends a follow-up page. By then
                    // the attribute list holds result entries, so the names come from
                    // pagedAttributeNames.
                    if (this.state.hasCrc)
                    {
                        this.WriteLogField("size", this.state.size + "", log);
                        this.WriteLogField("pageCookie", this.FormatBytes(this.pageCookie), log);
                        for (int j = 0; j < this.pagedAttributeNames.GetCount(); j++)
                        {
                            attributeList.WriteTaggedOctetsDefault(this.EncodeText((string)this.pagedAttributeNames.PeekItem(j)));
                        }
                    }
                    else
                    {
                        int i = 0;
                        while (i < this.GetAttributeCount())
                        {
                            attributeList.WriteTaggedOctetsDefault(this.EncodeText(this.GetAttribute(i).GetSid()));
                            i++;
                        }
                        // The first request of a paged search saves the requested names for the
                        // later pages.
                        if (this.state.size > 0)
                        {
                            this.WriteLogField("size", this.state.size + "", log);
                            this.pagedAttributeNames.Clear();
                            for (int k = 0; k < this.GetAttributeCount(); k++)
                            {
                                this.pagedAttributeNames.Add(this.GetAttribute(k).GetSid());
                            }
                        }
                    }
                    attributeList.BeginSequence();
                    request.AppendReader(attributeList);
                    request.SetIdentifier(SearchRequestTag);
                    break;
                }
                case 4:
                    this.WriteLogHeader("modifyRequest", this.MaxSize - 1, log);
                    this.WriteLogField(null, this.state.fileName, log);
                    request.WriteTaggedOctetsDefault(this.EncodeText(this.state.fileName));
                    // BuildAttributeList(true) wraps each attribute with its modification
                    // operation.
                    request.AppendReader(this.BuildAttributeList(true));
                    request.SetIdentifier(0x66);
                    break;

                case 5:
                    this.WriteLogHeader("modifyRDNRequest", this.MaxSize - 1, log);
                    this.WriteLogField(null, this.state.fileName, log);
                    this.WriteLogField("newRDN", this.state.comment, log);
                    request.WriteTaggedOctetsDefault(this.EncodeText(this.state.fileName));
                    request.WriteTaggedOctetsDefault(this.EncodeText(this.state.comment));
                    request.WriteBool(this.deleteOldRdn);
                    // The new superior is sent as [0] only when it is non-empty.
                    if (this.state.extraText.Length != 0)
                    {
                        request.WriteTaggedRaw(this.EncodeText(this.state.extraText), ContextTag0);
                    }
                    request.SetIdentifier(0x6c);
                    break;

                case 6:
                    this.WriteLogHeader("addRequest", this.MaxSize - 1, log);
                    this.WriteLogField(null, this.state.fileName, log);
                    request.WriteTaggedOctetsDefault(this.EncodeText(this.state.fileName));
                    request.AppendReader(this.BuildAttributeList(false));
                    request.SetIdentifier(0x68);
                    break;

                case 7:
                    this.WriteLogHeader("delRequest", this.MaxSize - 1, log);
                    this.WriteLogField(null, this.state.fileName, log);
                    // The delete request is the DN itself under DeleteRequestTag, not a sequence.
                    request.WriteTaggedRaw(this.EncodeText(this.state.fileName), 0x4a);
                    break;

                case 8:
                {
                    this.WriteLogHeader("compareDNRequest", this.MaxSize - 1, log);
                    this.WriteLogField(null, this.state.fileName, log);
                    // The compare assertion is the first attribute's name and value.
                    attributeList.WriteTaggedOctetsDefault(this.EncodeText(this.GetAttribute(0).GetSid()));
                    attributeList.WriteTaggedOctetsDefault(this.GetAttributeBytes(this.GetAttribute(0), true));
                    attributeList.BeginSequence();
                    request.WriteTaggedOctetsDefault(this.EncodeText(this.state.fileName));
                    request.AppendReader(attributeList);
                    request.SetIdentifier(0x6e);
                    break;
                }
                case 9:
                    this.WriteLogHeader("abandonRequest", this.MaxSize - 1, log);
                    this.WriteLogField("abandonMessageId", this.state.version + "", log);
                    // The message id to abandon is written as an integer under AbandonRequestTag.
                    request.WriteTaggedInteger(this.state.version, 0x50);
                    break;

                case 10:
                    this.WriteLogHeader("extendedReq", this.MaxSize - 1, log);
                    request.SetIdentifier(0x77);
                    // Extended request: the name from rawData as [0] and the value as [1] when
                    // non-empty.
                    request.WriteTaggedRaw(this.state.rawData, ContextTag0);
                    if ((this.extendedValue != null) && (this.extendedValue.Length > 0))
                    {
                        request.WriteTaggedRaw(this.extendedValue, ContextTag1);
                    }
                    break;
            }
            message.AppendReader(request);
            BerCodec controls = null;
            // Paging and sort controls are added only to plain searches (action 3 here), and only
            // those that are built; identifier 0 marks an empty BerCodec.
            if ((action == 3) && ((this.state.sizeInfo.GetIdentifier() != 0) || (this.serverSortControl.GetIdentifier() != 0)))
            {
                controls = new BerCodec();
                controls.AppendReader(this.state.sizeInfo);
                controls.AppendReader(this.serverSortControl);
            }
            // Each caller-supplied control becomes a sequence of OID, criticality false and, when
            // non-empty, its value. centralHeader and dataDescriptor are read by the same index,
            // so they must stay the same length.
            if (this.state.centralHeader.GetCount() > 0)
            {
                if (controls == null)
                {
                    controls = new BerCodec();
                }
                for (int k = 0; k < this.state.centralHeader.GetCount(); k++)
                {
                    BerCodec control = new BerCodec();
                    control.WriteTaggedOctetsDefault((byte[])this.state.centralHeader.GetItem(k));
                    control.WriteBool(false);
                    byte[] controlValue = (byte[])this.state.dataDescriptor.GetItem(k);
                    if (controlValue.Length > 0)
                    {
                        control.WriteTaggedOctetsDefault(controlValue);
                    }
                    control.BeginSequence();
                    controls.AppendReader(control);
                }
            }
            if (controls != null)
            {
                // 160 is the context-specific constructed [0] tag of the controls field.
                controls.SetIdentifier(160);
                message.AppendReader(controls);
            }
            message.BeginSequence();
            byte[] packet = message.ToBytes();
            this.SendRaw(packet);
            this.NotifyExtended(0, log.o(), this.FormatHexDump(packet));
            // An unbind never waits, since no response comes. Otherwise the loop waits until the
            // response handler flags the marker and fails with ErrorProtocol if the connection
            // drops meanwhile.
            if ((action != 2) && (pending != null))
            {
                while (!pending.IsModified)
                {
                    if (!this.IsConnected())
                    {
                        throw new OpmlException(ErrorProtocol, "Protocol error.");
                    }
                    this.WaitUntilDeadline();
                }
            }
        }

        /// <summary>
        /// Formats a hex dump for the traffic log. Each row holds 16 bytes: a four-digit offset,
        /// the hex bytes, then the bytes as text.
        /// </summary>
        private string FormatHexDump(byte[] data)
        {
            TextBuilder2 dump = new TextBuilder2();
            TextBuilder2 text = new TextBuilder2();
            int length = data.Length;
            // The length is rounded up to a whole row. Example: 20 bytes gives 20 + (16 - 4) = 32,
            // so two rows, the second with 4 bytes and 12 blank slots.
            int paddedLength = ((length % 0x10) == 0) ? length : (length + (0x10 - (length % 0x10)));
            int offset = 0;
            while (offset < paddedLength)
            {
                if (offset > 0)
                {
                    dump.Append("\r\n");
                }
                dump.Append(BufferHelper.U((long)offset, 4, true));
                dump.Append("  ");
                text.SetLength(0);
                for (int i = 0; i < 0x10; i++)
                {
                    char c;
                    if (offset < length)
                    {
                        dump.Append(BufferHelper.U((long)data[offset], 1, true));
                        // Bytes outside the printable range 0x20 to 0x7e show as '.' in the text
                        // column.
                        c = ((data[offset] < 0x20) || (data[offset] > 0x7e)) ? '.' : (char)data[offset];
                    }
                    else
                    {
                        dump.Append("  ");
                        c = ' ';
                    }
                    dump.Append(' ');
                    text.Append(c);
                    offset++;
                }
                dump.Append("  ").Append(text.ToText());
            }
            return dump.ToText();
        }

        /// <summary>
        /// Log label for a result code, as name plus number. Example: 49 gives
        /// "invalidCredentials(49)"; codes not listed give "unknown(n)".
        /// </summary>
        private string DescribeResultCode(int code)
        {
            switch (code)
            {
                case 0:
                    return "success(" + code + ")";

                case 1:
                    return "operationsError(" + code + ")";

                case 2:
                    return "protocolError(" + code + ")";

                case 3:
                    return "timeLimitExceeded(" + code + ")";

                case 4:
                    return "sizeLimitExceeded(" + code + ")";

                case 5:
                    return "compareFalse(" + code + ")";

                case 6:
                    return "compareTrue(" + code + ")";

                case 7:
                    return "authMethodNotSupported(" + code + ")";

                case 8:
                    return "strongerAuthRequired(" + code + ")";

                case 10:
                    return "referral(" + code + ")";

                case 11:
                    return "adminLimitExceeded(" + code + ")";

                case 12:
                    return "unavailableCriticalExtension(" + code + ")";

                case 13:
                    return "confidentialityRequired(" + code + ")";

                case 14:
                    return "saslBindInProgress(" + code + ")";

                case 0x10:
                    return "noSuchAttribute(" + code + ")";

                case 0x11:
                    return "undefinedAttributeType(" + code + ")";

                case 0x12:
                    return "inappropriateMatching(" + code + ")";

                case 0x13:
                    return "constraintViolation(" + code + ")";

                case 20:
                    return "attributeOrValueExists(" + code + ")";

                case 0x15:
                    return "invalidAttributeSyntax(" + code + ")";

                case 0x20:
                    return "noSuchObject(" + code + ")";

                case 0x21:
                    return "aliasProblem(" + code + ")";

                case 0x22:
                    return "invalidDNSyntax(" + code + ")";

                case 0x24:
                    return "aliasDereferencingProblem(" + code + ")";

                case 0x30:
                    return "inappropriateAuthentication(" + code + ")";

                case 0x31:
                    return "invalidCredentials(" + code + ")";

                case 50:
                    return "insufficientAccessRights(" + code + ")";

                case 0x33:
                    return "busy(" + code + ")";

                case 0x34:
                    return "unavailable(" + code + ")";

                case 0x35:
                    return "unwillingToPerform(" + code + ")";

                case 0x36:
                    return "loopDetect(" + code + ")";

                case 0x40:
                    return "namingViolation(" + code + ")";

                case 0x41:
                    return "objectClassViolation(" + code + ")";

                case 0x42:
                    return "notAllowedOnNonLeaf(" + code + ")";

                case 0x43:
                    return "notAllowedOnRDN(" + code + ")";

                case 0x44:
                    return "entryAlreadyExists(" + code + ")";

                case 0x45:
                    return "objectClassModsProhibited(" + code + ")";

                case 0x47:
                    return "affectsMultipleDSAs(" + code + ")";

                case 80:
                    return "other(" + code + ")";
            }
            return ("unknown(" + code + ")");
        }

        /// <summary>
        /// Renders binary values such as SASL tokens and page cookies as text for the log, through
        /// TextCodec2 in progress state 8.
        /// </summary>
        private string FormatBytes(byte[] data)
        {
            TextCodec2 codec = new TextCodec2(null, new object());
            codec.SetInputBytes(data);
            codec.SetProgressState(8);
            codec.Decode();
            return BufferHelper.Uk(codec.GetOutputBytes());
        }

        /// <summary>
        /// Example: ("searchRequest", 5) writes "searchRequest(5)".
        /// </summary>
        private void WriteLogHeader(string operation, int messageId, ByteBuffer3 log)
        {
            log.l(string.Concat(new object[] { operation, "(", messageId, ")" }));
        }

        /// <summary>
        /// Example: (null, "dc=ex") writes ` "dc=ex"`, ("simple", null) writes " simple", ("size",
        /// "10") writes ` size="10"`, and two empty arguments write nothing.
        /// </summary>
        private void WriteLogField(string name, string value, ByteBuffer3 log)
        {
            if (!BufferHelper.IsNullOrEmpty(name) || !BufferHelper.IsNullOrEmpty(value))
            {
                if (BufferHelper.IsNullOrEmpty(name) && !BufferHelper.IsNullOrEmpty(value))
                {
                    log.l(" \"" + value + "\"");
                }
                else if (!BufferHelper.IsNullOrEmpty(name) && BufferHelper.IsNullOrEmpty(value))
                {
                    log.l(" " + name);
                }
                else
                {
                    log.l(" " + name + "=\"" + value + "\"");
                }
            }
        }

        /// <summary>
        /// Groups the attribute list into a SEQUENCE of attributes, each a name followed by a SET
        /// of values. Example: [cn="a", ""="b", sn="c"] gives {cn: a, b} and {sn: c}.
        /// </summary>
        private BerCodec BuildAttributeList(bool withOperations)
        {
            BerCodec list = new BerCodec();
            BerCodec attribute = null;
            BerCodec values = null;
            int operation = -1;
            for (int j = 0; j <= this.GetAttributeCount(); j++)
            {
                // A non-empty name closes the previous group and starts a new one. The loop runs
                // one step past the end (j == count) to close the last group.
                if ((j == this.GetAttributeCount()) || (this.GetAttribute(j).GetSid().Length > 0))
                {
                    if (values != null)
                    {
                        values.BeginSet();
                        attribute.AppendReader(values);
                        attribute.BeginSequence();
                        if (operation != -1)
                        {
                            BerCodec change = new BerCodec();
                            // For modify, the attribute is wrapped with its operation as an
                            // ENUMERATED (universal tag 10).
                            change.WriteTaggedInteger(operation, 10);
                            change.AppendReader(attribute);
                            change.BeginSequence();
                            list.AppendReader(change);
                        }
                        else
                        {
                            list.AppendReader(attribute);
                        }
                    }
                    attribute = new BerCodec();
                    values = new BerCodec();
                    // At the extra step j equals the count, so no new attribute is started and
                    // only the flush above takes effect.
                    if (j < this.GetAttributeCount())
                    {
                        attribute.WriteTaggedOctetsDefault(this.EncodeText(this.GetAttribute(j).GetSid()));
                        if (withOperations)
                        {
                            operation = this.GetAttribute(j).GetModOp();
                        }
                        else
                        {
                            operation = -1;
                        }
                    }
                }
                if (j < this.GetAttributeCount())
                {
                    byte[] value = this.GetAttributeBytes(this.GetAttribute(j), true);
                    // During a modify (LastIndex 4), an empty value on a delete operation is left
                    // out, so that attribute is sent with an empty value set.
                    if (!((this.LastIndex == 4) && (operation == 1) && ((value == null) || (value.Length <= 0))))
                    {
                        values.WriteTaggedOctetsDefault(value);
                    }
                }
            }
            list.BeginSequence();
            return list;
        }

        /// <summary>
        /// Returns the first RDN of a DN, up to the first comma outside double quotes. Example:
        /// "CN=John,OU=Users,DC=ex" gives "CN=John", and "CN=\"a,b\",DC=ex" gives "CN=\"a,b\"".
        /// </summary>
        private string GetFirstRdn(string dn)
        {
            string rdn = "";
            bool inName = true;
            bool inQuotes = false;
            for (int i = 0; i < dn.Length; i++)
            {
                char ch = dn[i];
                if (inName)
                {
                    if (ch == '=')
                    {
                        inName = false;
                    }
                    rdn = rdn + ch;
                    continue;
                }
                if (inQuotes)
                {
                    if (ch == '"')
                    {
                        inQuotes = false;
                    }
                    rdn = rdn + ch;
                    continue;
                }
                // Once past '=', a double quote starts a quoted stretch in which commas are copied
                // rather than ending the RDN.
                if (ch == '"')
                {
                    inQuotes = true;
                    rdn = rdn + ch;
                }
                else
                {
                    if (ch == ',')
                    {
                        inName = true;
                        break;
                    }
                    rdn = rdn + ch;
                }
            }
            return rdn;
        }

        /// <summary>
        /// Rebuilds the attribute list from a search entry's attribute sequence. Each attribute
        /// gives one item with its name and first value, then one item with an empty name for each
        /// further value. Reading stops when TryReadTagged returns null.
        /// </summary>
        private void ReadAttributes(BerCodec entry)
        {
            this.attributes = new EntryList();
            for (int i = 0; ; i++)
            {
                BerCodec attribute = entry.TryReadTagged(i, 0x1bf);
                if (attribute == null)
                {
                    return;
                }
                BerCodec values = attribute.ReadTaggedNested(1);
                byte[] firstValue = SessionBase.EmptyBytes;
                try
                {
                    firstValue = values.ReadTaggedBytes(0);
                }
                catch (OpmlException)
                {
                }
                // MinSize (MaxAttributes) caps the total number of items, not the number of
                // attributes; -1 means no cap. Example: with a cap of 2, an attribute with three
                // values keeps only its first two.
                if ((this.MinSize == -1) || (this.attributes.GetCount() < this.MinSize))
                {
                    this.attributes.Add(new SecurityIdentity(this, this.DecodeText(attribute.ReadTaggedBytes(0)), firstValue, 0));
                }
                // An attribute with no values still gets an item, with an empty first value.
                int j = 1;
                while (true)
                {
                    byte[] value = values.TryReadBytes(j++, 0x1bf);
                    if (value == null)
                    {
                        break;
                    }
                    if ((this.MinSize == -1) || (this.attributes.GetCount() < this.MinSize))
                    {
                        this.attributes.Add(new SecurityIdentity(this, "", value, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Throws error 0xca for an index outside the current list.
        /// </summary>
        public SecurityIdentity GetAttribute(int index)
        {
            this.ValidateAttributeIndex(index);
            return (SecurityIdentity)this.attributes.GetItem(index);
        }

        /// <summary>
        /// Valid indexes run from 0 to count - 1; anything else throws error 0xca.
        /// </summary>
        internal void ValidateAttributeIndex(int index)
        {
            if ((index < 0) || (index >= this.attributes.GetCount()))
            {
                throw new OpmlException(0xca, "Invalid LDAPAttributeIndex.");
            }
        }

        public EntryList GetAttributeList()
        {
            return this.attributes;
        }

        public int GetAttributeCount()
        {
            return this.attributes.GetCount();
        }

        /// <summary>
        /// Negative counts throw error 0xca; other counts are passed to TruncateTo.
        /// </summary>
        private void SetAttributeCount(int count)
        {
            if (count < 0)
            {
                throw new OpmlException(0xca, "Invalid LDAPAttributeCount.");
            }
            this.attributes.TruncateTo(count);
        }

        /// <summary>
        /// The attribute is tied to this connection through SetSource before it is queued.
        /// </summary>
        public void AddAttribute(SecurityIdentity attribute)
        {
            attribute.SetSource(this);
            this.attributes.Add(attribute);
        }

        public void RemoveAttributeAt(int index)
        {
            this.attributes.RemoveAtIndex(index);
        }

        /// <summary>
        /// Checks the index first; a null slot is filled with an empty TextValue2 before it is
        /// returned.
        /// </summary>
        public TextValue2 GetReferral(int index)
        {
            this.ValidateReferralIndex(index);
            return (TextValue2)this.referrals.GetItem(index);
        }

        /// <summary>
        /// Besides the bounds check, a null slot is filled through InsertAtIndex with a new empty
        /// TextValue2.
        /// </summary>
        internal void ValidateReferralIndex(int index)
        {
            if ((index < 0) || (index >= this.referrals.GetCount()))
            {
                throw new OpmlException(0xca, "Invalid LDAPReferenceIndex.");
            }
            if (this.referrals.GetItem(index) == null)
            {
                this.referrals.InsertAtIndex(new TextValue2(), index);
            }
        }

        public EntryList GetReferrals()
        {
            return this.referrals;
        }

        public int GetReferralCount()
        {
            return this.referrals.GetCount();
        }

        /// <summary>
        /// state.fileName is the DN for the bind, the search base, and the target of add, modify,
        /// delete, compare and rename; SetUserDn stores null as "".
        /// </summary>
        public string GetUserDn()
        {
            return this.state.fileName;
        }

        public void SetUserDn(string dn)
        {
            this.state.fileName = (dn != null) ? dn : "";
        }

        public bool GetDeleteOldRdn()
        {
            return this.deleteOldRdn;
        }

        public void SetDeleteOldRdn(bool value)
        {
            this.deleteOldRdn = value;
        }

        /// <summary>
        /// MaxSize is the id the next request will use; it starts at 1 and grows by one per request
        /// written.
        /// </summary>
        public int GetMessageId()
        {
            return this.MaxSize;
        }

        public void SetMessageId(int messageId)
        {
            this.MaxSize = messageId;
        }

        /// <summary>
        /// New RDN for modify-RDN, kept in state.comment; SetNewRdn stores null as "".
        /// </summary>
        public string GetNewRdn()
        {
            return this.state.comment;
        }

        public void SetNewRdn(string newRdn)
        {
            this.state.comment = (newRdn != null) ? newRdn : "";
        }

        public string GetSimplePassword()
        {
            return this.password;
        }

        public void SetSimplePassword(string value)
        {
            this.password = (value != null) ? value : "";
        }

        /// <summary>
        /// Example: 5 or -1 become 0 (simple bind); 0 to 3 and 6 are kept.
        /// </summary>
        public override void SetStage(int mechanism)
        {
            if ((mechanism != 6) && ((mechanism < 0) || (mechanism >= 4)))
            {
                mechanism = 0;
            }
            base.SetStage(mechanism);
        }

        /// <summary>
        /// Version 3 or later reports UTF-8; earlier versions report the charset from Settings.
        /// </summary>
        public override string GetCharset()
        {
            return ((this.FirstIndex >= 3) ? "UTF-8" : this.Settings.Y());
        }

        /// <summary>
        /// Result code of the last result-bearing response; 0 after the reset at the start of each
        /// action.
        /// </summary>
        public int GetResultCode()
        {
            return this.state.flags;
        }

        /// <summary>
        /// Diagnostic text of the last result; when the server sends none, it is DescribeResultText
        /// of the code.
        /// </summary>
        public string GetDiagnosticMessage()
        {
            return this.state.passwordText;
        }

        /// <summary>
        /// Matched DN of the last result, or the DN of the last search entry received.
        /// </summary>
        public string GetMatchedDn()
        {
            return this.state.linkName;
        }

        /// <summary>
        /// Pending holds the deref-aliases value written into search requests.
        /// </summary>
        public int GetDerefAliases()
        {
            return this.Pending;
        }

        public void SetDerefAliases(int value)
        {
            this.Pending = value;
        }

        public bool GetReturnValues()
        {
            return this.returnValues;
        }

        public void SetReturnValues(bool value)
        {
            this.returnValues = value;
        }

        /// <summary>
        /// Completed holds the search scope; it defaults to 2, subtree.
        /// </summary>
        public int GetSearchScope()
        {
            return this.Completed;
        }

        public void SetSearchScope(int value)
        {
            this.Completed = value;
        }

        /// <summary>
        /// Size and time limits live in state.method and state.time and are written into search
        /// requests unchanged.
        /// </summary>
        public int GetSizeLimit()
        {
            return this.state.method;
        }

        public void SetSizeLimit(int value)
        {
            this.state.method = value;
        }

        public int GetTimeLimit()
        {
            return this.state.time;
        }

        public void SetTimeLimit(int value)
        {
            this.state.time = value;
        }

        public string GetLdapHost()
        {
            return this.GetRemoteHost();
        }

        public void Connect(string host)
        {
            this.SetRemoteHost(host);
        }

        public int GetPort()
        {
            return this.GetRemotePort();
        }

        public void SetPort(int port)
        {
            this.SetRemotePort(port);
        }

        /// <summary>
        /// Parses alternating name and value tokens into two index-aligned lists, emptying both
        /// first. Each value is converted through TextCodec2 operation 1, and a final name without
        /// a value gets an empty value.
        /// </summary>
        public void ReadAttributeLists(string spec, EntryList names, EntryList values)
        {
            StringTokenizer tokenizer = new StringTokenizer(spec);
            TextCodec2 codec = new TextCodec2(null, this.SyncRoot);
            codec.SetProgressState(8);
            names.TruncateTo(0);
            values.TruncateTo(0);
            while (tokenizer.HasMoreTokens())
            {
                string name = tokenizer.NextToken();
                byte[] value = SessionBase.EmptyBytes;
                // Names are stored as ASCII bytes, and the value is whatever the codec produces
                // from the token's ASCII bytes.
                if (tokenizer.HasMoreTokens())
                {
                    codec.SetOutputBytes(BufferHelper.ToAsciiBytes(tokenizer.NextToken()));
                    codec.RunOperation(1);
                    value = codec.GetInputBytes();
                }
                names.AddItem(BufferHelper.ToAsciiBytes(name));
                values.AddItem(value);
            }
        }

        /// <summary>
        /// Reverse of ReadAttributeLists: "name value" pairs joined by spaces, each value converted
        /// through TextCodec2 operation 2.
        /// </summary>
        public string FormatAttributes(EntryList names, EntryList values)
        {
            TextBuilder2 text = new TextBuilder2();
            TextCodec2 codec = new TextCodec2(null, this.SyncRoot);
            codec.SetProgressState(8);
            for (int i = 0; i < names.GetCount(); i++)
            {
                codec.SetInputBytes((byte[])values.GetItem(i));
                codec.RunOperation(2);
                if (i > 0)
                {
                    text.Append(' ');
                }
                text.Append(BufferHelper.Uk((byte[])names.GetItem(i)));
                text.Append(' ');
                byte[] encoded = codec.GetOutputBytes();
                // An empty value is written as "-" so that the list keeps its name/value
                // alternation.
                string encodedText = (encoded.Length > 0) ? BufferHelper.Uk(encoded) : "-";
                text.Append(encodedText);
            }
            return text.ToText();
        }

        public string GetControlSpec()
        {
            return this.controlSpec;
        }

        /// <summary>
        /// Rebuilds the sort control from a space-separated key list; an empty spec leaves no sort
        /// control. Example: "-sn/rule1 cn" gives (sn, ordering rule rule1, reverse) and (cn, no
        /// rule, not reversed).
        /// </summary>
        public void SetControlSpec(string spec)
        {
            this.serverSortControl = new BerCodec();
            this.controlSpec = BufferHelper.U(spec);
            if (this.controlSpec.Length != 0)
            {
                StringTokenizer tokenizer = new StringTokenizer(BufferHelper.U(this.controlSpec));
                BerCodec sortKeys = new BerCodec();
                while (tokenizer.HasMoreTokens())
                {
                    string orderingRule = null;
                    string key = tokenizer.NextToken();
                    // A leading '-' requests reverse order and is removed before the key is parsed
                    // further.
                    bool reverse = key.StartsWith("-");
                    if (reverse)
                    {
                        key = BufferHelper.Substring2(key, 1);
                    }
                    // Text after the first '/' is the ordering rule; the attribute name is the
                    // part before it.
                    int slash = key.IndexOf("/");
                    if (slash != -1)
                    {
                        orderingRule = BufferHelper.Substring2(key, slash + 1);
                        key = BufferHelper.o(key, 0, slash);
                    }
                    BerCodec sortKey = new BerCodec();
                    sortKey.WriteTaggedOctetsDefault(this.Settings.h(key));
                    if (orderingRule != null)
                    {
                        sortKey.WriteTaggedRaw(this.Settings.h(orderingRule), ContextTag0);
                    }
                    sortKey.WriteBoolean(reverse, ContextTag1);
                    sortKey.BeginSequence();
                    sortKeys.AppendReader(sortKey);
                }
                sortKeys.BeginSequence();
                // The control is a sequence of the sort OID, criticality false, and the encoded
                // key list as its value.
                this.serverSortControl.WriteTaggedOctetsDefault(SortControlOid);
                this.serverSortControl.WriteBool(false);
                this.serverSortControl.WriteTaggedOctetsDefault(sortKeys.ToBytes());
                this.serverSortControl.BeginSequence();
            }
        }

        /// <summary>
        /// With page size 0 the control stays empty (identifier 0) and searches are not paged.
        /// Otherwise it holds the paged-results OID, criticality false and the value {page size,
        /// pageCookie}, so it must be rebuilt whenever the cookie changes.
        /// </summary>
        internal void BuildPageControl()
        {
            this.state.sizeInfo = new BerCodec();
            if (this.state.size != 0)
            {
                BerCodec pageValue = new BerCodec();
                pageValue.WriteInt(this.state.size);
                pageValue.WriteTaggedOctetsDefault(this.pageCookie);
                pageValue.BeginSequence();
                this.state.sizeInfo.WriteTaggedOctetsDefault(PagedResultsOid);
                this.state.sizeInfo.WriteBool(false);
                this.state.sizeInfo.WriteTaggedOctetsDefault(pageValue.ToBytes());
                this.state.sizeInfo.BeginSequence();
            }
        }

        public int GetPageSize()
        {
            return this.state.size;
        }

        /// <summary>
        /// Changing the page size drops the cookie, so paging restarts at the first page.
        /// </summary>
        public void SetPageSize(int pageSize)
        {
            this.state.size = pageSize;
            this.pageCookie = SessionBase.EmptyBytes;
            this.BuildPageControl();
        }

        /// <summary>
        /// Supplies the diagnostic text when the server sends none; unlisted codes give "".
        /// </summary>
        internal static string DescribeResultText(int code)
        {
            switch (code)
            {
                case 0:
                    return "[ok]";

                case 1:
                    return "[operations error]";

                case 2:
                    return "[protocol error]";

                case 3:
                    return "[time limit exceeded]";

                case 4:
                    return "[size limit exceeded]";

                case 5:
                    return "[false]";

                case 6:
                    return "[true]";

                case 7:
                    return "[auth method not supported]";

                case 8:
                    return "[strong auth required]";

                case 0x10:
                    return "[no such attribute]";

                case 0x11:
                    return "[undefined attribute type]";

                case 0x12:
                    return "[inappropriate matching]";

                case 0x13:
                    return "[constraint violation]";

                case 20:
                    return "[attribute or value exists]";

                case 0x15:
                    return "[invalid attribute syntax]";

                case 0x20:
                    return "[no such object]";

                case 0x21:
                    return "[alias problem]";

                case 0x22:
                    return "[invalid dn syntax]";

                case 0x23:
                    return "[is leaf]";

                case 0x24:
                    return "[alias dereferencing problem]";

                case 0x30:
                    return "[inappropriate authentication]";

                case 0x31:
                    return "[invalid credentials]";

                case 50:
                    return "[insufficient access rights]";

                case 0x33:
                    return "[busy]";

                case 0x34:
                    return "[unavailable]";

                case 0x35:
                    return "[unwilling to perform]";

                case 0x36:
                    return "[loop detect]";

                case 0x40:
                    return "[naming violation]";

                case 0x41:
                    return "[object class violation]";

                case 0x42:
                    return "[not allowed on non leaf]";

                case 0x43:
                    return "[not allowed on rdn]";

                case 0x44:
                    return "[entry already exists]";

                case 0x45:
                    return "[object class mods prohibited]";

                case 80:
                    return "[other]";
            }
            return "";
        }

        /// <summary>
        /// Reads controls until reading the i-th one fails. Each control is an OID, an optional
        /// BOOLEAN criticality (identifier 1), then an optional value at the next position.
        /// Controls are appended to primaryHeader and localHeader in step.
        /// </summary>
        internal void ParseResponseControls(BerCodec controls)
        {
            BerCodec controlBody = null;
            for (int i = 0; ; i++)
            {
                byte[] oid;
                byte[] controlValue;
                try
                {
                    BerCodec control = controls.ReadTaggedNested(i);
                    oid = control.ReadTaggedBytes(0);
                    int position = 1;
                    try
                    {
                        controlBody = control.ReadTaggedNested(position);
                    }
                    catch (OpmlException)
                    {
                    }
                    // When the element at position 1 is the criticality BOOLEAN, the value is
                    // looked for one position further.
                    if ((controlBody != null) && (controlBody.GetIdentifier() == 1))
                    {
                        try
                        {
                            controlBody = control.ReadTaggedNested(++position);
                        }
                        catch (OpmlException)
                        {
                        }
                    }
                    controlValue = (controlBody != null) ? control.ReadTaggedBytes(position) : SessionBase.EmptyBytes;
                }
                catch (OpmlException)
                {
                    return;
                }
                try
                {
                    // A paged-results control updates pageCookie from its value. While paging is
                    // active it is consumed here instead of being listed among the response
                    // controls.
                    if (ByteBuilder.ContentEquals(oid, PagedResultsOid))
                    {
                        controlBody.TrimToContent();
                        this.pageCookie = controlBody.ReadTaggedBytes(1);
                        if (this.state.sizeInfo.GetIdentifier() != 0)
                        {
                            continue;
                        }
                    }
                    this.state.primaryHeader.AddItem(oid);
                    this.state.localHeader.AddItem(controlValue);
                }
                catch (OpmlException)
                {
                }
            }
        }

        /// <summary>
        /// Replaces the referral list with URLs read until one is missing. For search references
        /// each URL is also reported through NotifyBindResult and, when reportReferrals is set,
        /// through NotifyAttribute.
        /// </summary>
        private void ProcessReferrals(int responseTag, BerCodec urls, int messageId)
        {
            try
            {
                this.referrals.Clear();
                for (int i = 0; ; i++)
                {
                    string url = this.DecodeText(urls.ReadTaggedBytes(i));
                    this.referrals.Add(new TextValue2(url));
                    if (responseTag == SearchReferenceTag)
                    {
                        this.NotifyBindResult(messageId, url);
                        if (this.reportReferrals)
                        {
                            this.NotifyAttribute(messageId, url);
                        }
                    }
                }
            }
            catch (OpmlException)
            {
            }
        }

        /// <summary>
        /// When the attribute holds text (GetAccountName not null), the text is first re-encoded
        /// with this connection's EncodeText and stored, so values follow the current protocol
        /// version. raw selects GetRawSid over ContributorUri.
        /// </summary>
        public byte[] GetAttributeBytes(SecurityIdentity attribute, bool raw)
        {
            if (attribute.GetAccountName() != null)
            {
                byte[] encoded = this.EncodeText(attribute.GetAccountName());
                attribute.SetRawBytes(encoded);
                attribute.SetSource(this);
            }
            return (raw ? attribute.GetRawSid() : attribute.ContributorUri());
        }

        /// <summary>
        /// Chooses its helper by the same version threshold as GetCharset, so decoding changes
        /// together with the reported charset.
        /// </summary>
        public string DecodeText(byte[] data)
        {
            return ((this.FirstIndex >= 3) ? BufferHelper.UI(data) : BufferHelper.Us(data));
        }

        /// <summary>
        /// Counterpart of DecodeText with the same version threshold.
        /// </summary>
        public byte[] EncodeText(string text)
        {
            return ((this.FirstIndex >= 3) ? BufferHelper.UL(text) : BufferHelper.Ux(text));
        }

        public bool GetFriendlyGuid()
        {
            return this.friendlyGuid;
        }

        public void SetFriendlyGuid(bool value)
        {
            this.friendlyGuid = value;
        }

        public bool GetFriendlySid()
        {
            return this.friendlySid;
        }

        public void SetFriendlySid(bool value)
        {
            this.friendlySid = value;
        }

        /// <summary>
        /// Appends the chunk to the receive buffer and handles every complete message while reading
        /// is enabled. Each message runs through three switches: one for its log header, one for
        /// the result or entry fields, and one for controls and paging. A parse error anywhere ends
        /// processing of this chunk and is reported.
        /// </summary>
        public override void RaiseDataReceived(byte[] data, bool isEnd)
        {
            this.state.crcInfo.AppendBytes(data);
            try
            {
                while (this.state.crcInfo.HasMoreData())
                {
                    // With reading off, the remaining messages stay buffered until
                    // SetSynchronizeEvents turns reading back on.
                    if (!this.IsReadEnabled())
                    {
                        return;
                    }
                    BerCodec message = this.state.crcInfo.TryReadNested();
                    int messageId = message.ReadTaggedInt(0);
                    // With IgnoreUnidentifiedPackets on, a message whose id differs from the
                    // pending request's, or that arrives after that request completed, stops
                    // processing of the buffer.
                    if (this.state.isZip64Header && (this.ChildProcess != null) && ((this.ChildProcess.Value != messageId) || this.ChildProcess.IsModified))
                    {
                        return;
                    }
                    BerCodec operation = message.ReadTaggedNested(1);
                    int responseTag = operation.GetIdentifier();
                    ByteBuffer3 log = new ByteBuffer3();
                    // This switch only chooses the log header for the response type.
                    switch (responseTag)
                    {
                        case 0x61:
                            this.WriteLogHeader("bindResponse", messageId, log);
                            break;

                        case 0x67:
                            this.WriteLogHeader("modifyResponse", messageId, log);
                            break;

                        case 0x69:
                            this.WriteLogHeader("addResponse", messageId, log);
                            break;

                        case 0x6b:
                            this.WriteLogHeader("delResponse", messageId, log);
                            break;

                        case 0x6d:
                            this.WriteLogHeader("modifyRDNResponse", messageId, log);
                            break;

                        case 0x6f:
                            this.WriteLogHeader("compareDNResponse", messageId, log);
                            break;

                        case 0x65:
                            this.WriteLogHeader("searchResDone", messageId, log);
                            break;

                        case 0x73:
                            this.WriteLogHeader("searchResRef", messageId, log);
                            break;

                        case 100:
                            this.WriteLogHeader("searchResEntry", messageId, log);
                            break;

                        case 120:
                            this.WriteLogHeader("extendedResp", messageId, log);
                            break;
                    }
                    switch (responseTag)
                    {
                        case 0x61:
                        case 0x65:
                        case 0x67:
                        case 0x69:
                        case 0x6b:
                        case 0x6d:
                        case 0x6f:
                            // Result-bearing responses carry result code, matched DN and
                            // diagnostic text in that order.
                            this.state.flags = operation.ReadTaggedInt(0);
                            this.WriteLogField(this.DescribeResultCode(this.state.flags), null, log);
                            this.state.linkName = this.DecodeText(operation.ReadTaggedBytes(1));
                            this.WriteLogField(null, this.state.linkName, log);
                            this.state.passwordText = this.DecodeText(operation.ReadTaggedBytes(2));
                            // Server-supplied text is logged; otherwise the text comes from
                            // DescribeResultText and is not logged.
                            if (this.state.passwordText.Length == 0)
                            {
                                this.state.passwordText = DescribeResultText(this.state.flags);
                            }
                            else
                            {
                                this.WriteLogField("desc", this.state.passwordText, log);
                            }
                            // On saslBindInProgress the server challenge sits in field 3. Flagging
                            // the marker lets WriteRequest return, so the bind loop in
                            // PerformAction can send the next round.
                            if (this.state.flags == 14)
                            {
                                this.saslToken = operation.ReadTaggedBytes(3);
                                this.WriteLogField("saslToken", this.FormatBytes(this.saslToken), log);
                                if (this.ChildProcess != null)
                                {
                                    this.ChildProcess.IsModified = true;
                                }
                            }
                            else
                            {
                                try
                                {
                                    // The referral field is optional, so its absence is ignored.
                                    this.ProcessReferrals(SearchDoneTag, operation.ReadTaggedNested(3), messageId);
                                }
                                catch (Exception)
                                {
                                }
                                // Search done is finished in the third switch, after its controls
                                // are read, because paging may continue. Every other result is
                                // reported through NotifyError, success included.
                                if (responseTag != SearchDoneTag)
                                {
                                    this.NotifyError(messageId, this.state.linkName, this.state.flags, this.state.passwordText);
                                    // Referrals are dropped once the result has been reported.
                                    this.referrals = new EntryList();
                                    if (this.ChildProcess != null)
                                    {
                                        this.ChildProcess.IsModified = true;
                                    }
                                }
                            }
                            break;

                        // A search reference carries its URLs directly as the operation's
                        // elements.
                        case 0x73:
                            this.ProcessReferrals(SearchReferenceTag, operation, messageId);
                            break;

                        case 100:
                            // Search entry: its DN, then its attributes through ReadAttributes;
                            // the event raised depends on the running action.
                            this.state.linkName = this.DecodeText(operation.ReadTaggedBytes(0));
                            this.WriteLogField(null, this.state.linkName, log);
                            this.ReadAttributes(operation.ReadTaggedNested(1));
                            // The list actions report the fields they need through their own hooks
                            // instead of NotifyAttribute.
                            if (this.LastIndex == ActionListGroups)
                            {
                                this.OnSearchEntry(this.FindAttributeValue("name"), this.FindAttributeValue("description"), this.FindAttributeValue("distinguishedName"));
                            }
                            else if (this.LastIndex == 12)
                            {
                                this.OnGroupEntry(this.FindAttributeValue("name"), this.FindAttributeValue("description"), this.FindAttributeValue("lastLogon"), this.FindAttributeValue("memberOf"), this.FindAttributeValue("distinguishedName"));
                            }
                            else if (this.LastIndex == ActionListComputers)
                            {
                                this.OnComputerEntry(this.FindAttributeValue("name"), this.FindAttributeValue("operatingSystem"), this.FindAttributeValue("lastLogon"), IntParser.A<string>(this.FindAttributeValue("logonCount"), '\u0302', 829), this.FindAttributeValue("distinguishedName"));
                            }
                            else if (!this.state.isValid)
                            {
                                this.NotifyAttribute(messageId, this.state.linkName);
                            }
                            break;

                        case 120:
                            this.state.flags = operation.ReadTaggedInt(0);
                            this.WriteLogField(this.DescribeResultCode(this.state.flags), null, log);
                            this.state.linkName = this.DecodeText(operation.ReadTaggedBytes(1));
                            this.WriteLogField(null, this.state.linkName, log);
                            this.state.passwordText = this.DecodeText(operation.ReadTaggedBytes(2));
                            if (this.state.passwordText.Length == 0)
                            {
                                this.state.passwordText = DescribeResultText(this.state.flags);
                            }
                            else
                            {
                                this.WriteLogField("desc", this.state.passwordText, log);
                            }
                            try
                            {
                                // Response name [3] and value [4] are optional; when absent they
                                // are set to empty arrays.
                                this.state.rawData = operation.ReadTaggedBytes(3);
                            }
                            catch (OpmlException)
                            {
                                this.state.rawData = SessionBase.EmptyBytes;
                            }
                            try
                            {
                                this.extendedValue = operation.ReadTaggedBytes(4);
                            }
                            catch (OpmlException)
                            {
                                this.extendedValue = SessionBase.EmptyBytes;
                            }
                            // Mode 1 means this is the answer to the StartTLS request sent by
                            // EnsureConnected.
                            if (this.Mode == 1)
                            {
                                // A response name other than the StartTLS OID, or a non-zero
                                // result, records ErrorProtocol and leaves Mode at 1. Only success
                                // starts SSL and sets Mode 2, which ends the wait in
                                // EnsureConnected.
                                if ((this.state.rawData.Length != 0) && !ByteBuilder.ContentEquals(this.state.rawData, StartTlsOid))
                                {
                                    this.SetError(new OpmlException(ErrorProtocol, "Protocol error."));
                                }
                                else if (this.state.flags != 0)
                                {
                                    string errorText = "Cannot establish secure connection. Server error code [" + this.state.flags + "]";
                                    this.SetError(new OpmlException(ErrorProtocol, errorText));
                                }
                                else
                                {
                                    this.StartSsl();
                                    this.Mode = 2;
                                }
                                this.state.rawData = this.extendedValue = SessionBase.EmptyBytes;
                            }
                            else
                            {
                                // Any other extended response is reported with its name converted
                                // through Settings.x and its raw value.
                                this.NotifyEntryFound(messageId, this.state.linkName, this.state.flags, this.state.passwordText, this.Settings.x(this.state.rawData), this.extendedValue);
                            }
                            if (this.ChildProcess != null)
                            {
                                this.ChildProcess.IsModified = true;
                            }
                            break;

                        default:
                            // An unknown operation tag is recorded as ErrorProtocol and reported
                            // immediately.
                            this.state.flags = ErrorProtocol;
                            this.state.passwordText = "unknown response type: " + operation.GetIdentifier() + ".";
                            this.WriteLogField(this.state.passwordText, null, log);
                            this.SetError(new OpmlException(ErrorProtocol, "LDAP protocol error. " + this.state.passwordText));
                            this.ReportError(this.PendingError);
                            break;
                    }
                    // Controls are read only after the main fields, so a paged-results cookie
                    // found here can decide whether the search continues.
                    switch (responseTag)
                    {
                        case 0x61:
                        case 0x67:
                        case 0x69:
                        case 0x6b:
                        case 0x6d:
                        case 0x6f:
                            try
                            {
                                this.ParseResponseControls(message.ReadTaggedNested(2));
                            }
                            catch (OpmlException)
                            {
                            }
                            break;

                        case 0x65:
                            // The cookie is reset so that only a paged control in this very
                            // response can continue paging.
                            this.pageCookie = SessionBase.EmptyBytes;
                            try
                            {
                                this.ParseResponseControls(message.ReadTaggedNested(2));
                            }
                            catch (OpmlException)
                            {
                            }
                            if (this.pageCookie.Length > 0)
                            {
                                this.WriteLogField("pageCookie", this.FormatBytes(this.pageCookie), log);
                                bool[] cancel = new bool[1];
                                this.NotifyPagedResult(messageId, this.state.linkName, this.state.flags, this.state.passwordText, cancel);
                                // cancel[0], set by the sink in NotifyPagedResult, stops paging.
                                // Paging also stops when the page size is 0, in which case the
                                // marker is flagged and the search ends.
                                if ((this.state.sizeInfo.GetIdentifier() != 0) && !cancel[0])
                                {
                                    this.BuildPageControl();
                                    try
                                    {
                                        this.state.hasCrc = true;
                                        // The next page is sent without waiting: the first page's
                                        // marker stays unflagged, so the WriteRequest loop that
                                        // sent the first page keeps waiting until a final page or
                                        // a cancel flags it.
                                        this.WriteRequest(3, null);
                                    }
                                    finally
                                    {
                                        this.state.hasCrc = false;
                                    }
                                }
                                else if (this.ChildProcess != null)
                                {
                                    this.ChildProcess.IsModified = true;
                                }
                            }
                            else
                            {
                                // No cookie means the last page, or no paging at all; the search
                                // result is reported, the page control is rebuilt with the empty
                                // cookie, and the marker is flagged.
                                this.NotifySearchResult(messageId, this.state.linkName, this.state.flags, this.state.passwordText);
                                this.BuildPageControl();
                                this.referrals = new EntryList();
                                if (this.ChildProcess != null)
                                {
                                    this.ChildProcess.IsModified = true;
                                }
                            }
                            break;
                    }
                    // Every decoded message is logged as inbound (direction 1) with a hex dump;
                    // WriteRequest logs outbound traffic with 0.
                    this.NotifyExtended(1, log.o(), this.FormatHexDump(message.buffer));
                }
            }
            catch (OpmlException ex)
            {
                // Parse errors, including a truncated or malformed message, go to ReportError
                // instead of being thrown to the caller.
                this.ReportError(ex);
            }
            // Compact drops the consumed bytes so the buffer keeps only an unfinished message.
            this.state.crcInfo.Compact();
        }

        /// <summary>
        /// These overrides and the Notify methods below forward events to the IIndexSink when one
        /// is set; otherwise the event is dropped.
        /// </summary>
        public override void RaiseConnectionError(int code, string description)
        {
            if (this.state.cryptoState != null)
            {
                this.state.cryptoState.WriteIndexTag(code, description);
            }
        }

        public override void RaiseStatus(string message, int code, string description, string detail)
        {
            if (this.state.cryptoState != null)
            {
                this.state.cryptoState.WriteIndexNamed(message, code, description);
            }
        }

        public override void RaiseClosed(int code, string description)
        {
            if (this.state.cryptoState != null)
            {
                this.state.cryptoState.WriteIndexKey(code, description);
            }
        }

        public override void OnErrorReported(int code, string description)
        {
            if (this.state.cryptoState != null)
            {
                this.state.cryptoState.WriteIndexValue(code, description);
            }
        }

        /// <summary>
        /// Called for every completed result other than search done and extended responses,
        /// including successful ones.
        /// </summary>
        public void NotifyError(int messageId, string matchedDn, int resultCode, string description)
        {
            if (this.state.cryptoState != null)
            {
                this.state.cryptoState.WriteIndexEntry(messageId, matchedDn, resultCode, description);
            }
        }

        public void NotifyAttribute(int messageId, string dn)
        {
            if (this.state.cryptoState != null)
            {
                this.state.cryptoState.WriteIndexMark(messageId, dn);
            }
        }

        public void NotifyBindResult(int messageId, string url)
        {
            if (this.state.cryptoState != null)
            {
                this.state.cryptoState.WriteIndexLabel(messageId, url);
            }
        }

        public void NotifySearchResult(int messageId, string matchedDn, int resultCode, string description)
        {
            if (this.state.cryptoState != null)
            {
                this.state.cryptoState.WriteIndexSpan(messageId, matchedDn, resultCode, description);
            }
        }

        /// <summary>
        /// The cancel array lets the sink stop a paged search: RaiseDataReceived checks cancel[0]
        /// after this returns.
        /// </summary>
        public void NotifyPagedResult(int messageId, string matchedDn, int resultCode, string description, bool[] cancel)
        {
            if (this.state.cryptoState != null)
            {
                this.state.cryptoState.WriteIndexFlags(messageId, matchedDn, resultCode, description, cancel);
            }
        }

        public void NotifyEntryFound(int messageId, string matchedDn, int resultCode, string description, string responseName, byte[] responseValue)
        {
            if (this.state.cryptoState != null)
            {
                this.state.cryptoState.WriteIndexRecord(messageId, matchedDn, resultCode, description, responseName, responseValue);
            }
        }

        public void NotifyExtended(int direction, string description, string packet)
        {
            if (this.state.cryptoState != null)
            {
                this.state.cryptoState.WriteIndexPair(direction, description, packet);
            }
        }

        /// <summary>
        /// These three hooks are empty here; the list and group-membership operations deliver their
        /// per-entry fields through them.
        /// </summary>
        public void OnSearchEntry(string name, string description, string dn)
        {
        }

        public void OnGroupEntry(string name, string description, string lastLogon, string memberOf, string dn)
        {
        }

        public void OnComputerEntry(string name, string operatingSystem, string lastLogon, int logonCount, string dn)
        {
        }

        /// <summary>
        /// Control and extended-operation OIDs as ASCII bytes (paged results, server-side sort,
        /// StartTLS), compared byte by byte with ContentEquals.
        /// </summary>
        private static byte[] PagedResultsOid = BufferHelper.ToAsciiBytes("1.2.840.113556.1.4.319");
        private static byte[] SortControlOid = BufferHelper.ToAsciiBytes("1.2.840.113556.1.4.473");
        private static byte[] StartTlsOid = BufferHelper.ToAsciiBytes("1.3.6.1.4.1.1466.20037");
    }
}
