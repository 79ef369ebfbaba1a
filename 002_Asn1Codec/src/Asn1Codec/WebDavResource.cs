/*
 * Implements a WebDAV client on top of ClientBase that sends LOCK, UNLOCK, MKCOL, COPY, MOVE,
 * DELETE, PROPFIND and PROPPATCH requests, plus other requests through base calls. Each request
 * method calls PrepareRequest to reset the base session while carrying some settings over. It then
 * starts its header block with CreateRequest and adds method headers such as Depth, Destination,
 * Overwrite, If, Lock-Token and Timeout. XML bodies are built from two shared lists: Properties
 * holds NamespaceDeclaration entries and metadata.Info holds DavProperty entries. PROPFIND and
 * PROPPATCH go through SendXmlRequest, which raises parseState so ReportTransfer feeds 2xx
 * response data to a MultiStatusHandler, while Lock parses its own reply into the lock fields.
 * Event callbacks are forwarded to the owner only when it is a SettingsBase.
 */
namespace Asn1Codec
{
    using System;
    using System.Collections;
    /// <summary>
    /// State set through the setters stays on the instance across requests until ResetState or
    /// ClearState empties it, so lock, depth and header values apply to every later request until
    /// they are changed.
    /// </summary>
    internal class WebDavResource : ClientBase
    {
        /// <summary>
        /// Codes carried by the OpmlException raised here: 471 when MKCOL, DELETE, COPY or MOVE
        /// gets a "207" status, 472 for an unknown property name, 476 when a LOCK reply has no lock
        /// token, 477 for a PROPPATCH with no operations, and 9999 for a LOCK status other than 200
        /// or 201.
        /// </summary>
        public const int ServerErrorCode = 471;
        public const int NoSuchPropertyCode = 472;
        public const int ConflictCode = 473;
        public const int ForbiddenCode = 474;
        public const int LockedCode = 475;
        public const int LockTokenMissingCode = 476;
        public const int EmptyPatchCode = 477;
        public const int UnknownResponseCode = 9999;
        private const int OperationNone = 0;
        private const int OperationSet = 1;
        private const int OperationRemove = 2;
        protected internal const string XmlDeclaration = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
        private const string PropFindElement = "propfind";
        private const string PropertyUpdateElement = "propertyupdate";
        private const string PropElement = "prop";
        private const string LockInfoElement = "lockinfo";
        private const string LockScopeElement = "lockscope";
        private const string LockTypeElement = "locktype";
        private const string OwnerElement = "owner";
        private const string HrefElement = "href";
        private const string PropNameElement = "propname";
        private const string AllPropElement = "allprop";
        protected internal const string DavNamespace = "DAV:";
        private const string XmlnsAttribute = "xmlns";
        private const string ExclusiveScope = "exclusive";
        private const string SharedScope = "shared";
        private const string WriteLockType = "write";
        private const int ScopeExclusiveId = 0;
        private const int ScopeSharedId = 1;
        /// <summary>
        /// Indexed by each DavProperty's GetDepth() value in BuildPropPatchBody: 1 gives "set" and
        /// 2 gives "remove". Entries with 0 are skipped, so the empty name at index 0 is never
        /// written.
        /// </summary>
        private static string[] OperationNames;
        /// <summary>
        /// Sent as the owner href in a new LOCK body and replaced by the owner href of the LOCK
        /// reply; read and written through SetAttendees and GetRecurrenceRules.
        /// </summary>
        private string lockOwner;
        /// <summary>
        /// Holds the Timeout header text: empty for no header, "Infinite", or "Second-" followed by
        /// a number of seconds.
        /// </summary>
        private string lockTimeout;
        /// <summary>
        /// True only while PropFindListing is sending its request.
        /// </summary>
        public bool ListingMode;
        private MultiStatusHandler multiStatusHandler;
        /// <summary>
        /// NamespaceDeclaration entries. BuildPropNamespace and GetNamespacePrefix read them to
        /// choose element prefixes, and GetReportFilter writes them into every XML root start tag.
        /// SendXmlRequest and ClearState empty the list.
        /// </summary>
        protected internal EntryList Properties;
        /// <summary>
        /// -1 stores every resource passed to AddResource, 0 stores none, and a positive value caps
        /// how many entries gnw may hold.
        /// </summary>
        private int maxResources;
        /// <summary>
        /// "Overwrite: T" is sent on COPY and MOVE when true, "Overwrite: F" when false.
        /// </summary>
        private bool overwrite;
        /// <summary>
        /// Passed to base.ParseInteger in Propagate and to base.SetTls12SignatureAlgorithms in
        /// CopyResource for that call only. Setting a download or upload stream clears it.
        /// </summary>
        protected internal string LockScopeValue;
        /// <summary>
        /// Width holds the depth code, Tag is handed to iV by PrepareRequest, Caption holds the
        /// lock token used in If and Lock-Token headers, Hint the lock scope, Description the lock
        /// type, Title an optional COPY or MOVE body, and Info the DavProperty list.
        /// </summary>
        private EvdeFen.Functions.ASIN.Metadata metadata;
        /// <summary>
        /// Header text that seeds every request's header block in CreateRequest; set through
        /// SetBody.
        /// </summary>
        private string otherHeaders;
        /// <summary>
        /// Is 1 only while a SendXmlRequest call is in hU(2), and 0 otherwise; ReportTransfer
        /// passes data to multiStatusHandler only at 1.
        /// </summary>
        private int parseState;
        /// <summary>
        /// ResourceLocator list filled by AddResource, emptied by PropFindListing, and read by
        /// GetResource and the "IsDir" config query.
        /// </summary>
        private EntryList gnw;
        /// <summary>
        /// Set by SetPassword and handed to iL by every PrepareRequest.
        /// </summary>
        private string gnx;
        /// <summary>
        /// The owner when it is a SettingsBase, else null. While null, every forwarded event is
        /// dropped.
        /// </summary>
        private SettingsBase gny;
        internal VTimeZone SessionHandle;
        internal string PendingMode;
        internal string ExtraValue1;
        internal string ExtraValue2;
        internal string ExtraValue3;
        internal string ExtraValue4;
        internal string ExtraValue5;
        internal string ExtraValue6;
        internal string ExtraValue7;
        internal string ExtraValue8;
        internal string ExtraValue9;
        internal string ExtraValue10;
        internal string ExtraValue11;
        internal string ExtraValue12;
        public WebDavResource(object owner, object context)
            : base(owner, context)
        {
            metadata = new EvdeFen.Functions.ASIN.Metadata();
            otherHeaders = "";
            metadata.Title = "";
            metadata.Caption = "";
            metadata.Hint = "";
            metadata.Description = WriteLockType;
            lockOwner = "";
            lockTimeout = "";
            this.ListingMode = false;
            metadata.Width = 0;
            parseState = 0;
            multiStatusHandler = null;
            Properties = new EntryList();
            metadata.Info = new EntryList();
            gnw = new EntryList();
            maxResources = -1;
            overwrite = false;
            LockScopeValue = "";
            metadata.Tag = "";
            gnx = "";
            gny = null;
            // Only a SettingsBase owner receives the forwarded events; any other owner leaves gny
            // null.
            if (owner is SettingsBase)
            {
                gny = (SettingsBase)owner;
            }
            // ResetState runs ClearState, which empties the lock, header and list fields just set.
            // An OpmlException from the base reset is swallowed so construction goes on.
            try
            {
                ResetState();
            }
            catch (OpmlException)
            {
            }
            this.iT(0L);
            // The handler is created last. SendXmlRequest calls ResetDocument on it, so it must
            // exist before any PROPFIND or PROPPATCH.
            multiStatusHandler = new MultiStatusHandler(this, context);
        }
        /// <summary>
        /// Disposes the multistatus handler before the base release. The null check covers an
        /// instance whose constructor stopped before the handler was created.
        /// </summary>
        public override void ReleaseResources(bool disposing)
        {
            if (multiStatusHandler != null)
            {
                multiStatusHandler.Dispose();
            }
            base.ReleaseResources(disposing);
        }
        /// <summary>
        /// Stores the text returned by FileTransferClient.SetCharset. GetBody returns it unchanged,
        /// and CreateRequest starts every header block with it.
        /// </summary>
        public void SetBody(string value)
        {
            otherHeaders = FileTransferClient.SetCharset(value);
        }
        /// <summary>
        /// Passes header text straight to iA, the same call the request methods use for their built
        /// headers.
        /// </summary>
        protected internal void ApplyHeaders(string headers)
        {
            iA(headers);
        }
        public string GetBody()
        {
            return otherHeaders;
        }
        public void SetDepth(int depth)
        {
            metadata.Width = depth;
        }
        public int GetDepth()
        {
            return metadata.Width;
        }
        /// <summary>
        /// Maps the stored depth code to a header: 1 gives "Depth: 0", 2 gives "Depth: 1" and 3
        /// gives "Depth: infinity". Any other code, including the default 0, writes no Depth
        /// header.
        /// </summary>
        private void WriteDepthHeader(TextBuilder2 headers)
        {
            switch (metadata.Width)
            {
                case 1:
                    headers.Append("Depth: 0\r\n");
                    break;
                case 2:
                    headers.Append("Depth: 1\r\n");
                    break;
                case 3:
                    headers.Append("Depth: infinity\r\n");
                    break;
            }
        }
        public string GetLockToken()
        {
            return metadata.Tag;
        }
        public void SetLockToken(string value)
        {
            metadata.Tag = BufferHelper.U(value);
        }
        public string GetPassword()
        {
            return gnx;
        }
        public void SetPassword(string value)
        {
            gnx = BufferHelper.U(value);
        }
        public string GetLockScope()
        {
            return LockScopeValue;
        }
        public void SetLockScope(string value)
        {
            object syncObject;
            // The scope is stored while holding SyncRoot. The exit sits in finally, so the lock is
            // released even if BufferHelper.U throws.
            ItemForwarder.EnterLock<object>(syncObject = SyncRoot, 'ž', 278);
            try
            {
                LockScopeValue = BufferHelper.U(value);
            }
            finally
            {
                MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncObject, 405, 413);
            }
        }
        public void SetDownloadStream(StreamAdapter stream)
        {
            base.c(stream);
            // A non-null download stream clears LockScopeValue, so later Propagate calls pass an
            // empty value.
            if (stream != null)
            {
                LockScopeValue = "";
            }
        }
        public void SetUploadStream(StreamAdapter stream)
        {
            U(stream);
            // Here the check is on LocalStream after U runs, not on the argument.
            if (LocalStream != null)
            {
                LockScopeValue = "";
            }
        }
        /// <summary>
        /// The lock id, scope and lock type setters turn null into an empty string. This keeps the
        /// length checks in Lock, SendCopyOrMove and BuildLockBody working on strings.
        /// </summary>
        public void SetLockId(string value)
        {
            metadata.Caption = value != null ? value : "";
        }
        public string GetLockId()
        {
            return metadata.Caption;
        }
        public void SetScope(string value)
        {
            metadata.Hint = value != null ? value : "";
        }
        public string GetScope()
        {
            return metadata.Hint;
        }
        public void SetLockType(string value)
        {
            metadata.Description = value != null ? value : "";
        }
        public string GetLockType()
        {
            return metadata.Description;
        }
        public void SetAttendees(string value)
        {
            lockOwner = value != null ? value : "";
        }
        public string GetRecurrenceRules()
        {
            return lockOwner;
        }
        /// <summary>
        /// For example, 0 gives "" (no Timeout header), -1 gives "Infinite" and 300 gives
        /// "Second-300".
        /// </summary>
        public void SetTimeout(int seconds)
        {
            lockTimeout = seconds == 0
                ? ""
                : seconds == -1
                    ? "Infinite"
                    : ColumnVisitor.ConcatToString<object, object>("Second-", (object)seconds, 328, 260);
        }
        /// <summary>
        /// Reverses SetTimeout. The GetPathPart form of lockTimeout is checked for a "second-"
        /// prefix or equality with "infinite"; any other text, including empty, gives 0.
        /// </summary>
        public int GetTimeout()
        {
            int result;
            if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(lockTimeout, 15, 56), "second-", 391, 431))
            {
                // Parses the part of lockTimeout after the seven characters of "second-", so
                // "Second-300" yields 300.
                result = (int)EvdeFen.Functions.TOSTRING.ParseLong<string>(BufferHelper.Substring2(lockTimeout, ValueHelper.MeasureStringLength<string>("second-", 689, 676)), 293, 'Ġ');
            }
            else if (MelmeTro.includes.infoModal_rst.GetPathPart<string>(lockTimeout, 866, 853).Equals("infinite"))
            {
                result = -1;
            }
            else
            {
                result = 0;
            }
            return result;
        }
        public EntryList GetPropertyList()
        {
            return Properties;
        }
        public int PropertyCount()
        {
            return Properties.GetCount();
        }
        public void AddProperty(NamespaceDeclaration declaration)
        {
            // Appends to the namespace list that the body builders read, so declarations added
            // here shape the next request body until SendXmlRequest clears the list.
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(Properties, declaration, 672, 'ʶ');
        }
        public void RemoveProperty(string prefix)
        {
            for (int i = 0; i < Properties.GetCount(); i++)
            {
                // Matches on the prefix name, not the namespace URI.
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(((NamespaceDeclaration)Properties.GetItem(i)).GetPrefixName(), prefix, 58, 71))
                {
                    Properties.RemoveAtIndex(i);
                }
            }
        }
        /// <summary>
        /// Adds a DAV: declaration with prefix name "xmlns" when no entry already has the DAV: URI.
        /// GetReportFilter calls this, so every XML body carries a DAV: declaration.
        /// BuildPropNamespace ignores the "xmlns" prefix name, so this entry alone leaves elements
        /// unprefixed.
        /// </summary>
        protected internal virtual void EnsureDavNamespace()
        {
            for (int i = 0; i < Properties.GetCount(); i++)
            {
                object item = (NamespaceDeclaration)Properties.PeekItem(i);
                if (MelmeTro.unauth_rst.StringsEqual<string, string>("DAV:", (item as NamespaceDeclaration).GetNamespaceUri(), 123, 6))
                {
                    return;
                }
            }
            Properties.Add((object)new NamespaceDeclaration("DAV:", "xmlns"));
        }
        /// <summary>
        /// Builds the text placed inside each XML root start tag: the string form of every
        /// declaration, each preceded by a space. An OpmlException during the loop is swallowed,
        /// and the text built so far is returned.
        /// </summary>
        protected internal string GetReportFilter()
        {
            TextBuilder2 builder = new TextBuilder2();
            EnsureDavNamespace();
            try
            {
                for (int i = 0; i < Properties.GetCount(); i++)
                {
                    NamespaceDeclaration declaration = (NamespaceDeclaration)Properties.GetItem(i);
                    builder.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(" ", ValueHelper2.ConvertToString<object>(declaration, 'ˣ', 704), 948, '\u038D'));
                }
            }
            catch (OpmlException)
            {
            }
            return builder.ToText();
        }
        public DavProperty GetProperty(int index)
        {
            // Throws OpmlException 202 for an index outside the list before reading it.
            EnsureProperty(index);
            return metadata.Info.GetItem(index) as DavProperty;
        }
        /// <summary>
        /// Rejects indexes outside 0..count-1. A null slot is filled with a new DavProperty
        /// inserted at that index, which pushes the null back one place instead of replacing it.
        /// </summary>
        internal void EnsureProperty(int index)
        {
            if (!(index >= 0 && index < metadata.Info.GetCount()))
            {
                throw new OpmlException(202, "Invalid DAVPropertyIndex.");
            }
            if (metadata.Info.GetItem(index) == null)
            {
                metadata.Info.InsertAtIndex((object)new DavProperty(), index);
            }
        }
        /// <summary>
        /// Empties metadata.Info.
        /// </summary>
        internal void GetAttendeeList()
        {
            TableInfoCollection.ClearList<System.Collections.ArrayList>(metadata.Info, 715, 748);
        }
        public EntryList GetFreeBusyList()
        {
            return metadata.Info;
        }
        /// <summary>
        /// Returns the number of DavProperty entries in metadata.Info.
        /// </summary>
        public int GetProductIdentifier()
        {
            return metadata.Info.GetCount();
        }
        /// <summary>
        /// Grows by appending empty DavProperty entries or truncates. With 1 entry, count 3 adds
        /// two entries; count 0 empties the list.
        /// </summary>
        internal void ResizeProperties(int count)
        {
            if (count > metadata.Info.GetCount())
            {
                for (int i = metadata.Info.GetCount(); i < count; i++)
                {
                    metadata.Info.AddItem(new DavProperty());
                }
            }
            else
            {
                metadata.Info.TruncateTo(count);
            }
        }
        public void AddPropertyEntry(DavProperty property)
        {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(metadata.Info, property, 202, 'Ü');
        }
        public void RemovePropertyEntry(int index)
        {
            metadata.Info.RemoveAtIndex(index);
        }
        public ResourceLocator GetResource(int index)
        {
            EnsureResource(index);
            return (ResourceLocator)gnw.GetItem(index);
        }
        private void EnsureResource(int index)
        {
            if (!(index >= 0 && index < ResourceCount()))
            {
                throw new OpmlException(202, "Invalid DAVResourceIndex.");
            }
            if (gnw.GetItem(index) == null)
            {
                gnw.InsertAtIndex((object)new ResourceLocator(), index);
            }
        }
        public EntryList GetResources()
        {
            return gnw;
        }
        public int ResourceCount()
        {
            return gnw.GetCount();
        }
        /// <summary>
        /// Handles two keys. For "MaxResources", when reader.i() is false, reader.c() becomes
        /// maxResources and "" is returned; otherwise the current limit is returned as text. For
        /// "IsDir", only when reader.i() is true, reader.Q() selects a resource, and its IsSecure()
        /// result is returned as text. Other keys go to the base class.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader reader)
        {
            object result;
            if (reader.r("MaxResources"))
            {
                if (!reader.i())
                {
                    maxResources = reader.c();
                    result = "";
                }
                else
                {
                    result = ColumnVisitor.ConcatToString<object, object>("", (object)maxResources, 435, 511);
                }
            }
            else if (reader.r("IsDir") && reader.i())
            {
                int index = reader.Q();
                // Throws OpmlException 202 when the index is outside gnw.
                EnsureResource(index);
                result = ColumnVisitor.ConcatToString<object, object>("", (object)((ResourceLocator)gnw.PeekItem(index)).IsSecure(), 727, 667);
            }
            else
            {
                result = base.ApplyConfigProperty(reader);
            }
            return (string)result;
        }
        /// <summary>
        /// Searches metadata.Info, not gnw, comparing each property's href ordinally with name;
        /// returns -1 when none matches.
        /// </summary>
        public int IndexOfResource(string name)
        {
            for (int i = 0; i < metadata.Info.GetCount(); i++)
            {
                if (BufferHelper.EqualsOrdinal(name, GetProperty(i).GetHref()))
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the first property whose href is empty, or -1.
        /// </summary>
        public int IndexOfFreeResource()
        {
            for (int i = 0; i < metadata.Info.GetCount(); i++)
            {
                if (BufferHelper.EqualsOrdinal("", GetProperty(i).GetHref()))
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Sets a property value by name, using href as the name and owner as the value. An entry
        /// whose href already equals name is updated; otherwise a free slot is looked for. For
        /// example, setting "displayname" to "x" on an empty list appends a new DAV: property.
        /// </summary>
        public void SendRawRequest(string name, string value)
        {
            int index = IndexOfResource(name);
            if (index == -1)
            {
                for (int i = 0; i < metadata.Info.GetCount(); i++)
                {
                    // Entries with a non-empty href are skipped. If no free entry has an empty
                    // owner, a new property is appended.
                    if (!BufferHelper.EqualsOrdinal("", GetProperty(i).GetHref()))
                    {
                        continue;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(GetProperty(i).GetOwner(), "", 944, 973))
                    {
                        index = i;
                        break;
                    }
                }
            }
            if (index == -1)
            {
                metadata.Info.AddItem(new DavProperty("DAV:", name, 0, "", value, ""));
            }
            else
            {
                GetProperty(index).SetHref(name);
                GetProperty(index).SetOwner(value);
            }
        }
        public void AddNamespace(string prefix, string uri)
        {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(Properties, new NamespaceDeclaration(uri, prefix), 161, '·');
        }
        /// <summary>
        /// Returns the owner text of the first property whose href equals name. It throws
        /// NoSuchPropertyCode (472) when none matches, including on an empty list.
        /// </summary>
        public string GetPropertyValue(string name)
        {
            for (int i = 0; i < metadata.Info.GetCount(); i++)
            {
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(GetProperty(i).GetHref(), name, 961, 956))
                {
                    return GetProperty(i).GetOwner();
                }
            }
            throw new OpmlException(WebDavResource.NoSuchPropertyCode, MessageFormatter.y<string, string, string>("No such property: ", name, ".", 'e', 73));
        }
        public override void ResetState()
        {
            ClearState();
        }
        /// <summary>
        /// Base state is reset first. Then the timeout, owner, lock, header, depth and overwrite
        /// fields and both XML lists are emptied. gnw, metadata.Tag, gnx and maxResources are left
        /// unchanged.
        /// </summary>
        protected internal void ClearState()
        {
            base.ResetState();
            lockTimeout = "";
            lockOwner = "";
            metadata.Description = "";
            metadata.Hint = "";
            metadata.Caption = "";
            metadata.Title = "";
            otherHeaders = "";
            LockScopeValue = "";
            metadata.Width = 0;
            overwrite = false;
            TableInfoCollection.ClearList<System.Collections.ArrayList>(metadata.Info, 857, 894);
            Properties.Clear();
        }
        public void SetNoOverwrite(bool value)
        {
            overwrite = value;
        }
        public bool GetNoOverwrite()
        {
            return overwrite;
        }
        /// <summary>
        /// With no lock token in Caption, the request carries a lockinfo body. With a token, an If
        /// header is sent and no body is attached. On a 200 or 201 reply, the lock type, scope,
        /// owner, timeout and token are read back from the response XML.
        /// </summary>
        public void Lock(string url)
        {
            TextBuilder2 headers = CreateRequest();
            this.WriteDepthHeader(headers);
            if (ValueHelper.MeasureStringLength<string>(lockTimeout, 756, 737) > 0)
            {
                headers.Append("Timeout: ").Append(lockTimeout).Append("\r\n");
            }
            if (ValueHelper.MeasureStringLength<string>(metadata.Caption, 967, 978) > 0)
            {
                headers.Append("If: (<").Append(metadata.Caption).Append(">)\r\n");
            }
            // PrepareRequest runs after the headers are built but before iA applies them, so the
            // base reset in it cannot discard them.
            PrepareRequest();
            hR(url);
            @is("LOCK");
            iA(headers.ToText());
            if (ValueHelper.MeasureStringLength<string>(metadata.Caption, 326, 339) == 0)
            {
                hd(BufferHelper.ToAsciiBytes(BuildLockBody()));
            }
            try
            {
                hU(2);
            }
            finally
            {
                // Clearing the method and body in finally keeps them from leaking into the next
                // request, even when hU throws.
                @is("");
                hd(SessionBase.EmptyBytes);
            }
            // Only a 200 or 201 reply is parsed. Any other status, including other 2xx codes,
            // raises UnknownResponseCode.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(hK(Qf()), "200", 241, 140) || MelmeTro.unauth_rst.StringsEqual<string, string>(hK(Qf()), "201", 241, 140))
            {
                XmlParser parser = new XmlParser(null, SyncRoot);
                parser.ParseElement(((SessionBase)this).Settings.x(Qo()), true);
                // Each lock field is replaced from the reply or set to empty when its path is
                // absent. Only a missing locktoken href is an error.
                if (parser.HasXPathMatch("/prop/lockdiscovery/activelock/locktype/[1]"))
                {
                    parser.CheckXPath("/prop/lockdiscovery/activelock/locktype/[1]");
                    metadata.Description = parser.GetNodeValueText();
                }
                else
                {
                    metadata.Description = "";
                }
                if (parser.HasXPathMatch("/prop/lockdiscovery/activelock/lockscope/[1]"))
                {
                    parser.CheckXPath("/prop/lockdiscovery/activelock/lockscope/[1]");
                    metadata.Hint = parser.GetNodeValueText();
                }
                else
                {
                    metadata.Hint = "";
                }
                if (parser.HasXPathMatch("/prop/lockdiscovery/activelock/owner/href"))
                {
                    parser.CheckXPath("/prop/lockdiscovery/activelock/owner/href");
                    lockOwner = parser.GetNodeNamespace();
                }
                else
                {
                    lockOwner = "";
                }
                if (parser.HasXPathMatch("/prop/lockdiscovery/activelock/timeout"))
                {
                    parser.CheckXPath("/prop/lockdiscovery/activelock/timeout");
                    lockTimeout = parser.GetNodeNamespace();
                }
                else
                {
                    lockTimeout = "";
                }
                if (parser.HasXPathMatch("/prop/lockdiscovery/activelock/locktoken/href"))
                {
                    parser.CheckXPath("/prop/lockdiscovery/activelock/locktoken/href");
                    // The returned token replaces Caption, so a following Unlock or an If header
                    // uses it.
                    metadata.Caption = parser.GetNodeNamespace();
                }
                else
                {
                    // 476 is the value of LockTokenMissingCode.
                    throw new OpmlException(476, "Server did not return a locktokens value.");
                }
            }
            else
            {
                throw new OpmlException(WebDavResource.UnknownResponseCode, "Unknown server response: " + Qf() + ".");
            }
        }
        /// <summary>
        /// Sends UNLOCK with a Lock-Token header built from Caption when one is set, and no body.
        /// No status check follows hU(2).
        /// </summary>
        public void Unlock(string url)
        {
            TextBuilder2 headers = CreateRequest();
            if (ValueHelper.MeasureStringLength<string>(metadata.Caption, 981, 960) > 0)
            {
                headers.Append("Lock-Token: <").Append(metadata.Caption).Append(">\r\n");
            }
            PrepareRequest();
            iA(headers.ToText());
            hR(url);
            @is("UNLOCK");
            try
            {
                hU(2);
            }
            finally
            {
                @is("");
            }
        }
        /// <summary>
        /// MKCOL with only the shared headers. A "207" result from hK(Qf()) raises ServerErrorCode;
        /// any other status returns normally.
        /// </summary>
        public void MakeCollection(string url)
        {
            PrepareRequest();
            iA(CreateRequest().ToText());
            hR(url);
            @is("MKCOL");
            try
            {
                hU(2);
            }
            finally
            {
                @is("");
            }
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(hK(Qf()), "207", 789, 872))
            {
                throw new OpmlException(ServerErrorCode, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Server error: ", Qf(), 452, 'ǽ'));
            }
        }
        /// <summary>
        /// LockScopeValue is handed to base.ParseInteger only for this request, and the finally
        /// resets it to "" even if the call throws.
        /// </summary>
        public void Propagate(string url)
        {
            try
            {
                PrepareRequest();
                base.ParseInteger(LockScopeValue);
                iA(CreateRequest().ToText());
                hR(url);
                hU(1);
            }
            finally
            {
                base.ParseInteger("");
            }
        }
        /// <summary>
        /// The data is set as the request body, and it is reset to SessionBase.EmptyBytes in
        /// finally whether or not base.Ot succeeds.
        /// </summary>
        public void PutResource(string url, byte[] data)
        {
            PrepareRequest();
            hd(data);
            iA(CreateRequest().ToText());
            try
            {
                base.Ot(url);
            }
            finally
            {
                hd(SessionBase.EmptyBytes);
            }
        }
        /// <summary>
        /// Mirrors Propagate: LockScopeValue goes to base.SetTls12SignatureAlgorithms for this
        /// request only and is reset to "" in finally.
        /// </summary>
        public void CopyResource(string url)
        {
            try
            {
                PrepareRequest();
                base.SetTls12SignatureAlgorithms(LockScopeValue);
                iA(CreateRequest().ToText());
                base.OH(url);
            }
            finally
            {
                base.SetTls12SignatureAlgorithms("");
            }
        }
        public void CopyTo(string source, string destination)
        {
            SendCopyOrMove("COPY", source, destination);
        }
        public void MoveTo(string source, string destination)
        {
            SendCopyOrMove("MOVE", source, destination);
        }
        /// <summary>
        /// DELETE with only the shared headers; a "207" result raises ServerErrorCode, like
        /// MakeCollection.
        /// </summary>
        public void DeleteResource(string url)
        {
            PrepareRequest();
            iA(CreateRequest().ToText());
            hR(url);
            @is("DELETE");
            try
            {
                hU(2);
            }
            finally
            {
                @is("");
            }
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(hK(Qf()), "207", 953, 964))
            {
                throw new OpmlException(ServerErrorCode, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Server error: ", Qf(), 171, '\u0092'));
            }
        }
        /// <summary>
        /// With prefix "D:", the body is the XML declaration, then "&lt;D:propfind", the filter
        /// text, "&gt;&lt;D:propname/&gt;&lt;/D:propfind&gt;".
        /// </summary>
        public void PropFind(string url)
        {
            string prefix = this.BuildPropNamespace();
            string[] parts = new string[9];
            parts[0] = "<?xml version=\"1.0\" encoding=\"utf-8\"?><";
            parts[1] = prefix;
            parts[2] = PropFindElement;
            parts[3] = GetReportFilter();
            parts[4] = "><";
            parts[5] = prefix;
            parts[6] = "propname/></";
            parts[7] = prefix;
            parts[8] = "propfind>";
            object body = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(parts, 407, 394);
            SendXmlRequest(url, "PROPFIND", body as string);
        }
        /// <summary>
        /// Sends a PROPFIND body listing the properties in metadata.Info, or allprop when the list
        /// is empty.
        /// </summary>
        public void PropFindAll(string url)
        {
            SendXmlRequest(url, "PROPFIND", BuildPropFindBody());
        }
        public void PropPatch(string url)
        {
            SendXmlRequest(url, "PROPPATCH", BuildPropPatchBody());
        }
        /// <summary>
        /// gnw is emptied before the request and the body is empty. ListingMode is true while
        /// SendXmlRequest runs.
        /// </summary>
        public void PropFindListing(string url)
        {
            ListingMode = true;
            TableInfoCollection.ClearList<System.Collections.ArrayList>(gnw, 759, 720);
            SendXmlRequest(url, "PROPFIND", "");
            ListingMode = false;
        }
        /// <summary>
        /// Starts the headers from the custom header text in otherHeaders. "Cache-Control: no-cache" is
        /// added only when a host name is set in the settings.
        /// </summary>
        protected internal TextBuilder2 CreateRequest()
        {
            TextBuilder2 request = new TextBuilder2(otherHeaders);
            if (ValueHelper.MeasureStringLength<string>(fW().GetHostName(), SessionBase.ReadErrorCode, 264) > 0)
            {
                request.Append("Cache-Control: no-cache\r\n");
            }
            return request;
        }
        /// <summary>
        /// Shared by COPY and MOVE. It sends Destination, Depth and Overwrite headers, plus an If
        /// header when a lock token is held, and a body when Title is set. A "207" result raises
        /// ServerErrorCode.
        /// </summary>
        private void SendCopyOrMove(string method, string source, string destination)
        {
            TextBuilder2 headers = CreateRequest();
            headers.Append("Destination: ").Append(destination).Append("\r\n");
            this.WriteDepthHeader(headers);
            if (overwrite)
            {
                headers.Append("Overwrite: ").Append("T").Append("\r\n");
            }
            else
            {
                headers.Append("Overwrite: ").Append("F").Append("\r\n");
            }
            if (ValueHelper.MeasureStringLength<string>(metadata.Caption, 66, 87) > 0)
            {
                headers.Append("If: (<").Append(metadata.Caption).Append(">)\r\n");
            }
            if (ValueHelper.MeasureStringLength<string>(metadata.Title, 680, 701) > 0)
            {
                // Title is sent as ASCII bytes. Unlike Lock and SendXmlRequest, this method does
                // not reset the body afterwards.
                hd(BufferHelper.ToAsciiBytes(metadata.Title));
            }
            PrepareRequest();
            @is(method);
            hR(source);
            iA(headers.ToText());
            try
            {
                hU(2);
            }
            finally
            {
                @is("");
            }
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(hK(Qf()), "207", 292, 345))
            {
                throw new OpmlException(ServerErrorCode, "Server error: " + Qf());
            }
        }
        /// <summary>
        /// Builds a lockinfo document. The scopes "exclusive" and "shared" and the type "write" get
        /// the DAV: prefix, and any other value is written as an element name unchanged. With
        /// prefix "D:" and Hint "exclusive", the scope part is
        /// "&lt;D:lockscope&gt;&lt;D:exclusive/&gt;&lt;/D:lockscope&gt;". The owner element is
        /// always written, even with an empty href.
        /// </summary>
        private string BuildLockBody()
        {
            TextBuilder2 body = new TextBuilder2();
            string prefix = this.BuildPropNamespace();
            TextBuilder2 start = body.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            string[] parts = new string[5];
            parts[0] = "<";
            parts[1] = prefix;
            parts[2] = WebDavResource.LockInfoElement;
            parts[3] = GetReportFilter();
            parts[4] = ">";
            start.Append(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(parts, 191, 162));
            if (ValueHelper.MeasureStringLength<string>(metadata.Hint, 103, 114) > 0)
            {
                string scope = metadata.Hint;
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(scope, WebDavResource.ExclusiveScope, 371, 270) || MelmeTro.unauth_rst.StringsEqual<string, string>(scope, WebDavResource.SharedScope, 1004, 913))
                {
                    scope = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(prefix, scope, 264, 'ı');
                }
                body.Append(MessageFormatter.y<string, string, string>("<", prefix, "lockscope>", 'ƨ', 388)).Append("<").Append(scope).Append("/>").Append(MessageFormatter.y<string, string, string>("</", prefix, "lockscope>", 'Ć', 298));
            }
            if (ValueHelper.MeasureStringLength<string>(metadata.Description, 1006, 1019) > 0)
            {
                string lockType = metadata.Description;
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(lockType, WebDavResource.WriteLockType, 846, 819))
                {
                    lockType = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(prefix, lockType, 606, 'ɧ');
                }
                body.Append(MessageFormatter.y<string, string, string>("<", prefix, "locktype>", 'Ɔ', 426)).Append("<").Append(lockType).Append("/>").Append(MessageFormatter.y<string, string, string>("</", prefix, "locktype>", '̟', 819));
            }
            body.Append("<" + prefix + "owner>").Append("<" + prefix + "href>").Append(lockOwner).Append("</" + prefix + "href>").Append("</" + prefix + "owner>");
            body.Append("</" + prefix + "lockinfo>");
            return body.ToText();
        }
        /// <summary>
        /// Returns the prefix name plus ":" of the last DAV: declaration whose prefix name is
        /// neither empty nor "xmlns". With no such entry it returns "", so elements are written
        /// unprefixed. AddNamespace("D", "DAV:") gives "D:".
        /// </summary>
        protected internal virtual string BuildPropNamespace()
        {
            string prefix = "";
            for (int i = 0; i < Properties.GetCount(); i++)
            {
                NamespaceDeclaration declaration = (NamespaceDeclaration)Properties.PeekItem(i);
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(declaration.GetNamespaceUri(), WebDavResource.DavNamespace, 760, 645) && ValueHelper.MeasureStringLength<string>(declaration.GetPrefixName(), 266, 287) > 0 && !MelmeTro.unauth_rst.StringsEqual<string, string>(declaration.GetPrefixName(), WebDavResource.XmlnsAttribute, 28, 97))
                {
                    prefix = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(((NamespaceDeclaration)Properties.PeekItem(i)).GetPrefixName(), ":", 209, 'è');
                }
            }
            return prefix;
        }
        private string BuildPropFindBody()
        {
            TextBuilder2 body = new TextBuilder2();
            body.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            string prefix = this.BuildPropNamespace();
            TextBuilder2 start = body;
            string[] parts = new string[5];
            parts[0] = "<";
            parts[1] = prefix;
            parts[2] = PropFindElement;
            parts[3] = GetReportFilter();
            parts[4] = ">";
            start.Append(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(parts, 407, 394));
            // An empty property list asks for all properties. Otherwise each property becomes an
            // empty element named by its href, prefixed from its GetName() namespace when set,
            // else with the DAV: prefix.
            if (metadata.Info.GetCount() == 0)
            {
                body.Append(MessageFormatter.y<string, string, string>("<", prefix, "allprop/>", 'ġ', 269));
            }
            else
            {
                body.Append(MessageFormatter.y<string, string, string>("<", prefix, "prop>", 'ǿ', 467));
                for (int i = 0; i < metadata.Info.GetCount(); i++)
                {
                    DavProperty property = GetProperty(i);
                    body.Append("<").Append(ValueHelper.MeasureStringLength<string>(property.GetName(), 672, 693) > 0 ? GetNamespacePrefix(property.GetName()) : prefix).Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(property.GetHref(), "/>", 385, 'Ƹ'));
                }
                body.Append(MessageFormatter.y<string, string, string>("</", prefix, "prop>", 'ˉ', 741));
            }
            body.Append("</" + prefix + "propfind>");
            return body.ToText();
        }
        /// <summary>
        /// Returns the prefix name plus ":" of the first declaration with the given URI whose
        /// prefix name is not "xmlns"; returns "" when none matches.
        /// </summary>
        private string GetNamespacePrefix(string uri)
        {
            for (int i = 0; i < Properties.GetCount(); i++)
            {
                NamespaceDeclaration declaration = (NamespaceDeclaration)Properties.PeekItem(i);
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(declaration.GetNamespaceUri(), uri, 149, 232) && !MelmeTro.unauth_rst.StringsEqual<string, string>(declaration.GetPrefixName(), WebDavResource.XmlnsAttribute, 731, 678))
                {
                    return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(declaration.GetPrefixName(), ":", 522, 'ȳ');
                }
            }
            return "";
        }
        /// <summary>
        /// Builds a propertyupdate document with one set or remove block per property whose
        /// operation is non-zero. For a set of "displayname" to "x" with prefix "D:", the block is
        /// "&lt;D:set&gt;&lt;D:prop&gt;&lt;D:displayname&gt;x&lt;/D:displayname&gt;&lt;/D:prop&gt;&lt;/D:set&gt;".
        /// A property with an empty value is written as a self-closing element.
        /// </summary>
        private string BuildPropPatchBody()
        {
            TextBuilder2 body = new TextBuilder2();
            string prefix = this.BuildPropNamespace();
            body.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            TextBuilder2 start = body;
            string[] parts = new string[5];
            parts[0] = "<";
            parts[1] = prefix;
            parts[2] = WebDavResource.PropertyUpdateElement;
            parts[3] = GetReportFilter();
            parts[4] = ">";
            start.Append(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(parts, 413, 384));
            bool hasOperations = false;
            for (int i = 0; i < metadata.Info.GetCount(); i++)
            {
                int operation = GetProperty(i).GetDepth();
                if (operation != 0)
                {
                    hasOperations = true;
                    DavProperty property = GetProperty(i);
                    body.Append(ParameterHandlerBase.ConcatStrings<string, string, string, string>("<", prefix, OperationNames[operation], ">", '˧', 718)).Append(MessageFormatter.y<string, string, string>("<", prefix, "prop>", 'Ύ', 930)).Append("<").Append(ValueHelper.MeasureStringLength<string>(property.GetName(), 739, 758) > 0 ? GetNamespacePrefix(property.GetName()) : prefix).Append(property.GetHref());
                    if (ValueHelper.MeasureStringLength<string>(property.GetOwner(), 1008, 997) > 0)
                    {
                        body.Append(MessageFormatter.y<string, string, string>(">", property.GetOwner(), "</", 'ʖ', 698)).Append(ValueHelper.MeasureStringLength<string>(property.GetName(), 681, 700) > 0 ? GetNamespacePrefix(property.GetName()) : prefix).Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(property.GetHref(), ">", 546, 'ț'));
                    }
                    else
                    {
                        body.Append("/>");
                    }
                    body.Append(MessageFormatter.y<string, string, string>("</", prefix, "prop>", '\u008E', 162)).Append(ParameterHandlerBase.ConcatStrings<string, string, string, string>("</", prefix, OperationNames[operation], ">", 'ȗ', 574));
                }
            }
            // Throws EmptyPatchCode (477) when every property has operation 0, including when the
            // list is empty, so no empty PROPPATCH is sent.
            if (!hasOperations)
            {
                throw new OpmlException(EmptyPatchCode, "PatchProperties cannot be performed when no property operations are specified.");
            }
            body.Append("</" + prefix + "propertyupdate>");
            return body.ToText();
        }
        /// <summary>
        /// The body string is built by the caller before this runs, so clearing metadata.Info and
        /// Properties here does not change the request. It only empties the lists before the
        /// response is processed. parseState is 1 during hU(2) so ReportTransfer feeds the reply to
        /// the handler. The finally resets body, method and parseState.
        /// </summary>
        protected internal void SendXmlRequest(string url, string method, string body)
        {
            PrepareRequest();
            TextBuilder2 headers = CreateRequest();
            this.WriteDepthHeader(headers);
            iA(headers.ToText());
            hs("text/xml; charset=\"utf-8\"");
            @is(method);
            hR(url);
            hd(BufferHelper.ToAsciiBytes(body));
            parseState = 1;
            metadata.Info.TruncateTo(0);
            TableInfoCollection.ClearList<System.Collections.ArrayList>(Properties, 878, 841);
            multiStatusHandler.ResetDocument();
            try
            {
                hU(2);
            }
            finally
            {
                hd(SessionBase.EmptyBytes);
                @is("");
                parseState = 0;
            }
        }
        /// <summary>
        /// The fQ() value and a clone of the fW() settings are captured before base.ResetState and
        /// reapplied after it with hR and hp. metadata.Tag and gnx are then reapplied through iV
        /// and iL. If cloning throws, the exception is swallowed and the settings are not
        /// reapplied.
        /// </summary>
        protected internal void PrepareRequest()
        {
            AuthSettings proxySettings = null;
            string savedValue = fQ();
            try
            {
                proxySettings = (AuthSettings)fW().Clone();
            }
            catch (System.Exception)
            {
            }
            base.ResetState();
            hR(savedValue);
            this.iV(metadata.Tag);
            iL(gnx);
            if (proxySettings != null)
            {
                hp(proxySettings);
            }
        }
        /// <summary>
        /// Forwards every transfer event to gny. When index is 1, parseState is 1 and hK(Qf())
        /// starts with "2", the data is converted with BufferHelper.UI and written to the
        /// multistatus handler. Handler errors go to ReportError; other OpmlExceptions from the
        /// checks are swallowed.
        /// </summary>
        public override void ReportTransfer(int index, long position, int percent, byte[] data)
        {
            if (gny != null)
            {
                gny.OnLongEvent(index, position, percent, data);
            }
            try
            {
                if (index == 1 && parseState == 1 && MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(hK(Qf()), "2", 813, 773))
                {
                    try
                    {
                        string text = BufferHelper.UI(data);
                        multiStatusHandler.WriteRaw(text);
                    }
                    catch (OpmlException ex)
                    {
                        this.ReportError(ex);
                    }
                }
            }
            catch (OpmlException)
            {
            }
        }
        /// <summary>
        /// Like the other forwarders below, this passes the event to gny and does nothing when the
        /// owner was not a SettingsBase.
        /// </summary>
        public override void RaiseStatus(string field, int code, string value, string extra)
        {
            if (gny != null)
            {
                gny.OnReadEvent(field, code, value);
            }
        }
        public override void RaiseConnectionError(int code, string message)
        {
            if (gny != null)
            {
                gny.OnWriteEvent(code, message);
            }
        }
        public override void RaiseClosed(int code, string message)
        {
            // The base handler runs before the owner is told.
            base.RaiseClosed(code, message);
            if (gny != null)
            {
                gny.OnIndexEvent(code, message);
            }
        }
        public override void ReportPair(string name, string message)
        {
            // Also dropped while PendingError is set, as in ReportRecord.
            if (!(gny == null || PendingError != null))
            {
                gny.OnPairEvent(name, message);
            }
        }
        public override void ReportFlags(string name, bool[] flags)
        {
            if (gny != null)
            {
                gny.OnFlagsEvent(name, flags);
            }
        }
        public override void ReportStatus(string name, int code, string value)
        {
            if (gny != null)
            {
                gny.OnMixedEvent(name, code, value);
            }
        }
        public override void ReportTriple(int code, string name, string value)
        {
            if (gny != null)
            {
                gny.OnTripleEvent(code, name, value);
            }
        }
        public override void OnProgress(int code)
        {
            if (gny != null)
            {
                gny.OnIntEvent(code);
            }
        }
        public override void OnFinished(int code)
        {
            if (gny != null)
            {
                gny.OnCountEvent(code);
            }
        }
        public override void OnErrorReported(int code, string message)
        {
            if (gny != null)
            {
                gny.OnNamedEvent(code, message);
            }
        }
        public override void ReportRecord(string first, string second, string third, string fourth, string fifth, bool flag)
        {
            if (!(gny == null || PendingError != null))
            {
                gny.OnFlaggedEvent(first, second, third, fourth, fifth, flag);
            }
        }
        public void NotifyStatus(string name, string value)
        {
            if (gny != null)
            {
                gny.OnTextEvent(name, value);
            }
        }
        /// <summary>
        /// The resource is stored only within the maxResources limit, but the owner event fires for
        /// every call. With maxResources 2, a third call adds nothing to gnw yet still raises
        /// OnFullEvent.
        /// </summary>
        public virtual void AddResource(string first, string second, string third, string fourth, string fifth, string sixth, bool flag)
        {
            if (maxResources == -1 || (maxResources > 0 && gnw.GetCount() < maxResources))
            {
                ResourceLocator resource = new ResourceLocator(first, second, third, fourth, fifth, sixth, flag);
                gnw.AddItem(resource);
            }
            if (gny != null)
            {
                gny.OnFullEvent(first, second, third, fourth, fifth, sixth);
            }
        }
        /// <summary>
        /// Fills OperationNames so that indexes 1 and 2 match the operation values read in
        /// BuildPropPatchBody.
        /// </summary>
        static WebDavResource()
        {
            string[] names = new string[3];
            names[0] = "";
            names[1] = "set";
            names[2] = "remove";
            OperationNames = names;
        }
    }
}
