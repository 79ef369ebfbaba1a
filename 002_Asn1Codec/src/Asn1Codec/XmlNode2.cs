/*
 * Tree node used by XmlPathWriter, holding a name, a parent link and a value row in scope, plus a
 * typed child list. A node with a parent becomes locked when it receives a child whose name
 * differs from its previous child's, and XmlPathWriter's Collect reads that lock to split children
 * into runs; ClearChildren also drops the parent link.
 */
using System.Collections;
namespace Asn1Codec {
internal sealed partial class XmlNode2 {

private string name;
private TypedStack<XmlNode2> children;
private bool locked;
private EvdeFen.Sql.ProxyIDataAccess.ProxyScope scope;

public XmlNode2() {
scope = new EvdeFen.Sql.ProxyIDataAccess.ProxyScope();
name = "";
ObjectStack2 values = new ObjectStack2();
scope.Metadata = values;
object parent = null; scope.Parameters = (XmlNode2)parent;
this.children = new TypedStack<XmlNode2>();
locked = false;
}

public string GetName() {

return name;
}

public void SetName(string nodeName) {
name = nodeName;
}

public XmlNode2 GetParent() {
return scope.Parameters;
}

public void SetParent(XmlNode2 parent) {

scope.Parameters = parent;
}

public TypedStack<XmlNode2> GetChildren() {
return this.children;
}

public void AddChild(XmlNode2 child) {

int count;
// Root nodes are never locked here, and a node that is already locked skips the name check.
if (scope.Parameters != null && !locked) {
count = this.GetChildren().GetCount();
if (count > 0 && !MelmeTro.unauth_rst.StringsEqual<string, string>(this.GetChildren().ReadAt(count - 1).GetName(), child.GetName(), 532, 617)) {
this.SetLocked(true);} }
this.children.Add((object)child);
}

public ObjectStack2 GetValues() {
return scope.Metadata;
}

public void SetValues(ObjectStack2 values) {
scope.Metadata = values;
}

public void SetLocked(bool value) {
locked = value;
}

public bool IsLocked() {
return locked;
}

public void ClearChildren() {

scope.Parameters = (XmlNode2)null; TableInfoCollection.ClearList<ArrayList>(this.children, 435, 404); }

}}
