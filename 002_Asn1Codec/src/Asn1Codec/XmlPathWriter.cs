/*
 * Flattens a stream of element paths and values into rows of column values. PushPath and
 * CloseElement move a cursor through a tree of XmlNode2 nodes, and AddValueAt gives each distinct
 * path a column number and writes the value into every leaf under the cursor. Closing back to the
 * root runs Collect, which turns the tree into rows queued in state.Stacks for HasPendingNodes and
 * PopNodes. Column names map to numbers in state.Items, and childIndexes records which columns
 * belong to each element path so they can be blanked on close and merged into grouped rows.
 */
using System;
using System.Collections;
namespace Asn1Codec {
public class XmlPathWriter {

private char separator; private bool normalizeNames;
private XmlNode2 current;
private TypedHashtable<string, int> indexByPath;
/// <summary>
/// Maps an element path to the columns registered while it was current; state.Depths points at the
/// list of the current element.
/// </summary>
private TypedHashtable<string, TypedStack<int>> childIndexes;
/// <summary>
/// Columns whose slot was last given null; the next value for such a slot is combined with that
/// null instead of filling it outright.
/// </summary>
internal TypedStack<int> pendingIndexes;
internal bool mergePending;
private WhoisQuery.QueryState state;
public XmlPathWriter() {
this.state = new WhoisQuery.QueryState();
int startIndex = DefaultStartIndex;
this.state.Index = startIndex;
this.separator = '.';
this.state.Name = ",";
this.normalizeNames = true;
bool skipEmpty = false;
this.state.Enabled = skipEmpty;
pendingIndexes = new TypedStack<int>();
mergePending = false;
this.state.Items = new ObjectHashtable();
this.current = new XmlNode2();
this.state.Stacks = new TypedStack<ObjectStack2>();
this.indexByPath = new TypedHashtable<string, int>();
this.childIndexes = new TypedHashtable<string, TypedStack<int>>();
this.state.Depths = new TypedStack<int>();
this.state.Values = new TypedHashtable<string, string>();
}

public void SetBaseIndex(int index) {
this.state.Index = index;
}

public void SetIndentEnabled(bool enabled) {
this.normalizeNames = enabled;
}

public void SetSeparator(char separatorChar) {
this.separator = separatorChar;
}

public void SetDelimiter(string delimiter) {
this.state.Name = delimiter;
}

public void SetSkipEmpty(bool skipEmpty) {
this.state.Enabled = skipEmpty;
}
public char GetSeparator() {
return this.separator;
}

public string GetCurrentName() {
return this.current.GetName();
}

public ObjectHashtable GetLookup() {
return this.state.Items;
}
public TypedHashtable<string, string> GetAttributes() {
return this.state.Values;
}

public bool HasPendingNodes() {
return this.state.Stacks.GetCount() > 0;
}

public ObjectStack2 PopNodes() {
ObjectStack2 nodes = this.state.Stacks.ReadAt(0);
this.state.Stacks.DeleteAt(0);
return nodes;
}

public bool HasParent() {
return !(this.current.GetParent() == null);
}

/// <summary>
/// Pushing the name the cursor already has reuses its column list and adds no node. A new node
/// starts with its parent's value row itself, not a copy, so values written before it closes also
/// land in the parent's row.
/// </summary>
public void PushPath(string path) {
bool exists = MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(childIndexes, path, 949, 906);
if (exists) {
this.state.Depths = childIndexes.Get2(path);
if (MelmeTro.unauth_rst.StringsEqual<string, string>(current.GetName(), path, 521, 628)) {
return;
}
} else {
this.state.Depths = new TypedStack<int>();
childIndexes.Put(path, this.state.Depths);
}

XmlNode2 node = new XmlNode2();
node.SetName(path);
node.SetValues(current.GetValues()); node.SetParent(current); current.AddChild(node);
this.current = node;

}

public void FlushCurrent() {
this.CloseElement(this.current.GetName());

}

public void CloseElement(string path) {
if (!this.HasParent()) {
return;
}
// The parent receives a copy of the closing node's row with that element's own columns set to
// null, so the next sibling starts without them.
ObjectStack2 values = new ObjectStack2();
values.AppendCollection((ICollection)this.current.GetValues());
TypedStack<int> indexes = childIndexes.Get2(path);
if (indexes != null) {
IEnumerator enumerator = MelmeTro.help.odata.pg_op_xmlclose_rst.GetArrayEnumerator<ArrayList>(indexes, 'ɵ', 626);
try {
while (enumerator.MoveNext()) {
int index = (int)enumerator.Current;
// Column numbers are handed out in increasing order, so once one lies past the copied row all
// later ones do too.
if (index >= values.GetCount()) {
break;
}
values.PlaceItem(null, index);
}
} finally {
IDisposable disposable = enumerator as IDisposable;
if (disposable != null) {
disposable.Dispose();
}
}
}
this.current = this.current.GetParent();
this.current.SetValues(values);
// Back at the root, the tree is flattened into rows and the column list restarts empty.
if (!this.HasParent()) {
this.CollectRows(this.current);
this.state.Depths = new TypedStack<int>(); } else
{
this.state.Depths = childIndexes.Get2(this.current.GetName());
}
}

public void AddValue(string path, string value) {
this.AddValueWithFormat(path, (string)null, value);

}

public void AddValueWithFormat(string path, string name, string value) {
this.AddValueAt(path, (string)null, name, value);
}

public void AddValueAt(string path, string prefix, string name, string value) {
int index = -1;
bool exists = MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(indexByPath, path, 374, 329);
// A new path takes its name from name or BuildName, with prefix in front; on a clash the name is
// rebuilt by MessageFormatter2.r from the escaped last segment of the current element name, the
// separator and the name, then ConcatToString with the separator is repeated until the name is
// unused.
if (!exists) {
if (StringUtil.aR(name)) {
name = this.BuildName(path); }
if (!StringUtil.aR(prefix)) {
name = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(prefix, name, 959, 'Ά'); }
if (this.normalizeNames) {
name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 313, 270); }
if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Items, name, 944, 911)) {
name = MessageFormatter2.r<object, object, object>(EscapePath(SyncStatusTable.SubstringFrom<string>(GetCurrentName(), MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(GetCurrentName(), '/', 787, 815) + 1, 691, 702), this.separator), (object)this.separator, name, '\u034F', '͆');
if (this.normalizeNames) {
name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 426, 413); }
while (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Items, name, 59, 4)) {
name = ColumnVisitor.ConcatToString<object, object>(name, (object)this.separator, 822, 890); } }
// The column number is the count of Items before insertion, so columns are numbered 0, 1, 2 in the
// order their paths first appear.
index = this.state.Items.GetCount(); indexByPath.Put(path, index); this.state.Items.Put(this.normalizeNames ? MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 858, 877) : name, (object)index);
EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.state.Depths, (object)index, 777, '̟');
if (this.state.Enabled) {
this.state.Values.Put(this.normalizeNames ? name.ToLower() : name, path); } } else

