/*
 * Builds a tree of XmlElement2 elements from slash-separated path strings and renders it as XML
 * text. Each ApplyPath call walks the segments from the stored roots, using the current field as a
 * cursor that its finally block resets to null, so every path starts again at the root level. A
 * segment may carry a bracketed index and an @attribute part, and empty filler elements are
 * inserted when an index skips past existing same-name siblings. The options object holds the
 * shared settings: Flag decides whether ToString writes the XML declaration, Ready switches on the
 * Row-collapsing branches, and Buffer holds the root elements.
 */
using System;
using System.Collections;
namespace Asn1Codec {
public class XmlDocumentBuilder {

private OperationNode.OperationState options;

private XmlElement2 current;


internal TextBuilder output;

public XmlDocumentBuilder() {
options = new OperationNode.OperationState();
bool writeHeader = true; options.Flag = writeHeader;
bool collapseRows = false; options.Ready = collapseRows;
this.output = new TextBuilder();
object roots = new ObjectStack2(); options.Buffer = roots as ObjectStack2;
}

/// <summary>
/// Pairs paths and values by position; if the two lists differ in count, nothing is added and the
/// builder stays empty. An exception from one pair is swallowed, so the later pairs are still
/// applied.
/// </summary>
public XmlDocumentBuilder(ObjectStack2 paths, ObjectStack2 values) {
options = new OperationNode.OperationState();
bool writeHeader = true; options.Flag = writeHeader;
bool collapseRows = false; options.Ready = collapseRows;
this.output = new TextBuilder();
object roots = new ObjectStack2(); options.Buffer = roots as ObjectStack2;
if (paths.GetCount() != values.GetCount()) {
return; }
int i;
for (i = 0; i < paths.GetCount(); i++) {
try {
this.AddPathValue(StringUtil.rj((string)paths.ReadAt(i), ""), StringUtil.rj((string)values.ReadAt(i), ""));
} catch (Exception) {
} }
}

public void AddXPath(string path) {
this.AddPathValue(path, "");
}

public void AddPathValue(string path, string value) {
this.ApplyPath(path, value, true);
}

/// <summary>
/// encode is handed to every element created along the path and later decides whether WriteTo
/// escapes that element's text.
/// </summary>
public void ApplyPath(string path, string value, bool encode) {
try {

string[] parts = (string[])StringUtil.gf(path, false, '/');


int k;
int t;
for (k = 0; k < parts.Length; k++) {
string part = parts[k];
if (!MelmeTro.unauth_rst.StringsEqual<string, string>(part, "", 816, 845)) {

string name = this.GetElementName(part);
int index = 0;
// index stays 0 unless the segment contains '['; a predicate GetIndex cannot read makes it throw,
// which surfaces from this method as a LocalizedException.
if (ResponseState.FindCharIndex<string>(part, '[', 'ȥ', 'ș') > -1) {
index = this.GetIndex(part); }
string attribute = this.GetAttributeName(part);
if (this.current == null) {

// A root is chosen when its name matches and its position in Buffer equals index; in Ready mode
// any root whose first child is named Row is chosen instead, whatever the segment name.
for (t = 0; t < options.Buffer.GetCount(); t++) {
XmlElement2 root = (XmlElement2)options.Buffer.ReadAt(t);
if ((MelmeTro.unauth_rst.StringsEqual<string, string>(root.GetName(), name, 16, 109) && index == t) || (options.Ready && root.GetChildren().GetCount() > 0 && MelmeTro.unauth_rst.StringsEqual<string, string>(root.GetChild(0).GetName(), "Row", 480, 413))) {
this.current = root; break; } }

// Without Ready, empty roots named like the segment are appended until Buffer holds index entries,
// so a new root lands at position index; index 2 on an empty list adds two fillers and the new
// root becomes the third.
while (!options.Ready && options.Buffer.GetCount() < index) {
EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(options.Buffer, new XmlElement2(name, "", "", (ObjectStack2)null, encode), 333, 'ś');
}

if (this.current == null) {
this.current = new XmlElement2(name, value, attribute, (ObjectStack2)null, encode);
EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(options.Buffer, this.current, 952, 'ή'); } else {
if (!StringUtil.aR(attribute)) {
this.current.AddAttribute(attribute, value); } else {
if (options.Ready && index > 0 && MelmeTro.unauth_rst.StringsEqual<string, string>(this.current.GetChild(0).GetName(), "Row", 778, 887)) {
XmlElement2 row = new XmlElement2("Row", value, attribute, (ObjectStack2)null, encode);
this.current.AddChild(row);

this.current = row; }
} }



} else


{
bool found = false;
int matches = -1, lastMatch = -1;
// matches counts same-name children starting from -1 and the loop stops once it reaches index,
// leaving lastMatch at that child; for children A, B, A and segment A[1], matches ends at 1 and
// lastMatch at 2.
for (t = 0; matches < index && t < this.current.GetChildren().GetCount(); t++) {

if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.current.GetChild(t).GetName(), name, 661, 744)) {

found = true;

matches++;
lastMatch = t; } }
if (!found) {

if (options.Ready) {

// In Ready mode, when Buffer holds exactly index roots and the segment is Row, each root named
// like the cursor becomes a Row child of the first root, and Buffer is then cut with Resize(1).
if (options.Buffer.GetCount() == index && MelmeTro.unauth_rst.StringsEqual<string, string>(name, "Row", 920, 997)) {


int r;
for (r = 0; r < options.Buffer.GetCount(); r++) {
XmlElement2 root = (XmlElement2)options.Buffer.ReadAt(r);
if (MelmeTro.unauth_rst.StringsEqual<string, string>(root.GetName(), this.current.GetName(), 228, 153)) { XmlElement2 row = new XmlElement2("Row", root.GetValue()); ((XmlElement2)options.Buffer.ReadAt(0)).AddChild(row); matches++; } }


options.Buffer.Resize(1); } }

// With no match, matches is -1 here unless the Row branch raised it, so index 2 adds two fillers
// and the new child becomes the third of that name.
while (matches < (index - 1)) { XmlElement2 filler = new XmlElement2(name, "", "", (ObjectStack2)null, encode); this.current.AddChild(filler); matches++; }

XmlElement2 added = new XmlElement2(name, StringUtil.aR(attribute) ? value : "", (string)null, (ObjectStack2)null, encode);
added.AddAttribute(attribute, !StringUtil.aR(attribute) ? value : "");

this.current.AddChild(added);

this.current = added; } else {
// The addressed child exists: on the last segment the value is added as an attribute or set as its
// text and its encode flag replaced; otherwise the cursor only moves into it.
if (matches == index) {
if (k == parts.Length - 1) {
this.current = this.current.GetChild(lastMatch);

if (!StringUtil.aR(attribute)) {

this.current.AddAttribute(attribute, value);
} else {

this.current.SetValue(value);
}
this.current.SetEvdeFen(encode);
} else


{ this.current = this.current.GetChild(lastMatch); }
} else {
if (matches < index) {
if (options.Ready && MelmeTro.unauth_rst.StringsEqual<string, string>(name, "Row", 53, 72)) {
XmlElement2 added = new XmlElement2(name, value, attribute, (ObjectStack2)null, encode); this.current.AddChild(added);



if (k != parts.Length - 1) {

this.current = added; } } else {
if (options.Ready && index > 0 && this.current.GetChild(0).GetChildren().GetCount() > 0 && MelmeTro.unauth_rst.StringsEqual<string, string>(this.current.GetChild(0).GetChild(0).GetName(), "Row", 20, 105)) {

this.current = this.current.GetChild(lastMatch);

XmlElement2 row = new XmlElement2("Row", value, attribute, (ObjectStack2)null, encode); this.current.AddChild(row);



this.current = row;

} else {



// For two existing A children and segment A[3], matches is 1, so one filler is added and the new
// element becomes the fourth A.
while (matches < (index - 1)) { XmlElement2 filler = new XmlElement2(name, "", "", (ObjectStack2)null, encode); this.current.AddChild(filler); matches++; }


XmlElement2 added = new XmlElement2(name, value, attribute, (ObjectStack2)null, encode); this.current.AddChild(added);

this.current = added; } }
} else {
throw new MelmeTro.MIRORELException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
}
} } } } }
}
catch (MelmeTro.MIRORELException ex) {
// Only MIRORELException is wrapped, with its details added to the message; other exceptions pass
// through unchanged.
throw new LocalizedException("Error adding XPath: " + ex.GetDetails()); }
finally {
this.current = null; }
}
public void ResetDocument() {
int i = 0;
for (i = 0; i < options.Buffer.GetCount(); i++) {
XmlElement2 root = (XmlElement2)options.Buffer.ReadAt(i); root.ClearChildren(); } TableInfoCollection.ClearList<ArrayList>(options.Buffer, 835, 868);

this.current = null;
this.output.SetLength(0); }

