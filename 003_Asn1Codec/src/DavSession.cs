/*
 * Drives WebDAV requests through an inherited request engine. Most verb methods call
 * PrepareRequest, build header text with CreateRequestWriter, set the verb with iy, the URL with
 * Wh and any body with WK, then send with WL and clear the verb in a finally block. The namespace
 * declarations in resources and the property list in axs supply the XML bodies for PROPFIND,
 * PROPPATCH and LOCK. SendRequest sets base.r to 1, so OnDataReceived passes 2xx reply text to the
 * DavResponseParser in clientState.e, which fills those lists again. LOCK parses its own reply
 * into the lock fields, and callbacks are forwarded to eventSink when the owner implements
 * IStreamHandlerA.
 */
using System;

namespace Asn1Codec
{
class DavSession : AtomFeedBase
{
/// <summary>
/// Codes used in OpmlException: 471 for a 207 reply to MKCOL, DELETE, COPY or MOVE, 472 when
/// GetPropertyValue finds no name, 476 when a LOCK reply has no token, 477 for PROPPATCH with no
/// operations, and 9999 for any LOCK reply other than 200.
/// </summary>
public const int ServerErrorCode =  471;
public const int ResourceNotFoundCode =  472;
public const int ForbiddenCode =  473;
public const int ConflictCode =  474;
public const int PreconditionFailedCode =  475;
public const int MissingLockTokenCode =  476;
public const int NoPatchOperationsCode =  477;
public const int UnknownServerResponseCode =  9999;
private const int DepthZeroValue = 0;
private const int DepthOneValue = 1;
private const int DepthInfinityValue = 2;

protected internal const string XmlHeader = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
private const string PropfindElement = "propfind";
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
private const string ExclusiveValue = "exclusive";
private const string SharedValue = "shared";
private const string WriteValue = "write";
private const int SetOperationIndex = 0;
private const int RemoveOperationIndex = 1;
/// <summary>
/// Indexed by a property's GetDepth value in BuildPropertyUpdateBody: 1 gives set, 2 gives remove,
/// and 0 is skipped there.
/// </summary>
private static string[] PropertyOperations;
/// <summary>
/// Raw text that seeds every header block made by CreateRequestWriter.
/// </summary>
private string path;
/// <summary>
/// When non-empty, sent as an If header on LOCK, COPY and MOVE and as Lock-Token on UNLOCK; it also
/// stops LOCK from sending a lockinfo body.
/// </summary>
private string lockToken;
private string lockScope;
private string lockOwner;
/// <summary>
/// Timeout header text such as Second-300 or Infinite; empty sends no Timeout header.
/// </summary>
private string lockTimeout;
public bool isPropNameRequest;
/// <summary>
/// Namespace declarations as XmlAttribute entries, with the namespace read by GetOsMajor and the
/// prefix by GetTag; SendRequest clears them before the reply is parsed.
/// </summary>
protected internal EntryList resources;
private bool overwrite;
protected internal string destination;
/// <summary>
/// Null unless the first constructor argument implements IStreamHandlerA; while null, every
/// forwarding callback does nothing.
/// </summary>
private IStreamHandlerA eventSink;
private Recipient.DavClientState clientState;
internal IRecordWriter transport;
internal EntryList pendingResources;
internal EntryList pendingProperties;
internal string contentType;
internal int pendingDepth;
internal int pendingStatus;
internal string baseUri;
internal string userAgent;
internal string hostName;
internal string username;
internal string password;
internal string realm;
internal string nonce;
internal string opaque;
internal string authScheme;

static DavSession()
{
PropertyOperations = new string[] { "", "set", "remove" };
}

public DavSession(object aa, object ac) : base(aa, ac)
{
// Initialize, through ResetState, empties most of these defaults again, including the write value
// put in base.p.
clientState = new Recipient.DavClientState();

path = "";
clientState.K = "";
lockToken = "";
lockScope = "";
base.p = WriteValue;
lockOwner = "";
lockTimeout = "";
isPropNameRequest = false;
clientState.I = 0;
base.r = 0;

// Stays null until the last constructor line, so OnOpenChanged's null check covers calls made
// before then.
clientState.e = null;

resources = new EntryList();

axs = new EntryList();
clientState.F = new EntryList();
// -1 means AddResourceEntry stores entries without a cap.
clientState.W = -1;
overwrite = false;
destination = "";
clientState.p = "";
clientState.l = "";
eventSink = null;
if (aa is IStreamHandlerA)
{
eventSink = (IStreamHandlerA)aa;
}

// An OpmlException from Initialize is swallowed, so construction still finishes.
try
{
Initialize();
}
catch(OpmlException)
{
}
ie(0);

clientState.e = new DavResponseParser(this, ac);
}
public override void OnOpenChanged(bool aa)
{
if (clientState.e != null)
{
clientState.e.Dispose();
}
base.OnOpenChanged(aa);
}
public void SetPath(string aa)
{
path = PemEncodingHelper.TrimLastLineBreak(aa);
}
protected internal  void WriteRaw(string aa)
{
iD(aa);
}
public string GetPath()
{
return path;
}
public void SetDepth(int aa)
{
    clientState.I = aa;

}
public int GetDepth()
{
    return clientState.I;
}
private void AppendDepthHeader(TextBuilder2 aa)
{
// Stored depth 1 gives Depth: 0, 2 gives Depth: 1 and 3 gives Depth: infinity; 0 or any other
// value sends no Depth header.
switch(clientState.I)
{
case 1:
aa.Append("Depth: 0\r\n");
break;
case 2:
aa.Append("Depth: 1\r\n");
break;
case 3:
aa.Append("Depth: infinity\r\n");
break;
}
}
public string GetLockScope()
{
    return clientState.p;
}
public void SetLockScope(string aa)
{
// Kept in clientState and applied through ij by PrepareRequest on each request; null becomes empty
// text.
clientState.p=PemEncodingHelper.NullToEmptyText(aa);
}
public string GetLockType()
{
    return clientState.l;
}
public void SetLockType(string aa)
{
// Kept in clientState and applied through iW by PrepareRequest on each request.
clientState.l=PemEncodingHelper.NullToEmptyText(aa);
}
public string GetDestination()
{
return destination;
}
public void SetDestination(string aa)
{
// Written under the lock on aqf.
lock(aqf)
{
destination = PemEncodingHelper.NullToEmptyText(aa);
}
}
public void ApplyLockScope(StreamAdapter aa)
{
f(aa);
if (aa != null)
{
destination = "";
}
}
public void ApplyLockType(StreamAdapter aa)
{
C(aa);
// This checks LocalStream after C runs, not the argument itself.
if (LocalStream != null)
{
destination = "";
}
}
public void SetLockToken(string aa)
{
lockToken = aa != null ? aa : "";
}
public string GetLockToken()
{
return lockToken;
}
public void SetLockScopeValue(string aa)
{
lockScope = aa != null ? aa : "";
}
public string GetLockScopeValue()
{
return lockScope;
}
public void SetBaseUri(string aa)
{
// base.p is also the lock type: BuildLockInfo sends it as locktype, and Lock overwrites it from
// the reply.
base.p = aa != null ? aa : "";
}
public string GetBaseUri()
{
return base.p;
}
public void SetLockOwner(string aa)
{
lockOwner = aa != null ? aa : "";
}
public string GetLockOwner()
{
return lockOwner;
}
public void SetLockTimeout(int aa)
{
// 0 clears the timeout, -1 gives Infinite, and any other n gives Second-n, so 300 becomes
// Second-300.
lockTimeout = aa == 0 ? "" : aa == -1 ? "Infinite" : "Second-" + aa;
}
public int GetLockTimeout()
{
// The prefix match ignores case. Second-300 parses back to 300, Infinite to -1, and empty or other
// text to 0; the number is parsed as long and then cast to int.
if (lockTimeout.ToLower().StartsWith("second-"))
{
return (int)long.Parse(PemEncodingHelper.SubstringFrom(lockTimeout, "second-".Length));
}
else if (lockTimeout.ToLower().Equals("infinite"))
{
return -1;
}
else
{
return 0;
}
}
public EntryList GetResources()
{
return resources;
}
public int GetResourceCount()
{
return resources.ItemCount();
}

public void AddPropertyName(XmlAttribute aa)
{
    resources.Add(aa);
}

public void RemovePropertyName(string aa)
{
// Tags are compared by ordinal string equality, and a match is removed at the current index.
for (int i = 0; i < resources.ItemCount(); i++)
{
if (((XmlAttribute)resources.GetItem(i)).GetTag() == aa)
{
resources.RemoveAtIndex(i);
}
}
}
protected internal  virtual void EnsureDavNamespace()
{
// Adds an xmlns declaration for DAV: unless some entry already carries that namespace, so
// generated bodies declare it.
for (int i = 0; i < resources.ItemCount(); i++)
{
XmlAttribute fm = (XmlAttribute)resources.GetItemAt(i);
if ("DAV:" == fm.GetOsMajor())
{
return;
}
}
resources.Add(new XmlAttribute("DAV:", "xmlns"));
}
protected internal string BuildPropertyNamespaces()
{
// Each entry's string form is appended with a leading space so the result fits inside an opening
// tag; an OpmlException ends the loop but keeps what was built.
object aa = new TextBuilder2();
EnsureDavNamespace();
try
{
for (int i = 0; i < resources.ItemCount(); i++)
{
XmlAttribute fm = (XmlAttribute)resources.GetItem(i);
((TextBuilder2)aa).Append(" " + fm);
}
}
catch(OpmlException)
{
}
return ((TextBuilder2)aa).ToText();
}
public DavProperty GetProperty(int aa)
{
EnsurePropertyIndex(aa);
return (DavProperty)axs.GetItem(aa);
}
internal void EnsurePropertyIndex(int aa)
{
// Out-of-range indexes throw code 202; a null slot inside the range is filled with a new
// DavProperty, so GetProperty returns an object instead of null.
if (aa < 0 || aa >= axs.ItemCount())
{
throw new OpmlException(202, "Invalid DAVPropertyIndex.");
}
if (axs.GetItem(aa) == null)
{
axs.SetItem(new DavProperty(), aa);
}
}
internal void ClearProperties()
{
axs.Clear();
}
public EntryList GetProperties()
{
return axs;
}
public int GetPropertyCount()
{
return axs.ItemCount();
}
internal void ResizeProperties(int aa)
{
// Shrinks by truncation or grows by appending empty properties; a list of 3 resized to 5 gains 2.
if (aa <= axs.ItemCount())
{
axs.TruncateTo(aa);
return;
}
for (int i = axs.ItemCount(); i < aa; i++)
{
axs.AddItem(new DavProperty());
}
}
public void AddProperty(DavProperty aa)
{
axs.Add(aa);
}
public void RemovePropertyAt(int aa)
{
axs.RemoveAtIndex(aa);
}
public DavLockEntry GetResource(int aa)
{
EnsureResourceIndex(aa);
return (DavLockEntry)clientState.F.GetItem(aa);
}
private void EnsureResourceIndex(int aa)
{
// Same rule for the resource list: code 202 when out of range, and a null slot becomes a new
// DavLockEntry.
if (aa < 0 || aa >= GetResourceListCount())
{
throw new OpmlException(202, "Invalid DAVResourceIndex.");
}
if (clientState.F.GetItem(aa) == null)
{
clientState.F.SetItem(new DavLockEntry(), aa);
}
}
public EntryList GetResourceList()
{
return clientState.F;
}
public int GetResourceListCount()
{
return clientState.F.ItemCount();
}
protected internal override string GetRequestValue(IConfigReader aa)
{
// For MaxResources, when aa.t() is false the cap W is set from aa.C() and empty text is returned;
// otherwise the cap is returned as text. For IsDir with aa.t() true, entry aa.r() is checked and
// its IsEnabled value is returned as text.
if (aa.X("MaxResources"))
{
if (!aa.t())
{
clientState.W = aa.C();
return "";
}
return "" + clientState.W;
}
else if (aa.X("IsDir") && aa.t())
{
int i = aa.r();
EnsureResourceIndex(i);
return "" + ((DavLockEntry)clientState.F.GetItemAt(i)).IsEnabled();
}
return base.GetRequestValue(aa);
}
public int FindPropertyIndex(string aa)
{
for (int i = 0; i < axs.ItemCount(); i++)
{
// Names match ignoring case; the first match is returned, or -1.
if (PemEncodingHelper.EqualsIgnoreCase(aa, GetProperty(i).GetOsMajor()))
{
return i;
}
}
return -1;
}
public int FindEmptyPropertyIndex()
{
for (int i = 0; i < axs.ItemCount(); i++)
{
if (PemEncodingHelper.EqualsIgnoreCase("", GetProperty(i).GetOsMajor()))
{
return i;
}
}
return -1;
}
public void SetProperty(string aa, string ac)
{
// A slot is reused in this order: one with this name, else the first with both an empty name and
// an empty value, else a new DAV: property appended.
int i = FindPropertyIndex(aa);
if (i == -1)
{
for (int j = 0; j < axs.ItemCount(); j++)
{
// Slots with a name are passed over.
if (!PemEncodingHelper.EqualsIgnoreCase("", GetProperty(j).GetOsMajor()))
{
continue;
}
if (GetProperty(j).GetEtag() == "")
{
i = j;
break;
}
}
}
if (i == -1)
{
axs.AddItem(new DavProperty("DAV:", aa, 0, "", ac, ""));
}
else
{
// On a reused slot, the name goes in through SetSecondaryValue and the value through SetEtag.
GetProperty(i).SetSecondaryValue(aa);
GetProperty(i).SetEtag(ac);
}
}
public void AddResourceProperty(string aa, string ac)
{
// The arguments are swapped for XmlAttribute: aa becomes the tag and ac the namespace.
resources.Add(new XmlAttribute(ac, aa));
}
public string GetPropertyValue(string aa)
{
for (int i = 0; i < axs.ItemCount(); i++)
{
// Unlike FindPropertyIndex, this match is case-sensitive; with no match it throws
// ResourceNotFoundCode.
if (GetProperty(i).GetOsMajor() == aa)
{
return GetProperty(i).GetEtag();
}
}
throw new OpmlException(ResourceNotFoundCode, "No such property: " + aa + ".");
}
public override void Initialize()
{
ResetState();
}
protected internal void ResetState()
{
// pR() runs first. Then the lock, path and destination strings, the depth, the overwrite flag and
// both lists are cleared; the resource list F and cap W are kept.
base.pR();
clientState.K = lockToken = lockScope = base.p = lockOwner = lockTimeout = "";
path = clientState.K;
destination = "";
clientState.I = 0;
overwrite = false;
axs.Clear();
resources.Clear();
}
public void SetOverwrite(bool aa)
{
overwrite = aa;
}
public bool GetOverwrite()
{
return overwrite;
}
public void Lock(string aa)
{
// Depth, Timeout and If lines are added only when set; with a token held, no lockinfo body is
// sent.
object a = CreateRequestWriter();
AppendDepthHeader((TextBuilder2)a);
if (lockTimeout.Length > 0)
{
((TextBuilder2)a).Append("Timeout: ").Append(lockTimeout).Append("\r\n");
}
if (lockToken.Length > 0)
{
((TextBuilder2)a).Append("If: (<").Append(lockToken).Append(">)\r\n");
}
PrepareRequest();
this.Wh(aa);
this.iy("LOCK"); // VERB
iD(((TextBuilder2)a).ToText());
if (lockToken.Length == 0)
{
WK(PemEncodingHelper.EncodeAsciiOrLatin1Bytes(BuildLockInfo()));
}
try
{
// The finally block clears the verb and restores the body to SessionBase.v even if sending throws.
WL(2);
}
finally
{
this.iy("");
WK(SessionBase.v);
}

// Only an exact 200 is accepted, so 201 throws UnknownServerResponseCode. On 200 the reply body
// goes into a MarkupParser, and each lock field is read from activelock or left empty when its
// node is absent.
if (Wx(yf()) == "200")
{
MarkupParser parser = new MarkupParser(null, aqf);
parser.WriteElement(((SessionBase)this).M.V(yH()), true);
if (parser.HasXPathNode("/prop/lockdiscovery/activelock/locktype/[1]"))
{
parser.ValidateXPath("/prop/lockdiscovery/activelock/locktype/[1]");
base.p = parser.GetNodeDetail();
} else
{
base.p = "";
}
if (parser.HasXPathNode("/prop/lockdiscovery/activelock/lockscope/[1]"))
{
parser.ValidateXPath("/prop/lockdiscovery/activelock/lockscope/[1]");
lockScope = parser.GetNodeDetail();
}
else
{
lockScope = "";
}
if (parser.HasXPathNode("/prop/lockdiscovery/activelock/owner/href"))
{
parser.ValidateXPath("/prop/lockdiscovery/activelock/owner/href");
lockOwner = parser.GetNodeAttributes();
}
else
{
lockOwner = "";
}
if (parser.HasXPathNode("/prop/lockdiscovery/activelock/timeout"))
{
parser.ValidateXPath("/prop/lockdiscovery/activelock/timeout");
lockTimeout = parser.GetNodeAttributes();
}
else
{
lockTimeout = "";
}
// Unlike the other fields, a missing token throws MissingLockTokenCode; the fields read above stay
// updated.
if (parser.HasXPathNode("/prop/lockdiscovery/activelock/locktoken/href"))
{
parser.ValidateXPath("/prop/lockdiscovery/activelock/locktoken/href");
lockToken = parser.GetNodeAttributes();
}
else
{
throw new OpmlException(MissingLockTokenCode, "Server did not return a locktokens value.");
}
}
else
{
throw new OpmlException(UnknownServerResponseCode, "Unknown server response: " + yf() + ".");
}
}
public void Unlock(string aa)
{
object a = CreateRequestWriter();
// The token header is sent only when a token is held. No status check follows, and the token is
// not cleared afterwards.
if (lockToken.Length > 0)
{
((TextBuilder2)a).Append("Lock-Token: <").Append(lockToken).Append(">\r\n");
}
PrepareRequest();
iD(((TextBuilder2)a).ToText());
this.Wh(aa);
this.iy("UNLOCK"); // VERB
try
{
WL(2);
}
finally
{
this.iy("");
}
}
public void MakeCollection(string aa)
{
PrepareRequest();
iD(CreateRequestWriter().ToText());
this.Wh(aa);
this.iy("MKCOL"); // VERB
try
{
WL(2);
}
finally
{
this.iy("");
}
// Only a 207 multi-status reply raises ServerErrorCode here; other statuses are not checked.
if (Wx(yf()) == "207")
{
throw new OpmlException(ServerErrorCode, "Server error: " + yf());
}
}
public void PutResource(string aa)
{
try
{
// destination serves as the target path for this transfer only, and finally resets it to empty.
PrepareRequest();
((FileTransferClient)this).SetTargetPath(destination);
iD(CreateRequestWriter().ToText());
this.Wh(aa);
WL(1);
}
finally
{
((FileTransferClient)this).SetTargetPath("");
}
}
public void PutBytes(string aa, byte[] ac)
{
PrepareRequest();
// The given bytes are the body while base.pv sends, and are restored to SessionBase.v afterwards.
WK(ac);
iD(CreateRequestWriter().ToText());
try
{
base.pv(aa);
}
finally
{
WK(SessionBase.v);
}
}
public void GetResourceStream(string aa)
{
try
{
PrepareRequest();
// destination serves as the source path during pD, and finally resets it.
base.SetSourcePath(destination);
iD(CreateRequestWriter().ToText());
base.pD(aa);
}
finally
{
base.SetSourcePath("");
}
}
public void CopyResource(string aa, string ac)
{
TransferResource("COPY", aa, ac);
}
public void MoveResource(string aa, string ac)
{
TransferResource("MOVE", aa, ac);
}
public void DeleteResource(string aa)
{
PrepareRequest();
iD(CreateRequestWriter().ToText());
this.Wh(aa);
this.iy("DELETE"); // VERB
try
{
WL(2);
}
finally
{
this.iy("");
}
if (Wx(yf()) == "207")
{
throw new OpmlException(ServerErrorCode, "Server error: " + yf());
}
}
public void FindPropertyNames(string aa)
{
string BB = GetPropertyPrefix();
// Builds a propname body inline; with prefix D: the elements are D:propfind and D:propname.
SendRequest(aa, "PROPFIND", "<?xml version=\"1.0\" encoding=\"utf-8\"?><" + BB + "propfind" + BuildPropertyNamespaces() + "><" + BB + "propname/></" + BB + "propfind>");
}
public void FindProperties(string aa)
{
SendRequest(aa, "PROPFIND", BuildPropfindBody());
}
public void PatchProperties(string aa)
{
SendRequest(aa, "PROPPATCH", BuildPropertyUpdateBody());
}
public void FindPropertyNamesOnly(string aa)
{
// Clears the resource list and sends PROPFIND with an empty body while the flag is true; the flag
// goes false after a normal return.
isPropNameRequest = true;

clientState.F.Clear();
SendRequest(aa, "PROPFIND", "");
isPropNameRequest = false;
}
protected internal TextBuilder2 CreateRequestWriter()
{
object aa = new TextBuilder2(path);
// Cache-Control: no-cache is added when xV(), which PrepareRequest clones as ProxySettings, has a
// non-empty host.
if (xV().GetHost().Length > 0)
{
((TextBuilder2)aa).Append("Cache-Control: no-cache\r\n");
}
return (TextBuilder2)aa;
}
/// <summary>
/// Sends COPY or MOVE to the Destination, with Overwrite T or F. A 207 multi-status reply is
/// treated as a failure.
/// </summary>
private void TransferResource(string aa, string ac, string ad)
{
// Headers go in this order: Destination, Depth, Overwrite, then If when a token exists.
object a = CreateRequestWriter();
((TextBuilder2)a).Append("Destination: ").Append(ad).Append("\r\n");
AppendDepthHeader((TextBuilder2)a);
if (overwrite)
{
((TextBuilder2)a).Append("Overwrite: ").Append("T").Append("\r\n");
}
else
{
((TextBuilder2)a).Append("Overwrite: ").Append("F").Append("\r\n");
}
if (lockToken.Length > 0)
{
((TextBuilder2)a).Append("If: (<").Append(lockToken).Append(">)\r\n");
}
// A non-empty clientState.K becomes the request body through EncodeAsciiOrLatin1Bytes.
if (clientState.K.Length > 0)
{
WK(PemEncodingHelper.EncodeAsciiOrLatin1Bytes(clientState.K));
}
PrepareRequest();
this.iy(aa); // VERB
this.Wh(ac);
iD(((TextBuilder2)a).ToText());
try
{
WL(2);
}
finally
{
this.iy("");
}
if (Wx(yf()) == "207")
{
throw new OpmlException(ServerErrorCode, "Server error: " + yf());
}
}

private string BuildLockInfo()
{
object aa = new TextBuilder2();
string tagName = GetPropertyPrefix();
((TextBuilder2)aa).Append(XmlHeader + "<" + tagName +"lockinfo" + BuildPropertyNamespaces() + ">");
if (lockScope.Length > 0)
{
string scopeValue = lockScope;
// exclusive and shared get the DAV: prefix; any other text is used unchanged as the element name.
if (scopeValue == ExclusiveValue || scopeValue == SharedValue)
{
scopeValue = tagName + scopeValue;
}
((TextBuilder2)aa).Append("<" + tagName + "lockscope>")
.Append("<").Append(scopeValue).Append("/>")
.Append("</" + tagName + "lockscope>");
}
if (base.p.Length > 0)
{
string lockType = base.p;
// Only the value write gets the prefix added.
if (lockType == WriteValue)
{
lockType = tagName + lockType;
}
((TextBuilder2)aa).Append("<" + tagName + "locktype>")
.Append("<").Append(lockType).Append("/>")
.Append("</" + tagName + "locktype>");
}
((TextBuilder2)aa).Append("<" + tagName + "owner>")
.Append("<" + tagName + "href>")
.Append(lockOwner)
.Append("</" + tagName + "href>")
.Append("</" + tagName + "owner>");
((TextBuilder2)aa).Append("</" + tagName + "lockinfo>");
// The owner element is always written, even with empty owner text. With prefix D:, scope exclusive
// and type write, the body holds D:exclusive inside lockscope and D:write inside locktype.
return ((TextBuilder2)aa).ToText();
}

protected internal virtual string GetPropertyPrefix()
{
string NSP = "";
// The last entry with namespace DAV: and a tag that is neither empty nor xmlns wins, so tag D
// gives D:; with none, elements are unprefixed.
for (int i = 0; i < resources.ItemCount(); i++)
{
XmlAttribute fm = (XmlAttribute)resources.GetItemAt(i);
if (fm.GetOsMajor() == "DAV:" && fm.GetTag().Length > 0 && fm.GetTag() != XmlnsAttribute)
{
NSP = ((XmlAttribute)resources.GetItemAt(i)).GetTag()+":";
}
}
return NSP;
}
private string BuildPropfindBody()
{
object aa = new TextBuilder2();
((TextBuilder2)aa).Append(XmlHeader);
String NSP = GetPropertyPrefix();
((TextBuilder2)aa).Append("<" + NSP + PropfindElement + BuildPropertyNamespaces() + ">");
// An empty property list asks for allprop; otherwise each property is named inside prop, prefixed
// by its own namespace or by the DAV: prefix.
if (axs.ItemCount() == 0)
{
((TextBuilder2)aa).Append("<" + NSP + AllPropElement + "/>");
}
else
{
((TextBuilder2)aa).Append("<" + NSP + PropElement + ">");
for (int i = 0; i < axs.ItemCount(); i++)
{
DavProperty xt = GetProperty(i);
((TextBuilder2)aa).Append("<").Append((xt.GetUri().Length > 0 ? FindNamespacePrefix(xt.GetUri()) : NSP)).Append(xt.GetOsMajor() + "/>");
}
((TextBuilder2)aa).Append("</" + NSP + PropElement + ">");
}
((TextBuilder2)aa).Append("</" + NSP + PropfindElement + ">");
return ((TextBuilder2)aa).ToText();
}
private string FindNamespacePrefix(string aa)
{
for (int i = 0; i < resources.ItemCount(); i++)
{
XmlAttribute fm = (XmlAttribute)resources.GetItemAt(i);
// Takes the first entry with this namespace and a tag other than xmlns; with none, the empty
// result leaves the element unprefixed.
if (fm.GetOsMajor() == aa && fm.GetTag() != XmlnsAttribute)
{
return ((XmlAttribute)resources.GetItemAt(i)).GetTag()+":";
}
}
return "";
}
private string BuildPropertyUpdateBody()
{
object aa = new TextBuilder2();
string NSP = GetPropertyPrefix();
((TextBuilder2)aa).Append(XmlHeader);
((TextBuilder2)aa).Append("<" + NSP + PropertyUpdateElement + BuildPropertyNamespaces() + ">");
bool hasOperations = false;
for (int i = 0; i < axs.ItemCount(); i++)
{
// A value of 0 means no operation, while 1 and 2 pick set or remove. For example, value 1, name
// displayname, text x and prefix D: give D:set, D:prop and D:displayname holding x; an empty text
// gives a self-closing element.
int xtP = GetProperty(i).GetDepth();
if (xtP == 0)
{
continue;
}
hasOperations = true;
DavProperty xt = GetProperty(i);
((TextBuilder2)aa).Append("<" + NSP +PropertyOperations[xtP]+">")
.Append("<"+NSP+PropElement+">")
.Append("<")
.Append(xt.GetUri().Length > 0 ? FindNamespacePrefix(xt.GetUri()) : NSP)
.Append(xt.GetOsMajor());
if (xt.GetEtag().Length > 0)
{
((TextBuilder2)aa).Append(">" + xt.GetEtag() + "</")
.Append(xt.GetUri().Length > 0 ? FindNamespacePrefix(xt.GetUri()) : NSP)
.Append(xt.GetOsMajor()+">");
}
else
{
((TextBuilder2)aa).Append("/>");
}
((TextBuilder2)aa).Append("</"+NSP+PropElement+">")
.Append("</" + NSP +PropertyOperations[xtP]+">");
}
// Checked after the loop, so a list whose entries are all 0 still throws.
if (!hasOperations)
{
throw new OpmlException(NoPatchOperationsCode, "PatchProperties cannot be performed when no property operations are specified.");
}
((TextBuilder2)aa).Append("</" + NSP + PropertyUpdateElement + ">");
return ((TextBuilder2)aa).ToText();
}
protected internal void SendRequest(string aa, string ac, string ad)
{
// The caller builds the body string ad before this call, so clearing the lists below leaves it
// intact; the lists are emptied before the reply is parsed.
PrepareRequest();
object headers = CreateRequestWriter();
AppendDepthHeader((TextBuilder2)headers);
iD(((TextBuilder2)headers).ToText());

this.Wy("text/xml; charset=\"utf-8\"");
this.iy(ac);
this.Wh(aa);
WK(PemEncodingHelper.EncodeAsciiOrLatin1Bytes(ad));
// r = 1 makes OnDataReceived feed reply data to the parser; finally resets it to 0.
base.r = 1;
axs.TruncateTo(0);
resources.Clear();
clientState.e.CompleteNode();
try
{
WL(2);
}
finally
{
WK(SessionBase.v);
this.iy("");
base.r = 0;
}
}
protected internal void PrepareRequest()
{
// The base.b() value and a clone of xV() are read before pR() and applied after it, together with
// the lock scope and type from clientState. If cloning fails, no proxy settings are applied again.
object gam = null;
object getType = base.b();
try
{
gam = (ProxySettings)xV().Clone();
}
catch(Exception)
{
}
base.pR();
i((string)getType);
this.ij(clientState.p);
this.iW(clientState.l);
if (gam != null)
{
WB(gam as ProxySettings);
}
}
public override void OnDataReceived(int aa, long ac, byte[] ad)
{
if (eventSink != null)
{
// Each data chunk is forwarded first. Then, only for channel 1 while r is 1 and the status starts
// with 2, the text goes through TrimNulTerminator to the parser; parse errors go to Y and other
// OpmlExceptions are swallowed.
eventSink.A(aa, ac, Buffers[aa].Q(ac), ad);
}
try
{
if (aa == 1 && base.r == 1 && Wx(yf()).StartsWith("2"))
{
try
{
string response = PemEncodingHelper.TrimNulTerminator(ad);
clientState.e.OnWriteName(response);
}
catch (OpmlException e)
{
Y(e);
}
}
}
catch (OpmlException)
{
}
}
public override void OnElementStart(string aa, int ac, string ad, string ae)
{
if (eventSink != null)
{
eventSink.v(aa, ac, ad);
}
}
public override void  OnTextValue(int aa, string ac)
{
if (eventSink != null)
{
eventSink.Y(aa, ac);
}
}
public  override void OnElementEnd(int aa, string ac)
{
base.OnElementEnd(aa, ac);
if (eventSink != null)
{
eventSink.S(aa, ac);
}
}
public  override void OnAttribute(string aa, string ac)
{
// Forwarded only while aqc is null.
if (eventSink != null && aqc == null)
{
eventSink.N(aa, ac);
}
}
public  override void OnBoolArray(string aa, bool[] ac)
{
if (eventSink != null)
{
eventSink.V(aa, ac);
}
}
public  override void OnIntElement(string aa, int ac, string ad)
{
if (eventSink != null)
{
eventSink.a(aa, ac, ad);
}
}
public  override void OnNamedValue(int aa, string ac, string ad)
{
if (eventSink != null)
{
eventSink.W(aa, ac, ad);
}
}
public override void OnStartTag(int aa)
{
    if (eventSink != null)
{
eventSink.A(aa);
}
}
public  override void OnEndTag(int aa)
{
if (eventSink != null)
{
eventSink.B(aa);
}
}
public  override void OnStringValue(int aa, string ac)
{
if (eventSink != null)
{
eventSink.a(aa, ac);
}
}
public  override void OnPropertyValue(string aa, string ac, string ad, string ae, string ag, bool ah)
{
// Forwarded only while aqc is null.
if (eventSink != null && aqc == null)
{
eventSink.h(aa, ac, ad, ae, ag, ah);
}
}
public  void OnResourceName(string aa, string ac)
{
if (eventSink != null)
{
eventSink.t(aa, ac);
}
}
public  virtual void AddResourceEntry(string aa, string ac, string ad, string ae, string ag, string ah, bool aj)
{
// A W of -1 stores every entry, 0 stores none, and a positive W stops at W entries. With W of 2, a
// third entry is not kept but is still forwarded to eventSink.
if (clientState.W == -1 || clientState.W > 0 && clientState.F.ItemCount() < clientState.W)
{
DavLockEntry al = new DavLockEntry(aa, ac, ad, ae, ag, ah, aj);
clientState.F.AddItem(al);
}
if (eventSink != null)
{
eventSink.Y(aa, ac, ad, ae, ag, ah);
}
}
}
}
