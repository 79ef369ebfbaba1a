/*
 * Runs a sequence of statements one at a time behind a single cursor. tA executes the statement at
 * the current index and returns an nYd, which calls g and T to move on to the next statement. g
 * copies R, dcy and F from the statement it reaches, and sets the index to -2 once it passes the
 * end. m calls tW on every statement, rethrows only the first error after all have run, and clears
 * the array.
 */
using System;
using EvdeFen;
using MelmeTro;

namespace kwo170n {

internal class nYS : nLX
{
private int iRStatementIndex = -1;

private ERC.a msr = new ERC.a();

public nYS(nvL c, nLX[] e)
{
A = c;

msr.R = e;

msr.v = null;
iRStatementIndex = 0;
}

public override IResultCursor tA(StatementParameterList c)
{
l = c;

var currentRStatement = this.T();
if (currentRStatement == null) {
throw new ua("EvdeFenStatement", ProviderMessages.f("No statement to execute.", new object[0]));
}

var result = currentRStatement.tA(l);
this.msr.v = new nYd(this, result as IResultCursor);
return msr.v;
}

protected internal override IResultCursor td()
{
return null;
}

public void m()
{
Exception ferr = null;

if (msr.R != null) {
var arr = msr.R;
for (var i = 0; i < arr.Length; ++i) {
var rstatement = arr[i];
try {
rstatement.tW();
}
catch (Exception ex) {
if (ferr == null) {
ferr = ex;
}
}
}
iRStatementIndex = -1;
msr.R = null;
R = null;
}

if (ferr != null) {
throw ferr;
}
}

protected internal bool g()
{
++iRStatementIndex;
if (iRStatementIndex > -1 && iRStatementIndex < msr.R.Length) {
var tmp = this.T();
R = tmp.tY();
dcy = tmp.tk();
F = tmp.tt();
return true;
}

R = null;
iRStatementIndex = -2;
return false;
}

public nLX T()
{
if (msr.R == null) {
return null;
}

if (iRStatementIndex < 0 || iRStatementIndex >= msr.R.Length) {
return null;
}

return msr.R[iRStatementIndex];
}
}
}