{
index = indexByPath.Get2(path);
}
this.AddToLeaves(this.current, index, value);

}


private void AddToLeaves(XmlNode2 node, int index, string value) {


int count = node.GetChildren().GetCount();

if (count > 0) {
int i;
for (i = 0; i < count; i++) {
this.AddToLeaves(node.GetChildren().ReadAt(i), index, value); } } else {


this.SetSlot(node.GetValues(), index, value);
// Only while the cursor is at the root are rows already queued in state.Stacks also given the
// value, so a late root-level value reaches every finished row.
if (!this.HasParent()) {
int row;
for (row = 0; row < this.state.Stacks.GetCount(); row++) {
this.SetSlot(this.state.Stacks.ReadAt(row), index, value); } } }
}

/// <summary>
/// A second value for a filled slot turns it into a list, or in NamedMode into MessageFormatter.y
/// of the old text, the delimiter in state.Name and the new value; outside NamedMode a slot holding
/// "a" then given "b" and "c" ends as the list a, b, c. A null value is stored and its column
/// marked pending, so the next value pairs with null or "[null]" instead of replacing it.
/// </summary>
private void SetSlot(ObjectStack2 row, int index, string value) {
object existing;

if (index >= row.GetCount()) {

row.Resize(index + 1); }
existing = row.ReadAt(index);
if (existing == null) {



int pending = this.mergePending ? Frame.IndexOfItem<object, ArrayList>(this.pendingIndexes, (object)index, 'ɰ', 530) : -1;
if (pending >= 0) {

if (this.state.Index == NamedMode) {

row.PlaceItem(MessageFormatter.y<string, string, string>("[null]", this.state.Name, value, 'ͦ', 842), index);
 } else

{
ObjectStack2 pair = new ObjectStack2();
EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(pair, null, 701, 'ʫ');
EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(pair, value, 98, 't');

row.PlaceItem(pair, index);
 }
this.pendingIndexes.PopAt(pending);
if (this.pendingIndexes.GetCount() == 0) {

this.mergePending = false; } } else

{
row.PlaceItem(value, index);
if (value == null) {

EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.pendingIndexes, (object)index, 685, 'ʻ');
this.mergePending = true; } }
} else

{

if (existing is ObjectStack2) {

EvdeFen.Functions.SIGN.AddToList<ArrayList, object>((ObjectStack2)existing, value, 915, '΅');
} else

{
if (this.state.Index == NamedMode) {

if (value == null) {

value = "[null]"; }
row.PlaceItem(MessageFormatter.y<string, string, string>((string)existing, this.state.Name, value, '\u0018', 52), index);
} else

{
ObjectStack2 pair = new ObjectStack2();
pair.Add((string)existing);
pair.Add(value);

row.PlaceItem(pair, index);
}
}}
}


private void CollectRows(XmlNode2 node) {
this.Collect(node, this.state.Stacks, (TypedStack<ObjectStack2>)null);
}

