/*
 * Holds one element's name, text, attributes and children, and writes itself and its subtree as
 * indented XML text. Attribute names live in state.First and their values in attributeValues at
 * matching positions, children live in state.Second, and state.IsReady decides whether WriteTo
 * escapes the text. An element named "~empty~" is written with nameless tags.
 */
using System.Collections;
namespace Asn1Codec {
public class XmlElement2 {

private string name;


private string text;


private ObjectStack2 attributeValues;


private MelmeTro.BeldeVio.DataServices.LookupState state;

public XmlElement2(string name) : this(name, (string)null, (string)null, (ObjectStack2)null, true) {}

public XmlElement2(string name, string value): this(name, value, (string)null, (ObjectStack2)null, true) {}

public XmlElement2(string name, string attribute, ObjectStack2 children) : this(name, (string)null, attribute, children, true) {}

public XmlElement2(string name, string value, string attribute, ObjectStack2 children) : this(name, value, attribute, children, true) {}

/// <summary>
/// When an attribute is given, value belongs to that attribute and the text is left empty;
/// otherwise value becomes the text. A supplied children list is stored by reference, so later
/// changes to it show up in this element.
/// </summary>
public XmlElement2(string name, string value, string attribute, ObjectStack2 children, bool encode) {

this.SetName(name);

if (state.First == null) {
state.First = new ObjectStack2();
attributeValues = new ObjectStack2(); }


if (!StringUtil.aR(attribute)) {

EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(state.First, attribute, 968, 'Ϟ');
EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(attributeValues, value, 793, '̏');
this.SetValue("");
} else {
this.SetValue(value);}
this.state.IsReady = encode;

if (children == null) {
this.state.Second = new ObjectStack2();
} else {
this.state.Second = children;
}}

public string GetName() {

return name;
}

public void SetName(string elementName) {

// A name for which aR returns true is rejected with a MIRORELException, so construction with such
// a name throws.
if (StringUtil.aR(elementName)) {
throw new MelmeTro.MIRORELException("XmlNode Error", "You must specify an element name.");
}
name = elementName;
}

public string GetValue() {
return text;
}

public string GetEncodedValue() {

string result;
if (StringUtil.aR(this.text)) {

result = this.text;
} else {
result = Utilities2.XmlEscape(this.text);
}
return result;
}

public void SetValue(string value) {

// Input for which aR returns true is stored as "".
if (StringUtil.aR(value)) {
this.text = ""; } else {



this.text = value; }
}

public void SetEvdeFen(bool encode) {

this.state.IsReady = encode;} public ObjectStack2 GetAttributeNames() {


return state.First;

}

public ObjectStack2 GetAttributeValues() {
return attributeValues;
}

public ObjectStack2 GetChildren() {


return state.Second;
}
public XmlElement2 GetChild(int index) {
return (XmlElement2)state.Second.ReadAt(index);
}

public void AddChild(XmlElement2 child) {
EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(GetChildren(), child, 266, 'Ĝ');
}

public void ClearChildren() {
TableInfoCollection.ClearList<ArrayList>(this.GetChildren(), 167, 128);
}

/// <summary>
/// Appends to both lists together so they stay aligned; a repeated name is appended again and
/// written twice.
/// </summary>
public void AddAttribute(string attribute, string value) {
if (!StringUtil.aR(attribute)) {






EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(state.First, attribute, 449, 'Ǘ');
EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(attributeValues, value, 468, 'ǂ');
}
}

/// <summary>
/// Every element written after the first starts a new line, children get two more spaces of indent,
/// and a childless element writes its text inline. Element A with one child B holding "x", written
/// with indent "", gives "&lt;A&gt;", then the line "  &lt;B&gt;x&lt;/B&gt;", then the line
/// "&lt;/A&gt;". Attribute values are escaped when aR is false; names are written as they are.
/// </summary>
public void WriteTo(string indent, TextBuilder output) {
int i;
if (output.Length > 0) {
output.Append("\r\n");
}
output.Append(indent).Append("<");
if (!MelmeTro.unauth_rst.StringsEqual<string, string>(this.GetName(), "~empty~", 405, 488)) {
output.Append(this.GetName()); }

for (i = 0; i < this.GetAttributeNames().GetCount(); i++) {
string attributeName = (string)state.First.ReadAt(i);
string attributeValue = (string)attributeValues.ReadAt(i);
if (!StringUtil.aR(attributeValue)) {
attributeValue = Utilities2.XmlEscape(attributeValue);
}





output.Append(" ").Append(attributeName).Append("=");
output.Append("\"").Append(attributeValue).Append("\""); }





output.Append(">");
if (this.GetChildren().GetCount() > 0) {
for (i = 0; i < this.GetChildren().GetCount(); i++) {
this.GetChild(i).WriteTo(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(indent, "  ", 320, 'Ź'), output); }



output.Append("\r\n").Append(indent).Append("</");
if (!MelmeTro.unauth_rst.StringsEqual<string, string>(this.GetName(), "~empty~", 400, 493)) {

output.Append(this.GetName()); }
output.Append(">");
} else {


if (this.state.IsReady) {

output.Append(this.GetEncodedValue()); } else {
output.Append(this.GetValue()); }
output.Append("</");
if (!MelmeTro.unauth_rst.StringsEqual<string, string>(this.GetName(), "~empty~", 268, 369)) {

output.Append(this.GetName()); }
output.Append(">");
}
}}}
