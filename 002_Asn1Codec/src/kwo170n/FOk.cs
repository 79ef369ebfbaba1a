/*
 * Holds a column descriptor with chained setters, static helpers for string lists and table names,
 * and FOE, whose methods pass fixed arguments on to FOR. ToTableNames can turn entries into "*",
 * and ExpandWildcard replaces a lone entry matching "*" with the full table list.
 */
using System;
using System.Collections;
using System.Text;
namespace kwo170n {
internal sealed class FOk {
internal string Name;
internal int Ordinal;
internal Type DataType;
internal string Detail;
internal string Caption;
internal bool Readable;
internal FOk() {
}
/// <summary>
/// These constructors chain to the four-argument one, defaulting the type to string and Readable to
/// false; Detail and Caption stay null until WithDetail or WithCaption sets them.
/// </summary>
internal FOk(string name, int ordinal): this (name, ordinal, typeof(string), false) {
}
internal FOk(string name, int ordinal, Type type): this (name, ordinal, type, false) {
}
internal FOk(string name, int ordinal, bool readable): this (name, ordinal, typeof(string), readable) {
}
internal FOk(string name, int ordinal, Type type, bool readable) {
this.Name = name;
this.Ordinal = ordinal;
this.DataType = type;
this.Readable = readable;
}
/// <summary>
/// Each setter changes this instance and returns it, so calls can be chained on a newly built
/// descriptor.
/// </summary>
internal FOk WithType(Type value) {
this.DataType = value;
return this;
}
internal FOk WithDetail(string value) {
this.Detail = value;
return this;
}
internal FOk WithCaption(string value) {
this.Caption = value;
return this;
}
/// <summary>
/// key and salt are not used; the value is boxed and passed to Convert.ToDateTime.
/// </summary>
internal static DateTime ToDateTime<T0>(T0 value, char key, int salt) {
return Convert.ToDateTime((object)value);
}
}
internal sealed class FOn {
/// <summary>
/// Stops at the first entry for which FRC.F returns true; an empty array returns false.
/// </summary>
internal static bool ContainsName(string[] values, string value) {
for (int index = 0; (index < values.Length); index++) {
if (FRC.F<string, string>(values[index], value, 575, 518)) {
return true;
}
}
return false;
}
internal static byte[] NewIdBytes() {
byte[] result = new byte[8];
Guid guid = EHO.t(395, 466);
RRi.N<Array, Array>(EZZ.Q(ref guid, 171, 206), result, result.Length, 786, '\u0325');
return result;
}
public static string v(ArrayList list, string separator) {
StringBuilder builder = new StringBuilder();
for (int i = 0; (i < (aR.O<ArrayList>(list, '\u01E7', '\u0182') - 1)); i++) {
EpY.j<StringBuilder, string>(FjL.E<StringBuilder, object>(builder, MM.E<ArrayList>(list, i, 43, 37), 625, 538), separator, 761, '\u02E7');
}
// The last element, at Count - 1, is appended after the loop with no separator after it; the loop
// stops one element short of it.
if ((aR.O<ArrayList>(list, '\u00B9', '\u00DC') > 0)) {
builder.Append(list[(list.Count - 1)]);
}
return builder.ToString();
}
internal static string[] ToStringArray(ArrayList list) {
string[] result = new string[aR.O<ArrayList>(list, 'x', '\u001D')];
for (int i = 0; (i < result.Length); i++) {
// The cast throws InvalidCastException if an element is neither a string nor null.
result[i] = (string)MM.E<ArrayList>(list, i, 486, 488);
if ((aR.h<string>(result[i], '\u03A0', '\u03C5') == 0)) {
result[i] = null;
}
}
return result;
}
internal static string[] ToTableNames(ArrayList list) {
string[] values = ToStringArray(list);
for (int i = 0; (i < values.Length); i++) {
if (((values[i] != null) && FRC.F<string, string>(values[i], ".*", 432, 394))) {
values[i] = "*";
}
}
return values;
}
/// <summary>
/// Acts only when tables holds exactly one entry matching "*": tables then refers to allTables
/// itself, and origTables becomes a new array of that length. For origTables ["x"] and three table
/// names, origTables ends as ["x","x","x"]; if origTables or its first entry was null, every slot
/// stays null.
/// </summary>
internal static void ExpandWildcard(ref string[] tables, ref string[] origTables, string[] allTables) {
if (((tables.Length == 1) && FRC.F<string, string>(tables[0], "*", 235, 210))) {
tables = allTables;
string first = (origTables == null) ? null : origTables[0];
origTables = new string[tables.Length];
if (first == null) {
return;
}
for (int i = 0; (i < origTables.Length); i++) {
origTables[i] = first;
}
}
}
}
internal sealed class FOE {
public static void D(IOperationContext out_param) {
// Passes one-element arrays whose single header name and single header value are null.
J(out_param, new string[1], new byte[1][]);
}
public static void J(IOperationContext out_param, string[] headerNames, byte[][] headerValues) {
FOR.P(out_param, 0, (Type)null, new int[1], headerNames, headerValues, true);
}
/// <summary>
/// Returns false in every case.
/// </summary>
internal static bool IsSupported() {
return false;
}
public static void Q(IOperationContext out_param, string value) {
FOR.a(out_param, 0, (Type)null, value);
}
}
}
