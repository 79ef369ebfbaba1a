/*
 * Presents several results as one cursor by forwarding to the current one, held in l, while f
 * supplies the statements. NextResult drops the current cursor, asks f.g to advance, runs the
 * statement that f.T returns with the parameters from f.tU, and keeps the result only if it is an
 * IResultCursor. With no current cursor, navigation returns false, metadata null, column count 0
 * and rows affected -1. Errors from navigation, closing, metadata and values are rethrown as ua
 * with the MultipleResultSet code.
 */
using System;
using EvdeFen;
using MelmeTro;

namespace kwo170n {

internal class nYd : IResultCursor, nYg
{
internal static byte[] t;

private wk.aaz _evdefenResult = new wk.aaz();

public nYd(nYS b, IResultCursor c)
{
_evdefenResult.f = b;

_evdefenResult.l = c;
}

public bool NextResult()
{
try {

_evdefenResult.l = null;

var _rcommand = _evdefenResult.f;

if (!_rcommand.g()) {
return false;
}

var currentRCommand = _rcommand.T();
if (currentRCommand == null) {
throw new ua("EvdeFenStatement", ProviderMessages.f("No statement to execute.", new object[0]));
}

var currentResult = currentRCommand.tA(_rcommand.tU());
// A result that is not a cursor ends the sequence and leaves l null, so the other members return
// their defaults.
if (currentResult as IResultCursor == null) {
return false;
}
_evdefenResult.l = currentResult as IResultCursor;
return true;
}
catch (Exception ex) {
throw new ua("MultipleResultSet", vk.L(ex));
}
}

public bool Previous()
{
try {

if (_evdefenResult.l != null) {
return _evdefenResult.l.Previous();
}
}
catch (Exception ex) {
throw new ua("MultipleResultSet", vk.L(ex));
}

return false;
}

public bool Next()
{
try {

if (_evdefenResult.l != null) {
return _evdefenResult.l.Next();
}
}
catch (Exception ex) {
throw new ua("MultipleResultSet", vk.L(ex));
}

return false;
}

public bool Absolute(int b)
{
try {

if (_evdefenResult.l != null) {
return _evdefenResult.l.Absolute(b);
}
}
catch (Exception ex) {
throw new ua("MultipleResultSet", vk.L(ex));
}

return false;
}

public void Close()
{
try {

if (_evdefenResult.l != null) {
_evdefenResult.l.Close();
}
}
catch (Exception ex) {
throw new ua("MultipleResultSet", vk.L(ex));
}
}

public ColumnDescription[] GetMetadata()
{
try {

if (_evdefenResult.l != null) {
return _evdefenResult.l.GetMetadata() as ColumnDescription[];
}
}
catch (Exception ex) {
throw new ua("MultipleResultSet", vk.L(ex));
}

return null;
}

public object GetValue(int b)
{
try {

return _evdefenResult.l.GetValue(b);
}
catch (Exception ex) {
throw new ua("MultipleResultSet", vk.L(ex));
}
}

public object GetValue(int b, int c)
{
try {

return _evdefenResult.l.GetValue(b, c);
}
catch (Exception ex) {
throw new ua("MultipleResultSet", vk.L(ex));
}
}

public int GetColumnCount()
{
if (_evdefenResult.l != null) {
return _evdefenResult.l.GetColumnCount();
}
else {
return 0;
}
}

public int GetRowsAffected()
{
if (_evdefenResult.l != null) {
return _evdefenResult.l.GetRowsAffected();
}
else {
return -1;
}
}

public void AddNextPageWatcher(IPageWatcher b)
{
_evdefenResult.l.AddNextPageWatcher(b);
}

public IResultCursor K()
{
return _evdefenResult.l;
}
}
}
