/*
 * Declares shapes that other code implements or calls: one enum, interfaces whose members are
 * mostly void, two field-only structs, two delegates and a class of string constants. No member
 * here has a body, so all behavior comes from implementers. An implementing class must supply
 * every method of an interface, including those it inherits from a base interface such as Ewa or
 * Ewi.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;

namespace kwo170n
{
/// <summary>
/// Members without an initializer count up from the previous one, so T through qT take 0 to 26. qq
/// restarts at 100 and qx follows at 101, leaving 27 to 99 unnamed; casting a number from that gap
/// still gives an EjM value, just one with no name.
/// </summary>
internal enum EjM
{
	T,
	q,
	x,
	b,
	v,
	j,
	L,
	M,
	P,
	r,
	c,
	E,
	k,
	u,
	G,
	y,
	I,
	a,
	S,
	f,
	d,
	w,
	O,
	H,
	N,
	Z,
	qT,
	qq = 100,
	qx,
}


internal interface IXPathQueryHandler
{
	string b();

	void R(string first);

	bool v(string first);

	string n(string first);

	string a();

	bool p(string first);
}

/// <summary>
/// Extends ICryptoTransform, so an implementer must also provide TransformBlock,
/// TransformFinalBlock, the block-size and reuse properties, and Dispose. dd, which returns a byte
/// array, and Gc, which takes one, come on top of that contract.
/// </summary>
internal interface IAuthenticatedCryptoTransform : ICryptoTransform, IDisposable
{
	byte[] dd();

	void Gc(byte[] first);
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal struct Euk
{
	public string b;

	public int Q;

	public short t;

	public string a;
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal struct Eun
{
	public short R;

	public short v;

	public short n;

	public short p;

	public short Y;

	public short d;

	public short O;

	public short F;
}

/// <summary>
/// Passes execmodel.IRow both in (pt, pU) and out (oc), so an implementer must accept and return
/// that exact type; oR is the only member that returns a number.
/// </summary>
internal interface Eva
{
	void pt(execmodel.IRow first);

	void pU(execmodel.IRow first);

	execmodel.IRow oc();

	int oR();

	void oI();
}

internal interface EwH
{
	void nx(string first);

	void ne(string first);

	void V(string first, string second, string third, bool fourth);

	void nc(string first);

	void Il(int first, string second);

	void Ix(string first, string[] second);

	void nI(string first);

	void nR(string first);

	void nY(string first);

	void Ie(string first, string second);

	void z(string first, string second, string third, bool fourth);

	void Ic(string first, string second);

	void nk(string first);
}

/// <summary>
/// Inherits Ewa, so an implementer must also provide nU and j; EwX below inherits the same two
/// members.
/// </summary>
internal interface EwQ : Ewa
{
	void xd(string first, int second, string third);

	void IR(int first, string second);

	void IY(int first, string second);

	void nW(int first);

	void xj(int first, long second, int third);

	void np(int first);
}

/// <summary>
/// Has the same parameter list as the RowUpdated handlers of System.Data.Common data adapters, so
/// one method with that list can be wrapped by this delegate or by such a handler. Ewg does the
/// same for RowUpdatingEventArgs. Delegate types themselves do not convert into one another.
/// </summary>
internal delegate void EwR(object first, RowUpdatedEventArgs second);

internal interface EwX : Ewa
{
	void Ik(int first, string second);

	void xb(string first, int second, string third);

	void It(int first, string second);

	void nn(int first);

	void IU(int first, string second);

	void IW(string first, string second);

	void xs(int first, string second, string third);

	void Ip(string first, bool[] second);

	void e(string first, string second, string third, string fourth, string fifth, bool sixth);

	void xh(string first, int second, string third);

	void no(int first);

	/// <summary>
	/// The (int, long, int, byte[]) parameter list recurs under other names in FBL, FBR and FBk, so
	/// a class implementing several of these interfaces needs a separate method for each name.
	/// </summary>
	void ll(int first, long second, int third, byte[] fourth);
}

internal interface Ewa
{
	void nU(string first);

	void j(byte[] first, string second, string third, string fourth, bool[] fifth);
}

internal delegate void Ewg(object first, RowUpdatingEventArgs second);

internal interface Ewi
{
	void c(string first, byte[] second, string third, string fourth, string fifth, bool[] sixth);

	void In(string first, string second);
}

internal interface Ewj
{
	void x(byte[] first, string second, string third, string fourth, int fifth, int sixth);

	void d(byte[] first, string second, string third, string fourth, bool fifth);

	void lA(string first, int second, string third, int fourth);

	void II(int first, string second);

	void nt(string first);
}

/// <summary>
/// Inherits Ewi, so implementers also supply c and In.
/// </summary>
internal interface Ewu : Ewi
{
	void xM(string first, int second, string third);

	void xF(string first, int second, bool[] third);

	void xV(string first, byte[] second, bool third);

	void xz(string first, int second, string third);

	void eA(string first, int second, string third);

	void nq(string first);
}

internal interface Ewv
{
	void qU();

	void qW();

	void xG(string first, string second, byte[] third);

	void IA(string first, string second);
}

internal interface FBL
{
	void bl(int first, string second);

	void tU(string first, int second, string third);

	void bx(int first, string second);

	void lxp(int first);

	void be(int first, string second);

	void bc(string first, string second);

	void tW(int first, string second, string third);

	void bI(string first, bool[] second);

	void lq(string first, string second, string third, string fourth, string fifth, bool sixth);

	/// <summary>
	/// Shares the name xh with EwX but not its parameters, so a class implementing both gets two
	/// overloads rather than a clash.
	/// </summary>
	void xh(byte[] first, string second, string third, string fourth, bool[] fifth);

	void lxn(string first);

	void lxo(int first);

	void tp(string first, int second, string third);

	void ez(int first, long second, int third, byte[] fourth);

	void lxq(int first);
}

internal interface FBO
{
	void bt(int first, string second);
}

internal interface FBR
{
	void jd(int first, string second);

	void tI(string first, int second, string third);

	void jj(int first, string second);

	void lxk(int first);

	void jb(int first, string second);

	void js(string first, string second);

	void tR(int first, string second, string third);

	void jh(string first, bool[] second);

	void ln(string first, string second, string third, string fourth, string fifth, bool sixth);

	void xb(byte[] first, string second, string third, string fourth, bool[] fifth);

	void lxt(string first);

	void lxU(int first);

	void tY(string first, int second, string third);

	void eV(int first, long second, int third, byte[] fourth);
}

internal interface IWhoisListener
{
	void bR(int first, string second);

	void tn(string first, int second, string third);

	void bY(int first, string second);

	void bk(int first, string second);
}

internal interface FBd
{
	void jM(int first, string second);

	void tk(string first, int second, string third);

	void tt(int first, byte[] second, bool third);

	void jF(int first, string second);

	void jV(int first, string second);

	void jz(string first, string second);

	void zM();

	void bA(string first, bool[] second);

	void lo(string first, string second, string third, string fourth, string fifth, bool sixth);

	void xs(byte[] first, string second, string third, string fourth, bool[] fifth);

	void lxW(string first);
}

internal interface FBk
{
	void jW(int first, string second);

	void tx(string first, int second, string third);

	void lW(string first, string second, string third, string fourth, string fifth, string sixth);

	void jp(int first, string second);

	void lxI(int first);

	void jn(int first, string second);

	void jo(string first, string second);

	void te(int first, string second, string third);

	void jq(string first, bool[] second);

	void jG(string first, string second);

	void lp(string first, string second, string third, string fourth, string fifth, bool sixth);

	void xj(byte[] first, string second, string third, string fourth, bool[] fifth);

	void lxR(string first);

	void lxY(int first);

	void tc(string first, int second, string third);

	void eF(int first, long second, int third, byte[] fourth);
}

/// <summary>
/// These are compile-time constants, so code in other assemblies that reads them has the text
/// copied in when it is built. That code keeps the old text after a change here until it is
/// rebuilt.
/// </summary>
internal static class FBu
{
	public const string m = "APIServer";

	public const string B = "EvdeFen";

	public const string a = "17.0.6667.0";
}
}