private string GetAttributeName(string part) {
int at = ResponseState.FindCharIndex<string>(part, '@', 'ǀ', 'Ǽ');


string result;
if (at == -1) {
result = ""; } else {
result = ByteConverter.SubstringFrom(part, at + 1); }
return result;


}

private int GetIndex(string part) {
int open = ResponseState.FindCharIndex<string>(part, '[', 'Ψ', 'Δ'), close = ResponseState.FindCharIndex<string>(part, ']', 'ʃ', 'ʿ'); string text = "0";
if (open > -1 && close > -1) {
text = ByteConverter.Substring(part, open + 1, close); }
try {
return StringUtil.Re(text); }
catch (Exception) {
throw new MelmeTro.MIRORELException("MIRORELXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + part); }



}

private string GetElementName(string part) {
int open = ResponseState.FindCharIndex<string>(part, '[', 'ʒ', 'ʮ'), at = 0;
string result;
if (open > -1) {
result = ByteConverter.Substring(part, 0, open); } else {
if (ResponseState.FindCharIndex<string>(part, '@', 'Ƕ', 'Ǌ') > -1) {
at = ResponseState.FindCharIndex<string>(part, '@', '\u008C', '°'); result = ByteConverter.Substring(part, 0, at); } else {
result = part; }}
return result;
}

public void SetOmitHeader(bool value) {
this.options.Flag = value;
}

public void SetCollapseRows(bool value) {
this.options.Ready = value;
}

/// <summary>
/// output is cleared first so repeated calls do not pile up text, then each root is written in
/// Buffer order.
/// </summary>
public override string ToString() {
this.output.SetLength(0);
int i;
if (this.options.Flag) {
this.output.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>"); }
for (i = 0; i < options.Buffer.GetCount(); i++) {
((XmlElement2)options.Buffer.ReadAt(i)).WriteTo("", this.output); }


return ValueHelper2.ConvertToString<object>(output, '˱', 722);
}
} }