/// <summary>
/// A locked node splits its children into runs of equal name, and each run's rows become previous
/// for the next run; a leaf with previous rows merges its values into a copy of each. Only the last
/// run's rows reach target, so for children B, B, C the two B rows are each merged with C, giving
/// two rows. Children are cleared afterwards, so collecting consumes the tree.
/// </summary>
private void Collect(XmlNode2 node, TypedStack<ObjectStack2> target, TypedStack<ObjectStack2> previous) {
int count = node.GetChildren().GetCount();

int i;
if (count > 0) {
if (node.IsLocked()) {

TypedStack<ObjectStack2> rows = new TypedStack<ObjectStack2>();
string groupName = node.GetChildren().ReadAt(0).GetName();
for (i = 0; i < count; i++) {
XmlNode2 child = node.GetChildren().ReadAt(i);
if (!MelmeTro.unauth_rst.StringsEqual<string, string>(groupName, child.GetName(), 431, 466)) {
previous = rows;
rows = new TypedStack<ObjectStack2>(); groupName = child.GetName();
}
this.Collect(child, rows, previous);
}
int rowCount = rows.GetCount();
for (i = 0; i < rowCount; i++) {
EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(target, rows.ReadAt(i), 207, 'Ù');
}
TableInfoCollection.ClearList<ArrayList>(rows, 345, 382); } else
{
for (i = 0; i < count; i++) {
this.Collect(node.GetChildren().ReadAt(i), target, previous);
}
}} else


{
if (previous != null)

{
int previousCount = previous.GetCount();
for (i = 0; i < previousCount; i++) EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(target, this.MergeRow(previous.ReadAt(i), node.GetValues(), node.GetName()), 955, 'έ');
} else {
target.Add((object)node.GetValues());
}}


node.ClearChildren(); }

/// <summary>
/// Starts from a copy of baseRow and overwrites only the columns registered for path with that
/// node's values, growing the row when needed.
/// </summary>
private ObjectStack2 MergeRow(ObjectStack2 baseRow, ObjectStack2 values, string path) {
ObjectStack2 row = new ObjectStack2();
row.AppendCollection((ICollection)baseRow);

IEnumerator enumerator = MelmeTro.help.odata.pg_op_xmlclose_rst.GetArrayEnumerator<ArrayList>(childIndexes.Get2(path), '\u008A', 141);
try {
while (enumerator.MoveNext()) {
int index = (int)enumerator.Current;
if (index >= row.GetCount()) {
row.Resize(index + 1); }
row.PlaceItem(values.ReadAt(index), index);
}
} finally {
IDisposable disposable = enumerator as IDisposable;
if (disposable != null) {
disposable.Dispose();
}
}
return row;

}

public void Reset() {

this.state.Items = new ObjectHashtable();
TableInfoCollection.ClearList<ArrayList>(this.state.Stacks, 219, 252);

ConnectionObserver.ResetTable<Hashtable>(indexByPath, 329, 277);

ConnectionObserver.ResetTable<Hashtable>(childIndexes, 697, 741);

TableInfoCollection.ClearList<ArrayList>(this.state.Depths, 202, 237);
pendingIndexes = new TypedStack<int>();
mergePending = false; this.current.ClearChildren(); this.current = new XmlNode2(); }

/// <summary>
/// With a parent, and a path that reaches below the cursor's name without ending in '/', the name
/// is the part below the cursor's last segment: cursor /a/b and path /a/b/c/d give c/d, escaped to
/// c.d with '.'; otherwise the name is "/".
/// </summary>
private string BuildName(string path) {
string name = "/";
int currentSlash, pathSlash;
if (this.HasParent()) {
currentSlash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(this.current.GetName(), '/', 326, 378);
pathSlash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(path, '/', 807, 795);
if (pathSlash > currentSlash && pathSlash != ValueHelper.MeasureStringLength<string>(path, 654, 667) - 1) {
name = ByteConverter.SubstringFrom(path, currentSlash + 1);
name = ByteConverter.SubstringFrom(name, ResponseState.FindCharIndex<string>(name, '/', 'λ', '·') + 1); } }
return EscapePath(name, this.separator);
}

/// <summary>
/// Maps '/' and '[' to separatorChar and drops ']', so "a/b[2]" becomes "a.b.2" with '.'; a
/// backslash is kept, and a '/' or '\' right after it replaces it, so "a\/b" keeps its slash as
/// "a/b".
/// </summary>
public static string EscapePath(string path, char separatorChar) {
char[] chars = new char[ValueHelper.MeasureStringLength<string>(path, 927, 906)];

int length = 0;
char c;
int i;
for (i = 0; i < ValueHelper.MeasureStringLength<string>(path, 615, 626); i++) {
c = ColumnVisitor.ReadCharAt<string>(path, i, 'I', '&');
if (c == '/' || c == '\\') {

if (length != 0 && chars[length - 1] == '\\') {

chars[--length] = c;
length++; } else {

chars[length++] = c == '\\' ? '\\' : separatorChar; }

} else {

if (c == '[') {

chars[length++] = separatorChar; } else {

if (c != ']') {

chars[length++] = c; } } } }
return new string(chars, 0, length);

}
protected internal static int DefaultStartIndex = 0;

/// <summary>
/// The state.Index value that makes SetSlot join repeated values into delimited text instead of a
/// list.
/// </summary>
protected internal static int NamedMode = 1;}}
