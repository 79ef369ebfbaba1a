/*
 * Keeps a mutable tree of named nodes for path lookup: XPathNode links each node to its parent,
 * its siblings and its first and last child, and ResolvePath walks that tree one slash-separated
 * step at a time, handling '.', '..', prefixed names, and the predicates [n], [@name=value] and
 * last(). Prefixes are resolved through the NamespaceDeclaration entries each node keeps, climbing
 * to the parent when none fits. NodeIdentity holds the names a node is matched by, and nodes can
 * share one until a setter copies it. NamespaceScopeStack keeps declarations per nested scope,
 * creating a scope's list only when a declaration arrives. StringInternPool returns one string
 * instance for each distinct character run taken from a StringBuilder.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Asn1Codec
{
internal sealed class XPathNode : KeyBase
{
/// <summary>
/// Head of this node's child chain; children are linked through their own links fields rather than
/// held in a list.
/// </summary>
private XPathNode firstChild;
/// <summary>
/// Tail of the child chain, which lets AppendChild and the last() predicate start at the end
/// without a walk.
/// </summary>
private XPathNode lastChild;
/// <summary>
/// Despite the name, this list holds the node's NamespaceDeclaration entries: ResolvePrefix casts
/// every item to that type, and FromParsed fills it from ToNamespaces.
/// </summary>
internal EntryList children;
/// <summary>
/// NamedValue entries that HasAttribute scans.
/// </summary>
internal EntryList attributes;
/// <summary>
/// Array view of the child chain that BuildChildIndex builds on demand; every insert and removal
/// sets it to null so it cannot go stale.
/// </summary>
internal EntryList childIndex;
internal string text;
internal int position;
internal int flags;
internal int extent;
internal int marker;
/// <summary>
/// False while the identity may be shared with other nodes; GetWritableIdentity copies the identity
/// before the first change.
/// </summary>
private bool ownsIdentity;
private NodeIdentity identity;
/// <summary>
/// Primary is the parent, Secondary the previous sibling and Tertiary the next sibling, while Count
/// is the number of this node's own children.
/// </summary>
private BdcModelWriter.FieldSet links = new BdcModelWriter.FieldSet();
public XPathNode()
{
this.children = new EntryList();
this.attributes = new EntryList();
this.identity = new NodeIdentity();
this.ownsIdentity = true;
this.text = String.@Empty;
} // XPathNode
public XPathNode(XPathNode parent, string localName, string fullName, string prefix, string namespaceUri, EntryList attributes, EntryList children, int position, int extent)
{
this.links.Primary = parent as XPathNode;
this.identity = new NodeIdentity(prefix, namespaceUri, localName, fullName);
this.ownsIdentity = true;
this.attributes = attributes;
this.children = children;
this.position = position;
this.extent = extent;
this.text = String.@Empty;
} // XPathNode
/// <summary>
/// Shares the given identity instead of copying it, so later renames through the setters copy it
/// first.
/// </summary>
internal XPathNode(XPathNode parent, NodeIdentity identity, EntryList attributes, EntryList children, int position, int extent)
{
this.links.Primary = (XPathNode)parent;
this.identity = identity;
this.ownsIdentity = false;
this.attributes = attributes;
this.children = children;
this.position = position;
this.extent = extent;
this.text = String.@Empty;
} // XPathNode
public string GetFullName()
{
return this.identity.FullName;
} // GetFullName
public string GetLocalName()
{
return this.identity.LocalName;
} // GetLocalName
public void SetLocalName(string localName)
{
this.GetWritableIdentity().LocalName = localName;
} // SetLocalName
public string GetPrefix()
{
return this.identity.Prefix;
} // GetPrefix
public void SetPrefix(string prefix)
{
this.GetWritableIdentity().SetPrefixAndFullName(prefix);
} // SetPrefix
public string ComputeQualifiedName()
{
return this.identity.BuildQualifiedName();
} // ComputeQualifiedName
public string GetNamespace()
{
return this.identity.NamespaceUri;
} // GetNamespace
public void SetNamespace(string namespaceUri)
{
this.GetWritableIdentity().SetNamespaceUriValue(namespaceUri);
} // SetNamespace
/// <summary>
/// Builds the path recursively from the root down: a root named "a" with a child "b" gives "/a/b"
/// for the child.
/// </summary>
public string GetFullPath()
{
string path = String.@Empty;
if (links.Primary != null)
{
path = links.Primary.GetFullPath();
}
return MessageFormatter.Concat(path, @"/", this.GetFullName(), 'N', 98);
} // GetFullPath
/// <summary>
/// Count sits on this node's links and is kept by InsertAfter and RemoveNode, so no walk is needed.
/// </summary>
public int ChildCount()
{
return links.Count;
} // ChildCount
public XPathNode GetFirstChild()
{
return this.firstChild;
} // GetFirstChild
public XPathNode GetLastChild()
{
return this.lastChild;
} // GetLastChild
public XPathNode GetNextSibling()
{
return links.Tertiary;
} // GetNextSibling
public XPathNode GetPreviousSibling()
{
return links.Secondary;
} // GetPreviousSibling
public XPathNode GetParent()
{
return links.Primary;
} // GetParent
/// <summary>
/// Copy-on-write: a shared identity is copied before it is returned, so renaming this node leaves
/// the other nodes that share it unchanged.
/// </summary>
internal NodeIdentity GetWritableIdentity()
{
if (this.identity == null || !this.ownsIdentity)
{
this.identity = new NodeIdentity(this.identity);
this.ownsIdentity = true;
}
return this.identity;
} // GetWritableIdentity
public void ResetIdentity(string prefix, string namespaceUri, string localName)
{
this.identity = new NodeIdentity(prefix, namespaceUri, localName);
this.ownsIdentity = true;
} // ResetIdentity
public int CountChildren()
{
return links.Count;
} // CountChildren
/// <summary>
/// Built once and then reused until an edit clears it; ResolvePath uses it for an [n] step that has
/// no name.
/// </summary>
public EntryList BuildChildIndex()
{
if (this.childIndex == null)
{
this.childIndex = new EntryList(links.Count);
for (XPathNode node = this.firstChild; node != null; node = node.links.Tertiary)
{
EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(this.childIndex, node, 964, 'ϒ');
}
}
return this.childIndex;
} // BuildChildIndex
public int GetSiblingCount(string name)
{
int count = 0;
if (links.Primary != null)
{
count = links.Primary.links.Count;
}
return count;
} // GetSiblingCount
/// <summary>
/// Looks in this node's declarations first and then up the parent chain; an entry matches on either
/// its prefix or its URI, and the search yields an empty string at the root if nothing matches.
/// </summary>
public string ResolvePrefix(string prefix)
{
for (int index = 0; index < children.GetCount(); index++)
{
NamespaceDeclaration declaration = (NamespaceDeclaration)children.PeekItem(index);
if (MelmeTro.unauth_rst.StringsEqual(declaration.GetPrefixName(), prefix, 337, 300) || MelmeTro.unauth_rst.StringsEqual(declaration.GetNamespaceUri(), prefix, 178, 207))
{
return declaration.GetNamespaceUri();
} // if
} // for
return (links.Primary != null) ? links.Primary.ResolvePrefix(prefix) : String.@Empty;
} // ResolvePrefix
public XPathNode SelectNode(string path)
{
return this.SelectNodeByPath(new StringTokenizer(path, "/"));
} // SelectNode
public XPathNode SelectNodeByPath(StringTokenizer path)
{
return this.ResolvePath(path, false);
} // SelectNodeByPath
/// <summary>
/// Consumes one token from the tokenizer per call and recurses on the node it finds for the
/// remaining tokens, so a null at any step ends the walk. With matchSelf set, the step must
/// describe this node itself, and a later step is always looked up among the children.
/// </summary>
public XPathNode ResolvePath(StringTokenizer path, bool matchSelf)
{
XPathNode node = null;
string step = path.NextToken();
if (MelmeTro.unauth_rst.StringsEqual(step, @".", 170, 215))
{
node = this;
}
else if (MelmeTro.unauth_rst.StringsEqual(step, @"..", 384, 509))
{
// A '..' step at the root gives null and stops the walk.
node = links.Primary;
}
else
{
int index = 0;
int end = 0;
string predicate = String.@Empty;
// Splits "name[pred]" into the step "name" and the predicate text between the brackets.
if ((index = StringIndexer.Find(step, @"[", 234, 154)) > -1)
{
end = XmlNamespaceDeclaration.E(step, @"]", index, 768, 888);
predicate = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(BufferHelper.SubstringRange(step, index + 1, end), 439, 'Ǖ');
step = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(BufferHelper.SubstringRange(step, 0, index), 945, 'ϓ');
}
// A prefixed step such as "a:item" becomes the resolved URI, ending in '/', followed by "item".
// With a bound to "urn:x" that gives "urn:x/item", the same form that BuildQualifiedName yields
// and MatchesName compares.
if ((index = StringIndexer.Find(step, @":", 630, 518)) != -1)
{
string namespaceUri = this.ResolvePrefix(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(BufferHelper.SubstringRange(step, 0, index), 619, 'ȉ'));
// A prefix that resolves to nothing makes the whole path fail.
if (ValueHelper.MeasureStringLength(namespaceUri, 660, 641) == 0)
{
return null;
}
if (!AuthenticatedAesStream.CheckSuffix(namespaceUri, @"/", 188, 131))
{
namespaceUri = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(namespaceUri, @"/", 610, 'ɛ');
}
step = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(namespaceUri, MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(BufferHelper.Substring2(step, index + 1), 143, 'í'), 4, '=');
}
if (matchSelf && ValueHelper.MeasureStringLength(step, 260, 273) > 0 && !this.IsMatch(step))
{
return null;
}
if (ValueHelper.MeasureStringLength(predicate, 881, 868) > 0 && this.firstChild != null)
{
// An [n] predicate is 1-based and is checked against the total number of children, not against the
// number of children that match the name.
if (IsNumeric(predicate))
{
int ordinal = ParseNumber(predicate);
if (ordinal < 1 || ordinal > links.Count)
{
return null;
}
if (!matchSelf)
{
if (ValueHelper.MeasureStringLength(step, 746, 767) == 0)
{
// An unnamed step such as "[3]" picks the third child directly from the cached index (slot 2).
node = (XPathNode)BuildChildIndex().PeekItem(ordinal - 1);
}
else
{
// Counts down only on matching children: for "item[2]" the loop stops at the second child named
// item, and node ends as null if fewer match.
for (node = this.firstChild; node != null; node = node.links.Tertiary)
{
if (node.IsMatch(step))
{
ordinal--;
}
if (ordinal == 0)
{
break;
}
}
}
}
else
{
// When matching this node itself, only [1] can succeed.
if (ordinal != 1)
{
return null;
}
}
}
else
{
if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(predicate, @"@", 825, 785))
{
string attributeName = String.@Empty;
string attributeValue = String.@Empty;
// For [@id="7"] the name is "id", the bounds then move past the '=' and past any quote characters
// at both ends, giving the value "7".
if ((index = XmlNamespaceDeclaration.E(predicate, @"=", 1, 367, 279)) > 1)
{
attributeName = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(BufferHelper.SubstringRange(predicate, 1, index), 178, 'Ð');
index++;
end = ValueHelper.MeasureStringLength(predicate, 566, 547) - 1;
char quote = ColumnVisitor.ReadCharAt(predicate, end, 'ț', 'ɴ');
if (quote == '"' || quote == '\'')
{
while (ColumnVisitor.ReadCharAt(predicate, index, '̮', '́') == quote)
{
index++;
}
}
quote = ColumnVisitor.ReadCharAt(predicate, end, 'ĥ', 'Ŋ');
if (quote == '"' || quote == '\'')
{
while (ColumnVisitor.ReadCharAt(predicate, end, 'Ȣ', 'ɍ') == quote)
{
end--;
}
}
attributeValue = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(BufferHelper.SubstringRange(predicate, index, end + 1), 325, 'ħ');
}
else
{
// Without '=', everything after '@' is the name and the value stays empty, so HasAttribute then
// compares against an empty value.
attributeName = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(BufferHelper.Substring2(predicate, 1), 8, 'j');
}
if (!matchSelf)
{
for (node = this.firstChild; node != null; node = node.links.Tertiary)
{
if (node.IsMatch(step))
{
if (node.HasAttribute(attributeName, attributeValue))
{
break;
} // if
} // if
} // for
} // if
else
{
if (!this.HasAttribute(attributeName, attributeValue))
{
return null;
}
} // if
}
else
{
// "last()" picks the last matching child, and "last()-k" walks back past k more matches: last()-1
// is the second-to-last child that matches.
if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(predicate, "last()", 479, 503))
{
end = 0;
if ((index = StringIndexer.Find(predicate, @"-", 997, 917)) > -1)
{
string offsetText = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(BufferHelper.Substring2(predicate, index + 1), 444, 'Ǟ');
if (IsNumeric(offsetText))
{
end = ParseNumber(offsetText);
}
else
{
return null;
} // if
} // if
for (node = this.lastChild; node != null; node = node.links.Secondary)
{
if (node.IsMatch(step))
{
if (end == 0)
{
break;
} // if
end--;
} // if
} // for
} // if
else
{
// Any other predicate form is not supported and fails the lookup.
return null;
} // if
} // if
} // if
} // if
else
{
if (!matchSelf)
{
// A plain step takes the first child that matches, or null.
for (node = this.firstChild; node != null; node = node.links.Tertiary)
{
if (node.IsMatch(step))
{
break;
} // if
} // for
} // if
} // if
} // if
// With matchSelf the result of this step is always this node, whatever the branches above set.
if (matchSelf)
{
node = this;
}
if (path.HasMoreTokens() && node != null)
{
return node.ResolvePath(path, false);
}
else
{
return node;
}
} // ResolvePath
/// <summary>
/// An empty name or "*" matches any node; otherwise the identity decides.
/// </summary>
public bool IsMatch(string name)
{
if (ValueHelper.MeasureStringLength(name, 990, 971) == 0 || MelmeTro.unauth_rst.StringsEqual(name, @"*", 813, 848))
{
return true;
}
return this.identity.MatchesName(name);
} // IsMatch
/// <summary>
/// An empty string passes this check, and ParseNumber then gives 0, which the [n] range check
/// rejects.
/// </summary>
private static bool IsNumeric(string value)
{
for (int index = 0; index < ValueHelper.MeasureStringLength(value, 33, 52); index++)
{
if (!CharClassifier.P(ColumnVisitor.ReadCharAt(value, index, 'ϴ', 'Λ'), '±', 194))
{
return false;
} // if
} // for
return true;
} // IsNumeric
/// <summary>
/// Builds the value digit by digit from the character code minus 48 (the code of '0'): "12" gives
/// 1*10+2 = 12.
/// </summary>
private static int ParseNumber(string value)
{
int result = 0;
for (int index = 0; index < ValueHelper.MeasureStringLength(value, 598, 579); index++)
{
result = result * 10 + (ColumnVisitor.ReadCharAt(value, index, 'ţ', 'Č') - 48);
}
return result;
} // ParseNumber
/// <summary>
/// A "p:name" argument also requires the attribute's ContributorUri to equal "p"; without a prefix
/// the attribute is matched on its name and value alone.
/// </summary>
public bool HasAttribute(string name, string value)
{
string prefix = @"";
int colon = StringIndexer.Find(name, @":", 773, 885);
if (colon >= 0)
{
prefix = BufferHelper.SubstringRange(name, 0, colon);
name = BufferHelper.Substring2(name, colon + 1);
}
for (int index = 0; index < attributes.GetCount(); index++)
{
NamedValue attribute = (NamedValue)attributes.GetItem(index);
if (ValueHelper.MeasureStringLength(prefix, 469, 448) > 0 && !MelmeTro.unauth_rst.StringsEqual(attribute.ContributorUri(), prefix, 538, 615))
{
continue;
}
if (MelmeTro.unauth_rst.StringsEqual(attribute.GetName(), name, 169, 212) && MelmeTro.unauth_rst.StringsEqual(attribute.GetValue(), value, 80, 45))
{
return true;
}
}
return false;
} // HasAttribute
/// <summary>
/// Sets the parent link here because InsertAfter only splices the sibling links.
/// </summary>
public void AppendChild(XPathNode node)
{
node.links.Primary = this;
this.InsertAfter(this.lastChild, node);
} // AppendChild
/// <summary>
/// Increments the child count first for both paths; a null anchor or an empty chain sends the node
/// to the front.
/// </summary>
private void InsertAfter(XPathNode anchor, XPathNode node)
{
links.Count = links.Count + 1;
if (this.firstChild == null || this.lastChild == null || anchor == null)
{
this.InsertFirst(node);
}
else
{
// Splices the node between anchor and its old next sibling, moving lastChild when anchor was the
// tail.
XPathNode next = anchor.links.Tertiary;
anchor.links.Tertiary = node;
node.links.Secondary = anchor;
node.links.Tertiary = next;
if (next == null)
{
this.lastChild = node;
}
else
{
next.links.Secondary = node;
}
this.childIndex = null;
}
} // InsertAfter
private void InsertFirst(XPathNode node)
{
if (this.firstChild == null)
{
this.lastChild = this.firstChild = node;
node.links.Tertiary = null as XPathNode;
node.links.Secondary = null as XPathNode;
}
else
{
node.links.Tertiary = this.firstChild;
node.links.Secondary = null as XPathNode;
this.firstChild.links.Secondary = node;
this.firstChild = node;
}
this.childIndex = null;
} // InsertFirst
public void RemoveChild(string path)
{
XPathNode node = this.SelectNode(path);
if (node != null)
{
this.RemoveNode(node);
}
} // RemoveChild
/// <summary>
/// Ignores nodes whose parent is not this node, so the count is only lowered for real children; the
/// neighbours are relinked and first or last move when the node was at an end.
/// </summary>
public void RemoveNode(XPathNode node)
{
if ((object)node.links.Primary != (object)this)
{
return;
}
links.Count = links.Count - 1;
XPathNode previous = node.links.Secondary;
XPathNode next = node.links.Tertiary;
if (previous == null)
{
this.firstChild = next;
}
else
{
previous.links.Tertiary = next;
}
if (next == null)
{
this.lastChild = previous;
}
else
{
next.links.Secondary = previous;
}
this.childIndex = null;
} // RemoveNode
public void RemoveAt(int index)
{
XPathNode node = this.GetChildAt(index);
if (node != null)
{
this.RemoveNode(node);
}
this.childIndex = null;
} // RemoveAt
public XPathNode FindChild(string name)
{
for (XPathNode node = this.firstChild; node != null; node = node.links.Tertiary)
{
if (node.IsMatch(name))
{
return node;
}
}
return null;
} // FindChild
/// <summary>
/// Zero-based walk along the chain: index 2 moves two steps from the first child, and an index past
/// the end gives null.
/// </summary>
public XPathNode GetChildAt(int index)
{
XPathNode node = this.firstChild;
while (index-- > 0 && node != null)
{
node = node.links.Tertiary;
}
return node;
} // GetChildAt
public void InsertAt(XPathNode node, int index)
{
node.links.Primary = this;
// Index 0 gives a null anchor, so the node becomes the first child.
XPathNode anchor = index > 0 ? this.GetChildAt(index - 1) : null;
this.InsertAfter(anchor, node);
} // InsertAt
public void InsertChildAt(XPathNode node, int index)
{
this.InsertAt(node, index);
} // InsertChildAt
public string GetText6()
{
return ValueHelper2.ConvertToString<object>(this.text, 'ʰ', 659);
} // GetText6
public void SetText(string text)
{
this.text = text;
} // SetText
/// <summary>
/// The copy shares children, attributes, identity and child pointers with this node but gets a
/// links object of its own, so relinking the copy does not change this node's links.
/// </summary>
public override object Clone()
{
XPathNode copy = (XPathNode)this.MemberwiseClone();
copy.links = new BdcModelWriter.FieldSet();
copy.links.Primary = this.links.Primary;
copy.links.Secondary = this.links.Secondary;
copy.links.Tertiary = this.links.Tertiary;
copy.links.Count = this.links.Count;
return copy;
} // Clone
/// <summary>A node that XmlParser built (PathNode2) and its subtree as nodes of this tree: the same names, attributes, namespaces, text and inner span.</summary>
internal static XPathNode FromParsed(PathNode2 parsed, XPathNode parent)
{
// The constructor already records the parent, and AppendChild then splices each child into the
// chain in source order.
XPathNode node = new XPathNode(parent, parsed.GetText(), parsed.GetDotNetVersionLabel(), parsed.GetNamespaceUri(), parsed.GetNamespaceValue(), ToAttributes(parsed.conditions), ToNamespaces(parsed.attributes), parsed.ordinal, parsed.cachedValue);
node.SetText(parsed.GetBufferedText());
for (PathNode2 child = parsed.GetFirstChild(); child != null; child = child.GetNextSibling())
{
node.AppendChild(FromParsed(child, node));
} // for
return node;
} // FromParsed
/// <summary>Nodes that XmlParser built, each with its subtree, as nodes of this tree.</summary>
internal static EntryList FromParsed(ObjectStack2 parsed)
{
EntryList nodes = new EntryList();
foreach (PathNode2 node in parsed) nodes.Add(FromParsed(node, null));
return nodes;
} // FromParsed
/// <summary>XmlParser's attributes (SettingEntry) as NamedValue entries.</summary>
internal static EntryList ToAttributes(ObjectStack2 parsed)
{
EntryList attributes = new EntryList();
foreach (SettingEntry entry in parsed) attributes.Add(new NamedValue(entry.Name3, entry.Category, entry.Scope, entry.Value));
return attributes;
} // ToAttributes
/// <summary>XmlParser's namespace declarations (NameValueAttribute) as NamespaceDeclaration entries.</summary>
internal static EntryList ToNamespaces(ObjectStack2 parsed)
{
EntryList namespaces = new EntryList();
foreach (NameValueAttribute declaration in parsed) namespaces.Add(new NamespaceDeclaration(declaration.GetValue(), declaration.GetProductLabel()));
return namespaces;
} // ToNamespaces
} // end of class XPathNode
}

namespace Asn1Codec
{
/// <summary>
/// Pairs a namespace URI with its prefix; the URI is kept in declaration.Type and the prefix in
/// declaration.Value.
/// </summary>
internal sealed class NamespaceDeclaration : KeyBase
{
private bool isDefault;
private RdnSequence.NameValuePair declaration;
public NamespaceDeclaration() :
this(@"", @"")
{
} // NamespaceDeclaration
public NamespaceDeclaration(string namespaceUri, string prefix)
{
this.declaration.Type = namespaceUri;
this.declaration.Value = prefix;
} // NamespaceDeclaration
public string GetNamespaceUri()
{
return declaration.Type;
} // GetNamespaceUri
public string GetPrefixName()
{
return declaration.Value;
} // GetPrefixName
public bool IsDefault()
{
return this.isDefault;
} // IsDefault
public void SetNamespaceUri(string namespaceUri)
{
this.declaration.Type = namespaceUri;
} // SetNamespaceUri
public void SetPrefixName(string prefix)
{
this.declaration.Value = prefix;
} // SetPrefixName
public void SetDefault(bool isDefault)
{
this.isDefault = isDefault;
} // SetDefault
/// <summary>
/// A string equals the declaration when it equals the URI. For a string with a ':' after its first
/// character, both sides get the same "prefix:" in front, so the test still comes down to the
/// string against the URI.
/// </summary>
public override bool Equals(object other)
{
if (other is string)
{
string name = (string)other;
if (StringIndexer.Find(name, @":", 512, 624) > 0)
{
return MelmeTro.unauth_rst.StringsEqual(MessageFormatter.Concat(declaration.Value, @":", name, 'Ο', 947), MessageFormatter.Concat(declaration.Value, @":", declaration.Type, 'b', 78), 125, 0);
}
else
{
return (name == declaration.Type);
}
}
return base.Equals(other);
} // Equals
public override int GetHashCode()
{
return base.GetHashCode();
} // GetHashCode
/// <summary>
/// Renders ":prefix" followed by ="uri", leaving out the prefix part when the prefix is "xmlns":
/// prefix "a" with "urn:x" gives :a="urn:x".
/// </summary>
public override string ToString()
{
TextBuilder2 builder = new TextBuilder2();
builder.Append(@"");
if (!MelmeTro.unauth_rst.StringsEqual(declaration.Value, @"xmlns", 766, 643))
{
builder.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(@":", declaration.Value, 524, 'ȵ'));
}
builder.Append(MessageFormatter.Concat(@"=""", declaration.Type, @"""", 'ɘ', 628));
return builder.ToText();
} // ToString
public override object Clone()
{
return this.MemberwiseClone();
} // Clone
public bool MatchesUri(string namespaceUri)
{
return BufferHelper.EqualsOrdinal(declaration.Type, namespaceUri);
} // MatchesUri
} // end of class NamespaceDeclaration
}

namespace Asn1Codec
{
internal sealed partial class NodeIdentity
{
/// <summary>
/// In this type FullName is built from Prefix and NamespaceUri, and BuildQualifiedName from
/// LocalName and NamespaceUri, so the field names do not describe their roles; the code below is
/// the guide.
/// </summary>
public string NamespaceUri;
public string Prefix;
public string LocalName;
public string FullName;
public NodeIdentity()
{
this.NamespaceUri = String.@Empty;
this.Prefix = String.@Empty;
this.LocalName = String.@Empty;
this.FullName = String.@Empty;
} // NodeIdentity
public NodeIdentity(string namespaceUri)
{
this.NamespaceUri = namespaceUri;
this.Prefix = String.@Empty;
this.LocalName = String.@Empty;
this.FullName = namespaceUri;
} // NodeIdentity
public NodeIdentity(string prefix, string namespaceUri, string localName)
{
this.NamespaceUri = namespaceUri;
this.LocalName = localName;
this.SetPrefixAndFullName(prefix);
} // NodeIdentity
public NodeIdentity(string prefix, string namespaceUri, string localName, string fullName)
{
this.NamespaceUri = namespaceUri;
this.Prefix = prefix;
this.LocalName = localName;
this.FullName = fullName;
} // NodeIdentity
public NodeIdentity(NodeIdentity other)
{
this.NamespaceUri = other.NamespaceUri;
this.Prefix = other.Prefix;
this.LocalName = other.LocalName;
this.FullName = other.FullName;
} // NodeIdentity
/// <summary>
/// Joins LocalName and NamespaceUri with one '/': LocalName "urn:x" and NamespaceUri "item" give
/// "urn:x/item", and LocalName "urn:x/" gives the same result without doubling the slash.
/// </summary>
public string BuildQualifiedName()
{
return this.LocalName + ((ValueHelper.MeasureStringLength(this.LocalName, 376, 365) > 0 && !AuthenticatedAesStream.CheckSuffix(this.LocalName, @"/", 891, 836)) ? MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(@"/", this.NamespaceUri, 773, '̼') : this.NamespaceUri);
} // BuildQualifiedName
/// <summary>
/// With prefix "a" and NamespaceUri "item" the FullName is "a:item"; with an empty prefix it is
/// just "item".
/// </summary>
public void SetPrefixAndFullName(string prefix)
{
this.Prefix = prefix;
if (ValueHelper.MeasureStringLength(this.Prefix, 526, 539) > 0)
{
this.FullName = MessageFormatter.Concat(this.Prefix, @":", this.NamespaceUri, 'Ϡ', 972);
}
else
{
this.FullName = this.NamespaceUri;
}
} // SetPrefixAndFullName
/// <summary>
/// Recomputes FullName so that it keeps following the new value.
/// </summary>
public void SetNamespaceUriValue(string namespaceUri)
{
this.NamespaceUri = namespaceUri;
this.SetPrefixAndFullName(this.Prefix);
} // SetNamespaceUriValue
/// <summary>
/// A name matches on FullName, on NamespaceUri alone, or on the qualified form, which is the form
/// that ResolvePath produces for prefixed steps.
/// </summary>
public bool MatchesName(string name)
{
return (BufferHelper.EqualsOrdinal(this.FullName, name) || BufferHelper.EqualsOrdinal(this.NamespaceUri, name) || BufferHelper.EqualsOrdinal(name, this.BuildQualifiedName()));
} // MatchesName
} // end of class NodeIdentity
}

namespace Asn1Codec
{
/// <summary>
/// Each entered scope gets a declaration list only once something is declared in it; pendingScopes
/// counts the entered scopes that still have no list.
/// </summary>
internal sealed class NamespaceScopeStack
{
private int pendingScopes;
private CastFunction.ColumnBuffer scopes;
public List<NamespaceDeclaration> GetCurrentScope()
{
return this.scopes.Columns;
} // GetCurrentScope
public void ClearAll()
{
this.scopes.Groups.Clear();
this.scopes.Columns = (List<NamespaceDeclaration>)null;
this.pendingScopes = 0;
} // ClearAll
/// <summary>
/// Turns the pending scopes into entries on the first declaration: after two EnterScope calls, this
/// adds one null placeholder and then the new list, so each entered scope still owns one entry in
/// Groups.
/// </summary>
public void AddDeclaration(NamespaceDeclaration declaration)
{
if (this.scopes.Columns == null)
{
if (this.pendingScopes > 0)
{
for (int index = 0; index < this.pendingScopes - 1; index++)
{
this.scopes.Groups.Add((List<NamespaceDeclaration>)null);
}
this.pendingScopes = 0;
}
this.scopes.Columns = new List<NamespaceDeclaration>();
this.scopes.Groups.Add(this.scopes.Columns);
}
this.scopes.Columns.Add(declaration);
} // AddDeclaration
public void EnterScope()
{
this.scopes.Columns = null as List<NamespaceDeclaration>;
this.pendingScopes++;
} // EnterScope
/// <summary>
/// Leaving a pending scope only lowers the count, because it never added an entry. When that lowers
/// the count to zero, the current list is set back to the top entry without removing anything.
/// Otherwise the top entry is removed and the entry below becomes current.
/// </summary>
public void ExitScope()
{
bool emptied = false;
if (this.pendingScopes > 0)
{
this.pendingScopes--;
if (this.pendingScopes == 0)
{
emptied = true;
}
else
{
return;
}
}
int count = this.scopes.Groups.Count;
if (!emptied && count > 0)
{
count = count - 1;
this.scopes.Groups.RemoveAt(count);
}
this.scopes.Columns = (count > 0) ? this.scopes.Groups[count - 1] : ((List<NamespaceDeclaration>)null);
} // ExitScope
/// <summary>
/// Searches from the innermost scope outward and skips null placeholders, so an inner declaration
/// hides an outer one with the same prefix; a null prefix is looked up as an empty one.
/// </summary>
public NamespaceDeclaration FindDeclaration(string prefix)
{
if (prefix == null)
{
prefix = String.@Empty;
}
for (int index = this.scopes.Groups.Count - 1; index >= 0; index--)
{
List<NamespaceDeclaration> scope = this.scopes.Groups[index];
if (scope != null)
{
for (int item = 0; item < scope.Count; item++)
{
NamespaceDeclaration declaration = scope[item];
if (MelmeTro.unauth_rst.StringsEqual(prefix, declaration.GetPrefixName(), 495, 402))
{
return declaration;
}
}
}
}
return null;
} // FindDeclaration
public NamespaceScopeStack()
{
this.scopes.Groups = new List<List<NamespaceDeclaration>>();
this.pendingScopes = 0;
} // NamespaceScopeStack
} // end of class NamespaceScopeStack
}

namespace Asn1Codec
{
/// <summary>
/// Hash table with chained buckets. state.Count is the index mask (31 means 32 buckets),
/// state.Position counts the stored strings, and state.Offset seeds every hash.
/// </summary>
internal sealed class StringInternPool
{
private MelmeTro.includes.uiFormResult_rst.FormResultState state;
public StringInternPool()
{
this.state.Count = 31;
this.state.Buffers = new StringInternPool.Entry[this.state.Count + 1];
this.state.Offset = SymmetricCipher5.GetElapsedTicks(970, 995);
} // StringInternPool
/// <summary>
/// An empty or reversed range gives String.Empty and stores nothing. Otherwise each character of
/// start..end-1 is folded in as hash + (c ^ (hash &lt;&lt; 7)), starting from the seed plus the
/// length, and three final subtract-shift steps mix the high bits into the low bits used by the
/// mask.
/// </summary>
public string Intern(System.Text.StringBuilder buffer, int start, int end)
{
int length = end - start;
if (length <= 0)
{
return String.Empty;
}
int hash = this.state.Offset + length;
hash = hash + (DefaultCodeBuilder.J(buffer, start, 560, 592) ^ hash << 7);
for (int index = start + 1; index < end; index++)
{
hash = hash + (DefaultCodeBuilder.J(buffer, index, 468, 436) ^ hash << 7);
}
hash = hash - (hash >> 17);
hash = hash - (hash >> 11);
hash = hash - (hash >> 5);
// Compares the stored hash before comparing characters, so a full comparison only runs on likely
// hits; masking also gives a slot in range when the hash is negative.
for (StringInternPool.Entry entry = this.state.Buffers[hash & this.state.Count]; entry != null; entry = entry.Next)
{
if (entry.Hash == hash && SegmentEquals(entry.Text, buffer, start, end))
{
return entry.Text;
}
}
return this.Add(SenderBase.Extract(buffer, start, length, 613, 'Ȣ'), hash);
} // Intern
/// <summary>
/// New entries go at the head of their bucket. The table grows when the stored count reaches the
/// mask value: with mask 31, the 32nd string doubles it to 64 buckets, and the next growth comes at
/// the 64th string.
/// </summary>
private string Add(string text, int hash)
{
int slot = hash & this.state.Count;
StringInternPool.Entry entry = new StringInternPool.Entry(text, hash, this.state.Buffers[slot]);
this.state.Buffers[slot] = entry;
int previous = this.state.Position;
this.state.Position = previous + 1;
if (previous == this.state.Count)
{
this.Grow();
}
return text;
} // Add
/// <summary>
/// Reuses the stored hash of each entry to place it under the wider mask, without reading any
/// characters; the order within each chain is reversed by the move.
/// </summary>
private void Grow()
{
int mask = (this.state.Count << 1) + 1;
StringInternPool.Entry[] table = new StringInternPool.Entry[mask + 1];
StringInternPool.Entry[] buffers = this.state.Buffers;
for (int index = 0; index < buffers.Length; index++)
{
StringInternPool.Entry entry = buffers[index];
while (entry != null)
{
int slot = entry.Hash & mask;
StringInternPool.Entry next = entry.Next;
entry.Next = table[slot];
table[slot] = entry;
entry = next;
}
}
this.state.Buffers = table;
this.state.Count = mask;
} // Grow
/// <summary>
/// Checks the lengths first so that the character loop never reads past either range.
/// </summary>
public static bool SegmentEquals(string text, System.Text.StringBuilder buffer, int start, int end)
{
int length = end - start;
if (ValueHelper.MeasureStringLength(text, 229, 240) != length)
{
return false;
}
for (int index = 0; index < length; index++)
{
if (ColumnVisitor.ReadCharAt(text, index, 'ő', 'ľ') != DefaultCodeBuilder.J(buffer, start + index, 91, 59))
{
return false;
}
}
return true;
} // SegmentEquals
/// <summary>
/// Node of a bucket chain; Hash is kept so that lookups and rehashing can avoid recomputing it.
/// </summary>
internal sealed class Entry
{
public string Text;
public int Hash;
public StringInternPool.Entry Next;
public Entry(string text, int hash, StringInternPool.Entry next)
{
this.Text = text;
this.Hash = hash;
this.Next = next;
} // Entry
} // end of class Entry
} // end of class StringInternPool
}
